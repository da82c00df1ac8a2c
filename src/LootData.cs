/*
 * Serializable loot record that refers to its icon and file by name rather than by asset; the
 * constructor copies all six values as given, with no checks.
 */
using System;
using UnityEngine;
[Serializable]
public class LootData
{
    public string Name;
    public string Description;
    public int BaseValue;
    public string IconName;
    public string FileName;
    public int DungeonSpawnNumber;

    public LootData(string name, string description, int baseValue, string iconName, string fileName, int dungeonSpawnNumber)
    {
        Name = name;
        Description = description;
        BaseValue = baseValue;
        IconName = iconName;
        FileName = fileName;
        DungeonSpawnNumber = dungeonSpawnNumber;
    }
}
