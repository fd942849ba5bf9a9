/*
 * Sets this survival level's point total to 90. In InitLevel it registers a KamikazeBuzzer
 * auto-spawn and a table of enemy packs through inherited helpers, which do the actual spawning.
 */
using UnityEngine;

namespace Oblerio
{
    public class Survive01Level05 : Survive01Level
    {
        public override int PointCountTotal
        {
            get
            {
                return 90;
            }
        }

        protected override void InitLevel()
        {
            AutoSpawnEnemy(EnemyType.KamikazeBuzzer, 1.0f, 0.7f);

            // These are Enemy03 packs of one each, 13 in all. Their first arguments run from 10 to
            // 90, inside the 0 to 90 span of PointCountTotal.
            AddEnemyPack(10, EnemyType.Enemy03, 1);
            AddEnemyPack(20, EnemyType.Enemy03, 1);
            AddEnemyPack(30, EnemyType.Enemy03, 1);
            AddEnemyPack(35, EnemyType.Enemy03, 1);
            AddEnemyPack(40, EnemyType.Enemy03, 1);
            AddEnemyPack(50, EnemyType.Enemy03, 1);
            AddEnemyPack(55, EnemyType.Enemy03, 1);
            AddEnemyPack(60, EnemyType.Enemy03, 1);
            AddEnemyPack(70, EnemyType.Enemy03, 1);
            AddEnemyPack(75, EnemyType.Enemy03, 1);
            AddEnemyPack(80, EnemyType.Enemy03, 1);
            AddEnemyPack(85, EnemyType.Enemy03, 1);
            AddEnemyPack(90, EnemyType.Enemy03, 1);

            AddEnemyPack(50, EnemyType.Enemy02, 1);
            AddEnemyPack(75, EnemyType.Enemy02, 1);

            // Enemy08 packs grow from 1 to 4, totalling 1+1+2+2+4 = 10. Enemy02 adds two more
            // entries and Enemy10 one.
            AddEnemyPack(0, EnemyType.Enemy08, 1);
            AddEnemyPack(20, EnemyType.Enemy08, 1);
            AddEnemyPack(35, EnemyType.Enemy08, 2);
            AddEnemyPack(50, EnemyType.Enemy08, 2);
            AddEnemyPack(80, EnemyType.Enemy08, 4);

            AddEnemyPack(65, EnemyType.Enemy10, 1);
        }
    }
}
