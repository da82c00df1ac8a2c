/*
 * Base for assets that choose emptiness spawner tiles from a room's tile grid and return them;
 * IsUnlock is hidden from the Inspector.
 */
using System.Collections.Generic;
using DungeonsOfLoot.Entities.Gameplay;
using UnityEngine;
public abstract class EmptinessSpawningBase : ScriptableObject
{
    [HideInInspector]
    public bool IsUnlock = false;
    public int UnlockNumber = 0;

    public abstract List<DungeonTile> SpawnEmptiness(int amountToSpawn, RoomLocation dungeonRoom, Vector2 playerPosition, DungeonTile[,] dungeonTiles, List<DungeonTile> emptinessSpawners);
    
}
