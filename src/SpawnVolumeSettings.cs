/*
 * Creates Prefab as a child with identity local position, rotation and scale, then passes it to
 * Spawned.
 */
using UnityEngine;

namespace Oblerio
{
	public class SpawnVolumeSettings : PrefabSpawner<GameObject>
	{
		public GameObject Prefab;
		
		void Start()
		{
			GameObject instance = Instantiate(Prefab) as GameObject;
			instance.transform.SetParent(transform);
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localScale = Vector3.one;
			instance.transform.localRotation = Quaternion.identity;
			
			Spawned(instance);
		}
	}
}
