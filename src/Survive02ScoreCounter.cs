/*
 * Keeps the wave and kill numbers shown on a UI Text. They are reached through static methods that
 * act on whichever Survive02ScoreCounter ran Awake last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
    public class Survive02ScoreCounter : MonoBehaviour
    {
        private static Survive02ScoreCounter instance;

        private Text text;
        /// <summary>
        /// Starts at 0 and NextWave runs before the first wave, so the first wave shows as 01.
        /// </summary>
        public int Wave = 0;
        public int Score;

        public ParticleSystem WaveChangeFX;

        void Awake()
        {
            instance = this;
            text = GetComponent<Text>();
        }

        /// <summary>
        /// Pads numbers below 10 with a zero, giving for example Wave: 03 on one line and Score: 12
        /// on the next.
        /// </summary>
        void update_text()
        {
            text.text = "Wave: " + (Wave < 10 ? "0" + Wave : Wave.ToString()) +
                "\nScore: " + (Score < 10 ? "0" + Score : Score.ToString());
        }

        public static void NextWave()
        {
            instance.Wave++;
            instance.update_text();
            // Each wave change also replays WaveChangeFX.
            instance.WaveChangeFX.Play();
        }

        public static void NextKill()
        {
            instance.Score++;
            instance.update_text();
        }

        public static void Disable()
        {
            // Disables the Text's whole parent canvas, not just the label.
            instance.text.canvas.enabled = false;
        }
    }
}
