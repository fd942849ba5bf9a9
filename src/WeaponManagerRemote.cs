using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    /// <summary>
    /// Remote player's copy: registers every weapon's message handlers so that incoming shots
    /// replay on it.
    /// </summary>
    public class WeaponManagerRemote : WeaponManager
    {
        public Dictionary<string, BaseWeapon> Weapons;

        private void Awake()
        {
            // Must be set before ListenRemoteEvents receives it.
            this.net = GetComponent<NetworkObject>();

            {
                var obj = Instantiate(WeaponsPrefab);
                obj.transform.SetParent(transform, false);
            }

            this.Weapons = new Dictionary<string, BaseWeapon>();
            
            var gens = this.GetComponentsInChildren<BaseWeapon>();
            foreach (var gen in gens)
            {
                gen.Manager = this;
                gen.ListenRemoteEvents(net);
                // Keyed by object name; two weapons with the same name make Add throw.
                Weapons.Add(gen.gameObject.name, gen);
            }
        }
    }
}
