/*
 * Shows a timed on-screen invitation to join multiplayer, then either switches to the multiplayer
 * scene or logs that the invite was ignored. The object attaches itself to the player camera once
 * the camera spawns, and it listens for invites from ClientManager while it is enabled. An invite
 * stores its count, type and id. If the setting allows, it shows the banner with the count
 * appended to the text captured in Start. While the progress image is being filled, the timer is
 * held at ShowTime. When the timer runs out, the banner hides and an "ignore" event is sent; a
 * completed fill sends "accept" and loads the scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio {
public class InviteToMultiplayer : MonoBehaviour {
    public Canvas Canvas;
    public Text Text;
    public ProgressImage ProgressImage;
    public float ShowTime;
    public Vector3 Position;
    public Vector3 Rotation;


    /// <summary>
    /// Text as authored in the scene, captured before any invite appends its count to it.
    /// </summary>
    string text_template;
    float show_time;
    bool was_pressed;

    int invite_count;
    int invite_type;
    long invite_id;

    void Start () {
        text_template = Text.text;
        Canvas.enabled = false;

        ProgressImage.enabled = false;
        ProgressImage.Image.fillAmount = 0.0f;
        ProgressImage.OnComplete += ProgressImage_OnComplete;

        CameraSpawn.OnCameraSpawn (OnCameraSpawn);
    }
    
    void OnEnable () {
        ClientManager.OnInviteToMultiplayer += OnInviteToMultiplayer;
    }

    void OnDisable () {
        ClientManager.OnInviteToMultiplayer -= OnInviteToMultiplayer;
    }

    private void ProgressImage_OnComplete () {
        log_analytics ("accept");

        Debug.Log ("ProgressImage_OnComplete");
        Game.ChangeScene (InviteToMultiplayerSettings.MultiplayerScene);
    }

    void OnCameraSpawn (PlayerCamera cam) {
        transform.SetParent (cam.Direction);
        transform.localPosition = this.Position;
        transform.localRotation = Quaternion.Euler (this.Rotation);
    }

    void OnInviteToMultiplayer (int count, byte type, long id) {
        invite_count = count;
        invite_type = type;
        invite_id = id;

        if (InviteToMultiplayerSettings.IsEnabled) {
            Text.text = text_template + count;
            Canvas.enabled = true;
            ProgressImage.enabled = true;
            show_time = ShowTime;
        }
    }

    void Update () {
        // Any fill counts as a press and keeps the banner up; e.g. with ShowTime 10, the banner
        // hides about 10 seconds after the fill is back at zero.
        if (ProgressImage.Image.fillAmount > 0.0f) {
            was_pressed = true;
            show_time = ShowTime;
        } else if (show_time > 0.0f) {
            show_time -= Time.deltaTime;
            if (show_time <= 0.0f) {
                show_time = 0.0f;
                Canvas.enabled = false;
                ProgressImage.enabled = false;
                log_analytics ("ignore");
            }
        }
    }

    void log_analytics (string type) {
        AnalyticsApi.LogEvent (
            name,
            "multiplayer.invite." + type,
            "count", invite_count.ToString (),
            "type", invite_type == 0 ? "clients" : "players",
            "id", invite_id.ToString (),
            "pressed", was_pressed ? "1" : "0",
            "scene", InviteToMultiplayerSettings.MultiplayerScene
        );
        // Cleared after each event, so the next invite is reported as not pressed unless it is
        // filled again.
        was_pressed = false;
    }
}
}
