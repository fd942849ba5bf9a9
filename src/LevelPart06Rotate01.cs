/*
 * Spins its object around the local Z axis by Speed degrees per second.
 */
using UnityEngine;

namespace Oblerio
{
	public class LevelPart06Rotate01 : MonoBehaviour
	{
		[SerializeField]								// закрытый но видим в инспекторе
		private float	Speed = 5f;
			
		void Update()
		{
			transform.Rotate(new Vector3(0f, 0f, Time.deltaTime * Speed));
		}
	}
}
