/*
 * Menu toggle for invite notifications, stored as the presence of one PlayerPrefs key: no key
 * means enabled. Each click flips the key, saves, logs "on" or "off" and refreshes the ON/OFF
 * label.
 */
using UnityEngine;

namespace Oblerio {
public class InviteToMultiplayerSettings : MenuButton {
    /// <summary>
    /// Shared with the invite banner and the pause menu as the scene they load and report.
    /// </summary>
    public static string MultiplayerScene = "CaptureTheFlag01";

    const string PREFS_KEY = "settings.online.players.notification.off";

    public static bool IsEnabled {
        get {
            return PlayerPrefs.HasKey (PREFS_KEY) == false;
        }
    }

    public UnityEngine.UI.Text Text;

    protected override void OnStart () {
        UpdateText ();
    }

    void UpdateText () {
        Text.text = IsEnabled ? "ON" : "OFF";
    }

    protected override void OnClick () {
        if (IsEnabled) {
            PlayerPrefs.SetInt (PREFS_KEY, 1);
            PlayerPrefs.Save ();
            log_analytics ("off");
        } else {
            PlayerPrefs.DeleteKey (PREFS_KEY);
            PlayerPrefs.Save ();
            log_analytics ("on");
        }

        UpdateText ();
    }

    void log_analytics (string type) {
        AnalyticsApi.LogEvent (name, "multiplayer.invite." + type);
    }
}
}
