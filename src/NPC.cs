/*
 * Asset naming a character, with its image and an IsStatue flag.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Dungeon of Loot/NPC")]
public sealed class NPC : ScriptableObject
{
    public string Name;
    public Sprite Image;
    public bool IsStatue;
}
