/*
 * Sets a point total of 140 and schedules no packs. InitLevel only starts a single Enemy03
 * auto-spawn.
 */
using UnityEngine;

namespace Oblerio
{
    public class Survive01Level10 : Survive01Level
    {
        public override int PointCountTotal
        {
            get
            {
                return 140;
            }
        }

        protected override void InitLevel()
        {
            AutoSpawnEnemy(EnemyType.Enemy03, 1.0f, 0.5f);
        }
    }
}
