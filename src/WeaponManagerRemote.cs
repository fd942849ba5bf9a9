/*
 * Builds a remote player's weapons from WeaponsPrefab, keys them by GameObject name and has each
 * one register its network message handlers, so incoming shots replay on the matching weapon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class WeaponManagerRemote : WeaponManager
    {
        public Dictionary<string, BaseWeapon> Weapons;

        private void Awake()
        {
            this.net = GetComponent<NetworkObject>();

            {
                var obj = Instantiate(WeaponsPrefab);
                obj.transform.SetParent(transform, false);
            }

            this.Weapons = new Dictionary<string, BaseWeapon>();
            
            var child_weapons = this.GetComponentsInChildren<BaseWeapon>();
            foreach (var weapon in child_weapons)
            {
                weapon.Manager = this;
                weapon.ListenRemoteEvents(net);
                // Dictionary.Add throws on a duplicate key, so weapon object names must be unique.
                Weapons.Add(weapon.gameObject.name, weapon);
            }
        }
    }
}
