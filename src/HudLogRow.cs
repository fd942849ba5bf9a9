/*
 * Holds one HUD log row's text, height, time and background image, and caches that image when the
 * row starts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
    public class HudLogRow : MonoBehaviour
    {
        public Text         Text;
        public float        Height;
        public float        InitPanelAlpha;
        public float        Time;

        [HideInInspector]
        public Image        Image;

        public HudLogRow() { }

        void Start()
        {
            Image = GetComponent<Image>();
            // Replaces any Inspector value with the image's current alpha, so this is the panel's
            // starting alpha.
            InitPanelAlpha = Image.color.a;
        }
    }
}
