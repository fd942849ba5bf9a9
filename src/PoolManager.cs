using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Pools of prefab instances by prefab name; the prefabs are resources of that name.
	/// </summary>
	public static class PoolManager
	{
		static Dictionary<string, Stack<PoolObject>> pools = new Dictionary<string, Stack<PoolObject>>();

		/// <summary>
		/// Takes a released instance, or makes a new one, and places it.
		/// </summary>
		public static PoolObject Pool(string name, Vector3 position, Quaternion rotation)
		{
			PoolObject item = null;
			Stack<PoolObject> pool;
			// Instances destroyed with their scene read as null and are dropped.
			if (pools.TryGetValue(name, out pool))
				while (item == null && pool.Count > 0)
					item = pool.Pop();

			if (item == null)
			{
				var obj = (GameObject)Object.Instantiate(Resources.Load(name), position, rotation);
				item = obj.GetComponent<PoolObject>();
				if (item == null)
					item = obj.AddComponent<PoolObject>();
				item.PoolName = name;
			}

			item.transform.position = position;
			item.transform.rotation = rotation;
			item.gameObject.SetActive(true);
			return item;
		}

		public static void Release(PoolObject item)
		{
			if (!item.gameObject.activeSelf)
				return;

			item.gameObject.SetActive(false);
			// An instance placed in the scene, not made by a pool, is only switched off.
			if (item.PoolName == null)
				return;
			if (!pools.ContainsKey(item.PoolName))
				pools.Add(item.PoolName, new Stack<PoolObject>());
			pools[item.PoolName].Push(item);
		}
	}

	/// <summary>
	/// An instance that lives in a pool; effects go back by themselves after LifeTime seconds.
	/// </summary>
	public class PoolObject : MonoBehaviour
	{
		/// <summary>
		/// 0 keeps the instance out until Release.
		/// </summary>
		public float LifeTime;

		[HideInInspector]
		public string PoolName;

		protected virtual void OnEnable()
		{
			if (LifeTime > 0f)
				StartCoroutine(release_later());
		}

		IEnumerator release_later()
		{
			yield return new WaitForSeconds(LifeTime);
			Release();
		}

		public virtual void Release()
		{
			PoolManager.Release(this);
		}
	}
}
