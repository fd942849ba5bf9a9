/*
 * Sets a point total of 130 and starts KamikazeBuzzer and Enemy05 auto-spawns at once. It then
 * schedules steadily growing Enemy03 packs, with a lone Enemy10 every 20.
 */
using UnityEngine;

namespace Oblerio
{
    public class Survive01Level09 : Survive01Level
    {
        public override int PointCountTotal
        {
            get
            {
                return 130;
            }
        }

        protected override void InitLevel()
        {
            AutoSpawnEnemy(EnemyType.KamikazeBuzzer, 1.0f, 0.5f);
            AutoSpawnEnemy(EnemyType.Enemy05, 5.0f, 0.5f);

            // Enemy03 packs come every 10 from 10 to 120. Their size rises by one every second
            // pack (1,1,2,2 up to 6,6), 42 enemies in total.
            AddEnemyPack(10, EnemyType.Enemy03, 1);
            AddEnemyPack(20, EnemyType.Enemy03, 1);
            AddEnemyPack(30, EnemyType.Enemy03, 2);
            AddEnemyPack(40, EnemyType.Enemy03, 2);
            AddEnemyPack(50, EnemyType.Enemy03, 3);
            AddEnemyPack(60, EnemyType.Enemy03, 3);
            AddEnemyPack(70, EnemyType.Enemy03, 4);
            AddEnemyPack(80, EnemyType.Enemy03, 4);
            AddEnemyPack(90, EnemyType.Enemy03, 5);
            AddEnemyPack(100, EnemyType.Enemy03, 5);
            AddEnemyPack(110, EnemyType.Enemy03, 6);
            AddEnemyPack(120, EnemyType.Enemy03, 6);

            // Five single Enemy10 entries, at 25 through 105, fall between the Enemy03 entries.
            AddEnemyPack(25, EnemyType.Enemy10, 1);
            AddEnemyPack(45, EnemyType.Enemy10, 1);
            AddEnemyPack(65, EnemyType.Enemy10, 1);
            AddEnemyPack(85, EnemyType.Enemy10, 1);
            AddEnemyPack(105, EnemyType.Enemy10, 1);
        }
    }
}
