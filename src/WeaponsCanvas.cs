/*
 * Briefly shows the weapon icons, with the current one highlighted, whenever the local manager
 * gains ammo or switches weapons, then hides them after ShowTimeout seconds. Each trigger stops
 * the running show coroutine first, so an older timer cannot hide the icons early.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
    public class WeaponsCanvas : MonoBehaviour
    {
        public Color ActiveColor;
        public Color InactiveColor;
        public float ShowTimeout = 1f;

        public WeaponManagerLocal Weapons;
        public GameObject GamepadIcon;
        public Image[] Icons;

        WaitForSeconds show_wait;
        private Coroutine show_coroutine;

        private int current_weapon_index = 0;

        private IEnumerator Start()
        {
            show_wait = new WaitForSeconds(ShowTimeout);

            this.Weapons.WeaponChanged += this.WeaponChanged;
            this.Weapons.OnAmmoCountChanged += this.AmmoCountChanged;

            // Waits one frame before reading AmmoCount for the initial show or hide.
            yield return null;

            if (Weapons.AmmoCount > 0)
            {
                this.show_coroutine = StartCoroutine(show_icons(true));
            }
            else
            {
                hide_icons();
            }
        }

        private void AmmoCountChanged(WeaponManagerLocal weapons, int dif)
        {
            // Only gains trigger a show; consuming ammo reports a negative diff and leaves the
            // icons as they are.
            if (dif > 0)
            {
                if (this.show_coroutine != null)
                {
                    StopCoroutine(this.show_coroutine);
                }

                this.show_coroutine = StartCoroutine(show_icons(true));
            }
        }

        private void WeaponChanged(WeaponManager weapons, BaseWeapon weapon, int index)
        {
            if (this.show_coroutine != null)
            {
                StopCoroutine(this.show_coroutine);
            }

            this.current_weapon_index = index;
            // Weapon switches show the icons without the gamepad icon, and the index comes
            // straight from the event.
            this.show_coroutine = StartCoroutine(show_icons(false));
        }

        private IEnumerator show_icons(bool show_gamepad)
        {
            for (var i = 0; i < Icons.Length; i++)
            {
                var img = Icons[i];
                // Icons are matched to weapons by position, so an index with no icon leaves all of
                // them in the inactive colour.
                img.color = i == this.current_weapon_index ? this.ActiveColor : this.InactiveColor;
                img.enabled = true;
            }

            if (show_gamepad)
            {
                GamepadIcon.SetActive(true);
            }

            yield return show_wait;
            hide_icons();
        }

        private void hide_icons()
        {
            foreach (var ico in Icons)
            {
                ico.enabled = false;
            }

            GamepadIcon.SetActive(false);
        }
    }
}
