/*
 * Picks spawn points for the local player from the TeamSpawnPoint objects whose team matches the
 * player's team, and respawns the local player each time it spawns.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Oblerio {
public class TeamPlayerSpawnManager : PlayerSpawnManager {
	PlayersManager Players;

	List<Transform> team_points;

	protected override void Awake () {
		Players = GetComponent<PlayersManager>();
		Players.OnLocalPlayerSpawn += OnLocalPlayerSpawn;
	}

	protected override Transform GetSpawnPoint () {
		// Points are gathered on first use and cached; with TeamID 0 nothing is cached, so a later
		// call made after a team is set gathers them.
		if (team_points == null) {
			// This is multiplayer and player state is `without team` then no spawn
			if (Players.TeamID == 0) {
				return null;
			}

			team_points = new List<Transform>();
			TeamSpawnPoint[] spawn_points = FindObjectsOfType<TeamSpawnPoint>();
			foreach(TeamSpawnPoint point in spawn_points) {
				if (point.TeamID == Players.TeamID) {
					team_points.Add(point.transform);
				}
			}
		}

		// Random.Range with int bounds excludes the maximum, so three points give an index of 0, 1
		// or 2.
		int index = UnityEngine.Random.Range(0, team_points.Count);
		return team_points[index];

	}

	void OnLocalPlayerSpawn () {
		Respawn(Players.LocalPlayer.transform);
	}
}

} // namespace
