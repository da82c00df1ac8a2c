/*
 * Picks random tiles in the current room's grid extent as emptiness spawners. Each pick scans
 * dungeonTiles from index 0 up to the room's XSize and YSize for eligible tiles and chooses one at
 * random. The retry counter is a field on the asset, so it is reset both when a pick succeeds and
 * when the call gives up.
 */
using System.Collections.Generic;
using DungeonsOfLoot.Entities.Gameplay;
using UnityEngine;
[CreateAssetMenu(menuName="Dungeon of Loot/Emptiness Spawning/Complete Spawning")]
public class CompleteEmptinessSpawning : EmptinessSpawningBase
{
    [SerializeField] int _maxAmountToSpawn = 5;
    [SerializeField] int _maxRetryAmount = 10;
    int _currentRetryAmount = 0;

    

    public override List<DungeonTile> SpawnEmptiness(int amountToSpawn, RoomLocation currentRoom,Vector2 playerPosition, DungeonTile[,] dungeonTiles, List<DungeonTile> emptinessSpawners)
    {
        List<DungeonTile> spawners = new List<DungeonTile>();

        // Caps the picks, so a request of 8 with the default 5 yields at most 5 tiles; zero or
        // negative requests return an empty list.
        if (amountToSpawn > _maxAmountToSpawn)
            amountToSpawn = _maxAmountToSpawn;

        for (int s = 0; s < amountToSpawn; s++)
        {
            bool foundSpawner = false;
            // Candidates are gathered fresh for each pick and none are removed, so the same tile
            // can be returned by more than one pick.
            List<DungeonTile> possibleSpawn = new List<DungeonTile>();

            while (!foundSpawner)
            {
                for (int x = 0; x <= currentRoom.Room.XSize - 1; x++)
                {
                    for (int y = 0; y <= currentRoom.Room.YSize - 1; y++)
                    {
                        // Eligible tiles are any type but Empty or NoTile, not at the player's
                        // position compared as grid coordinates, and at EmptinessStage 0.
                        if (dungeonTiles[x, y].TileType != TileType.Empty
                            && dungeonTiles[x, y].TileType != TileType.NoTile
                            && playerPosition != new Vector2(x, y)
                            && dungeonTiles[x,y].EmptinessStage == 0)
                            possibleSpawn.Add(dungeonTiles[x, y]);
                    }
                }

                if (possibleSpawn.Count > 0)
                {
                    foundSpawner = true;
                    int random = Random.Range(0, possibleSpawn.Count);
                    DungeonTile dungeonSpawner = possibleSpawn[random];
                    spawners.Add(dungeonSpawner);
                    _currentRetryAmount = 0;
                }
                else
                {
                    // With the default 10 the call gives up after 11 empty scans: the counter
                    // climbs from 0 to 10, then the next empty scan returns what was found so far.
                    if (_currentRetryAmount >= _maxRetryAmount)
                    {
                        _currentRetryAmount = 0;
                        return spawners;
                    }

                    _currentRetryAmount++;
                }
            }
        }
        return spawners;
    }
}
