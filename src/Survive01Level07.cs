/*
 * Sets a point total of 110 and registers a KamikazeBuzzer auto-spawn plus four rounds of packs.
 * Each round calls Enemy03, Enemy08 and Enemy10, with Enemy02 leading rounds two to four. Each
 * round closes with a large Enemy05 burst, and per-type counts grow from round to round.
 */
using UnityEngine;

namespace Oblerio
{
    public class Survive01Level07 : Survive01Level
    {
        public override int PointCountTotal
        {
            get
            {
                return 110;
            }
        }

        protected override void InitLevel()
        {
            AutoSpawnEnemy(EnemyType.KamikazeBuzzer, 1.0f, 0.1f);

            // Round one spans 0 to 7, using single enemies and then 15 Enemy05.
            AddEnemyPack(0, EnemyType.Enemy03, 1);
            AddEnemyPack(2, EnemyType.Enemy08, 1);
            AddEnemyPack(4, EnemyType.Enemy10, 1);
            AddEnemyPack(7, EnemyType.Enemy05, 15);

            AddEnemyPack(20, EnemyType.Enemy02, 2);
            AddEnemyPack(23, EnemyType.Enemy03, 2);
            AddEnemyPack(26, EnemyType.Enemy08, 2);
            AddEnemyPack(29, EnemyType.Enemy10, 2);
            AddEnemyPack(32, EnemyType.Enemy05, 20);

            AddEnemyPack(55, EnemyType.Enemy02, 2);
            AddEnemyPack(58, EnemyType.Enemy03, 3);
            AddEnemyPack(61, EnemyType.Enemy08, 3);
            AddEnemyPack(64, EnemyType.Enemy10, 3);
            AddEnemyPack(68, EnemyType.Enemy05, 20);

            // The rounds start at 0, 20, 55 and 88. The last entry, Enemy02 at 105, stays below
            // the total of 110.
            AddEnemyPack(88, EnemyType.Enemy02, 3);
            AddEnemyPack(92, EnemyType.Enemy03, 4);
            AddEnemyPack(97, EnemyType.Enemy08, 4);
            AddEnemyPack(100, EnemyType.Enemy10, 4);
            AddEnemyPack(102, EnemyType.Enemy05, 20);
            AddEnemyPack(105, EnemyType.Enemy02, 4);

        }
    }
}
