/*
 * Controller subtype whose per-frame Update does nothing.
 */
using UnityEngine;

public class MoveTouch : ViveController
{
    public MoveTouch()
    {}	

	void Update () {	
	}
}
