/*
 * Runs a level in which peers find each other by broadcast discovery and play together. Awake
 * gives the scene's Player a LocalPlayer component, and Start opens the transport, starts
 * discovery and registers the PlayerSpawn handler. Each peer broadcasts its uid and start time
 * under the level index as key. It connects to any peer whose broadcast arrives from an address
 * not yet connected. PlayerSpawn creates a RemotePlayer and triggers server election, and a
 * disconnect removes that player, re-elects if the server left and hands its owned objects on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;


namespace Oblerio
{
    public class SingleLevelNetworkManager : NetworkManager
    {
        public GameObject RemotePlayerPrefab;

        public event Action<RemotePlayer> OnPlayerConnected;
        public event Action<RemotePlayer> OnPlayerDisconnected;

        public Dictionary<int, RemotePlayer> RemotePlayers = new Dictionary<int, RemotePlayer>();

        private TpsNetworkWriter writer = new TpsNetworkWriter();

        void Awake()
        {
            Player player = GameObject.FindObjectOfType<Player>();
            // Added in Awake so that Start methods looking up LocalPlayer, such as those in
            // NetworkScores and WinCanvas, find it.
            player.gameObject.AddComponent<LocalPlayer>();
        }

        void Start()
        {
            Init();

            StartCoroutine(StartBroadcast());

            AddMessageHandler(NetworkMessageType.PlayerSpawn, OnPlayerSpawn);
        }

        void OnApplicationPause(bool paused)
        {
            // Pause events that arrive before Start has run Init are ignored.
            if (!Inited) return;
            if (paused)
            {
                StopBroadcast();
            }
            else
            {
                StartCoroutine(StartBroadcast());
            }
        }

        IEnumerator StartBroadcast()
        {
            // The level index is the discovery key, so only peers on the same level hear each
            // other.
            ListenBroadcast(Application.loadedLevel);

            yield return null; //ListenBroadcast дожидается вызова StartBroadcast

            TpsNetworkWriter broadcast_writer = new TpsNetworkWriter();
            // Payload is the NetUid as an Int32 followed by the start time as an Int64, the order
            // OnBroadcastMessage reads them.
            broadcast_writer.Write(uid);
            broadcast_writer.Write(StartTime);
            StartBroadcast(broadcast_writer.AsArray(), Application.loadedLevel, 5000);
        }

        protected override void OnBroadcastMessage(string ip, int port, byte[] message)
        {
            //читаем полученный broadcast пакет
            TpsNetworkReader reader = new TpsNetworkReader(message);
            NetUid uid = reader.ReadNetUid();
            long start_time = reader.ReadInt64();

            //проверяем: не мой ли это пакет. для этого сравниваем с параметрами моего хоста
            if (uid.Equals(this.uid)) //если мой пакет
            {  
                if (StartTime > start_time)  //меня запустили после того как Я ПОСЛАЛ этот broadcast
                {
                    //Перезапускаем уровень полностью сбрасывая сетевое состояние
                    Disconnect();
                    Application.LoadLevel(Application.loadedLevelName);
                }
                // A packet carrying this peer's own uid, including its own echo, never leads to a
                // connection attempt.
                return;
            }

            // Once an address is connected, further broadcasts from it are ignored.
            if (connections_by_ip.ContainsKey(ip)) return;

            //Пытаемся подключиться, если ещё нет подключения с переданным ip и портом
            Debug.Log("Try to connect: " + ip + "(uid: " + uid.Value + " started: " + start_time + ")");
            Debug.Log("this.start_time: " + StartTime);
            Connect(ip, port);
        }

        protected override void OnDisconnected(NetworkConnection cn)
        {
            Debug.Log("OnDisconnected: " + cn.Address);
            LogUI.Write("Disconnect: " + cn.Address + " " + cn.device + (cn.is_server ? "(server)" : string.Empty));

            // Connections that never sent PlayerSpawn have no RemotePlayer, so they skip both
            // re-election and object hand-off.
            if (!RemotePlayers.ContainsKey(cn.ID)) return;

            RemotePlayer remote = RemotePlayers[cn.ID];
            RemotePlayers.Remove(cn.ID);
            Destroy(remote.gameObject);

            // The connection is already out of connections_by_id, so the election runs among the
            // remaining peers.
            if (cn.is_server)
            {
                SelectNewServer();
            }
            
            // Runs after any election so objects go to the current server_connection; when the
            // local peer is server, that is null and the objects stay local.
            DelagateOwnedObjects(cn, server_connection);

            if (OnPlayerDisconnected != null) OnPlayerDisconnected(remote);
        }

        void OnPlayerSpawn(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
        {
            // PlayerSpawn layout after the type byte is a uid as Int32, the start time as Int64,
            // the device as a string, and the position as a Vector3.
            NetUid uid = reader.ReadNetUid();
            cn.start_time = reader.ReadInt64();
            cn.device = reader.ReadString();
            Vector3 remote_pos = reader.ReadVector3();

            Debug.Log("remote_pos");
            Debug.Log(remote_pos);

            GameObject remote_player_object = (GameObject)Instantiate(RemotePlayerPrefab, remote_pos, Quaternion.identity);
            RemotePlayer remote_player = remote_player_object.GetComponent<RemotePlayer>();
            remote_player.Connection = cn;
            remote_player.uid = uid;

            cn.AddOwnedObject(remote_player.net);

            RemotePlayers.Add(cn.ID, remote_player);

            if (OnPlayerConnected != null) OnPlayerConnected(remote_player);

            Debug.Log("OnPlayerSpawn: " + cn.Address + " " + cn.device + (cn.is_server ? " (server) " : " (client) ") + " uid:" + uid.Value + " start_time:" + cn.start_time + " " + StartTime + " " + (cn.start_time < StartTime));
            HudLogCanvas.Write("Connected: " + cn.device);

            // Re-elects after start_time is stored, so the new peer's start time takes part.
            SelectNewServer();
        }

    }
}
