/*
 * Spawns one PrefabName enemy whenever the session's picked-point count equals an entry of
 * SpawnAtPoints. It checks once on Start and again after each point pickup.
 */
using UnityEngine;

namespace Oblerio
{
    public class Survive01SpecialEnemySpawner : Survive01EnemySpawner
    {
        public string PrefabName;
        public int[] SpawnAtPoints;

        protected override void Start()
        {
            base.Start();

            session.OnPointPickuped += Session_OnPointPickuped;

            // Checking once right away covers an entry equal to the count at start, such as 0.
            Session_OnPointPickuped();
        }

        void Session_OnPointPickuped()
        {
            // Duplicate entries spawn once per matching entry.
            foreach (var point in SpawnAtPoints)
            {
                if (point == session.PointCountPickuped)
                {
                    spawn_one(PrefabName);
                }
            }
        }
    }
}
