namespace Oblerio
{
	/// <summary>
	/// Makes the resource once, on Awake; spawners in later scenes hand on the same instance.
	/// </summary>
	public class StaticResourceSpawner<T> : ResourceSpawner<T> where T : UnityEngine.Component
	{
		static T instance;

		void Awake()
		{
			Spawn();
		}

		protected override T Spawn()
		{
			if (instance == null)
				instance = base.Spawn();
			else
				Spawned(instance);
			return instance;
		}
	}
}
