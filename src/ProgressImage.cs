using System;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	/// <summary>
	/// Hold-to-confirm: while Click is held the image fills over FillTime, and a full fill completes it;
	/// letting go empties it.
	/// </summary>
	public class ProgressImage : MonoBehaviour
	{
		public Image Image;
		public float FillTime = 1f;

		public event Action OnComplete;

		void Update()
		{
			if (!PlayerInput.GetAction("Click").IsPressed)
			{
				Image.fillAmount = 0f;
				return;
			}

			Image.fillAmount = Mathf.Min(1f, Image.fillAmount + Time.deltaTime / FillTime);
			if (Image.fillAmount >= 1f)
			{
				// Completes once; the full image stays until the control is shown again.
				enabled = false;
				if (OnComplete != null)
					OnComplete();
			}
		}
	}
}
