using System.Collections;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Shows the marker object for a moment when the body is hit.
	/// </summary>
	public class PlayerHitMarker : MonoBehaviour
	{
		public GameObject Marker;
		public float ShowTime = 0.2f;

		public void Hit()
		{
			StartCoroutine(show());
		}

		IEnumerator show()
		{
			Marker.SetActive(true);
			yield return new WaitForSeconds(ShowTime);
			Marker.SetActive(false);
		}
	}
}
