/*
 * Grows emptiness outward from existing spawner tiles. Each pick starts at a random tile from
 * emptinessSpawners and scans its 3 by 3 neighbourhood. If no tile there is eligible, it hops to a
 * random Empty neighbour and scans again, walking through emptiness until it finds one or runs out
 * of hops. The retry counter is a field on the asset, so it is reset wherever a pick succeeds or
 * the call gives up.
 */
using System.Collections.Generic;
using DungeonsOfLoot.Entities.Gameplay;
using UnityEngine;
[CreateAssetMenu(menuName = "Dungeon of Loot/Emptiness Spawning/From Spawners")]
public class SpawnFromSpawners : EmptinessSpawningBase
{
    [SerializeField] int _maxAmountToSpawn = 5;
    [SerializeField] int _maxRetryAmount = 10;

    int _currentRetryAmount = 0;

    public override List<DungeonTile> SpawnEmptiness(int amountToSpawn, RoomLocation currentRoom, Vector2 playerPosition, DungeonTile[,] dungeonTiles, List<DungeonTile> emptinessSpawners)
    {
        List<DungeonTile> spawners = new List<DungeonTile>();

        // An empty spawner list returns an empty list before the cap is applied.
        if (emptinessSpawners.Count <= 0)
            return spawners;

        if (amountToSpawn > _maxAmountToSpawn)
            amountToSpawn = _maxAmountToSpawn;

        for (int s = 0; s < amountToSpawn; s++)
        {
            // Spawners are drawn with replacement, so one spawner can seed several picks; a null
            // entry here ends all remaining picks, unlike the null check inside the loop.
            DungeonTile dungeonTile = emptinessSpawners[Random.Range(0, emptinessSpawners.Count)];

            if (dungeonTile == null)
                break;

            bool foundSpawner = false;
            List<DungeonTile> possibleSpawn = new List<DungeonTile>();
            List<DungeonTile> possiblePositions = new List<DungeonTile>();

            while (!foundSpawner)
            {
                // A dead end ends only this pick, and the outer loop still tries the remaining
                // ones, with the retry count starting again.
                if (dungeonTile == null)
                {
                    _currentRetryAmount = 0;
                    break;
                }

                // The scan includes the current tile and reads one index either side in x and y,
                // so every tile reached must have neighbours in dungeonTiles on all sides.
                for (int x = dungeonTile.TileX - 1; x <= dungeonTile.TileX + 1; x++)
                {
                    for (int y = dungeonTile.TileY - 1; y <= dungeonTile.TileY +1; y++)
                    {
                        // Eligible tiles have a type other than Wall, EmptinessSpawner, Empty,
                        // Door or NoTile and sit at EmptinessStage 0; Empty tiles become hop
                        // targets instead.
                        if (dungeonTiles[x, y].TileType != TileType.Wall
                            && dungeonTiles[x, y].TileType != TileType.EmptinessSpawner
                            && dungeonTiles[x, y].TileType != TileType.Empty
                            && dungeonTiles[x, y].TileType != TileType.Door
                            && dungeonTiles[x, y].TileType != TileType.NoTile
                            && dungeonTiles[x,y].EmptinessStage == 0)
                            possibleSpawn.Add(dungeonTiles[x, y]);
                        else if (dungeonTiles[x, y].TileType == TileType.Empty)
                            possiblePositions.Add(dungeonTiles[x, y]);
                    }
                }

                if (possibleSpawn.Count > 0)
                {
                    foundSpawner = true;
                    int random = Random.Range(0, possibleSpawn.Count);
                    DungeonTile newDungeonTile = possibleSpawn[random];
                    spawners.Add(newDungeonTile);
                    _currentRetryAmount = 0;
                }
                else
                {
                    // Because the current tile is in its own scan, an Empty current tile can be
                    // chosen again as the next hop. Example: a spawner at (4,4) walled in except
                    // for an Empty tile at (3,4) hops there, and if (2,4) is eligible it is chosen
                    // and the counter resets.
                    if(possiblePositions.Count != 0)
                    dungeonTile = possiblePositions[Random.Range(0, possiblePositions.Count)];
                    else
                        dungeonTile = null;
                    possiblePositions.Clear();

                    _currentRetryAmount++;
                }

                // Aborts the whole call after more than _maxRetryAmount failed hops in one pick (11
                // with the default 10).
                if (_currentRetryAmount > _maxRetryAmount)
                {
                    _currentRetryAmount = 0;
                    return spawners;
                }
            }
        }
        return spawners;
    }
}
