/*
 * Drives the local player's weapons. It builds them from WeaponsPrefab, keeps an ammo pool
 * starting at 100, switches weapons on input, fires the current one each frame and places a sight
 * marker where the muzzle ray lands. ConsumeAmmo, AddAmmo and SetAmmo raise OnAmmoCountChanged,
 * and switching raises WeaponChanged for UI listeners. Update does nothing until Start has waited
 * two frames and fetched the network object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Oblerio
{
    public class WeaponManagerLocal : WeaponManager
    {
        public GameObject WeaponSightPrefab;

        [HideInInspector]
        public LocalPlayer player;

        [HideInInspector]
        public List<BaseWeapon> Weapons;

        [HideInInspector]
        public BaseWeapon CurrentWeapon;

        public PlayerInputAction ShootAction;
        public PlayerInputAction SwitchAction;

        private int current_weapon = 0;
        private int ammo_count = 100;

        public event Action<WeaponManager, BaseWeapon, int> WeaponChanged;
        public event Action<WeaponManagerLocal, int> OnAmmoCountChanged;

        private bool ready = false;

        private GameObject WeaponSight;

        private void Awake()
        {
            player = GetComponent<LocalPlayer>();

            {
                var obj = Instantiate(WeaponsPrefab);
                obj.transform.SetParent(transform, false);
            }

            // GetComponentsInChildren skips inactive objects by default, so only weapons active in
            // the prefab instance are collected, and at least one is needed because Weapons[0] is
            // read next.
            this.Weapons = new List<BaseWeapon>(GetComponentsInChildren<BaseWeapon>());

            this.CurrentWeapon = this.Weapons[0];

            foreach (var weapon in this.Weapons)
            {
                weapon.Manager = this;
                weapon.Player = this.player;
                weapon.gameObject.SetActive(false);
            }
            this.CurrentWeapon.gameObject.SetActive(true);

            this.WeaponSight = Instantiate(WeaponSightPrefab);
            this.WeaponSight.gameObject.SetActive(false);
        }

        private IEnumerator Start()
        {
            this.ShootAction = PlayerInput.GetAction("Shoot");
            this.SwitchAction = PlayerInput.GetAction("SwitchWeapon");

            yield return null;
            yield return null;

            net = GetComponent<NetworkObject>();

            init_aim();

            ready = true;
        }

        private void Update()
        {
            if (!this.ready)
            {
                return;
            }

            // Switching is handled before firing, so a switch and a shot in the same frame fire
            // the new weapon.
            if (this.SwitchAction.WasPressed)
            {
                this.NextWeapon();
            }

            this.UpdateWeaponSight();

            this.CurrentWeapon.OnUpdate(this.ShootAction);
        }

        private void UpdateWeaponSight()
        {
            if (ammo_count == 0)
            {
                WeaponSight.SetActive(false);
                return;
            }

            Vector3 direction = player.Camera.Aim.transform.position - this.BulletSpawnPosition.position;

            RaycastHit hit;
            var is_hit = Physics.Raycast(this.BulletSpawnPosition.position, direction,
                                         out hit, 1000f, GameConfig.Data.ShootLayerMask);

            if (is_hit)
            {
                var d = Vector3.Distance(hit.point, player.Camera.Aim.transform.position);

                // The sight marks where the muzzle ray actually lands and is shown only when that
                // point is more than 5 units from the aim point, for example when a wall stands
                // between the muzzle and the target.
                if (d > 5f)
                {
                    WeaponSight.SetActive(true);
                    // Pulled 0.05 units back toward the muzzle so the marker sits just in front of
                    // the surface, facing along its normal.
                    WeaponSight.transform.position = hit.point + direction.normalized * -0.05f;
                    WeaponSight.transform.rotation = Quaternion.LookRotation(hit.normal);
                }
                else
                {
                    WeaponSight.SetActive(false);
                }
            }
            else
            {
                WeaponSight.SetActive(false);
            }
        }

        private void NextWeapon()
        {
            this.CurrentWeapon.gameObject.SetActive(false);

            this.current_weapon++;
            // Wraps back to the first weapon, so with 3 weapons the index goes 0, 1, 2, 0.
            if (this.current_weapon == this.Weapons.Count)
            {
                this.current_weapon = 0;
            }

            this.CurrentWeapon = this.Weapons[this.current_weapon];
            this.CurrentWeapon.gameObject.SetActive(true);

            if (WeaponChanged != null)
            {
                WeaponChanged(this, this.Weapons[this.current_weapon], this.current_weapon);
            }
        }

        public void Stop()
        {
            // Disabling the component stops Update, so no switching, sight updates or firing
            // happen afterwards.
            this.enabled = false;
        }

        public int AmmoCount
        {
            get { return ammo_count; }
        }

        public override int ConsumeAmmo(int count)
        {
            if (count == 0)
            {
                return 0;
            }

            var result = 0;
            // Partial requests drain the pool: with 7 left, a request for 10 returns 7, sets the
            // count to 0 and raises the event with -7; with 0 left it returns 0 and still raises
            // the event.
            if (this.ammo_count >= count)
            {
                this.ammo_count = this.ammo_count - count;
                result = count;
            }
            else
            {
                result = this.ammo_count;
                this.ammo_count = 0;
            }

            if (this.OnAmmoCountChanged != null)
            {
                this.OnAmmoCountChanged(this, -result);
            }

            return result;
        }

        public void AddAmmo(int count)
        {
            this.ammo_count = this.ammo_count + count;

            if (this.OnAmmoCountChanged != null)
            {
                this.OnAmmoCountChanged(this, count);
            }
        }

        public void SetAmmo(int count)
        {
            this.ammo_count = count;

            if (this.OnAmmoCountChanged != null)
            {
                // Passes the new total as the diff rather than the change, so listeners see any
                // positive total as a gain.
                this.OnAmmoCountChanged(this, count);
            }
        }

        private void init_aim()
        {
            // Subscribes to the first WeaponManagerLocal found in the scene, then calls the
            // handler once with a zero diff so the aim matches the current ammo.
            var weapons = FindObjectOfType<WeaponManagerLocal>();
            weapons.OnAmmoCountChanged += onAmmoCountChanged;
            onAmmoCountChanged(this, 0);
        }

        private void onAmmoCountChanged(WeaponManagerLocal weapons, int diff)
        {
            if (weapons.AmmoCount > 0 && !this.player.Camera.Aim.gameObject.activeSelf)
            {
                this.player.Camera.Aim.gameObject.SetActive(true);
            }
            if (weapons.AmmoCount == 0 && this.player.Camera.Aim.gameObject.activeSelf)
            {
                this.player.Camera.Aim.gameObject.SetActive(false);
            }
        }

    }

}
