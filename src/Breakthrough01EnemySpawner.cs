/*
 * Declares an enemy spawner subtype for this mission with no behaviour of its own.
 */
using UnityEngine;

namespace Oblerio
{
    public class BreakThrough01EnemySpawner : EnemySpawner {
        public BreakThrough01EnemySpawner() { }
    }
}
