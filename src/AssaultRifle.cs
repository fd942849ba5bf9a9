/*
 * Fires one hitscan bullet per shot. Each shot takes one unit of ammo, casts a ray up to 1000
 * units from the muzzle toward the aim point, draws a line trace for ShowTime seconds and gives
 * every hit handler on the struck collider 1 damage. The shot is written as start, end and normal
 * and sent unreliably. Remote copies of the weapon replay it through the reader-based Shoot, which
 * only draws the trace and plays effects. With no ammo, the weapon plays the empty sound and sends
 * a message with no payload instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class AssaultRifle : BaseWeapon
    {
        #region public fields
        public LineRenderer BulletTrace;
        public float ShowTime = 0.2f;
        private WaitForSeconds show_wait;
        #endregion public fields

        private void Start()
        {
            // Both the local and remote shot coroutines wait on this cached value, so changing
            // ShowTime after Start has no effect.
            this.show_wait = new WaitForSeconds(this.ShowTime);
        }

        private void OnDisable()
        {
            // Deactivating the weapon's GameObject stops its coroutines before they reach the line
            // that hides the trace, so the trace is hidden here instead.
            this.BulletTrace.enabled = false;
        }

        protected override IEnumerator Shoot(Vector3 from_pos, Vector3 to_pos)
        {
            int ammo = Manager.ConsumeAmmo(1);
            if (ammo == 0)
            {
                this.PlaySound(this.EmptySounds);

                if (Manager.net != null)
                {
                    writer = Manager.net.InitWriter(NetworkMessageType.ShootAssaultRifleEmpty);
                    Manager.net.SendUnReliable(writer.AsArray());
                }
            }
            else
            {
                this.PlaySound(this.ShootSounds);
                StartCoroutine(FlashLight());

                var direction = (to_pos - from_pos).normalized;

                this.BulletTrace.SetPosition(0, from_pos);
                this.BulletTrace.enabled = true;

                if (Manager.net != null)
                {
                    writer = Manager.net.InitWriter(NetworkMessageType.ShootAssaultRifle);
                    writer.Write(from_pos);
                }

                RaycastHit hit;
                // The ray reaches up to 1000 units, but a miss is drawn and sent as a point 100
                // units along the direction.
                var is_hit = Physics.Raycast(from_pos, direction, out hit, 1000f, GameConfig.Data.ShootLayerMask);

                if (!is_hit)
                {
                    // trace hit nothing
                    this.BulletTrace.SetPosition(1, from_pos + direction * 100f);

                    if (writer != null)
                    {
                        writer.Write(from_pos + direction * 100f);
                        // A zero normal is the miss marker that the remote side checks before it
                        // spawns an impact effect.
                        writer.Write(Vector3.zero);
                    }
                }
                else
                {
                    // trace hit something
                    this.BulletTrace.SetPosition(1, hit.point);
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
                            // Every IHitHandler on the collider is called, and the direction
                            // passed is the unnormalized aim vector, not the unit direction.
                            hit_handler.ApplyHit(GetInstanceID(), HitSourceType.PlayerShoot, from_pos, to_pos - from_pos, hit.point, 1);
                        }
                    }
                }

                if (Manager.net != null)
                {
                    Manager.net.SendUnReliable(writer.AsArray());
                }

                yield return show_wait;
                this.BulletTrace.enabled = false;
            }
        }

        public override void ListenRemoteEvents(NetworkObject net)
        {
            net.AddMessageHandler(NetworkMessageType.ShootAssaultRifle, OnRemoteShoot);
            net.AddMessageHandler(NetworkMessageType.ShootAssaultRifleEmpty, OnRemoteEmpty);
        }

        private void OnRemoteShoot(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
        {
            // StartCoroutine runs the coroutine up to its first yield right away, so all three
            // vectors are read while the reader is still inside this handler's call.
            StartCoroutine(Shoot(reader));
        }

        private void OnRemoteEmpty(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
        {
            Debug.Log("ShootAssaultRifleEmpty");
            LogUI.Write("ShootAssaultRifleEmpty");
            this.PlaySound(this.EmptySounds);
        }

        private IEnumerator Shoot(NetworkReader reader)
        {
            var pos1 = reader.ReadVector3();
            var pos2 = reader.ReadVector3();
            var norm = reader.ReadVector3();

            this.BulletTrace.SetPosition(0, pos1);
            this.BulletTrace.SetPosition(1, pos2);
            this.BulletTrace.enabled = true;

            if (norm.x != 0f || norm.y != 0 || norm.z != 0)
            {
                // trace hit something
                CreateHit(pos2, norm);
            }

            this.PlaySound(this.ShootSounds);
            StartCoroutine(FlashLight());

            yield return show_wait;
            this.BulletTrace.enabled = false;
        }
    }
}
