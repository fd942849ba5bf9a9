/*
 * Swaps one menu for another, moves any PlayerCamera back to x and y zero while keeping its z, and
 * plays a forward or backward click.
 */
using UnityEngine;

namespace Oblerio
{
	public class SwitchMenuButton : MenuButton
	{
		public GameObject OpenMenu;    // Menu to open
		public GameObject CloseMenu;   // Menu to close
		public bool IsForward = true;  // Forward or Backward
		
		protected override void OnClick()
		{
			var cam = FindObjectOfType<PlayerCamera>();
			if (cam != null)
			{
				cam.transform.position = new Vector3(
					0,
					0,
					cam.transform.position.z
				);
			}

			// Closing before opening means that if both fields name one object, it ends up active.
			CloseMenu.SetActive(false);
			OpenMenu.SetActive(true);

			if (IsForward)
				SoundManager.Play("Click_Electronic_10");
			else
				SoundManager.Play("Click_Electronic_11");
		}
	}
}
