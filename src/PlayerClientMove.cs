/*
 * Moves a player rigidbody from stick and button input relative to the camera, setting its
 * velocity outright on each physics step. Update only latches a jump press into the shared
 * InputState. FixedUpdate samples axes and camera orientation, then runs the ground check, the
 * velocity update and the animator update in that order, because the velocity step reads
 * IsGrounded, ground_normal and platform from the check. Jumps and hard landings start coroutines
 * that scale the child named Model.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace Oblerio
{
    public class PlayerClientMove : MonoBehaviour
    {
        public Rigidbody Rigidbody;
        public Animator Model;
        public event System.Action<bool> IsGroundedChanged;
        [SerializeField]
        LayerMask GroundedLayerMask;
        [HideInInspector] public bool IsGrounded = false;
        [SerializeField] float Speed = 600;
        [SerializeField] float RunSpeed = 1;
        [SerializeField] float InitJumpPower = 2;
        [SerializeField] float JumpSpeed = 35;
        [SerializeField] float JumpSpeedDown = 35;
        [SerializeField] float FallSpeed = 35;
        [SerializeField] float SphereCastExt = 0.1f;
        [SerializeField] float Gravity = 2f;
        [SerializeField] float RemoteLerpRate = 15;
        [SerializeField] float ClientToServerSyncInterval = 0.05f;
        [SerializeField] float JumpAnimationScale = 1.6f;
        [SerializeField] float JumpAnimationSpeed = 2f;
        [SerializeField] float LandAnimationScale = 0.6f;
        [SerializeField] float LandAnimationSpeed = 2f;
        [SerializeField] float was_grounded_time_limit = 5f;
        /// <summary>
        /// Time of the last grounded step without a jump. Negative infinity blocks jumping until
        /// grounded again.
        /// </summary>
        float was_grounded_time = float.NegativeInfinity;
        private PlayerInputAction jump_action;
        private PlayerInputAction run_action;
        private Player root;
        private Transform body_transform;
        private CapsuleCollider capsule;
        /// <summary>
        /// Normal under the body, or straight up when nothing is hit. Movement is projected onto
        /// its plane.
        /// </summary>
        private Vector3 ground_normal;
        /// <summary>
        /// Vertical speed target. It is set to JumpSpeed on a jump, reset to InitJumpPower on
        /// ground, and lowered each airborne step.
        /// </summary>
        private float jump_power;
        private RemoteState remote;
        private InputState input;
        private Vector3 sphereCastShift = new Vector3();
        private bool enable_input = true;
        /// <summary>
        /// Rigidbody of a MovingPlatform-tagged ground collider, or null. Its velocity is added to
        /// movement and removed for animation.
        /// </summary>
        Rigidbody platform;
        Transform model_transform;

        class InputState
        {
            public Vector2 vector_raw = Vector2.zero;
            public Vector2 vector = Vector2.zero;
            public Vector3 forward = Vector3.zero;
            public Vector3 right = Vector3.zero;
            public Vector3 up = Vector3.zero;
            public bool jump;
            public bool run;
            public float rotation_y;
        }
        class RemoteState
        {
            public Vector3 position = Vector3.zero;
            public Vector3 velocity = Vector3.zero;
            public float rotation_y;
        }
        void Awake()
        {
            body_transform = Rigidbody.transform;
            remote = new RemoteState();
            root = GetComponent<Player>();
            model_transform = transform.FindChild("Model");
        }
        void Start()
        {
            input = new InputState();
            jump_action = PlayerInput.GetAction("Jump");
            run_action = PlayerInput.GetAction("Run");
            capsule = Rigidbody.GetComponent<CapsuleCollider>();
            // The probe is shifted along local z by the capsule's z offset.
            sphereCastShift = new Vector3(0, 0, capsule.center.z);
        }

        void Update()
        {
            if (enable_input)
            {
                // The press is latched here because WasPressed lasts one rendered frame, which may
                // hold no physics step. update_rigidbody clears the latch.
                if (jump_action.WasPressed && !input.jump)
                {
                    // While time is paused, as ToggleCameras does, a press is not latched.
                    if (Time.timeScale <= 0)
                        return;
                    input.jump = true;
                }
            }
        }

        void FixedUpdate()
        {
            if (enable_input)
            {
                input.vector_raw = new Vector2(Input.GetAxis("Horizontal"),
                                                     Input.GetAxis("Vertical"));
                // Diagonal input is clamped to length 1, so (1, 1) becomes about (0.71, 0.71).
                if (input.vector_raw.magnitude > 1f)
                {
                    input.vector_raw.Normalize();
                }
                // Each step closes half the gap to raw input: from 0 toward 1 it goes 0.5, 0.75,
                // 0.875.
                input.vector = Vector2.Lerp(input.vector, input.vector_raw, 0.5f);
                input.run = run_action.IsPressed;
                input.forward = root.Camera.CameraDirection.forward;
                input.right = root.Camera.CameraDirection.right;
                input.up = root.Camera.CameraDirection.up;
                input.rotation_y = root.Camera.CameraDirection.rotation.eulerAngles.y;
            }

            grount_check();

            update_rigidbody(input);
            // Velocity relative to the platform keeps riding a platform from animating walking.
            update_animation(platform == null ? Rigidbody.velocity : Rigidbody.velocity - platform.velocity);
        }

        void grount_check()
        {
            bool wasGrounded = IsGrounded;
            RaycastHit hit;
            Vector3 pos = body_transform.position + body_transform.TransformVector(sphereCastShift) + (Vector3.up * (capsule.height * 0.5f));

            // The sphere's lowest point ends 0.1 below the body position. For example, with height
            // 2, radius 0.5 and SphereCastExt 0.1, a sphere of radius 0.6 starts 1 up, travels 0.5
            // and reaches -0.1.
            var sphereCast = Physics.SphereCast(pos, (capsule.radius + SphereCastExt),
                                          Vector3.down, out hit,
                                          capsule.height * 0.5f
                                            - (capsule.radius + SphereCastExt) + 0.1f,
                                          GroundedLayerMask);

            if (sphereCast)
            {

                ground_normal = hit.normal;
                // Slopes of 60 degrees or more keep their normal but do not count as ground.
                IsGrounded = (Vector3.Angle(ground_normal, Vector3.up) < 60);
            }
            else
            {
                ground_normal = Vector3.up;
                IsGrounded = false;
            }

            // hit is filled only on a successful cast. IsGrounded is false otherwise, so the
            // collider is not read.
            if (IsGrounded && hit.collider.CompareTag("MovingPlatform"))
            {
                platform = hit.collider.GetComponent<Rigidbody>();
            }
            else
            {
                platform = null;
            }

            if (!wasGrounded && IsGrounded)
            {
                // The downward speed at touchdown decides whether the squash plays.
                StartCoroutine(landing(Rigidbody.velocity.y));
            }
            if (IsGrounded != wasGrounded)
            {
                if (IsGroundedChanged != null)
                    IsGroundedChanged(IsGrounded);
            }
        }

        void update_rigidbody(InputState input)
        {
            // Looking nearly straight down or up leaves the camera forward almost no horizontal
            // part, so camera up or its negation gives the walking direction.
            float angle = Vector3.Angle(input.forward, Vector3.down);
            Vector3 proj = input.forward;
            if (angle < 10f)
            {
                proj = input.up;
            }
            else if (angle > 170)
            {
                proj = -input.up;
            }
            var flat_forward = new Vector3(proj.x, 0, proj.z).normalized;
            var flat_right = new Vector3(input.right.x, 0, input.right.z).normalized;

            // movement is a target velocity. With Speed 600 and a GameTime.Delta of 0.02, full
            // input gives 12 units per second.
            Vector3 movement = ((flat_forward * input.vector.y * Speed * GameTime.Delta) +
                                    (flat_right * input.vector.x * Speed * GameTime.Delta));
            // Projecting onto the ground plane makes walking follow slopes instead of pushing into
            // them.
            movement = Vector3.ProjectOnPlane(movement, ground_normal);

            // Jumping is allowed until was_grounded_time_limit seconds after the last grounded
            // step, which gives the grace period after leaving ground; a jump uses it up.
            if (input.jump && Time.time - was_grounded_time < was_grounded_time_limit)
            {
                jump_power = JumpSpeed;
                movement += Vector3.up * jump_power;
                was_grounded_time = float.NegativeInfinity;
                StartCoroutine(jumping());
            }

            if (IsGrounded)
            {
                if (input.run)
                {
                    movement *= RunSpeed;
                }
                // While grounded, jump_power and the grace time are reset except on the step a
                // jump starts.
                if(!input.jump)
                {
                    jump_power = InitJumpPower;
                    was_grounded_time = Time.time;
                }
            }
            else
            {
                // Airborne vertical speed drops at JumpSpeedDown while positive and at FallSpeed
                // after that. At 35 with a Delta of 0.02, it drops 0.7 per step.
                if (jump_power > 0)
                {
                    jump_power -= JumpSpeedDown * GameTime.Delta;
                }
                else
                {
                    jump_power -= FallSpeed * GameTime.Delta;
                }
                movement += Vector3.up * jump_power;
            }

            if (platform != null)
            {
                movement += platform.velocity;
            }

            // Adding target minus current as a velocity change sets velocity to movement
            // regardless of mass.
            var force = movement - Rigidbody.velocity;
            Rigidbody.AddForce(force, ForceMode.VelocityChange);

            // Body yaw follows the camera yaw each step, and pitch and roll are zeroed.
            Rigidbody.rotation = Quaternion.Euler(0, input.rotation_y, 0);
            input.jump = false;

            if (!IsGrounded)
            {
                // This adds to the change above in the same step and is not scaled by step length.
                // With gravity (0, -9.81, 0) and Gravity 2, airborne velocity ends 19.62 below
                // movement.
                Rigidbody.AddForce((Physics.gravity) * Gravity, ForceMode.VelocityChange);
            }
        }

        public void update_animation(Vector3 velocity)
        {
            // Dividing by 12 converts velocity into animator units along the body's local axes.
            Vector3 normVelocity = body_transform.InverseTransformDirection(velocity) / 12;
            // speed is forced to 0 on ground without stick input, so sliding does not animate.
            Model.SetFloat("speed", (input.vector_raw.sqrMagnitude > 0 || !IsGrounded) ? normVelocity.sqrMagnitude : 0);
            Model.SetFloat("direct_speed", normVelocity.z);
            Model.SetFloat("side_speed", normVelocity.x);
        }

        IEnumerator jumping()
        {
            Vector3 scale1 = new Vector3(1, JumpAnimationScale, 1);
            Vector3 scale2 = new Vector3(1, 1, 1);
            // The stretch runs 2.5 times faster than the return. With JumpAnimationSpeed 2 it
            // lasts about 0.2 seconds, and the return lasts about 0.5.
            for (float i = 0; i < 1; i += Time.deltaTime * JumpAnimationSpeed * 2.5f)
            {
                model_transform.localScale = Vector3.Lerp(scale2, scale1, i);
                yield return null;
            }
            for (float i = 0; i < 1; i += Time.deltaTime * JumpAnimationSpeed)
            {
                model_transform.localScale = Vector3.Lerp(scale1, scale2, i);
                yield return null;
            }
            model_transform.localScale = scale2;
        }

        IEnumerator landing(float vertical_speed)
        {
            // Only landings faster than 5 units per second downward squash the model.
            if (vertical_speed < -5)
            {
                Vector3 scale1 = new Vector3(1, LandAnimationScale, 1);
                Vector3 scale2 = new Vector3(1, 1, 1);
                for (float i = 0; i < 1; i += Time.deltaTime * LandAnimationSpeed * 2.5f)
                {
                    model_transform.localScale = Vector3.Lerp(scale2, scale1, i);
                    yield return null;
                }
                for (float i = 0; i < 1; i += Time.deltaTime * LandAnimationSpeed)
                {
                    model_transform.localScale = Vector3.Lerp(scale1, scale2, i);
                    yield return null;
                }
                model_transform.localScale = scale2;
            }
        }

        public void Stop(bool stop)
        {
            // Stopping clears the animator values, velocities and input, then disables the
            // component so the update methods stop. Stop(false) only re-enables it.
            if (stop)
            {
                Model.SetFloat("speed", 0f);
                Model.SetFloat("direct_speed", 0f);
                Model.SetFloat("side_speed", 0f);
                Rigidbody.velocity = Vector3.zero;
                Rigidbody.angularVelocity = Vector3.zero;
                input.vector = Vector2.zero;
                input.jump = false;
                this.enabled = false;
            }
            else
            {
                this.enabled = true;
            }
        }

        public void EnableInput()
        {
            enable_input = true;
        }

        public void DisableInput()
        {
            // FixedUpdate skips sampling while input is off, so these cleared values stay until
            // EnableInput.
            enable_input = false;
            input.jump = false;
            input.run = false;
            input.vector = Vector3.zero;
            input.vector_raw = Vector3.zero;
        }
    }
}
