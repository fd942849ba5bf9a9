/*
 * Shared base for the weapons. It rate-limits firing, passes the muzzle and aim positions to the
 * subclass's Shoot coroutine, and supplies sound, muzzle-flash, impact-effect and friendly-fire
 * helpers that subclasses call while building a shot. Manager and Player are filled in by the
 * owning weapon manager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public abstract class BaseWeapon : MonoBehaviour
    {
        #region public fields
        [HideInInspector]
        public WeaponManager Manager;
        [HideInInspector]
        public LocalPlayer Player;

        public string HitPrefabName;
        public AudioClip[] EmptySounds;
        public AudioClip[] ShootSounds;
        public float Frequency = 1f;
        #endregion public fields

        #region protected fields
        protected float last_fire_time = 0f;

        protected NetworkWriter writer;
        #endregion protected fields

        protected abstract IEnumerator Shoot(Vector3 from_pos, Vector3 to_pos);

        public abstract void ListenRemoteEvents(NetworkObject net);

        public virtual void OnUpdate(PlayerInputAction shoot_action)
        {
            // The interval is 1 / Frequency seconds: Frequency 4 allows a shot every 0.25 s, while
            // Frequency 0 gives an infinite interval and the weapon never fires; a zero timeScale
            // also blocks firing.
            if (shoot_action.IsPressed
                && (Time.time > last_fire_time + 1 / Frequency)
                && Time.timeScale > 0f)
            {
                last_fire_time = Time.time;
                StartCoroutine(Shoot(Manager.BulletSpawnPosition.position, Player.Camera.Aim.transform.position));
            }
        }

        protected void PlaySound(AudioClip[] clips)
        {
            if (Manager.AudioSource.isPlaying)
            {
                Manager.AudioSource.Stop();
            }

            // The int overload of Random.Range excludes its upper bound, so the index lies in
            // 0..Length-1, and clips must hold at least one entry.
            var id = Random.Range(0, clips.Length);
            Manager.AudioSource.PlayOneShot(clips[id]);
        }

        protected IEnumerator FlashLight()
        {
            if (Manager.MuzleFlashLight)
            {
                Manager.MuzleFlashLight.enabled = true;
                yield return null;
                Manager.MuzleFlashLight.enabled = false;
            }
            else
            {
                yield return false;
            }
        }

        protected void CreateHit(Vector3 pos, Vector3 normal)
        {
            // The effect is placed a tenth of the normal off the surface; for example, a hit at
            // (0,0,0) with normal (0,1,0) spawns at (0,0.1,0).
            PoolManager.Pool(HitPrefabName, pos + normal / 10, Quaternion.LookRotation(normal));
        }

        protected bool ValidToApplyHit(Collider collider)
        {
            // player trying to hit self
            if (collider.CompareTag("Player"))
            {
                return false;
            }

            // remote is on the same team as local (no firendly fire)
            if (collider.CompareTag("RemotePlayer")
                && collider.GetComponent<TeamPlayer>().TeamID == Player.Team.TeamID)
            {
                return false;
            }

            return true;
        }
    }
}
