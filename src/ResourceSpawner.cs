using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Makes an instance of the resource named by Resource.
	/// </summary>
	public class ResourceSpawner<T> : PrefabSpawner<T> where T : Component
	{
		protected string Resource;

		protected virtual T Spawn()
		{
			var obj = Instantiate((GameObject)Resources.Load(Resource));
			var instance = obj.GetComponent<T>();
			Spawned(instance);
			return instance;
		}
	}
}
