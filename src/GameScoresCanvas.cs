/*
 * Drives a scoreboard panel from the scene's NetworkScores and SingleLevelNetworkManager by
 * subscribing to score changes, wins, and remote players joining and leaving. Until a remote
 * player connects, only the waiting text shows. The score and winner texts appear on the first
 * connection and hide again once no remote players remain. A win replaces the list with the
 * winner's name and tints the image with WinColor, and the next score update restores both.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Oblerio
{
    public class GameScoresCanvas : MonoBehaviour
    {
        public Text ScoresText;
        public Text WinnerText;
        public Text WaitPlayersText;
        public Image Image;
        public Color WinColor;
        private Color DefaultColor;
        private NetworkScores scores;
        private SingleLevelNetworkManager manager;
        void Start()
        {
            // Captured before any tint so OnUpdated can put it back after a win.
            DefaultColor = Image.color;
            ScoresText.enabled = false;
            WinnerText.enabled = false;
            WaitPlayersText.enabled = true;
            scores = GameObject.FindObjectOfType<NetworkScores>();
            scores.OnUpdated += OnUpdated;
            scores.OnWinner += OnWinner;
            // Renders the current list immediately instead of waiting for the next change.
            OnUpdated(scores);

            manager = GameObject.FindObjectOfType<SingleLevelNetworkManager>();
            manager.OnPlayerConnected += OnPlayerConnect;
            manager.OnPlayerDisconnected += OnPlayerDisconnect;
        }

        void OnPlayerConnect(RemotePlayer remote_player)
        {
            ScoresText.enabled = true;
            WinnerText.enabled = true;
            WaitPlayersText.enabled = false;
        }

        void OnPlayerDisconnect(RemotePlayer remote_player)
        {
            // Texts hide only when the last remote player leaves, not on every disconnect.
            if (manager.RemotePlayers.Count == 0)
            {
                ScoresText.enabled = false;
                WinnerText.enabled = false;
                WaitPlayersText.enabled = true;
            }
        }

        void OnUpdated(NetworkScores sender)
        {
            string score_text = "     SCORES:     \n";

            foreach (ScoreItem score in scores.scores)
            {
                // Each score prints as two characters followed by a space and the name: 0 becomes
                // "--", 7 becomes "07", and 12 stays "12".
                if (score.score == 0) score_text += "--";
                else if (score.score < 10) score_text += "0" + score.score.ToString();
                else score_text += score.score.ToString();

                score_text += " " + score.name + "\n";
            }

            ScoresText.text = score_text;

            // Clearing here ends any winner display, so a win stays on screen until the next
            // update.
            WinnerText.text = string.Empty;
            Image.color = DefaultColor;
        }

        void OnWinner(NetworkScores sender, ScoreItem score)
        {
            ScoresText.text = string.Empty;
            WinnerText.text = "WINNER\n" + score.name;
            Image.color = WinColor;
        }


    }
}
