/*
 * Base component for player network objects: on awake it finds the scene's DeathMatchGameSession,
 * and spawn_player_dropout instantiates that session's PlayerDropoutPrefab at a position and
 * returns the uid it assigned.
 */
using UnityEngine;


namespace Oblerio
{
    //Never instantiate this class
    public class NetworkPlayer : NetworkObject
    {
        protected DeathMatchGameSession session;

        protected override void OnAwake()
        {
            base.OnAwake();
            session = FindObjectOfType<DeathMatchGameSession>();
        }

        protected NetUid spawn_player_dropout(NetUid uid, NetworkConnection cn, Vector3 pos)
        {
            GameObject player = (GameObject)Instantiate(session.PlayerDropoutPrefab.gameObject, pos, Quaternion.identity);
            NetworkObject net = player.GetComponent<NetworkObject>();
            // A null uid gets a fresh NetUid, and a null cn skips ownership registration.
            net.uid = uid  ?? new NetUid();
            if (cn != null) cn.AddOwnedObject(net);

            return net.uid;
        }

    }

}
