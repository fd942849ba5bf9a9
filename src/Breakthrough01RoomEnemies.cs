/*
 * Declares a room-enemies subtype for this mission that adds no behaviour.
 */
using UnityEngine;

namespace Oblerio
{
    public class BreakThrough01RoomEnemies : RoomEnemies
    {
        public BreakThrough01RoomEnemies() {}

        // Use this for initialization
        void Start ()
        {
        
        }
    }
}
