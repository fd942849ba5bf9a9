/*
 * Holds the muzzle, flash light, audio and weapon prefab shared by a player's weapons, and its
 * base ConsumeAmmo grants every request in full.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Oblerio
{
    public class WeaponManager : MonoBehaviour
    {
        public Transform BulletSpawnPosition;
        public Light MuzleFlashLight;
        public AudioSource AudioSource;
        public GameObject WeaponsPrefab;

        [HideInInspector]
        public NetworkObject net;

        public virtual int ConsumeAmmo(int count)
        {
            return count;
        }
    }
}
