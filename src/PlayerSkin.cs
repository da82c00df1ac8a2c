/*
 * Asset holding a skin's base sprite and a sprite sequence for each facing direction.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Dungeon of Loot/Player Skin")]
public sealed class PlayerSkin : ScriptableObject
{
    public Sprite Base;
    public Sprite[] Forward;
    public Sprite[] Left;
    public Sprite[] Back;
    public Sprite[] Right;
}
