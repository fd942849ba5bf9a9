/*
 * Extends the game session for networked play. It handles remote deaths and win, fail and
 * scene-load messages, and tells the others when the local player dies. A win or fail starts
 * Reboot and raises OnMatchResult with the text and the outcome. A LoadScene message reloads the
 * current scene when it carries an empty name and otherwise changes to the named scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {

public class MultiplayerGameSession : GameSession {

	protected PlayersManager Players;

	public event Action<string,bool> OnMatchResult;

	protected override void Awake () {
		base.Awake ();
		Players = GetComponent<PlayersManager>();
	}

	protected virtual void Start () {
		net.AddMessageHandler (NetworkMessageType.PlayerDead, new MessageHandler(OnRemotePlayerDead));
		net.AddMessageHandler (NetworkMessageType.GameSessionWin, new MessageHandler(OnWinMessage));
		net.AddMessageHandler (NetworkMessageType.GameSessionFail, new MessageHandler(OnFailMessage));
		net.AddMessageHandler (NetworkMessageType.LoadScene, new MessageHandler(OnLoadScene));
	}

	protected override void OnPlayerDead (LocalPlayer player, int source_id) {
		base.OnPlayerDead (player, source_id);

		NetworkWriter writer = net.InitWriter (NetworkMessageType.PlayerDead);
		writer.Write (net.manager.Connection.ClientID);
		// The position sent is one unit above the player, and receivers spawn the death effect at
		// that point.
		writer.Write (player.transform.position + Vector3.up);
		net.SendReliable (writer);
	}

	/// <summary>
	/// Reads an Int32 client id and a Vector3; ids not found in Players are ignored.
	/// </summary>
	protected virtual void OnRemotePlayerDead (PlayerInfo pi, NetworkMessageType type, NetworkReader reader) {
		int id = reader.ReadInt32();
		Vector3 position = reader.ReadVector3();
		if (Players.Players.ContainsKey (id)) {
			PlayerInfo player = Players.Players[id];
			player.PlayerBody.gameObject.SetActive (false);

			InstantiatePlayerDeathPrefab (position, Quaternion.identity);
		}
	}

	protected virtual void OnWinMessage (PlayerInfo pi, NetworkMessageType type, NetworkReader reader) {
		StartCoroutine (Reboot ());
		OnMatchResultExec("YOU WIN!!!", true);
	}

	protected virtual void OnFailMessage (PlayerInfo pi, NetworkMessageType type, NetworkReader reader) {
		StartCoroutine (Reboot ());
		OnMatchResultExec("YOU FAIL", false);
	}

	protected virtual void OnMatchResultExec(string msg, bool win ) {
		if (OnMatchResult != null)
			OnMatchResult(msg, win );
	}

	protected virtual void OnLoadScene (PlayerInfo pi, NetworkMessageType type, NetworkReader reader) {
		string name = reader.ReadString ();
		if (string.IsNullOrEmpty (name)) {
			Game.ReloadScene ();
		}
		else {
			Game.ChangeScene (name);
		}
	}

	/// <summary>
	/// A running die-and-respawn coroutine is stopped; when none is running, the local death effect
	/// is spawned here instead.
	/// </summary>
	protected virtual IEnumerator Reboot () {
		LocalPlayer local_payer = FindObjectOfType<LocalPlayer>();
		RespawnSequence.Exec (local_payer, RebootTimeout);
		if (DieAndRespawnCoroutine != null) {
			StopCoroutine (DieAndRespawnCoroutine);
			DieAndRespawnCoroutine = null;
		}
		else {
			InstantiatePlayerDeathPrefab (local_payer.transform.position, Quaternion.identity);
		}

		var wait = new WaitForSeconds (0.1f);
		foreach (KeyValuePair<int, PlayerInfo> remote in Players.Players) {
			remote.Value.PlayerBody.gameObject.SetActive(false);
			InstantiatePlayerDeathPrefab (remote.Value.PlayerBody.transform.position, Quaternion.identity);
			// Remote players vanish 0.1 seconds apart, so with five of them the last goes about
			// 0.4 seconds after the first.
			yield return wait;
		}
	}
}

} // namespace
