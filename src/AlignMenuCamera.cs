using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// While enabled, keeps the menu camera at this menu's position and rotation, so the menu is in front of it.
	/// </summary>
	public class AlignMenuCamera : MonoBehaviour
	{
		[HideInInspector]
		public CameraSpawn CameraSpawn;

		void Update()
		{
			CameraSpawn.OnSpawn(align);
		}

		void align(PlayerCamera cam)
		{
			cam.transform.position = transform.position;
			cam.transform.rotation = transform.rotation;
		}
	}
}
