/*
 * Asset describing a percentage buff or debuff on one game aspect, with its player-facing text
 * built from Type, EffectsWhat and Amount.
 */
using System;
using UnityEngine;
[CreateAssetMenu(menuName = "Dungeon of Loot/Effect")]
public class Effect : ScriptableObject
{
    public BuffOrDebuff Type;
    public EffectsWhat EffectsWhat;

    [Range(0, 100)]
    public float Amount;

    /// <summary>
    /// Rebuilt on every read, so it follows later changes to the fields.
    /// </summary>
    public string Description => FormDescription();

    /// <summary>
    /// Returns Amount percent of initialValue, e.g. 200 with Amount 15 gives 30. The result is
    /// positive for Buff, which raises, and negative for every other type.
    /// </summary>
    public float CalculateEffectAmount(float initialValue)
    {
        if (Type == BuffOrDebuff.Buff)
            return initialValue / 100 * Amount;
        else
            return -(initialValue / 100 * Amount);
    }

    private string FormDescription()
    {
        var description = "";

        description += Type == BuffOrDebuff.Buff ? "Raises " : "Lowers ";

        // A target outside these four cases adds no text, giving e.g. "Lowers by 10%".
        switch(EffectsWhat)
        {
            case EffectsWhat.DungeonShifting:
                description += "time between dungeon shifts ";
                break;
            case EffectsWhat.EmptinessSpread:
                description += "time between the spread of emptiness ";
                break;
            case EffectsWhat.LootSpawns:
                description += "the value of loot spawns ";
                break;
            case EffectsWhat.PlayerSpeed:
                description += "player speed ";
                break;
        }

        // The ### format prints the rounded whole number, so 12.6 shows as 13 and 0 prints no
        // digits; Buff, PlayerSpeed, 15 gives "Raises player speed by 15%".
        description += string.Format("by {0:###}%", Amount);

        return description;
    }
}
