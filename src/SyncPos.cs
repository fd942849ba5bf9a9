/*
 * Holds one serialized float, and its FixedUpdate body is empty.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	public class SyncPos : NetworkBehaviour
	{
		[SerializeField]
		float Field;

		void FixedUpdate ()
		{
		}	
	}
}
