using UnityEngine;

namespace Oblerio {

/// <summary>
/// Marks a spawn location for one team.
/// </summary>
public class TeamSpawnPoint : MonoBehaviour {
	/// Team spawn point for this team
	public RoomObjectID TeamID;
}

} // namespace
