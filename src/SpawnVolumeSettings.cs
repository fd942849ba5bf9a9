using UnityEngine;

namespace Oblerio
{
	public class SpawnVolumeSettings : PrefabSpawner<GameObject>
	{
		public GameObject Prefab;
		
		void Start()
		{
			// Child of this object with a zeroed local transform, so it sits exactly at the
			// spawner.
			GameObject prefab = Instantiate(Prefab) as GameObject;
			prefab.transform.SetParent(transform);
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;
			prefab.transform.localRotation = Quaternion.identity;
			
			Spawned(prefab);
		}
	}
}
