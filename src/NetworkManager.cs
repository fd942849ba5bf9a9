/*
 * Base peer built on Unity's low-level NetworkTransport, combining discovery, connection tracking
 * and message dispatch. A subclass calls Init to open one host with a reliable and an unreliable
 * channel. Update then drains every pending transport event each frame and routes it to the
 * broadcast, connect, data or disconnect handler. Connections live in two maps, one by transport
 * ID and one by remote address, which the connect and disconnect handlers keep in step. Incoming
 * data is dispatched by its leading type byte to manager handlers, then to per-object handlers
 * selected by a uid, then to OnData, and SelectNewServer elects the peer with the earliest start
 * time as server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using System;

namespace Oblerio
{
    public abstract class NetworkManager : MonoBehaviour
    {
        //константы
        protected int socketPort = 8888;   //UDP порт на котором будем искать игры
        /// <summary>
        /// Sent with every broadcast and set as the listening credential, so peers with a different
        /// value neither hear nor are heard.
        /// </summary>
        private const int network_version = 3;   //версия сетевой игры, чтобы случайно не пытались подключиться из старых версий клиента
        private const int broadcast_message_size = 1024; //рамер буфера в байтах: для отправки сообщения
        private const int receive_message_size = 1024; //рамер буфера в байтах: для получения всех остальных сообщений

        /// <summary>
        /// Created fresh in Init and written into discovery broadcasts; the subclass compares
        /// incoming uids with it to recognise its own packets.
        /// </summary>
        protected NetUid uid;  //уникальный индефикатор игрока, для связи объектов сцены с сообщениями

        //переменные для сетевого взаимодействия
        protected int reliable_channel_id;  //транспортный канал для надёжного доставления сообщений (TCP like)
        protected int unreliable_channel_id; //транспортный канал для быстрого доставления сообщений (UDP like)
        /// <summary>
        /// Every receive, send, connect and disconnect call goes through this host; Disconnect()
        /// removes it.
        /// </summary>
        protected int socketId;  //Идентификатор хоста: сначала раздатчика игр, потом игровой сессии

        private bool inited;  //состояние: иницилизировано или нет

        private bool broadcasting;   //состояние: ведёт ли хост раздачу игр (broadcast)

        /// <summary>
        /// Reused for every broadcast, so its contents are replaced when the next broadcast
        /// arrives.
        /// </summary>
        private byte[] broadcast_message_buffer = new byte[broadcast_message_size]; //буфер для получения broadcast сообщения
        /// <summary>
        /// Shared by every event in Update; a DataEvent reader wraps this same array, so handlers
        /// must finish reading before the next ReceiveFromHost call.
        /// </summary>
        private byte[] receive_message_buffer = new byte[receive_message_size]; //буфер для получения обычных сообщений

        /// <summary>
        /// Set when the component is created; a smaller value means the peer started earlier and
        /// wins the election in SelectNewServer.
        /// </summary>
        private long start_time = DateTime.Now.Ticks;  //время запуска программы в тиках

        /// <summary>
        /// Keyed by remote address: OnConnectEvent uses it to refuse a second connection from an
        /// address, and the subclass skips discovery packets from addresses already in it.
        /// </summary>
        protected Dictionary<string, NetworkConnection> connections_by_ip = new Dictionary<string, NetworkConnection>();
        /// <summary>
        /// Keyed by transport connection ID, this map is what data dispatch, group sends and server
        /// election treat as the set of connected peers.
        /// </summary>
        protected Dictionary<int, NetworkConnection> connections_by_id = new Dictionary<int, NetworkConnection>();

        /// <summary>
        /// Checked before per-object handlers, so a type registered here always takes precedence.
        /// </summary>
        protected NetworkMessageHandlers message_handlers = new NetworkMessageHandlers(); //делегаты обработчиков сетевых сообщения

        /// <summary>
        /// The remote peer elected as server; null when the local peer holds the role.
        /// </summary>
        protected NetworkConnection server_connection;

        //public
        public event Action<NetworkManager, NetworkConnection> OnConnection;

        public long StartTime { get { return start_time; } }
        public bool Inited { get { return inited; } }
        public bool Broadcasting { get { return broadcasting; } }

        //Overrides
        protected virtual void OnUpdate() { }
        protected virtual void OnConnected(NetworkConnection cn) { }
        protected virtual void OnDisconnected(NetworkConnection cn) { }
        protected virtual void OnData(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) { }

        //Network lib

        protected virtual void Init()
        {
            NetworkTransport.Init(); //иницилизируем Unity сетевой транслятор

            ConnectionConfig config = new ConnectionConfig();  //конфигурация хоста
            // Channel IDs follow the order in which channels are added, so every peer running this
            // Init gets the same reliable and unreliable IDs.
            reliable_channel_id = config.AddChannel(QosType.Reliable);  //добавляем надёжный канал доставки сообщений (TCP like)
            unreliable_channel_id = config.AddChannel(QosType.Unreliable); //добавляем канал быстрой доставки сообщений (UDP like)

            HostTopology topology = new HostTopology(config, 10);  //создаём хост со структурой конфигурации config и максимумом из 10 клиентов

            socketId = NetworkTransport.AddHost(topology, socketPort); //привязываем хост к порту

            uid = new NetUid();

            // Registered here so subclasses can add their own handlers after Init; because
            // AddMessageHandler keeps the first handler for a type, these two cannot be replaced
            // later.
            AddMessageHandler(NetworkMessageType.ServerOn, OnServerOn);
            AddMessageHandler(NetworkMessageType.ServerOff, OnServerOff);

            inited = true; //помечаем, что объект иницилизирован
        }

        /// <summary>
        /// Also runs when the subclass reloads the level, so each reload starts from a shut-down
        /// transport and a fresh Init.
        /// </summary>
        void OnDestroy()
        {
            StopBroadcast();
            NetworkTransport.Shutdown(); //закрываем сетевой транслятор
        }

        void Update()   //вызывается на каждом кадре - слушаем всё, что приходит по сети
        {
            // Subclass per-frame work runs before this frame's network events are handled.
            OnUpdate();

            int recConnectionId;  //инфо: от какого удалённого хоста пришло сообщение
            int recChannelId; //инфо: по какому с каналу пришло сообщение
            int recSize; //инфо: сколько байт сообщения пришло в буфер
            byte error;  //код ошибки, если она произошла

            NetworkEventType recEvent;  //тип сообщения. Если NetworkEventType.Nothing сообщений нет
            // Loops until ReceiveFromHost reports Nothing, so every event queued since the last
            // frame is handled within this frame.
            do  //выбираем кто как пришло
            {
                recEvent = NetworkTransport.ReceiveFromHost(socketId, out recConnectionId, out recChannelId, receive_message_buffer, receive_message_size, out recSize, out error);
                // Any other event type, including Nothing, falls through without a handler.
                switch (recEvent)
                {
                    case NetworkEventType.BroadcastEvent: OnBroadcastEvent(recConnectionId, recChannelId, receive_message_buffer, receive_message_size, recSize, error); break;
                    case NetworkEventType.ConnectEvent: OnConnectEvent(recConnectionId, recChannelId, receive_message_buffer, receive_message_size, recSize, error); break;
                    case NetworkEventType.DataEvent: OnDataEvent(recConnectionId, recChannelId, receive_message_buffer, receive_message_size, recSize, error); break;
                    case NetworkEventType.DisconnectEvent: OnDisconnectEvent(recConnectionId, recChannelId, receive_message_buffer, receive_message_size, recSize, error); break;
                }
            } while (recEvent != NetworkEventType.Nothing);
        }

        //обработка broadcast сообщения
        protected virtual void OnBroadcastEvent(int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error)
        {
            string senderAddr;
            int senderPort;
            byte infoError;
            // The broadcast payload is not in recBuffer; it is fetched separately into
            // broadcast_message_buffer, along with the sender's address and port.
            NetworkTransport.GetBroadcastConnectionInfo(socketId, out senderAddr, out senderPort, out infoError);
            byte messageError;
            int recSize;
            NetworkTransport.GetBroadcastConnectionMessage(socketId, broadcast_message_buffer, broadcast_message_size, out recSize, out messageError);
            OnBroadcastMessage(senderAddr, senderPort, broadcast_message_buffer);
        }

        //Обработка broadcast сообщения
        protected virtual void OnBroadcastMessage(string senderAddr, int senderPort, byte[] message)
        {
            Debug.Log("OnBroadcastMessage: " + senderAddr + ":" + senderPort + " - " + Bytes.BytesToString(broadcast_message_buffer));
        }

        //псылка broadcast сообщений
        protected virtual byte StartBroadcast(byte[] data, int key, int timeout)
        {
            // A call while discovery is already running returns 0 without restarting it.
            if (broadcasting)
            {
                return 0;
            }

            byte error;
            // Broadcasts to socketPort, using key, network_version and a fixed subversion as
            // credentials that a listener must match through ListenBroadcast.
            bool succeed = NetworkTransport.StartBroadcastDiscovery(socketId, socketPort, key, network_version, 3, data, data.Length, timeout, out error);
            // The flag turns true only on success, so a failed start can simply be retried.
            broadcasting = succeed;
            return error;
        }

        //остановка отправки broadcast сообщений
        protected virtual void StopBroadcast()
        {
            // Clearing the flag first lets StartBroadcast run again after a pause.
            broadcasting = false;
            NetworkTransport.StopBroadcastDiscovery();
        }

        //прослушка broadcast сообщений
        protected virtual byte ListenBroadcast(int key)
        {
            byte error;
            // Only broadcasts whose key, version and subversion all match reach this host; the
            // subclass passes the level index as the key.
            NetworkTransport.SetBroadcastCredentials(socketId, key, network_version, 3, out error);
            return error;
        }

        //обработчик сетевых сообщений типа NetworkEventType.ConnectEvent
        protected virtual void OnConnectEvent(int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error)
        {
            string address;
            int port;
            NetworkID network;
            NodeID node;
            byte infoError;
            // Resolves the connection ID to a remote address and port, then hands off to the
            // overload that does the bookkeeping.
            NetworkTransport.GetConnectionInfo(socketId, recConnectionId, out address, out port, out network, out node, out infoError);
            OnConnectEvent(recConnectionId, recChannelId, address, port, network, node, error);
        }

        protected virtual void OnConnectEvent(int recConnectionId, int recChannelId, string address, int port, NetworkID network, NodeID node, byte error)
        {
            Debug.Log("OnConnectEvent: " + address);
            // One connection per address: a second connection from the same address is closed at
            // once and never enters either map, so neither OnConnected nor OnConnection fires for
            // it.
            if (connections_by_ip.ContainsKey(address))
            {
                Debug.Log("Connection dublicate: " + address);
                Disconnect(recConnectionId);
                return;
            }

            NetworkConnection connection = new NetworkConnection();
            connection.ID = recConnectionId;
            connection.Address = address;
            connection.Port = port;
            connection.manager = this;

            // Both maps gain the entry together so the disconnect handler can find it by ID and
            // then by address.
            connections_by_id.Add(recConnectionId, connection);
            connections_by_ip.Add(address, connection);

            // The subclass hook runs first, then outside subscribers.
            OnConnected(connection);

            if (OnConnection != null) OnConnection(this, connection);
        }

        //обработчик сетевых сообщений типа NetworkEventType.DisconnectEvent
        protected virtual void OnDisconnectEvent(int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error)
        {
            Debug.Log("OnDisconnectEvent: " + recConnectionId);
            // IDs that were never added, such as connections refused as duplicates, return here.
            if (!connections_by_id.ContainsKey(recConnectionId)) return;

            NetworkConnection connection = connections_by_id[recConnectionId];
            connections_by_id.Remove(recConnectionId);
            // The address entry is removed only when it points at this same connection ID, so an
            // entry belonging to a different connection from that address stays.
            if (connections_by_ip.ContainsKey(connection.Address) && connections_by_ip[connection.Address].ID == recConnectionId) connections_by_ip.Remove(connection.Address);
            // Both maps are already updated, so a subclass that re-elects here no longer sees the
            // departed connection.
            OnDisconnected(connection);
        }

        public void SendReliable(byte[] buffer)
        {
            // Sends the same buffer to every connection in connections_by_id, one transport call
            // per connection.
            foreach (KeyValuePair<int, NetworkConnection> connection in connections_by_id)
            {
                SendReliable(connection.Key, buffer);
            }
        }

        public void SendUnReliable(byte[] buffer)
        {
            foreach (KeyValuePair<int, NetworkConnection> connection in connections_by_id)
            {
                SendUnReliable(connection.Key, buffer);
            }
        }

        public void SendReliable(int connection_id, byte[] buffer)
        {
            Send(connection_id, reliable_channel_id, buffer);
        }

        public void SendUnReliable(int connection_id, byte[] buffer)
        {
            Send(connection_id, unreliable_channel_id, buffer);
        }

        public void Send(int connection_id, int channel_id, byte[] buffer)
        {
            byte error;
            // The whole array is sent, so buffer must hold exactly the message bytes.
            NetworkTransport.Send(socketId, connection_id, channel_id, buffer, buffer.Length, out error);
        }

        //обработчик сетевых сообщений типа NetworkEventType.DataEvent
        protected virtual void OnDataEvent(int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error)
        {
            // Data from a connection missing from the map is dropped.
            if (!connections_by_id.ContainsKey(recConnectionId)) return;
            NetworkConnection connection = connections_by_id[recConnectionId];
            // The reader wraps the whole shared buffer, not just dataSize bytes, so each handler
            // relies on the message's own layout to know where it ends.
            TpsNetworkReader reader = new TpsNetworkReader(recBuffer);

            // Reading the type byte here consumes it, so every handler starts at the second byte.
            int messageInt = reader.ReadByte();
            //взависимости от переданного в первом байте типа сообщения зовём соответствующий обработчик.
            //...стандартные обработчики (Init, Deinit) уже прописаны.
            NetworkMessageType message_type = (NetworkMessageType)messageInt;


            // A type found here never reaches the per-object handlers or OnData.
            if (message_handlers.ContainsKey(message_type))
            {
                message_handlers[message_type](connection, message_type, reader);
            }
            else if (ObjectMessageTypes.Contains(message_type))
            {
                CallObjectMessageHandler(connection, message_type, reader);
            }
            else
            {
                OnData(connection, message_type, reader);
            }
        }

        protected void Connect(string ip, int port)
        {
            byte error;
            // This only starts the attempt; a successful connection later arrives as a
            // ConnectEvent in Update.
            NetworkTransport.Connect(socketId, ip, port, 0, out error);  //пытаемся подключиться к хосту с указанным в аргументах ip и портом
        }

        public virtual byte Disconnect(int recConnectionId)
        {
            byte error;
            // Neither map is changed here.
            NetworkTransport.Disconnect(socketId, recConnectionId, out error);
            return error;
        }

        /// <summary>
        /// Tears down the whole host: every connection drops, and socketId no longer names a host
        /// until Init runs again.
        /// </summary>
        protected byte Disconnect()
        {
            byte error;
            NetworkTransport.DisconnectNetworkHost(socketId, out error);
            NetworkTransport.RemoveHost(socketId);
            return error;
        }

        public void AddMessageHandler(NetworkMessageType type, MessageHandler handler)
        {
            // The first handler for a type stays; later registrations of the same type are
            // silently ignored.
            if (!message_handlers.ContainsKey(type)) message_handlers.Add(type, handler);
        }

        /// <summary>
        /// Registered in Init for ServerOn messages; it sets the sender's is_client flag, and
        /// OnServerOff clears it.
        /// </summary>
        protected virtual void OnServerOn(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
        {
            cn.is_client = true;
        }

        protected virtual void OnServerOff(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
        {
            cn.is_client = false;
        }

        /// <summary>
        /// Static, so the role is shared by all managers and survives a level reload; it starts as
        /// server until an election changes it.
        /// </summary>
        static bool is_server = true;
        public static event Action<bool> IsServerChanged;

        public static bool IsServer
        {
            get { return is_server; }
            set { 
                // Subscribers hear only real changes, while every assignment is logged.
                if(is_server!=value)
                {
                    is_server = value;
                    if (IsServerChanged != null) IsServerChanged(is_server);
                }
                Debug.Log("IsServer: " + IsServer);
            }
        }

        //выбор нового сервера
        protected void SelectNewServer()
        {
            // One pass over the ID map finds both the connection with the smallest start_time and
            // the one currently flagged is_server.
            NetworkConnection older_connection = null;
            NetworkConnection cur_server_connection = null;
            foreach (KeyValuePair<int, NetworkConnection> entry in connections_by_id)
            {
                if (older_connection == null || older_connection.start_time > entry.Value.start_time)
                {
                    older_connection = entry.Value;
                }
                if (entry.Value.is_server) cur_server_connection = entry.Value;
            }

            // The local peer yields only to a strictly earlier start. With its own start at 500
            // and peers at 300 and 700, the 300 peer becomes server; with its own start at 200, an
            // exact tie or no connections, the local peer stays server.
            if (older_connection != null && older_connection.start_time < start_time)
            {
                //выйграл кто-то другой
                if (cur_server_connection != null && cur_server_connection != older_connection) cur_server_connection.ServerOff();
                // The winner is sent ServerOn unless it already held the flag, and the line above
                // sends ServerOff to a different former server, so an unchanged result sends
                // nothing.
                if (cur_server_connection == null || cur_server_connection != older_connection) older_connection.ServerOn();

                IsServer = false;
                server_connection = older_connection;
                // Flagged locally too, so the next election recognises this connection as the
                // current server.
                older_connection.is_server = true;

                Debug.Log("Server: " + older_connection.Address);
                LogUI.Write("Server: " + older_connection.Address + " " + older_connection.device);
            }
            else
            {
                //выйграл локальный хост
                IsServer = true;
                // Null here makes DelagateOwnedObjects keep handed-off objects on the local peer.
                server_connection = null;
                LogUI.Write("Server: ME");
            }
        }

        /// <summary>
        /// Objects that receive per-object messages, keyed by UID; a second object with an existing
        /// UID is not added.
        /// </summary>
        private Dictionary<int, NetworkObject> NetworkObjects = new Dictionary<int, NetworkObject>();

        public void AddNetworkObject(NetworkObject obj)
        {
            if (!NetworkObjects.ContainsKey(obj.UID)) NetworkObjects.Add(obj.UID, obj);
        }

        public void RemoveNetworkObject(NetworkObject obj)
        {
            if (NetworkObjects.ContainsKey(obj.UID)) NetworkObjects.Remove(obj.UID);
        }

        /// <summary>
        /// Types listed here carry an object UID after the type byte and go to that object's
        /// handlers instead of OnData.
        /// </summary>
        private List<NetworkMessageType> ObjectMessageTypes = new List<NetworkMessageType>();
        public void AddObjectMessageType(NetworkMessageType type)
        {
            if (!ObjectMessageTypes.Contains(type)) ObjectMessageTypes.Add(type);
        }


        protected virtual void CallObjectMessageHandler(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
        {
            // Reads the Int32 UID after the type byte; an unknown UID, or a type that object has
            // no handler for, drops the message.
            int uid = reader.ReadInt32();
            if (NetworkObjects.ContainsKey(uid))
            {
                NetworkObject obj = NetworkObjects[uid];
                NetworkMessageHandlers handlers = obj.MessageHandlers;
                if (handlers.ContainsKey(type))
                {
                    handlers[type](cn, type, reader);
                }
            }
        }

        protected virtual void DelagateOwnedObjects(NetworkConnection from, NetworkConnection to)
        {
            // Iterates a ToArray snapshot, so the loop is unaffected by what RemoveOwnedObject
            // does to from.owned_objects.
            NetworkObject[] items = from.owned_objects.ToArray();
            foreach (NetworkObject item in items)
            {
                from.RemoveOwnedObject(item);
                // With no target, objects are only detached from the leaving connection, and the
                // log names SELF.
                if (to != null) to.AddOwnedObject(item);

                Debug.Log("[DELEGATE] " + gameObject.name + " : " + from.device + " > " + (to != null ? to.device : "SELF"));
            }
        }

    }
}
