/*
 * Shows a match clock and the red and blue scores on non-mobile platforms, using the
 * capture-the-flag session's score and result events. The clock starts at the time passed to
 * StartMatch and counts down by one each second; AddTime and StopMatch replace the remaining time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Oblerio {
public class MatchCanvas : MonoBehaviour {
	public Text TimeText;
	public Text RedText;
	public Text BlueText;

	Coroutine time_coroutine;
	float time;

	IEnumerator Start () {
		yield return null;
		if (Application.isMobilePlatform) {
			gameObject.SetActive(false);
			yield break;
		}
		var session = FindObjectOfType<CaptureTheFlagGameSession>();

		session.OnScoresUpdated += OnScoresUpdated;
		session.OnMatchResult += OnMatchResult;
	}

	public void StartMatch (float time) {
		this.time = time;
		time_coroutine = StartCoroutine (TimeCoroutine());
	}

	public void StopMatch (float time) {
		this.time = time;
		UpdateTimeText();
		StopCoroutine(time_coroutine);
		time_coroutine = null;
	}

	public void AddTime (float time) {
		this.time = time;
		UpdateTimeText();
	}

	void UpdateTimeText () {
		// Negative remaining time is shown as zero.
		TimeText.text = GameTime.Format(time > 0 ? time : 0);
	}

	IEnumerator TimeCoroutine () {
		var sec = new WaitForSeconds(1);
		while (enabled) {
			UpdateTimeText();
			yield return sec;
			time -= 1;
		}
		UpdateTimeText();
	}

	void OnScoresUpdated (RoomObjectID team_id, int score) {
		switch (team_id) {
			case RoomObjectID.Team1:
				// Scores below 10 get a leading zero, so 7 shows as "07" and 12 as "12".
				RedText.text = score < 10 ? "0" + score : score.ToString();
				break;
			case RoomObjectID.Team2:
				BlueText.text = score < 10 ? "0" + score : score.ToString();
				break;
		}
	}

	void OnMatchResult (string message, bool win) {
		if (time_coroutine != null)
			StopCoroutine (time_coroutine);
		time_coroutine = null;

		// Called by name through Invoke one second after the result.
		Invoke ("ResetText", 1);
	}

	void ResetText () {
	}
}

} // namespace
