using System.Collections;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// HUD messages: each shows as a row for some seconds, under the rows already shown.
	/// </summary>
	public class HudLogCanvas : MonoBehaviour
	{
		public HudLogRow RowPrefab;

		static HudLogCanvas instance;

		void Awake()
		{
			instance = this;
		}

		public static void Write(string text, float seconds = 3f)
		{
			Debug.Log("HUD: " + text);
			if (instance != null)
				instance.StartCoroutine(instance.show(text, seconds));
		}

		IEnumerator show(string text, float seconds)
		{
			var row = Instantiate(RowPrefab);
			row.transform.SetParent(transform, false);
			row.transform.localPosition = new Vector3(0, -row.Height * (transform.childCount - 1), 0);
			row.Text.text = text;
			row.Time = seconds;

			yield return new WaitForSeconds(seconds);
			Destroy(row.gameObject);
		}
	}
}
