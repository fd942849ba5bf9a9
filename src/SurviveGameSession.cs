/*
 * Base survival session that counts dropped points. DropPoint pools a pickup and tracks it;
 * picking it up raises the count, notifies listeners and refreshes every counter canvas. Reaching
 * exactly PointCountTotal starts a three-second real-time countdown under slowed game time, after
 * which Update completes the mission. The session also grows the player's respawn health and ammo
 * on each death, and releases leftover pickups when disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Oblerio
{
	public class SurviveGameSession : MissionGameSession
	{
		public event Action OnPointPickuped;

        private float exit_timeout = 0.0f;

        protected SurvivePointPickupCounterCanvas[] canvases;

        /// <summary>
        /// Respawn maximum health, 10 at first; after two deaths it is 20.
        /// </summary>
        private int health = 10;

        public Transform[] EnemySpawnPoints;
        public string DropPrefabName;
		[HideInInspector]
		public int PointCountPickuped;
		public int PointCountTotal = 100;

		private List<BasePickup> droped_pickups;

		protected override void Awake()
		{
            base.Awake();
			droped_pickups = new List<BasePickup>();
            // Counter canvases are found once here, so canvases added later are never updated.
            canvases = FindObjectsOfType<SurvivePointPickupCounterCanvas>();
		}

        protected override void OnPlayerDead(LocalPlayer player, int source_id)
        {
            // Each death adds 5 to the health and 10 to the ammo the player respawns with.
            health += 5;
            AmmoCount += 10;
            player.Health.MaxHealth = health;
            base.OnPlayerDead(player, source_id);
        }

        protected override void OnGameOver()
		{
            AnalyticsApi.LogEvent(name, "game.over", "points", PointCountPickuped.ToString(), "time", Timer.MissionTimeStr);
        }

		public void DropPoint(Vector3 pos)
		{
			// The pooled object is cast to BasePickup, so DropPrefabName must name a pickup.
			var p = (BasePickup)PoolManager.Pool(DropPrefabName, pos, Quaternion.identity);
			p.OnPickuped += HandleOnPickuped;
			droped_pickups.Add(p);
		}

		void HandleOnPickuped(BasePickup pickup)
		{
			// Unhooking keeps a pooled pickup that is reused later from counting twice.
			pickup.OnPickuped -= HandleOnPickuped;
			PointCountPickuped++;
			if (droped_pickups.Contains(pickup))
			{
				droped_pickups.Remove(pickup);
			}
			if (OnPointPickuped != null)
			{
				OnPointPickuped();
			}

            for (int i = 0; i < canvases.Length; i++)
            {
                canvases[i].UpdateCounter(PointCountPickuped, PointCountTotal);
            }

            // Only an exact match starts the exit, and since the count only rises, the countdown
            // begins once even if more points arrive.
            if (PointCountPickuped == PointCountTotal)
            {
                exit_timeout = 3f;
                GameTime.Scale = 0.1f;
            }
        }

        private void Update()
        {
            if (exit_timeout > 0f)
            {
                // Unscaled time makes the 3-second countdown ignore Unity's time scale.
                exit_timeout -= Time.unscaledDeltaTime;
                if (exit_timeout <= 0f)
                {
                    GameTime.Scale = 1f;
                    FindObjectOfType<GameSession>().Complete();
                }
            }
        }

		protected virtual void OnDisable()
		{
			foreach (var p in droped_pickups)
			{
				p.OnPickuped -= HandleOnPickuped;
				p.Release();
			}
			droped_pickups.Clear();
		}
	}
}
