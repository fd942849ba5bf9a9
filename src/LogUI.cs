using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	/// <summary>
	/// On-screen debug log: lines go to the log and, when the scene has one, to its text.
	/// </summary>
	public class LogUI : MonoBehaviour
	{
		public Text Text;

		static LogUI instance;

		void Awake()
		{
			instance = this;
		}

		public static void Write(string line)
		{
			Debug.Log(line);
			if (instance != null)
				instance.Text.text += line + "\n";
		}
	}
}
