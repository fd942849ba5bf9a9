using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {
/// Sync rigidbody movement
[DisallowMultipleComponent]
public class NetworkPhysicsBox : NetworkComponent {
	/// Sync interval in seconds
	public float SyncInterval = 0.1f;

	/// Remote object current lerping rate
	public float RemoteLerpRate = 15f;

	/// <summary>
	/// Last state received from the network, set through SetRemoteState.
	/// </summary>
	Vector3 remote_position = Vector3.zero;
	Vector3 remote_rotation = Vector3.zero;
	Vector3 SmoothDampVelocity = Vector3.zero;
	bool is_moving = false;
	Rigidbody rigidbody;
	float broadcast_pos_timeout;

	/// <summary>
	/// Stores the target position and rotation of a remote box.
	/// </summary>
	public void SetRemoteState (Vector3 pos, Vector3 rot) {
		remote_position = pos;
		remote_rotation = rot;
	}
}

} // namespace
