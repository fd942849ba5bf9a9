/*
 * Relays the owner's physics state to other clients and smooths their copies toward it. The owner
 * calls CmdMove every physics step, and the server stores the values and rebroadcasts them through
 * RpcMove, which the owner ignores. On clients that are neither owner nor server, the Rigidbody is
 * removed and Update moves the transform toward the latest received pose.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class PlayerMoveRemote : NetworkBehaviour
    {
        [SerializeField]
        Rigidbody Rigidbody;
        Transform trans;

        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.identity;
        Vector3 velocity = Vector3.zero;
        bool isGrounded = true;
        [SerializeField]
        float LerpRate = 15;

        private void Start()
        {
            trans = Rigidbody.transform;

            if(!(isLocalPlayer || isServer))
            {
                Rigidbody.useGravity = false;
                Rigidbody.isKinematic = true;
                Destroy(Rigidbody);
            }
        }

        [Command]
        public void CmdMove(Vector3 position, Quaternion rotation, Vector3 velocity, bool isGrounded)
        {
            this.position = position;
            this.rotation = rotation;
            this.velocity = velocity;
            this.isGrounded = isGrounded;
            RpcMove(position, rotation, velocity, isGrounded);
        }

        [ClientRpc]
        void RpcMove(Vector3 position, Quaternion rotation, Vector3 velocity, bool isGrounded)
        {
            if (isLocalPlayer)
            {
                return;
            }

            this.position = position;
            this.rotation = rotation;
            this.velocity = velocity;
            this.isGrounded = isGrounded;
        }

        private void Update()
        {
            if(isLocalPlayer || isServer)
            {
                return;
            }

            // With LerpRate 15 at 60 frames per second, each frame closes a quarter of the
            // remaining gap.
            trans.position = Vector3.Lerp(trans.position, position, Time.deltaTime * LerpRate);
            trans.rotation = Quaternion.Lerp(trans.rotation, rotation, Time.deltaTime * LerpRate);
        }
    }
}
