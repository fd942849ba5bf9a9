/*
 * Clicking, while enabled, toggles the parent PauseMenu's pause state with the full menu swap.
 */
using UnityEngine;

namespace Oblerio
{
	public class UnpauseMenuButton : MenuButton
	{
		protected override void OnClick()
		{
			if (!enabled)
				return;

			GetComponentInParent<PauseMenu>().Toggle(false);
		}
	}
}
