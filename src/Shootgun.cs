/*
 * Fires a spread of hitscan pellets, one per LineRenderer in BulletTraces; each pellet takes one
 * unit of ammo and deals 2 damage to every hit handler it strikes. The local Shoot sends the
 * muzzle position, the pellet count, and an end point and normal for each pellet. The reader-based
 * Shoot replays that list on remote copies, drawing traces and impact effects without applying
 * damage. All traces are hidden again after ShowTime seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class Shootgun : BaseWeapon
    {
        #region public fields
        public LineRenderer[] BulletTraces;
        public float Spread = 1f;
        public float ShowTime = 0.1f;
        #endregion public fields

        private WaitForSeconds show_wait;
        private float HitDamage = 1f;

        private void Start()
        {
            // This overrides the field initializer, so each pellet deals (int)2f = 2 damage.
            this.HitDamage = 2f;
            this.show_wait = new WaitForSeconds(this.ShowTime);
        }

        private void OnDisable()
        {
            // Deactivation stops coroutines before their cleanup loop runs, so every trace is
            // hidden here.
            foreach (var trace in BulletTraces)
            {
                trace.enabled = false;
            }
        }

        protected override IEnumerator Shoot(Vector3 from_pos, Vector3 to_pos)
        {
            // Asks for one ammo per trace; with 8 traces and 5 ammo left it gets 5, so only 5
            // pellets fire, using traces 0 to 4.
            var ammo = Manager.ConsumeAmmo(BulletTraces.Length);
            if (ammo == 0)
            {
                this.PlaySound(this.EmptySounds);

                if (Manager.net != null)
                {
                    writer = Manager.net.InitWriter(NetworkMessageType.ShootShootgunEmpty);
                    Manager.net.SendUnReliable(writer.AsArray());
                }
            }
            else
            {
                this.PlaySound(this.ShootSounds);
                StartCoroutine(FlashLight());

                var direction = (to_pos - from_pos).normalized;

                if (Manager.net != null)
                {
                    writer = Manager.net.InitWriter(NetworkMessageType.ShootShootgun);
                    writer.Write(from_pos);
                    // The pellet count is written before the per-pellet end and normal pairs, so
                    // the receiver knows how many pairs to read.
                    writer.Write(ammo);
                }

                for (var i = 0; i < ammo; i++)
                {
                    // Each component gets a random offset in [-Spread, Spread] added to the unit
                    // direction without renormalizing, so with Spread 1 a pellet can stray far
                    // from the aim line.
                    var dir = direction + new Vector3(UnityEngine.Random.Range(-Spread, Spread),
                                                      UnityEngine.Random.Range(-Spread, Spread),
                                                      UnityEngine.Random.Range(-Spread, Spread));
                    RaycastHit hit;
                    var is_hit = Physics.Raycast(from_pos, dir, out hit, 1000f, GameConfig.Data.ShootLayerMask);
                    var trace = BulletTraces[i];

                    trace.SetPosition(0, from_pos);
                    trace.enabled = true;

                    if (!is_hit)
                    {
                        // trace hit nothing
                        trace.SetPosition(1, from_pos + dir * 100f);

                        if (writer != null)
                        {
                            // dir is not unit length, so a missed pellet's end point lies 100 ×
                            // its length away; a dir of length 1.3 ends 130 units out.
                            writer.Write(from_pos + dir * 100f);
                            writer.Write(Vector3.zero);
                        }
                    }
                    else
                    {
                        // trace hit something
                        trace.SetPosition(1, hit.point);
                        CreateHit(hit.point, hit.normal);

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
                                // The damage direction is the centre aim vector, not this pellet's
                                // spread direction, and a target hit by several pellets gets one
                                // call per pellet.
                                hit_handler.ApplyHit(GetInstanceID(), HitSourceType.PlayerShoot, from_pos, to_pos - from_pos, hit.point, (int)HitDamage);
                            }
                        }
                    }
                }

                if (Manager.net != null)
                {
                    Manager.net.SendUnReliable(writer.AsArray());
                }

                yield return show_wait;

                foreach (var trace in BulletTraces)
                {
                    trace.enabled = false;
                }
            }
        }

        private IEnumerator Shoot(NetworkReader reader)
        {
            var pos1 = reader.ReadVector3();
            // Clamped to the trace count so a larger received count cannot index past the array;
            // any extra pairs are left unread.
            var count = Mathf.Clamp(reader.ReadInt32(), 0, BulletTraces.Length);
            for (var i = 0; i < count; i++)
            {
                var trace = BulletTraces[i];
                var pos2 = reader.ReadVector3();
                var norm = reader.ReadVector3();

                trace.SetPosition(0, pos1);
                trace.SetPosition(1, pos2);
                trace.enabled = true;

                if (norm.x != 0f || norm.y != 0 || norm.z != 0)
                {
                    // trace hit something
                    CreateHit(pos2, norm);
                }
            }
            this.PlaySound(this.ShootSounds);
            StartCoroutine(FlashLight());

            yield return show_wait;

            // Hides every trace, including ones this replay did not use.
            foreach (var trace in BulletTraces)
            {
                trace.enabled = false;
            }
        }

        public override void ListenRemoteEvents(NetworkObject net)
        {
            net.AddMessageHandler(NetworkMessageType.ShootShootgun, OnRemoteShoot);
            net.AddMessageHandler(NetworkMessageType.ShootShootgunEmpty, OnRemoteEmpty);
        }

        private void OnRemoteShoot(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
        {
            LogUI.Write("ShootShootgun");
            StartCoroutine(Shoot(reader));
        }

        private void OnRemoteEmpty(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
        {
            LogUI.Write("ShootShootgunEmpty");
            this.PlaySound(this.EmptySounds);
        }

    }
}
