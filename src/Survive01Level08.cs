/*
 * Sets a point total of 120 and schedules packs of Enemy02, Enemy03, Enemy05, Enemy08 and Enemy10
 * in InitLevel. Unlike the neighbouring levels, it starts no auto-spawn directly.
 */
using UnityEngine;

namespace Oblerio
{
    public class Survive01Level08 : Survive01Level
    {
        public override int PointCountTotal
        {
            get
            {
                return 120;
            }
        }

        protected override void InitLevel()
        {
            AddEnemyPack(0, EnemyType.Enemy10, 5);
            AddEnemyPack(5, EnemyType.Enemy08, 2);
            // The Enemy05 auto-spawn is wrapped in a callback passed to AddEvent with 7. It is
            // therefore not started during InitLevel itself, only when that callback is invoked.
            AddEvent(7, () => 
            {
                AutoSpawnEnemy(EnemyType.Enemy05, 1.0f, 0.2f);
            });
            AddEnemyPack(7, EnemyType.Enemy02, 5);
            AddEnemyPack(13, EnemyType.Enemy03, 2);
            AddEnemyPack(16, EnemyType.Enemy10, 7);
            AddEnemyPack(24, EnemyType.Enemy08, 3);

            AddEnemyPack(28, EnemyType.Enemy02, 7);
            AddEnemyPack(35, EnemyType.Enemy03, 3);
            AddEnemyPack(39, EnemyType.Enemy10, 10);
            AddEnemyPack(40, EnemyType.Enemy08, 4);
            AddEnemyPack(45, EnemyType.Enemy02, 10);

            AddEnemyPack(56, EnemyType.Enemy03, 4);
            AddEnemyPack(61, EnemyType.Enemy05, 20);

            // Entries may share a first argument: 80 and 95 each carry two packs of different
            // types, and 103 carries three.
            AddEnemyPack(80, EnemyType.Enemy02, 7);
            AddEnemyPack(80, EnemyType.Enemy10, 7);

            AddEnemyPack(95, EnemyType.Enemy03, 3);
            AddEnemyPack(95, EnemyType.Enemy08, 3);

            AddEnemyPack(103, EnemyType.Enemy02, 7);
            AddEnemyPack(103, EnemyType.Enemy10, 10);
            AddEnemyPack(103, EnemyType.Enemy05, 10);
        }
    }
}
