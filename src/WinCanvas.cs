/*
 * Shows a short win or lose banner in front of the camera when the scene's NetworkScores announces
 * a winner. The canvas is parented to CameraDirection and placed Distance along its local z axis.
 * A win by the local player shows WinPanel. Any other winner shows FailPanel with that winner's
 * name. Either banner lasts 2.5 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
    public class WinCanvas : MonoBehaviour
    {
        public Transform CameraDirection;
        public float Distance;
        public Image WinPanel;
        public Image FailPanel;
        public Text Text;

        LocalPlayer player;

        void Start()
        {
            Text.text = string.Empty;
            WinPanel.enabled = false;
            FailPanel.enabled = false;

            player = GameObject.FindObjectOfType<LocalPlayer>();
            NetworkScores scores = GameObject.FindObjectOfType<NetworkScores>();
            scores.OnWinner += OnWinner;

            // Passing false keeps the canvas's local transform values, so the next line positions
            // it relative to CameraDirection.
            transform.SetParent(CameraDirection, false);
            transform.localPosition = new Vector3(0, 0, Distance);
        }

        void OnWinner(NetworkScores scores, ScoreItem score)
        {
            // Compares plain uid values, since a score entry stores the winner's uid as an int.
            if (player.uid.Value == score.uid)
            {
                StartCoroutine(show("YOU WIN!!!", true));
            }
            else
            {
                StartCoroutine(show("WINNER:\n" + score.name, false));
            }
        }

        IEnumerator show(string message, bool win)
        {
            Text.text = message;
            if (win) WinPanel.enabled = true; else FailPanel.enabled = true;
            yield return new WaitForSeconds(2.5f);
            Text.text = string.Empty;
            if (win) WinPanel.enabled = false; else FailPanel.enabled = false;
        }
    }
}
