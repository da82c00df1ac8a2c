using UnityEngine;

namespace DungeonsOfLoot.Entities.General
{
    /// <summary>
    /// A band of loot values, MinValue to MaxValue inclusive, with its name and colour.
    /// </summary>
    public class LootValue
    {
        public int MinValue;
        public int MaxValue;
        public string Name;
        public Color Colour;
    }
}
