using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// A room whose points are collected: PointCountCollected of PointCountTotal.
	/// </summary>
	public class CollectRoomBase : MonoBehaviour
	{
		[HideInInspector]
		public int PointCountCollected;
		[HideInInspector]
		public int PointCountTotal;

		protected void OnPointPickup(BasePickup pickup)
		{
			pickup.OnPickuped -= OnPointPickup;
			PointCountCollected++;
		}
	}
}
