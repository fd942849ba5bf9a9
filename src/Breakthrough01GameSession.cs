/*
 * Mission session subtype that holds the pool name used to spawn point pickups.
 */
using UnityEngine;

namespace Oblerio
{
    public class BreakThrough01GameSession : MissionGameSession
    {
        [HideInInspector]
        public string PointPickupPrefabName = "PointPickup";
        
        public BreakThrough01GameSession() {}
    }
}
