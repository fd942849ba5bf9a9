/*
 * Shows collected and total points, for example 7/100. It flashes the image on progress, or sets
 * CompleteColor once the total is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class SurvivePointPickupCounterCanvas : MonoBehaviour
	{
        SurviveGameSession session;

		public Text text;
		public Image image;

        public Color BaseColor;
        public Color PickColor;
        public Color CompleteColor;

        private int count;

        private Coroutine coroutine;

        public void UpdateCounter(int collected, int total)
        {
            text.text = collected.ToString() + "/" + total.ToString();
            if (collected < total)
            {
                // A flash that is already running is not restarted, so rapid pickups produce a
                // single 0.17-second PickColor flash.
                if (coroutine == null)
                {
                    coroutine = StartCoroutine(pick());
                }
            }
            else
            {
                image.color = CompleteColor;
            }
        }

        IEnumerator pick()
        {
            image.color = PickColor;
            yield return new WaitForSeconds(0.17f);
            image.color = BaseColor;
            // Clearing the handle lets the next pickup start a new flash.
            coroutine = null;
        }
    }
}
