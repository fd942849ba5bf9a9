/*
 * Activates Objects one by one, logging each name two seconds before it turns on; four seconds
 * separate activations.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class StepByStepActivation : MonoBehaviour
	{
		public Text LogText;
		public GameObject[] Objects;
		
		private IEnumerator Start()
		{
			foreach (var obj in Objects)
			{
				yield return new WaitForSeconds(2f);
				LogText.text += obj.name + "\n";
				yield return new WaitForSeconds(2f);
				obj.SetActive(true);
			}
		}
	}
}
