using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Places a body on the spawn point that GetSpawnPoint picks; no point means no move.
	/// </summary>
	public class PlayerSpawnManager : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual Transform GetSpawnPoint()
		{
			return null;
		}

		public void Respawn(Transform body)
		{
			var point = GetSpawnPoint();
			if (point == null)
				return;

			body.position = point.position;
			body.rotation = point.rotation;
		}
	}
}
