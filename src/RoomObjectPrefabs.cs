/*
 * Maps each room object type to its prefab resource name; None maps to null.
 */
using System.Collections.Generic;

namespace Oblerio {
	public static class RoomObjectPrefabs {
		public static readonly Dictionary<RoomObjectType, string> ALL;
		static RoomObjectPrefabs () {
			ALL = new Dictionary<RoomObjectType, string> ();
			ALL.Add (RoomObjectType.None, null);
			ALL.Add (RoomObjectType.Ammo, "NetworkAmmoPickup");
			ALL.Add (RoomObjectType.Point, "PointPickup");
		}
	}
}
