/*
 * Drives the player's Rigidbody from PlayerMoveInputState, both on the owning client and on the
 * server. Move keeps the input locally and sends it through CmdMove, which clamps the stick
 * vector. Each FixedUpdate checks for ground and then sets the velocity. The owner also sends the
 * resulting pose to PlayerMoveRemote. Instances that are neither the local player nor on the
 * server remove this component.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class PlayerMoveMotor : NetworkBehaviour
    {
        public float Speed = 600f;
        public float JumpSpeed = 35f;
        public float JumpSpeedDown = 35f;
        public float SphereCastExt = 0.1f;
        public float Gravity = 2;

        [SerializeField]
        Transform Camera;
        [SerializeField]
        Rigidbody Rigidbody;
        CapsuleCollider capsule;

        private PlayerMoveRemote remote;

        bool IsGrounded;
        Vector3 ground_normal;
        float jump_power;

        PlayerMoveInputState input;

        private void Start()
        {
            if (!(isLocalPlayer || isServer))
            {
                Destroy(this);
                return;
            }

            capsule = Rigidbody.GetComponent<CapsuleCollider>();

            remote = GetComponent<PlayerMoveRemote>();
        }

        [Client]
        public void Move(PlayerMoveInputState input)
        {
            this.input = input;
            CmdMove(input);
        }
        
        [Command]
        void CmdMove(PlayerMoveInputState input)
        {
            if (input != null)
            {
                input.vector = Vector2.ClampMagnitude(input.vector, 1f);
            }
            this.input = input;
        }

        void FixedUpdate()
        {
            grount_check();
            update_rigidbody();
            if (isLocalPlayer)
                update_remote();
        }

        void grount_check()
        {
            RaycastHit hit;
            // The cast starts at half the capsule height with a sphere wider than the capsule by
            // SphereCastExt. The distance makes the sphere's lowest point end 0.1 below the
            // Rigidbody position. For example, with height 2, radius 0.5 and extension 0.1, the
            // cast starts 1 up with radius 0.6 and travels 0.5.
            var hited = Physics.SphereCast(Rigidbody.position + Vector3.up * capsule.height / 2,
                capsule.radius + SphereCastExt, Vector3.down, out hit, capsule.height / 2 - (capsule.radius + SphereCastExt) + 0.1f);

            if (hited)
            {
                ground_normal = hit.normal;
                IsGrounded = true;
                Debug.DrawRay(hit.point, hit.normal * capsule.height, Color.cyan);
            }
            else
            {
                ground_normal = Vector3.up;
                IsGrounded = false;
            }
        }

        void update_rigidbody()
        {
            if (input == null)
                return;

            var angle = Vector3.Angle(input.forward, Vector3.down);
            var forward = input.forward;
            // When the camera looks nearly straight down or up, its forward vector has almost no
            // horizontal part, so the camera's up vector or its negation gives the walking
            // direction instead.
            if (angle < 10)
            {
                forward = input.up;
            }
            else if (angle > 170)
            {
                forward = -input.up;
            }

            Vector3 front = new Vector3(forward.x, 0, forward.z).normalized;
            Vector3 rigt = new Vector3(input.right.x, 0, input.right.z).normalized;

            Vector3 move = front * input.vector.y * Speed * Time.deltaTime + rigt * input.vector.x * Speed * Time.deltaTime;
            move = Vector3.ProjectOnPlane(move, ground_normal);


            if (IsGrounded)
            {
                if (input.jump)
                {
                    jump_power = JumpSpeed;
                    move += Vector3.up * jump_power;
                }
            }
            else if(jump_power > 0)
            {
                jump_power -= JumpSpeedDown * Time.deltaTime;
                move += Vector3.up * jump_power;
            }

            // Adding the difference as a VelocityChange makes the velocity equal move outright.
            // The extra gravity below is added on top of it.
            Vector3 speedDifference = move - Rigidbody.velocity;
            Rigidbody.AddForce(speedDifference, ForceMode.VelocityChange);

            Rigidbody.rotation = Quaternion.Euler(0, input.rotation_y, 0);
            // Clearing the flag means one press gives at most one jump, even if no new input
            // arrives before the next step.
            input.jump = false;


            if (!IsGrounded)
            {
                Rigidbody.AddForce(Physics.gravity * Gravity, ForceMode.VelocityChange);
            }
        }

        void update_remote()
        {
            remote.CmdMove(
                Rigidbody.position,
                Rigidbody.rotation,
                Rigidbody.velocity,
                IsGrounded);
        }
    }
}
