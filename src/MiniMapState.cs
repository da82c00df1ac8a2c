/// <summary>
/// Represents the current state of mini map
/// </summary>
public enum MiniMapState
{
    /// <summary>
    /// Values run 0 to 6 in order; Unexplored is the default.
    /// </summary>
    Unexplored,
    Explored,
    CurrentLocation,
    End,
    Empty,
    HasLoot,
    HasStatueNpc
}
