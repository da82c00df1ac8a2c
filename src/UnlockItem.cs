/*
 * Asset describing one unlock by Id, with its title, description and icon.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Dungeon of Loot/Unlock Item")]
public class UnlockItem : ScriptableObject
{
    public int Id;
    public string Description;
    public string Title;
    public Sprite Icon;
}
