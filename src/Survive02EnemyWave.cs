/*
 * Describes one wave of the second survival mode and runs it. A session builds the wave through
 * chainable Add* calls, which record enemy and turret types with counts, health and lives rewards,
 * and a kill target. SpawnWave runs spawn_wave as a coroutine on the session, spawning pooled
 * enemies one per second and hooking their Destroyed event. Each destruction lowers the target and
 * bumps the score, and reaching zero tells the session the wave is done. Release unhooks and
 * returns whatever enemies are still alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Oblerio
{
    public class Survive02EnemyWave
    {
        /// <summary>
        /// One spawn entry: a pool name and how many of it to spawn.
        /// </summary>
        public class EnemyDesc
        {
            public string Type;
            public int Count;
        }

        public int Level;
        public List<EnemyDesc> EnemyTypes = new List<EnemyDesc>();
        public List<EnemyDesc> TurretTypes = new List<EnemyDesc>();
        public List<EnemyDesc> MissileTypes = new List<EnemyDesc>();

        public Survive02GameSession Session;
        /// <summary>
        /// Health and Lives are rewards summed by AddHealth and AddLives; the session grants them
        /// when the wave completes.
        /// </summary>
        public int Health;
        public int Lives;

        public event Action<Survive02EnemyWave> OnComplete;

        /// <summary>
        /// Sum of every Add* count but the turrets past the fourth, including MissileTypes, even
        /// though spawn_wave spawns none of them.
        /// </summary>
        private int count_to_kill;

        /// <summary>
        /// A single cached 1-second WaitForSeconds, reused between every spawn.
        /// </summary>
        private WaitForSeconds wait;
        /// <summary>
        /// Enemies spawned by this wave that have not yet been destroyed or released.
        /// </summary>
        private List<Enemy> spawned_enemies;

        public Survive02EnemyWave(Survive02GameSession session, int level = 1)
        {
            Session = session;
            Level = level;

            wait = new WaitForSeconds(1.0f);
            spawned_enemies = new List<Enemy>();
        }

        /// <summary>
        /// Each Add* returns this so calls can chain. Repeated calls append separate entries rather
        /// than merging them.
        /// </summary>
        public Survive02EnemyWave AddEnemy(string type, int count)
        {
            count_to_kill += count;
            EnemyTypes.Add(new EnemyDesc() { Type = type, Count = count });
            return this;
        }

        public Survive02EnemyWave AddTurret(string type, int count)
        {
            // Only the first 4 turrets are placed, so only they count to kill.
            var placed = 0;
            foreach (var turret in TurretTypes)
                placed += turret.Count;
            count_to_kill += Mathf.Max(0, Mathf.Min(count, 4 - placed));
            TurretTypes.Add(new EnemyDesc() { Type = type, Count = count });
            return this;
        }

        public Survive02EnemyWave AddMissile(string type, int count)
        {
            count_to_kill += count;
            MissileTypes.Add(new EnemyDesc() { Type = type, Count = count });
            return this;
        }

        /// <summary>
        /// Additive: AddHealth(1) followed by AddHealth(2) leaves Health at 3.
        /// </summary>
        public Survive02EnemyWave AddHealth(int health)
        {
            Health += health;
            return this;
        }

        public Survive02EnemyWave AddLives(int lives)
        {
            Lives += lives;
            return this;
        }

        public virtual void SpawnWave(int level)
        {
            // The coroutine runs on Session, so it is tied to that component's lifetime rather
            // than to this plain object.
            Session.StartCoroutine(spawn_wave(level));
        }

        protected virtual IEnumerator spawn_wave(int level)
        {
            // Enemies come first, in list order, with one second after each spawn. For 3
            // KamikazeBuzzer and 1 Enemy03, the fourth appears three seconds after the first.
            foreach (var type in EnemyTypes)
            {
                for (int i = 0; i < type.Count; i++)
                {
                    var point = GetEnemyPoint();
                    // The pooled object is cast to Enemy, so every EnemyTypes name must pool an
                    // Enemy.
                    var enemy = (Enemy)PoolManager.Pool(type.Type, point.position, Quaternion.identity);
                    enemy.Destroyed += Enemy_Destroyed;
                    spawned_enemies.Add(enemy);
                    var rb = enemy.GetComponent<Rigidbody>();
                    // Enemies with a Rigidbody get a push of 500 along the spawn point's forward
                    // axis; others stay where they were placed.
                    if (rb != null)
                    {
                        rb.AddForce(point.forward * 500);
                    }

                    yield return wait;
                }
            }

            // Turrets take TurretSpawnPoints in order from index 0, one point per turret. Both
            // loops stop once four are placed, so at most indices 0 to 3 are used.
            var turret_point_index = 0;
            foreach (var type in TurretTypes)
            {
                for (int i = 0; i < type.Count; i++)
                {
                    var point = Session.TurretSpawnPoints[turret_point_index];
                    var enemy = (Enemy)PoolManager.Pool(type.Type, point.position, Quaternion.identity);
                    enemy.Destroyed += Enemy_Destroyed;
                    spawned_enemies.Add(enemy);
                    yield return wait;
                    turret_point_index++;
                    if (turret_point_index == 4)
                    {
                        break;
                    }
                }
                // Repeats the check so the outer loop also stops after the inner break.
                if (turret_point_index == 4)
                {
                    break;
                }
            }
        }

        protected void Enemy_Destroyed(Enemy enemy)
        {
            // Unhooking first means a pooled enemy that is reused later no longer reports to this
            // wave.
            enemy.Destroyed -= Enemy_Destroyed;
            count_to_kill--;
            if (spawned_enemies.Contains(enemy))
            {
                spawned_enemies.Remove(enemy);
            }

            Survive02ScoreCounter.NextKill();

            // The equality test means the session hears about completion once, when the last
            // counted kill arrives.
            if (count_to_kill == 0)
            {
                Session.WaveComplete();
            }
        }

        protected Transform GetEnemyPoint()
        {
            // Integer Random.Range excludes its maximum, so i is always an index from 0 to Length
            // - 1.
            var i = UnityEngine.Random.Range(0, Session.EnemySpawnPoints.Length);
            return Session.EnemySpawnPoints[i];
        }

        protected Transform GetTurretPoint()
        {
            var i = UnityEngine.Random.Range(0, Session.TurretSpawnPoints.Length);
            return Session.TurretSpawnPoints[i];
        }

        public void Release()
        {
            // Unhooking before enemy.Release() keeps any Destroyed event raised during release out
            // of the kill count and score.
            foreach(var enemy in spawned_enemies)
            {
                enemy.Destroyed -= Enemy_Destroyed;
                enemy.Release();
            }
            spawned_enemies.Clear();
        }
    }
}
