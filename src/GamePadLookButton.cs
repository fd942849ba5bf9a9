/*
 * Menu button that cycles the gamepad rotation mode and shows its label. Each time it is enabled
 * it waits three frames, then looks for a GamePadLook and hides itself if none exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class GamePadLookButton : MenuButton
	{
		public Text Text;

		void OnEnable()
		{
			StartCoroutine(Init());
		}
		
		float time_to_init;
		
		IEnumerator Init()
		{
			// hack synchonization problem
			yield return null;
			yield return null;
			yield return null;
			// With no GamePadLook found, the button deactivates itself and the label is never
			// filled in.
			var look = FindObjectOfType<GamePadLook>();
			if (look == null)
			{
				gameObject.SetActive(false);
				yield break;
			}

			UpdateText();
		}
		
		protected override void OnClick()
		{
			// The mode is changed first, so UpdateText shows the newly selected mode.
			GamePadLook.ToggleSettings();
			UpdateText();
		}
		
		private void UpdateText()
		{
			// A mode outside the four cases leaves the text as it was.
			var mode = GamePadLook.GetSettings();
			switch (mode)
			{
			case GamePadLook.RotateMode.Raw:
				Text.text = "Smooth Rotation";
				break;
			case GamePadLook.RotateMode.Constant:
				Text.text = "Fixed Speed Rotation";
				break;
			case GamePadLook.RotateMode.Push:
				Text.text = "Push to Rotate";
				break;
			case GamePadLook.RotateMode.Steps:
				Text.text = "Discrete Rotation";
				break;
			}
		}
	}
}
