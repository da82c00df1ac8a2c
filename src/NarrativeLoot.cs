/*
 * Asset for fixed story loot; ToLoot copies its text and sprites into a new Loot worth 0 and
 * leaves out IsFinal and the value colour.
 */
using DungeonsOfLoot.Core;
using UnityEngine;

public class NarrativeLoot : ScriptableObject
{
    public string Name;
    public string Description;
    public Sprite Icon;
    public Sprite RarityBackground;
    public bool IsFinal;

    public Loot ToLoot()
    {
        return new Loot() { BaseValue = 0, Description = Description, Name = Name, Icon = Icon, RarityBackground = RarityBackground, };
    }
}
