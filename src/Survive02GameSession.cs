/*
 * Runs the second survival mode as a fixed list of enemy waves, built once in Awake and played in
 * order. The first ammo pickup starts the first wave. Each wave reports back through WaveComplete,
 * which grants its health and lives, then either starts the next wave after a one-second pause or
 * completes the mission after the last one. OnDisable hands every wave's remaining enemies back to
 * the pool after the base class has cleared dropped pickups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Oblerio
{
    public class Survive02GameSession : SurviveGameSession
    {
        public AmmoPickupSpawnerOnEmpty AmmoSpawner;
        public Transform[] TurretSpawnPoints;
        public Transform[] MissileSpawnPoints;

        private List<Survive02EnemyWave> waves = new List<Survive02EnemyWave>();
        /// <summary>
        /// The three generator methods, reshuffled before each round of generated waves.
        /// </summary>
        private Action<int>[] wave_cycle;
        
        private int level = 1;

        private bool enemy_active;
        private int wave_index;


        protected override void Awake()
        {
            base.Awake();

            AmmoSpawner.OnPickuped += AmmoSpawner_OnPickuped;

            wave_cycle = new Action<int>[]
            {
                Wave1,
                Wave2,
                Wave3
            };

            // Eleven hand-written opening waves come first; only the seventh and the eleventh give
            // health and an extra life.
            AddWave()
                .AddEnemy("KamikazeBuzzer", 1);

            AddWave()
                .AddEnemy("KamikazeBuzzer", 3);

            AddWave()
                .AddEnemy("Enemy03", 1);

            AddWave()
                .AddEnemy("Enemy05", 4);

            AddWave()
                .AddEnemy("Enemy05", 10);

            AddWave()
                .AddEnemy("Enemy02", 1);

            AddWave()
                .AddTurret("Enemy07", 2)
                .AddHealth(1)
                .AddLives(1);

            AddWave()
                .AddEnemy("KamikazeBuzzer", 3)
                .AddEnemy("Enemy03", 1);

            AddWave()
                .AddEnemy("Enemy02", 1)
                .AddTurret("Enemy07", 2);

            AddWave()
                .AddEnemy("Enemy05", 15);

            AddWave()
                .AddEnemy("KamikazeBuzzer", 6)
                .AddEnemy("Enemy03", 2)
                .AddHealth(3)
                .AddLives(1);

            // Rounds i = 1 to 99 then each add all three generated waves in shuffled order, scaled
            // by i. That is 297 more waves, 308 in all.
            for (int i = 1; i < 100; i++)
            {
                ShuffleCycle();

                foreach (var cycle in wave_cycle)
                {
                    cycle(i);
                }
            }
        }

        /// <summary>
        /// At level 2 this adds 6 KamikazeBuzzer and 2 Enemy03 with 3 health. Here level is the
        /// round number, not the level field.
        /// </summary>
        void Wave1(int level)
        {
            AddWave()
                .AddEnemy("KamikazeBuzzer", 3 * level)
                .AddEnemy("Enemy03", 1 * level)
                .AddHealth(3);
        }

        void Wave2(int level)
        {
            AddWave()
                .AddEnemy("Enemy02", 2 * level)
                .AddEnemy("Enemy05", 15 * level)
                .AddHealth(3);
        }

        /// <summary>
        /// From level 2 on this requests 4 or more turrets, but only 4 are ever placed and counted.
        /// </summary>
        void Wave3(int level)
        {
            AddWave()
                .AddEnemy("Enemy03", 2 * level)
                .AddTurret("Enemy07", 2 * level)
                .AddHealth(3);
        }

        /// <summary>
        /// Swaps each slot i with a random index in [0, i]; int Random.Range excludes its maximum.
        /// </summary>
        void ShuffleCycle()
        {
            for (int i = wave_cycle.Length - 1; i > 0; i--)
            {
                int n = UnityEngine.Random.Range(0, i + 1);
                Action<int> temp = wave_cycle[i];
                wave_cycle[i] = wave_cycle[n];
                wave_cycle[n] = temp;
            }
        }

        private void AmmoSpawner_OnPickuped(AmmoPickupSpawnerOnEmpty spawner)
        {
            // Unsubscribing means only the first ammo pickup starts the waves.
            AmmoSpawner.OnPickuped -= AmmoSpawner_OnPickuped;
            enemy_active = true;
            StartCoroutine(SpawnNextWave());
        }

        private IEnumerator SpawnNextWave()
        {
            // The wave counter advances before the one-second pause, so the new number shows while
            // the wave is still about to spawn.
            Survive02ScoreCounter.NextWave();

            Debug.Log("Level: " + level);

            yield return new WaitForSeconds(1.0f);

            waves[wave_index].SpawnWave(level);
        }

        public void WaveComplete()
        {
            var wave = waves[wave_index];
            // The rewards belong to the wave just finished and are read before wave_index moves
            // on.
            LivesCount += wave.Lives;
            player.Health.AddHealth(wave.Health);

            wave_index++;

            // After the last of the 308 waves, the mission completes instead of spawning another.
            if (wave_index == waves.Count)
            {
                Complete();
            }
            else
            {
                StartCoroutine(SpawnNextWave());
            }
        }

        private Survive02EnemyWave AddWave()
        {
            // Every wave is created with level 1 and registered in order, so its index in waves is
            // its play order.
            var wave = new Survive02EnemyWave(this, 1);
            waves.Add(wave);
            return wave;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Releases each wave's still-alive enemies, including those of waves already finished.
            foreach(var wave in waves)
            {
                wave.Release();
            }
        }
    }
}
