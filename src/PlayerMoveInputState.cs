/*
 * Holds one physics step of movement input together with the camera's axes and yaw, so it can be
 * kept locally and sent to the server as a command argument.
 */
using UnityEngine;

namespace Oblerio
{ 
    [System.Serializable]
    public class PlayerMoveInputState
    {
        public PlayerMoveInputState(
            Vector3 input_vector,
            bool jump,
            Vector3 forward,
            Vector3 right,
            Vector3 up,
            float rotation_y)
        {
            // The Vector3 argument is converted to Vector2 here, keeping x and y and dropping z.
            this.vector = input_vector;
            this.jump = jump;
            this.forward = forward;
            this.right = right;
            this.up = up;
            this.rotation_y = rotation_y;
        }

        public bool jump;
        public Vector2 vector;
        public Vector3 forward;
        public Vector3 right;
        public Vector3 up;
        public float rotation_y;
    }
}
