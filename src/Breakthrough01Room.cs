/*
 * Links a room's section visibility to its enemies and turns destroyed enemies into point pickups.
 * Start resets the collected count, finds the session and the sibling enemies component, then
 * subscribes to enemy and section events. Showing the section activates the enemies at the
 * session's mission level, and hiding it deactivates them. Each destroyed enemy spawns a pooled
 * pickup whose pickup event feeds OnPointPickup.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio
{
    public class BreakThrough01Room : CollectRoomBase
    {
        public Section      RoomSection;

        private BreakThrough01GameSession   session;
        private BreakThrough01RoomEnemies   room_enemies;

        public BreakThrough01Room() {}

        IEnumerator Start()
        {
            PointCountCollected = 0;

            // The session and enemies must be set before subscribing, because both handlers use
            // them.
            session = FindObjectOfType<BreakThrough01GameSession>();
            room_enemies = GetComponent<BreakThrough01RoomEnemies>();
            room_enemies.OnEnemyDestroyed += Enemy_OnEnemyDestroyed;
            RoomSection.ActiveStateChanged += RoomSection_ActiveStateChanged;
            RoomSection.VisibleStateChanged += RoomSection_VisibleStateChanged;

            yield return null;
        }

        private void RoomSection_ActiveStateChanged(Section section)
        {
        }

        private void RoomSection_VisibleStateChanged(Section section)
        {
            Debug.Log("RoomSection_VisibleStateChanged: " + gameObject.name + " | " + section.Active + " | " + section.Visible);

            if (section.Visible)
            {
                // The count that Activate returns becomes this room's point total.
                PointCountTotal = room_enemies.Activate(session.MissionLevel);
            }
            else
            {
                room_enemies.Deactivate();
            }
        }

        private void Enemy_OnEnemyDestroyed(RoomEnemies room, EnemySpawner spawner, Enemy enemy)
        {
            // The pickup appears at the enemy's position, offset by that enemy's DropPos.
            PointPickup pickup = (PointPickup)PoolManager.Pool(session.PointPickupPrefabName, enemy.transform.position + enemy.DropPos, Quaternion.identity);
            pickup.OnPickuped += OnPointPickup;
        }
    }
}
