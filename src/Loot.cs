/*
 * Runtime loot item with display data; Value returns BaseValue unchanged, and Effects can only be
 * set through ApplyEffects, which stores the given array.
 */
using UnityEngine;

public class Loot
{
    public string Name;
    public string Description;
    public int BaseValue;
    public Sprite Icon;
    public Sprite RarityBackground;
    public Color ValueBackgroundColour;

    public int DungeonSpawn;

    public int Value => BaseValue;
    public Effect[] Effects { get; private set; }
    public void ApplyEffects(Effect[] effects)
    {
        var addedValue = 0f;

        foreach (var effect in effects)
        {
            var newValue = BaseValue * (effect.Amount / 100f);
            addedValue += newValue;
        }

        Effects = effects;
    }
}
