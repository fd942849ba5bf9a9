using System;
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Tells listeners about the instance it made: at once if it is made already, else when it is.
	/// </summary>
	public class PrefabSpawner<T> : MonoBehaviour
	{
		T instance;
		bool spawned;
		List<Action<T>> callbacks = new List<Action<T>>();

		public void OnSpawn(Action<T> callback)
		{
			if (spawned)
				callback(instance);
			else
				callbacks.Add(callback);
		}

		protected void Spawned(T instance)
		{
			this.instance = instance;
			spawned = true;
			var list = callbacks.ToArray();
			callbacks.Clear();
			foreach (var callback in list)
				callback(instance);
		}
	}
}
