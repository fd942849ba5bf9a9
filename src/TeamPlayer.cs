/*
 * Team membership and the body renderers that team colouring retextures.
 */
using UnityEngine;

namespace Oblerio {
	public class TeamPlayer : NetworkComponent {
		public Renderer[] BodyRenders;
		[HideInInspector]
		public RoomObjectID TeamID;
	}
}
