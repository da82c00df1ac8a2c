using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// One room drawn as a texture, a pixel per tile: white Floor, black Wall, blue Door, clear Empty,
/// yellow FloorWithLoot, green End, magenta EmptinessSpawner, grey TogglableWall, red Trap and cyan
/// DogStatue. Any other colour is NoTile.
/// </summary>
[CreateAssetMenu(menuName = "Dungeon of Loot/Dungeon Room Data")]
public class DungeonRoomData : ScriptableObject
{
    public Texture2D Layout;
    public bool IsSecretRoom;

    public int XSize => Layout == null ? 0 : Layout.width;

    public int YSize => Layout == null ? 0 : Layout.height;

    /// <summary>
    /// Cells marked in isEmpty read Empty. The dog statue reads as Floor unless the room has one.
    /// </summary>
    public TileType[,] LayoutToTileTypes(bool[,] isEmpty, bool hasDogStatue)
    {
        TileType[,] tiles = new TileType[XSize, YSize];

        for (int x = 0; x < XSize; x++)
        {
            for (int y = 0; y < YSize; y++)
            {
                TileType tile = isEmpty[x, y] ? TileType.Empty : ColorToTileType(Layout.GetPixel(x, y));

                if (tile == TileType.DogStatue && !hasDogStatue)
                    tile = TileType.Floor;

                tiles[x, y] = tile;
            }
        }

        return tiles;
    }

    public List<Vector2> GetDoors()
    {
        List<Vector2> doors = new List<Vector2>();

        for (int x = 0; x < XSize; x++)
        {
            for (int y = 0; y < YSize; y++)
            {
                if (ColorToTileType(Layout.GetPixel(x, y)) == TileType.Door)
                    doors.Add(new Vector2(x, y));
            }
        }

        return doors;
    }

    TileType ColorToTileType(Color c)
    {
        if (c.Equals(Color.white))          return TileType.Floor;
        else if (c.Equals(Color.black))     return TileType.Wall;
        else if (c.Equals(Color.blue))      return TileType.Door;
        else if (c.Equals(Color.clear))     return TileType.Empty;
        else if (c.Equals(Color.yellow))    return TileType.FloorWithLoot;
        else if (c.Equals(Color.green))     return TileType.End;
        else if (c.Equals(Color.magenta))   return TileType.EmptinessSpawner;
        else if (c.Equals(Color.grey))      return TileType.TogglableWall;
        else if (c.Equals(Color.red))       return TileType.Trap;
        else if (c.Equals(Color.cyan))      return TileType.DogStatue;
        else                                return TileType.NoTile;
    }
}
