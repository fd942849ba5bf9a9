using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	/// <summary>
	/// Fades the view to black in half a second of real time (paused or not), then calls back.
	/// </summary>
	public class Fade : MonoBehaviour
	{
		const float DURATION = 0.5f;

		public static void FadeOut(Action done)
		{
			var fade = new GameObject("Fade").AddComponent<Fade>();
			fade.StartCoroutine(fade.fade_out(done));
		}

		IEnumerator fade_out(Action done)
		{
			var image = gameObject.AddComponent<Image>();
			for (var t = 0f; t < DURATION; t += Time.unscaledDeltaTime)
			{
				image.color = new Color(0f, 0f, 0f, t / DURATION);
				yield return null;
			}
			done();
		}
	}
}
