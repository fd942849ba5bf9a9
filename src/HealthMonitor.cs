/*
 * While enabled, sends an unreliable DeviceHealth message every five seconds with the device
 * serial and the battery level. The serial is read only on Android and is empty on other
 * platforms.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {

public class HealthMonitor : NetworkComponent {
	void Start () {
		StartCoroutine(SendHealthReports());
	}

	IEnumerator SendHealthReports () {
		string serial = string.Empty;

		if (Application.platform == RuntimePlatform.Android) {
			var jo = new AndroidJavaObject("android.os.Build");
			serial = jo.GetStatic<string>("SERIAL");
		}

		NetworkWriter writer;

		var wait = new WaitForSeconds(5f);
		while (enabled) {
			yield return wait;
			writer = net.InitWriter(NetworkMessageType.DeviceHealth );
			writer.Write(serial);
			writer.Write(get_battery());
			net.SendUnReliable(writer.AsArray());
		}
	}

	/// <summary>
	/// Returns the Android battery percentage read from the system file, 100 on other platforms,
	/// and -1 when reading or parsing fails.
	/// </summary>
	float get_battery () {
		try {
			if (Application.platform == RuntimePlatform.Android) {
				string text = File.ReadAllText("/sys/class/power_supply/battery/capacity");
				return float.Parse (text);
			}
			else {
				return 100;
			}
		}
		catch (Exception ) {
		}
		return -1;
	}
}

} // namespace
