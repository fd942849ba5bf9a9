/*
 * Fires one heavy hitscan beam per shot that drains up to 10 ammo and deals at most 6 damage. The
 * local Shoot raycasts, applies damage, sends start, end and normal, then hands off to ShowTrace.
 * Remote copies read those three vectors and call the same ShowTrace, so the beam, impact effect
 * and particle burst look alike on both sides. ShowTrace shrinks the beam's width to zero before
 * hiding it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class HeavyRifle : BaseWeapon
    {
        #region public fields
        public LineRenderer BulletTrace;
        public ParticleSystem Particles;
        public float StartWidth;
        public float EndWidth;
        private WaitForSeconds show_wait;
        #endregion public fields

        private void OnDisable()
        {
            // Deactivation stops the running coroutines, including a ShowTrace in progress, so
            // without this the trace would stay visible.
            this.BulletTrace.enabled = false;
        }

        private IEnumerator ShowTrace(Vector3 pos1, Vector3 pos2, Vector3 norm)
        {
            this.BulletTrace.SetWidth(StartWidth, EndWidth);
            this.BulletTrace.SetPosition(0, pos1);
            this.BulletTrace.SetPosition(1, pos2);
            this.BulletTrace.enabled = true;

            // A zero normal is the miss marker written by the shooter, so no impact effect is
            // spawned for a miss.
            if (norm.x != 0f || norm.y != 0 || norm.z != 0)
            {
                // trace hit something
                CreateHit(pos2, norm);
            }
            else
            {
                Debug.Log("ShowTrace: normal == zero");
            }

            this.Particles.transform.position = pos1;
            // The particle burst starts at the muzzle and is aimed along the beam toward its end
            // point.
            this.Particles.transform.rotation = Quaternion.LookRotation(pos2 - pos1);
            this.Particles.Play();

            // i grows by 1.5 × deltaTime per frame, so the fade to zero width lasts about 0.67 s
            // whatever the frame rate, which is roughly 40 frames at 60 fps.
            for (var i = 0f; i < 1f; i += Time.deltaTime * 1.5f)
            {
                    BulletTrace.SetWidth(Mathf.Lerp(StartWidth, 0f, i), Mathf.Lerp(EndWidth, 0f, i));
                    yield return null;
            }
            this.BulletTrace.enabled = false;
        }

        protected override IEnumerator Shoot(Vector3 from_pos, Vector3 to_pos)
        {
            var ammo = Manager.ConsumeAmmo(10);
            // Damage is capped by the ammo actually taken: with 10 or more ammo the shot consumes
            // 10 and deals 6, and with only 3 left it consumes 3 and deals 3.
            var damage = Mathf.Min(6, ammo);
            if (ammo == 0)
            {
                this.PlaySound(this.EmptySounds);

                if (Manager.net != null)
                {
                    writer = Manager.net.InitWriter(NetworkMessageType.ShootHeavyRifleEmpty);
                    Manager.net.SendUnReliable(writer.AsArray());
                }
            }
            else
            {
                this.PlaySound(this.ShootSounds);
                StartCoroutine(FlashLight());

                var direction = (to_pos - from_pos).normalized;
                // Left at zero on a miss, so ShowTrace sees the same miss marker that remote
                // copies receive.
                Vector3 norm = Vector3.zero;

                if (Manager.net != null)
                {
                    writer = Manager.net.InitWriter(NetworkMessageType.ShootHeavyRifle);
                    writer.Write(from_pos);
                }

                RaycastHit hit;
                var is_hit = Physics.Raycast(from_pos, direction, out hit, 1000f, GameConfig.Data.ShootLayerMask);

                Vector3 pos2;
                if (!is_hit)
                {
                    // trace hit nothing
                    pos2 = from_pos + direction * 100f;

                    if (writer != null)
                    {
                        writer.Write(from_pos + direction * 100f);
                        writer.Write(Vector3.zero);
                    }
                }
                else
                {
                    // trace hit something
                    pos2 = hit.point;
                    norm = hit.normal;

                    if (writer != null)
                    {
                        writer.Write(hit.point);
                        writer.Write(hit.normal);
                    }

                    if (ValidToApplyHit(hit.collider))
                    {
                        var hitHandlers = hit.collider.GetComponents<IHitHandler>();
                        foreach (var hit_handler in hitHandlers)
                        {
                            hit_handler.ApplyHit(GetInstanceID(), HitSourceType.PlayerShoot, from_pos, to_pos - from_pos, hit.point, damage);
                        }
                    }
                }

                if (Manager.net != null)
                {
                    Manager.net.SendUnReliable(writer.AsArray());
                }

                // Yielding the nested IEnumerator makes this coroutine wait until ShowTrace has
                // finished its fade.
                yield return ShowTrace(from_pos, pos2, norm);
            }
        }

        public override void ListenRemoteEvents(NetworkObject net)
        {
            net.AddMessageHandler(NetworkMessageType.ShootHeavyRifle, OnRemoteShoot);
            net.AddMessageHandler(NetworkMessageType.ShootHeavyRifleEmpty, OnRemoteEmpty);
        }

        private void OnRemoteShoot(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
        {
            // The reader's vectors are consumed during this call, because StartCoroutine runs
            // Shoot up to its first yield immediately.
            StartCoroutine(Shoot(reader));
        }

        private void OnRemoteEmpty(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
        {
            this.PlaySound(this.EmptySounds);
        }

        private IEnumerator Shoot(NetworkReader reader)
        {
            var pos1 = reader.ReadVector3();
            var pos2 = reader.ReadVector3();
            var norm = reader.ReadVector3();

            this.PlaySound(this.ShootSounds);
            StartCoroutine(FlashLight());

            yield return ShowTrace(pos1, pos2, norm);
        }

    }
}
