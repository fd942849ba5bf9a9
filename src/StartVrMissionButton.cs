/*
 * Mission grid button: exposes its text and image parts for setup, reports an AlignPosition offset
 * by (2, -1, 0) from itself, and ignores clicks while no Level is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class StartVrMissionButton : StartGameButton
	{
		// Text components
		public Text Text;
		public Text Price;
		public Text Time;
		public Text Question;
		public Image BlockedImage;
		
		private Vector3 AlignOffset = new Vector3(2f, -1f, 0);
		
		public override Vector3 AlignPosition
		{
			get
			{
				return transform.position + AlignOffset;
			}
		}

		protected override void OnClick()
		{
			if (String.IsNullOrEmpty(Level))
			{
				return;
			}
			base.OnClick();
		}
	}
}
