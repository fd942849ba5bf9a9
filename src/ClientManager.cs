/*
 * Stays alive across scene loads and registers handlers on the connection for the online client
 * count, the online player count and multiplayer invites. It stores the counts in static fields
 * and forwards every received value to static callbacks. It also reports scene changes to the
 * server: LoadScene when the game starts changing scene, and SceneLoaded with the new scene name
 * after loading. Both messages are sent only while connected, and one writer is reused for them.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Oblerio {
public class ClientManager : MonoBehaviour {
	public ClientConnection Connection;

	/// <summary>
	/// These hold the last value the server sent; nothing here resets them on disconnect.
	/// </summary>
	public static int OnlineClientsCount;
	public static int OnlinePlayersCount;

	public static Action<int> OnlineClientsCountChanged;
	public static Action<int> OnlinePlayersCountChanged;

	public static Action<int, byte, long> OnInviteToMultiplayer;

	NetworkWriter writer = new NetworkWriter();

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each message type can be registered on a
	/// connection only once.
	/// </summary>
	void Awake () {
		DontDestroyOnLoad(gameObject);

		Game.OnChangeScene += Game_OnChangeScene;

		// Add custom server handlers
		Connection.MessageHandlers.Add(NetworkMessageType.OnlineClientsCount, OnOnlineClientsCount);
		Connection.MessageHandlers.Add(NetworkMessageType.OnlinePlayersCount, OnOnlinePlayersCount);
		Connection.MessageHandlers.Add(NetworkMessageType.InviteToMultiplayer, OnShowInviteToMultiplayer);
	}

	void OnOnlineClientsCount (NetworkReader reader, int channel_id, byte[] data) {
		int count = reader.ReadInt32();
		OnlineClientsCount = count;
		if (OnlineClientsCountChanged != null) {
			OnlineClientsCountChanged(count);
		}
		Debug.Log("OnlineClientsCount: " + count);
	}

	void OnOnlinePlayersCount (NetworkReader reader, int channel_id, byte[] data) {
		int count = reader.ReadInt32();
		OnlinePlayersCount = count;
		if (OnlinePlayersCountChanged != null) {
			OnlinePlayersCountChanged(count);
		}
		Debug.Log("OnlinePlayersCount: " + count);
	}

	/// <summary>
	/// The payload is read in order as an Int32 inviter id, a byte state and an Int64 room id.
	/// </summary>
	void OnShowInviteToMultiplayer (NetworkReader reader, int channel_id, byte[] data) {
		int inviter_id = reader.ReadInt32();
		byte state = reader.ReadByte();
		long room_id = reader.ReadInt64();

		if (OnInviteToMultiplayer != null) {
			OnInviteToMultiplayer (inviter_id, state, room_id);
		}
		Debug.Log("OnInviteToMultiplayer: " + inviter_id);
	}

	/// <summary>
	/// Unity calls this after a scene has loaded.
	/// </summary>
	void OnLevelWasLoaded() {
		if (Connection.IsConnected) {
			// SeekZero rewinds the shared writer, so each message starts with its type rather than
			// appending to the previous one.
			writer.SeekZero();
			writer.Write(NetworkMessageType.SceneLoaded);
			writer.Write(SceneManager.GetActiveScene().name);
			Connection.Server.Send (Connection.Socket.ReliableChannelID, writer.AsArray());
		}
	}

	void Game_OnChangeScene () {
		if (Connection.IsConnected) {
			writer.SeekZero();
			writer.Write(NetworkMessageType.LoadScene);
			Connection.Server.Send (Connection.Socket.ReliableChannelID, writer.AsArray());
		}
	}
}

} // namespace
