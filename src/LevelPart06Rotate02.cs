/*
 * Holds its object at the world rotation captured in Start, undoing any parent rotation every
 * frame.
 */
using UnityEngine;

namespace Oblerio
{
	public class LevelPart06Rotate02 : MonoBehaviour
	{
		Quaternion init_rot;

		void Start()
		{
			init_rot = transform.rotation;
		}

		void Update()
		{
			transform.rotation = init_rot;
		}
	}
}
