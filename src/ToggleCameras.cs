/*
 * Switches between two camera objects on each Fire1 press, freezing time while the second camera
 * is shown.
 */
using UnityEngine;

namespace Oblerio
{
    public class ToggleCameras : MonoBehaviour
    {
        public GameObject Cam1;
        public GameObject Cam2;

        // Use this for initialization
        void Start()
        {
            // Starting with Cam1 on keeps the toggle's state check consistent.
            Cam1.SetActive(true);
            Cam2.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetButtonDown("Fire1"))
            {
                if (Cam1.activeInHierarchy)
                {
                    // Zeroing both halts scaled time and physics steps. PlayerClientMove also
                    // stops latching jumps.
                    Time.timeScale = 0;
                    Time.fixedDeltaTime = 0;
                    Cam1.SetActive(false);
                    Cam2.SetActive(true);
                }
                else
                {
                    Time.timeScale = 1;
                    // Restores a 0.02 second fixed step, which is 50 physics steps per second.
                    Time.fixedDeltaTime = 0.02f;
                    Cam1.SetActive(true);
                    Cam2.SetActive(false);
                }
            }
        }
    }
}
