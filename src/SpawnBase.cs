/*
 * Holds inspector references only: a lives label, a spawn point and a model. It has no behaviour
 * of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class SpawnBase : MonoBehaviour
	{
        public Text LivesText;
        public Transform SpawnPoint;
        public GameObject Model;
	}
}
