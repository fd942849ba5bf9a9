/*
 * Creates one unparented instance of Prefab when this object wakes.
 */
using UnityEngine;

namespace Oblerio
{
	public class PauseMenuSpawn : MonoBehaviour
	{
		public GameObject Prefab;
		
		void Awake()
		{
			Instantiate(Prefab);
		}
	}
}
