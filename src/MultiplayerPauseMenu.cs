/*
 * Multiplayer pause: unlike the base menu it never touches GameTime.Scale and ignores time_only.
 * While paused it also disables the local player's shooting and movement input, and restores both
 * on unpause.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class MultiplayerPauseMenu : PauseMenu
	{
		// Disable everything
		protected override IEnumerator toggle(bool time_only)
		{
			in_pause = !in_pause;
			StateChanged();
			
			if (in_pause)
			{
				if (player != null)
				{
					player.Shoot.enabled = false;
					player.Move.DisableInput();
				}
				player_camera.gameObject.SetActive(false);

				AlignCamera.enabled = true;
				
				for (int i = 0; i < transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(true);
				}
				
				// One frame passes after the menu children are activated before reset_pause_cam
				// runs.
				yield return null;
				
				reset_pause_cam();
			}
			else
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(false);
				}
				AlignCamera.enabled = false;
				
				player_camera.gameObject.SetActive(true);
				if (player != null)
				{
					player.Move.EnableInput();
					// Movement input returns at once; shooting is re-enabled only 0.1 seconds
					// later.
					yield return new WaitForSeconds(0.1f);
					player.Shoot.enabled = true;
				}
			}
		}
	}	
}
