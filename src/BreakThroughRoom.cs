/*
 * Spawns a point pickup where each subscribed enemy is destroyed and hooks the pickup's event to
 * the inherited OnPointPickup handler. Start must run before enemy deaths count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Oblerio
{
    public class BreakThroughRoom : CollectRoomBase
    {
        public Section RoomSection;
        BreakThroughGameSession session;
        // Use this for initialization
        IEnumerator Start()
        {
            PointCountCollected = 0;
            session = FindObjectOfType<BreakThroughGameSession>();
            // Only enemies that are children when Start runs are subscribed. Enemies added later
            // spawn no pickup.
            var enemies = GetComponentsInChildren<Enemy>();
            foreach(var enemy in enemies)
            {
                enemy.Destroyed += OnEnemyDestroyed;
            }
            yield return null;
        }

        private void OnEnemyDestroyed(Enemy enemy)
        {
            // The handler removes itself, so a repeated Destroyed event from one enemy spawns no
            // second pickup.
            enemy.Destroyed -= OnEnemyDestroyed;

            GameObject pickup = (GameObject)Instantiate(session.PointPickupPrefab,
                enemy.transform.position,
                Quaternion.identity);
            PointPickup pickup_point = pickup.GetComponent<PointPickup>();
            pickup_point.OnPickuped += OnPointPickup;
        }
    }
}
