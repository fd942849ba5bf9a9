/*
 * Base component for controllers, with an empty virtual Start that subclasses can override.
 */
using UnityEngine;

public class ViveController : MonoBehaviour
{
    public ViveController()
    { }	

	protected virtual void Start()
	{
	}
}
