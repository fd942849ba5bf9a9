/*
 * Reads the local player's keyboard or gamepad input and passes it to PlayerMoveMotor once per
 * physics step. Update holds a jump press until the next FixedUpdate, which samples the movement
 * axes, adds the camera's axes and yaw, sends them, and then clears the jump flag. Instances that
 * are not the local player remove this component.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class PlayerMoveInput : NetworkBehaviour
    {
        [SerializeField]
        Transform Camera;
        PlayerMoveMotor motor;

        Vector2 InputVector;
        bool jump;

        [ClientCallback]
        void Start()
        {
            if (!isLocalPlayer)
            {
                Destroy(this);
                return;
            }
            motor = GetComponent<PlayerMoveMotor>();
        }

        [ClientCallback]
        void Update()
        {
            if (!jump)
            {
                jump = Input.GetKeyDown(KeyCode.Space) ||
                    Input.GetKeyDown(KeyCode.JoystickButton0) ||
                    Input.GetKeyDown(KeyCode.JoystickButton1) ||
                    Input.GetKeyDown(KeyCode.JoystickButton2);
            }
        }

        [ClientCallback]
        private void FixedUpdate()
        {
            InputVector = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            // This caps diagonal input at length 1: (1,1) has magnitude about 1.41 and becomes
            // about (0.71,0.71).
            if (InputVector.magnitude > 1)
            {
                InputVector.Normalize();
            }

            motor.Move(new PlayerMoveInputState(
                InputVector,
                jump,
                Camera.forward,
                Camera.right,
                Camera.up,
                Camera.rotation.eulerAngles.y));

            jump = false;
        }
    }
}
