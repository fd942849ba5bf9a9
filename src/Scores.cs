/*
 * Keeps a per-player score table in step across peers through a sibling NetworkObject. Start
 * creates the local player's entry, registers handlers for full-table and single-entry messages,
 * and subscribes to the scene's SingleLevelNetworkManager. Each new connection triggers a send of
 * the whole table, and each spawned remote player gets a zero entry. A local point is sent as a
 * single entry, and received entries replace local ones only when their update counter is higher.
 * Reaching ScoreLimit, locally or in a received entry, raises OnWinner and then resets every score
 * to zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Oblerio
{
    [RequireComponent(typeof(NetworkObject))]
    public class NetworkScores : MonoBehaviour
    {
        public int ScoreLimit = 10;

        public event Action<NetworkScores> OnUpdated;
        public event Action<NetworkScores, ScoreItem> OnWinner;

        private NetworkObject net;
        private LocalPlayer player;
        public ScoreList scores = new ScoreList();
        private SingleLevelNetworkManager manager;

        void Start()
        {
            player = GameObject.FindObjectOfType<LocalPlayer>();

            // The LocalPlayer must already exist; SingleLevelNetworkManager adds it in Awake,
            // which runs before this Start.
            CreateScore(player.uid.Value, player.PlayerName);

            net = GetComponent<NetworkObject>();
            net.AddMessageHandler(NetworkMessageType.ScoresInit, OnInitScores);
            net.AddMessageHandler(NetworkMessageType.ScoresUpdate, OnUpdateScores);

            manager = GameObject.FindObjectOfType< SingleLevelNetworkManager>();
            manager.OnConnection += OnConnection;
            manager.OnPlayerConnected += OnPlayerConnect;
            manager.OnPlayerDisconnected += OnPlayerDisconnect;
        }

        void OnPlayerConnect(RemotePlayer remote)
        {
            CreateScore(remote.uid.Value, remote.Connection.device);
        }

        void OnPlayerDisconnect(RemotePlayer remote)
        {
        }

        void CreateScore(int uid, string name)
        {
            // An existing entry for the uid is left as it is, score and name included.
            ScoreItem score = scores.GetById(uid);
            if (score == null)
            {
                score = new ScoreItem();
                score.uid = uid;
                score.name = name;
                score.score = 0;
                score.update = 0;
                scores.Add(score);
                scores.Sort();

                if (OnUpdated != null) OnUpdated(this);
            }
        }

        public void AddScore()
        {
            // The device model becomes the name only if the local entry is missing.
            AddScore(player.uid, SystemInfo.deviceModel);
        }

        public void AddScore(NetUid player_uid,  string player_name)
        {
            ScoreItem score = scores.GetById(player_uid.Value);
            if (score == null)
            {
                score = new ScoreItem();
                score.uid = player_uid.Value;
                score.name = player_name;
                score.score = 1;
                score.update = 1;

                scores.Add(score);
            }
            else
            {
                score.score++;
                // update counts changes to this entry, and peers compare it to decide whose copy
                // is newer.
                score.update++;
            }

            HudLogCanvas.Write("SCORE: " + score.score + "/" + ScoreLimit, 4f);

            // The entry is sent before the win check, so peers receive the winning score and take
            // their own win path.
            var writer = net.InitWriter(NetworkMessageType.ScoresUpdate);
            score.Serialize(writer);
            net.SendReliable(writer.AsArray());

            // With ScoreLimit at 10, going from 9 to 10 skips the sort and raises OnWinner; Reset
            // then zeroes the table without raising OnUpdated.
            if (score.score < ScoreLimit)
            {
                scores.Sort();
                if (OnUpdated != null) OnUpdated(this);
            }
            else 
            {
                AnalyticsApi.LogEvent(gameObject.name, "deathmatch.win");
                if (OnWinner != null) OnWinner(this, score);
                scores.Reset();
            }
        }

        void OnConnection(NetworkManager manager, NetworkConnection connection)
        {
            // The whole table, local entry included, goes out on every new connection so the
            // newcomer can merge it.
            var writer = net.InitWriter(NetworkMessageType.ScoresInit);
            scores.Serialize(writer);
            net.SendReliable(writer.AsArray());
        }

        private void OnInitScores(NetworkConnection cn, NetworkMessageType message_type, TpsNetworkReader reader)
        {
            ScoreList remote_scores = new ScoreList();
            remote_scores.Deserialize(reader);
            // Merge keeps the newer copy of each entry by update counter and adds players it did
            // not know.
            scores.Merge(remote_scores);
            scores.Sort();
            if (OnUpdated != null) OnUpdated(this);
        }

        private void OnUpdateScores(NetworkConnection cn, NetworkMessageType message_type, TpsNetworkReader reader)
        {
            Debug.Log("OnUpdateScores");
            ScoreItem remote_score = new ScoreItem();
            remote_score.Deserialize(reader);

            ScoreItem my_score = scores.GetById(remote_score.uid);
            if(my_score==null) 
            {
                // An unknown player's entry is added exactly as received.
                scores.Add(remote_score);
            }
            else if (remote_score.update > my_score.update)
            {
                // Only a strictly higher counter replaces the local copy; equal or older ones
                // leave it unchanged.
                my_score.score = remote_score.score;
                my_score.update = remote_score.update;
            }

            // A received score at or above ScoreLimit makes this peer announce the same winner and
            // reset its own table.
            if (remote_score.score < ScoreLimit)
            {
                scores.Sort();
                if (OnUpdated != null) OnUpdated(this);
            }
            else
            {
                AnalyticsApi.LogEvent(gameObject.name, "deathmatch.fail");
                if (OnWinner != null) OnWinner(this, remote_score);
                scores.Reset();
            }
        }
    }

    public class ScoreList : List<ScoreItem>
    {
        public ScoreItem GetById(int uid)
        {
            foreach (var item in this)
            {
                if (item.uid == uid) return item;
            }
            return null;
        }

        public void Sort()
        {
            // Negating CompareTo puts the highest score first; List.Sort is not stable, so equal
            // scores may swap places.
            Sort((ScoreItem p1, ScoreItem p2) => {return -p1.score.CompareTo(p2.score);});
        }

        public void Reset()
        {
            // Scores drop to zero but each update counter rises: an entry at score 10 and update 4
            // becomes score 0 and update 5, so a stale copy still at update 4 loses any later
            // merge.
            foreach (ScoreItem score in this)
            {
                score.score = 0;
                score.update++;
            }
        }

        public void Merge(ScoreList remote_scores)
        {
            foreach (var remote_item in remote_scores)
            {
                bool exists = false;
                ScoreItem local_item = GetById(remote_item.uid);
                if (local_item!=null)
                {
                    // On a tie the local values stay.
                    if (remote_item.update > local_item.update)
                    {
                        local_item.score = remote_item.score;
                        local_item.update = remote_item.update;
                    }
                    exists = true;
                }

                if (!exists)
                {
                    Add(remote_item);
                }

            }
        }

        public void Serialize(UnityEngine.Networking.NetworkWriter writer)
        {
            // Layout is an Int32 count followed by each entry in list order; Deserialize reads it
            // back the same way.
            writer.Write(this.Count);
            foreach (var item in this)
            {
                item.Serialize(writer);
            }
        }

        public void Deserialize(TpsNetworkReader reader)
        {
            // Entries are appended to whatever the list already holds, which is why OnInitScores
            // starts from a fresh list.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ScoreItem item = new ScoreItem();
                item.Deserialize(reader);
                this.Add(item);
            }
        }
    }

}
