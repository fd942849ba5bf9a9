/*
 * Each frame, reads movement input, drives the Animator "speed" parameter from it, and eases the
 * object's rotation toward that input as seen from CameraDirection.
 */
using UnityEngine;

namespace Oblerio
{
	public class Player03 : MonoBehaviour {

		private Animator anim;
		public Transform CameraDirection;

		public Player03 ()
		{
		}

		void Start ()
		{
			anim = GetComponent<Animator> ();
		}

		void Update ()
		{
			Vector3 moveInputDirection = new Vector3 (Input.GetAxis ("Horizontal"), 0, Input.GetAxis("Vertical"));

			// Clamps diagonal input: (1,0,1) has sqrMagnitude 2 and becomes length 1, so speed
			// stays within 0 to 1.
			if (moveInputDirection.sqrMagnitude  > 1)
				moveInputDirection.Normalize ();

			anim.SetFloat ("speed", moveInputDirection.sqrMagnitude);

			// TransformVector also applies CameraDirection's scale, but only the direction matters
			// for LookRotation.
			Vector3 moveDirection = CameraDirection.TransformVector (moveInputDirection);

			// поворот в направлении движения
			if (moveDirection.sqrMagnitude > 0f)
				transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation(moveDirection), Time.deltaTime * 1f);
		}
	}
}
