/*
 * On mission completion it saves the time, logs the event and stops the mission timer. It then
 * runs game time at 0.1 for half a second before freezing it, and shows the result panel, whose
 * continue callback changes scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	public class Survive02CompleteSequence : CompleteSequence
	{
        protected override IEnumerator OnExec()
        {
            SaveTime();
            LogEvent();

            session.Timer.Stop();
            GameTime.Scale = 0.1f;
            yield return new WaitForSeconds(0.5f);
            GameTime.Scale = 0.0f;

            Survive02CompleteCanvas.Complete(Continue);

            yield return false;
        }

        void Continue()
        {
            ChangeScene();
        }
	}
}
