using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Build settings: the version and the layers that shots hit.
	/// </summary>
	public class GameConfig
	{
		public static GameConfig Data = new GameConfig ();

		public string Version = "1.0";
		public LayerMask ShootLayerMask = -1;
	}
}
