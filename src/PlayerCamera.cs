using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// The player's camera rig: the head that views, and the aim point that shots go to.
	/// </summary>
	public class PlayerCamera : MonoBehaviour
	{
		/// <summary>
		/// The head (view) transform.
		/// </summary>
		public Transform Direction;

		/// <summary>
		/// Shown while the weapons have ammo.
		/// </summary>
		public Transform Aim;

		/// <summary>
		/// Movement is relative to where the head looks.
		/// </summary>
		public Transform CameraDirection
		{
			get { return Direction; }
		}
	}
}
