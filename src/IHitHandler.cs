/*
 * Defines the kinds of source that can cause a hit and the contract for receiving one: source id,
 * origin, direction, impact point and damage amount.
 */
using UnityEngine;

namespace Oblerio
{
    public enum HitSourceType
    {
        PlayerShoot,
        EnemyShoot,
        Explosion,
        EnvironmentLaser,
    }

    public interface IHitHandler
    {
        bool ApplyHit(int source_id,
                      HitSourceType source_type,
                      Vector3 source,
                      Vector3 direction,
                      Vector3 point,
                      int amount);
    }

    public interface INetworkHit
    {
        void CmdHit(Vector3 source, Vector3 direction, Vector3 point, float amount);
    }

}
