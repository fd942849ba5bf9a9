/*
 * Pause-menu entry that shows the online player count and offers the multiplayer scene only while
 * someone is online. OnEnable lazily captures the text template and hooks the StartGameButton
 * once. It then refreshes immediately and follows count changes until the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio {
public class PauseMenuMultiplayerState : MonoBehaviour {
    public Text CountText;
    public MaskableGraphic[] Elements;
    string text_template;
    StartGameButton button;

    void OnEnable () {
        // Captured only on the first enable, before "#" is replaced, so re-enabling keeps the
        // original template.
        if (text_template == null) text_template = CountText.text;

        if (button == null) {
            button = GetComponent<StartGameButton> ();
            button.Level = InviteToMultiplayerSettings.MultiplayerScene;
            button.OnButtonClick += OnButtonClick;
        }

        OnOnlinePlayersCountChanged (ClientManager.OnlinePlayersCount);
        ClientManager.OnlinePlayersCountChanged += OnOnlinePlayersCountChanged;
    }

    void OnDisable () {
        ClientManager.OnlinePlayersCountChanged -= OnOnlinePlayersCountChanged;
    }

    void OnOnlinePlayersCountChanged (int count) {
        // E.g. a count of 3 turns every "#" into "3".
        CountText.text = text_template.Replace ("#", count.ToString ());
        foreach (MaskableGraphic element in Elements) {
            element.enabled = ClientManager.OnlinePlayersCount > 0;
        }
        button.enabled = ClientManager.OnlinePlayersCount > 0;
    }

    void OnButtonClick (MenuButton clicked_button) {
        AnalyticsApi.LogEvent (name, "multiplayer.start.from.pause", "scene", InviteToMultiplayerSettings.MultiplayerScene);
    }
}
}
