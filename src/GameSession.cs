using System.Collections;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// The scene's rules for the local player: a death leaves the death effect and brings the body back
	/// through the scene's RespawnSequence with AmmoCount rounds; Complete runs the scene's CompleteSequence.
	/// </summary>
	public class GameSession : NetworkComponent
	{
		public string PlayerDeathPrefabName = "PlayerDeath";
		public float RespawnTimeout = 3f;
		public float RebootTimeout = 3f;
		public int AmmoCount = 100;

		[HideInInspector]
		public LocalPlayer player;

		[HideInInspector]
		public Coroutine DieAndRespawnCoroutine;

		protected override void Awake()
		{
			base.Awake();
			FindObjectOfType<PlayerBodySpawn>().OnSpawn(OnPlayerSpawn);
		}

		void OnPlayerSpawn(Player body)
		{
			player = (LocalPlayer)body;
			player.Health.OnDead += (source_id) => OnPlayerDead(player, source_id);
		}

		protected virtual void OnPlayerDead(LocalPlayer player, int source_id)
		{
			DieAndRespawnCoroutine = StartCoroutine(die_and_respawn(player));
		}

		IEnumerator die_and_respawn(LocalPlayer player)
		{
			InstantiatePlayerDeathPrefab(player.transform.position + Vector3.up, player.transform.rotation);
			player.Shoot.SetAmmo(AmmoCount);
			RespawnSequence.Exec(player, RespawnTimeout);
			yield return new WaitForSeconds(RespawnTimeout);
			DieAndRespawnCoroutine = null;
		}

		public void Complete()
		{
			CompleteSequence.Exec();
		}

		public void InstantiatePlayerDeathPrefab(Vector3 pos, Quaternion rot)
		{
			PoolManager.Pool(PlayerDeathPrefabName, pos, rot);
		}
	}
}
