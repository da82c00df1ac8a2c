using UnityEngine;
/// <summary>
/// The sprites of one dungeon's look, created as an asset from the menu.
/// </summary>
[CreateAssetMenu(menuName = "Dungeon of Loot/Dungeon Theme")]
public class DungeonTheme : ScriptableObject
{
    public Sprite UiBorder;
    public Sprite Button;
    public Sprite ButtonSelected;
    public Sprite BuffIcon;
    public Sprite DebuffIcon;
    public Sprite LootOpen;
    public Sprite LootClosed;
    public Sprite EndFloorIcon;
    public Sprite[] Wall;
    public Sprite[] Floor;
    public Sprite Door;
    public Sprite EmptySpace;
    public Sprite[] EmptySpaceBuildup;
    public Sprite End;
    public Sprite DogStatue;
}
