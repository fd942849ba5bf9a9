using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// On a remote body: while enabled, the player's camera watches from this body.
	/// </summary>
	public class AlignSpectatorCamera : MonoBehaviour
	{
		PlayerCamera camera;

		void Awake()
		{
			CameraSpawn.OnCameraSpawn((cam) => camera = cam);
		}

		void Update()
		{
			camera.transform.position = transform.position;
			camera.transform.rotation = transform.rotation;
		}
	}
}
