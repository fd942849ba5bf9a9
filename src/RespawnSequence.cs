using UnityEngine;
using System.Collections;

namespace Oblerio
{
	/// <summary>
	/// The scene's respawn: the body is out for the timeout, its weapons off, then back at a
	/// spawn point with full health, and the other players are told where it is.
	/// </summary>
	public class RespawnSequence : MonoBehaviour
	{
		Coroutine running;

		public static void Exec(LocalPlayer player, float timeout)
		{
			var sequence = FindObjectOfType<RespawnSequence>();
			// A new respawn, such as a reboot, takes the place of the one under way.
			if (sequence.running != null)
				sequence.StopCoroutine(sequence.running);
			sequence.running = sequence.StartCoroutine(sequence.respawn(player, timeout));
		}

		IEnumerator respawn(LocalPlayer player, float timeout)
		{
			player.Shoot.enabled = false;
			yield return new WaitForSeconds(timeout);

			var spawn = FindObjectOfType<PlayerSpawnManager>();
			if (spawn != null)
				spawn.Respawn(player.transform);
			player.Health.Health = player.Health.MaxHealth;
			player.Shoot.enabled = true;

			var writer = player.net.InitWriter(NetworkMessageType.PlayerRespawn);
			writer.Write(player.transform.position);
			player.net.SendReliable(writer);
		}
	}
}
