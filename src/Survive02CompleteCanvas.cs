/*
 * Shows the end-of-run panel for the second survival mode, both on completion and on game over,
 * then waits for the player to hold the Click action before running the stored continue callback.
 * Complete or GameOver picks the heading and the callback, and ShowResult waits for the player
 * camera to spawn. OnCameraSpawn then attaches the panel in front of the camera, fills in the
 * results and enables Update. Update runs the hold-to-confirm loop and turns itself off after
 * firing.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Oblerio
{
    public class Survive02CompleteCanvas : MonoBehaviour
    {
        public Canvas Canvas;
        public Text CompleteText;
        public Text GameOverText;
        public Text ResultText;

        public Image ProgressImage;

        private PlayerInputAction continue_action;

        private float continue_timer = 0.0f;

        private bool completed;

        /// <summary>
        /// Invoked once, when the hold bar fills; it is set by Complete or GameOver.
        /// </summary>
        public Action ContinueCallback;

        void Start()
        {
            Canvas.enabled = false;
            CompleteText.enabled = false;
            GameOverText.enabled = false;
            continue_action = PlayerInput.GetAction("Click");
            // Keeps Update from polling input until OnCameraSpawn enables it.
            enabled = false;
        }

        void Update()
        {
            // Holding fills the bar at 1 per real second and releasing drains it at 2 per second,
            // both independent of Unity's time scale. A full hold therefore takes 1 second, and a
            // half-filled bar empties in 0.25 seconds.
            if (continue_action.IsPressed)
            {
                continue_timer += Time.unscaledDeltaTime * 1.0f;
            }
            else if (continue_timer > 0.0f)
            {
                continue_timer -= Time.unscaledDeltaTime * 2.0f;
            }

            ProgressImage.fillAmount = continue_timer;

            if (continue_timer >= 1.0f)
            {
                // Disabling first stops Update, so the callback cannot run again on later frames.
                enabled = false;
                ContinueCallback();
            }
        }

        private void ShowResult()
        {
            FindObjectOfType<CameraSpawn>().OnSpawn((camera) => OnCameraSpawn(camera));
        }

        void OnCameraSpawn(PlayerCamera camera)
        {
            // Parenting to the camera's Direction with worldPositionStays false keeps the panel 15
            // units straight ahead of it.
            transform.SetParent(camera.Direction.transform, false);
            transform.localPosition = new Vector3(0.0f, 0.0f, 15.0f);
            transform.localRotation = Quaternion.identity;

            enabled = true;
            Canvas.enabled = true;

            Survive02ScoreCounter.Disable();

            var score_counter = FindObjectOfType<Survive02ScoreCounter>();
            var session = FindObjectOfType<Survive02GameSession>();

            var result = string.Empty;

            // On game over the current wave was not finished, so one less is shown: dying on wave
            // 5 reports 04.
            var wave = completed ? score_counter.Wave : score_counter.Wave - 1;
            
            // Values below 10 get a leading zero, so 7 becomes 07.
            result += "Waves - " + (wave < 10 ? "0" : string.Empty) + wave + "\n";
            result += "Score - " + (score_counter.Score < 10 ? "0" : string.Empty) + score_counter.Score + "\n";
            result += "Time - " + session.Timer.MissionTimeStr;

            ResultText.text = result;

        }

        public static void Complete(Action callback)
        {
            var canvas = FindObjectOfType<Survive02CompleteCanvas>();
            canvas.ContinueCallback = callback;
            canvas.CompleteText.enabled = true;
            canvas.completed = true;
            canvas.ShowResult();
        }

        public static void GameOver(Action callback)
        {
            var canvas = FindObjectOfType<Survive02CompleteCanvas>();
            canvas.ContinueCallback = callback;
            canvas.GameOverText.enabled = true;
            canvas.completed = false;
            canvas.ShowResult();
        }
    }
}
