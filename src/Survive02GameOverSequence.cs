/*
 * When the player dies for good, it hides the body, spawns the death effect one unit above it and
 * stops the timer. It then slows and freezes game time and shows the game-over panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	public class Survive02GameOverSequence : GameOverSequence
	{
        protected override IEnumerator OnExec(LocalPlayer player)
        {
            player.HideBody();

            session.InstantiatePlayerDeathPrefab(player.transform.position + Vector3.up, player.transform.rotation);
            session.Timer.Stop();

            GameTime.Scale = 0.1f;
            yield return new WaitForSeconds(0.5f);
            GameTime.Scale = 0.0f;

            Survive02CompleteCanvas.GameOver(Continue);

            yield return false;
        }

        void Continue()
        {
            // Game time was left at 0, so it is restored to normal before GameOverScene loads.
            GameTime.Scale = 1.0f;

            Game.ChangeScene(GameOverScene);
        }

	}
}
