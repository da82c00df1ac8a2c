namespace DungeonsOfLoot.Entities.Gameplay
{
    /// <summary>
    /// An enum that represents which walls should be spawn with room. Edges are represented by the point of on the edge tile iself (e.g. TopLeft => the corner)
    /// </summary>
    public enum RoomEdge
    {
        /// <summary>
        /// The first eight run clockwise from Left. Later values combine two opposite sides or
        /// three sides.
        /// </summary>
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
        None,
        TopBottom,
        LeftRight,
        LeftTopRight,
        TopRightBottom,
        RightBottomLeft,
        BottomLeftTop
    }
}
