/*
 * Shows the canvas only on the WindowsRift build type and hides it on all others.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Oblerio {
public class LogoCanvas : MonoBehaviour {
	void Start () {
		var canvas = GetComponent<Canvas>();
		canvas.enabled = PlatformInfo.BuildType == BuildType.WindowsRift;
	}
}

} // namespace
