/*
 * Starts with its canvas hidden. Once the player camera spawns, it attaches itself to the camera's
 * direction transform, DistanceToCamera units straight ahead with no local rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Oblerio {
public class TournamentCanvas : MonoBehaviour {
	[HideInInspector]
	public Canvas canvas;

	public GameObject RedTeamMessageBox;
	public GameObject BlueTeamMessageBox;
	public GameObject SpecTeamMessageBox;
	public float DistanceToCamera = 20;

	void Start () {
		canvas = GetComponent<Canvas>();
		canvas.enabled = false;
		FindObjectOfType<CameraSpawn>().OnSpawn(OnCameraSpawn);
	}

	void OnCameraSpawn (PlayerCamera cam) {
		// Passing false keeps local values, so the position and rotation set next are relative to
		// the camera direction.
		transform.SetParent (cam.Direction, false);
		transform.localPosition = new Vector3(0, 0, DistanceToCamera);
		transform.localRotation = Quaternion.identity;
	}
}

} // namespace
