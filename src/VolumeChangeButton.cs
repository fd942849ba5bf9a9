/*
 * Button that shifts one mixer volume by VolumeDelta steps and shows the resulting percentage; it
 * aligns to its parent's position and facing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class VolumeChangeButton : MenuButton
	{
		public VolumeSettings.VolumeType VolumeType;
		public int VolumeDelta;
		public Text VolumeText;

		public override Vector3 AlignPosition
		{
			get
			{
				return transform.parent.position;
			}
		}
		
		public override Vector3 AlignDirection
		{
			get
			{
				return transform.parent.forward;
			}
		}
		
		protected override void Start()
		{
			base.Start();
			// Only buttons with a positive delta fill in the label at start.
			if (VolumeDelta > 0)
			{
				VolumeText.text = VolumeSettings.GetVolumePercentage(VolumeType.ToString()) + "%";
			}
		}
		
		protected override void OnClick()
		{
			VolumeText.text = VolumeSettings.ChangeVolume(VolumeType.ToString(), VolumeDelta) + "%";

			// Changing the effects volume plays a sample sound two frames after the change.
			if (VolumeType == VolumeSettings.VolumeType.EffectsVolume)
			 	StartCoroutine(PlayEffectsSound());
		}
		
		private IEnumerator PlayEffectsSound()
		{
			yield return null;
			yield return null;
			SoundManager.Play("gun1");
		}
	}
}
