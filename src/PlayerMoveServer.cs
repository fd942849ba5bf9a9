/*
 * Simulates player movement from separate input fields rather than a PlayerMoveInputState. Move
 * acts only for the local player: it stores the input and sends it through CmdMove, which clamps
 * the stick vector. FixedUpdate, on the owner or the server, checks for ground and sets the
 * Rigidbody velocity. On the server it also sends the pose through PlayerMoveClient.RpcMove. The
 * stored input persists, so the last input keeps applying until new input arrives.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class PlayerMoveServer : NetworkBehaviour
    {
        public float Speed = 600f;
        public float JumpSpeed = 35f;
        public float JumpSpeedDown = 35f;
        public float SphereCastExt = 0.1f;
        public float Gravity = 2;

        private PlayerMoveClient move_client;
        private CapsuleCollider capsule;
        [SerializeField]
        Rigidbody Rigidbody;
        bool IsGrounded;
        Vector3 ground_normal;
        float jump_power;

        private bool jump;
        private Vector2 input_vector;
        private Vector3 camera_forward;
        private Vector3 camera_right;
        private Vector3 camera_up;
        private float camera_rotation_y;

        void Awake()
        {
            capsule = Rigidbody.GetComponent<CapsuleCollider>();

            move_client = GetComponent<PlayerMoveClient>();
        }

        [Client]
        public void Move(
            Vector3 input_vector,
            bool jump,
            Vector3 camera_forward,
            Vector3 camera_right, 
            Vector3 camera_up,
            float camera_rotation_y)
        {
            if (!isLocalPlayer)
            {
                return;
            }
            this.input_vector = input_vector;
            this.jump = jump;
            this.camera_forward = camera_forward;
            this.camera_right = camera_right;
            this.camera_up = camera_up;
            this.camera_rotation_y = camera_rotation_y;
            CmdMove(input_vector, jump, camera_forward, camera_right, camera_up, camera_rotation_y);
        }

        [Command]
        public void CmdMove(
            Vector3 input_vector,
            bool jump,
            Vector3 camera_forward,
            Vector3 camera_right,
            Vector3 camera_up,
            float camera_rotation_y)
        {
            // ClampMagnitude keeps the direction but caps the length, so (3,4) becomes (0.6,0.8).
            // The Vector3-to-Vector2 conversion drops z.
            this.input_vector = Vector2.ClampMagnitude(input_vector, 1f);
            this.jump = jump;
            this.camera_forward = camera_forward;
            this.camera_right = camera_right;
            this.camera_up = camera_up;
            this.camera_rotation_y = camera_rotation_y;
        }

        void FixedUpdate()
        {
            if (isLocalPlayer || isServer)
            {
                grount_check();
                update_rigidbody();
                update_client();
            }
        }

        void grount_check()
        {
            RaycastHit hit;
            // A sphere widened by SphereCastExt is cast down from half the capsule height, ending
            // 0.1 below the Rigidbody position. Any hit counts as ground and supplies the slope
            // normal.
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
            var angle = Vector3.Angle(camera_forward, Vector3.down);
            var forward = camera_forward;
            if (angle < 10)
            {
                forward = camera_up;
            }
            else if (angle > 170)
            {
                forward = -camera_up;
            }

            Vector3 front = new Vector3(forward.x, 0, forward.z).normalized;
            Vector3 rigt = new Vector3(camera_right.x, 0, camera_right.z).normalized;

            Vector3 move = front * input_vector.y * Speed * Time.deltaTime + rigt * input_vector.x * Speed * Time.deltaTime;
            // Projecting onto the ground normal tilts the move to follow a slope instead of
            // pushing into it. In the air the normal is straight up, so the horizontal move stays
            // unchanged.
            move = Vector3.ProjectOnPlane(move, ground_normal);


            if (IsGrounded)
            {
                if (jump)
                {
                    jump_power = JumpSpeed;
                    move += Vector3.up * jump_power;
                }
            }
            else if(jump_power > 0)
            {
                // Once airborne, jump_power falls by JumpSpeedDown per second. At the defaults, 35
                // reaches zero after one second, and after that it is no longer added.
                jump_power -= JumpSpeedDown * Time.deltaTime;
                move += Vector3.up * jump_power;
            }

            Vector3 speedDifference = move - Rigidbody.velocity;
            Rigidbody.AddForce(speedDifference, ForceMode.VelocityChange);

            Rigidbody.rotation = Quaternion.Euler(0, camera_rotation_y, 0);
            jump = false;

            if(!IsGrounded)
            {
                // This velocity change is not scaled by the time step, so each airborne step adds
                // Physics.gravity times Gravity on top of the velocity set above.
                Rigidbody.AddForce(Physics.gravity * Gravity, ForceMode.VelocityChange);
            }
        }

        void update_client()
        {
            if (isServer)
            {
                move_client.RpcMove(Rigidbody.position, Rigidbody.rotation, Rigidbody.velocity, IsGrounded);
            }
        }
    }
}
