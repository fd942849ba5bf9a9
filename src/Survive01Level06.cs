/*
 * Sets a point total of 100. In InitLevel it registers a KamikazeBuzzer auto-spawn and interleaved
 * Enemy02 and Enemy05 packs through the inherited helpers.
 */
using UnityEngine;

namespace Oblerio
{
    public class Survive01Level06 : Survive01Level
    {
        public override int PointCountTotal
        {
            get
            {
                return 100;
            }
        }

        protected override void InitLevel()
        {
            AutoSpawnEnemy(EnemyType.KamikazeBuzzer, 1.0f, 0.5f);

            // Enemy02 packs total 1+2+2+2+3+3 = 13.
            AddEnemyPack(0, EnemyType.Enemy02, 1);
            AddEnemyPack(20, EnemyType.Enemy02, 2);
            AddEnemyPack(40, EnemyType.Enemy02, 2);
            AddEnemyPack(60, EnemyType.Enemy02, 2);
            AddEnemyPack(80, EnemyType.Enemy02, 3);
            AddEnemyPack(90, EnemyType.Enemy02, 3);


            // Six Enemy05 packs of 10 each make 60 in all. Each one sits 5 after an Enemy02 entry,
            // from 0→5 up to 90→95.
            AddEnemyPack(5, EnemyType.Enemy05, 10);
            AddEnemyPack(25, EnemyType.Enemy05, 10);
            AddEnemyPack(45, EnemyType.Enemy05, 10);
            AddEnemyPack(65, EnemyType.Enemy05, 10);
            AddEnemyPack(85, EnemyType.Enemy05, 10);
            AddEnemyPack(95, EnemyType.Enemy05, 10);
        }
    }
}
