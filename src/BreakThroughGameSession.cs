/*
 * Game session that supplies the prefab rooms spawn as point pickups.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class BreakThroughGameSession : GameSession
    {
        public GameObject PointPickupPrefab;
    }
}
