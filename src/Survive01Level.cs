using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Oblerio
{
	/// <summary>
	/// A level of Survive 1, spawned at its place: packs and events due at pickup counts, and enemies that
	/// keep coming. The object holds the levels in order; the mission level picks one (the last past the end).
	/// </summary>
	public abstract class Survive01Level : Survive01EnemySpawner
	{
		List<KeyValuePair<int, Action>> events = new List<KeyValuePair<int, Action>>();

		public abstract int PointCountTotal { get; }

		protected abstract void InitLevel();

		protected override void Start()
		{
			base.Start();
			var levels = GetComponents<Survive01Level>();
			if (levels[Mathf.Min(session.MissionLevel, levels.Length) - 1] != this)
				return;

			session.PointCountTotal = PointCountTotal;
			InitLevel();
			session.OnPointPickuped += on_point_pickuped;
			// Events of 0 points are due at once.
			on_point_pickuped();
		}

		void on_point_pickuped()
		{
			foreach (var e in events)
				if (e.Key == session.PointCountPickuped)
					e.Value();
		}

		/// <summary>
		/// Every interval seconds one comes, with the given chance.
		/// </summary>
		protected void AutoSpawnEnemy(EnemyType type, float interval, float chance)
		{
			StartCoroutine(auto_spawn(type.ToString(), interval, chance));
		}

		IEnumerator auto_spawn(string prefabName, float interval, float chance)
		{
			var wait = new WaitForSeconds(interval);
			while (true)
			{
				yield return wait;
				if (Random.value < chance)
					spawn_one(prefabName);
			}
		}

		protected void AddEnemyPack(int points, EnemyType type, int count)
		{
			AddEvent(points, () =>
			{
				for (int i = 0; i < count; i++)
					spawn_one(type.ToString());
			});
		}

		protected void AddEvent(int points, Action action)
		{
			events.Add(new KeyValuePair<int, Action>(points, action));
		}
	}
}
