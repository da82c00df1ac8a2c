/// <summary>
/// Tile kinds numbered 0 to 9 in order, with NoTile fixed apart at 99.
/// </summary>
public enum TileType
{
    Floor,
    Wall,
    Door,
    Empty,
    FloorWithLoot,
    End,
    EmptinessSpawner,
    TogglableWall,
    Trap,
    DogStatue,
    NoTile = 99
}
