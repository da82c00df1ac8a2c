/*
 * Builds random Loot from word lists and value bands held in static fields, so Initialise must run
 * before either Generate overload. A name joins a random object and a random action, so "Cup" and
 * "Falling" give "The Cup of Falling.". The icon comes from the object's category and the
 * background colour from the band containing the rolled value, and every item shares the one value
 * background sprite.
 */
using System.Collections.Generic;
using System.Linq;
using DungeonsOfLoot.Entities.General;
using UnityEngine;
public static class LootGenerator
{
    private static List<ObjectsAndCategory> _objects;
    private static List<KeyValuePair<string, string>> _objectsAndCategories;
    private static string[] _actions;
    private static Dictionary<string, Sprite> _categoryIcons;
    private static List<LootValue> _valueColours;
    private static int _maxValue;
    private static Sprite _valueBackground;

    public static void Initialise(Dictionary<string, Sprite> categoryIcons, List<LootValue> valueColours, ObjectsAndCategory[] objects, string[] actions, Sprite valueBackground)
    {
        _objects = objects.ToList();
        // Flattening into name and category pairs makes every object name equally likely, so a
        // category with 3 names is drawn three times as often as one with 1.
        _objectsAndCategories = new List<KeyValuePair<string, string>>();
        foreach (var obj in objects)
        {
            foreach (var name in obj.Objects)
            {
                _objectsAndCategories.Add(new KeyValuePair<string, string>(name, obj.Category));
            }
        }
        _actions = actions;
        Debug.Log(categoryIcons.Count);
        _categoryIcons = categoryIcons;
        _valueColours = valueColours;
        // Random.Range with int arguments excludes its maximum, so the plain Generate rolls values
        // from 1 to 249.
        _maxValue = 250;
        _valueBackground = valueBackground;
    }

    public static Loot Generate()
    {
        var objectAndCategory = _objectsAndCategories[Random.Range(0, _objectsAndCategories.Count)];
        var objectName = objectAndCategory.Key;
        var randomAction = _actions[Random.Range(0, _actions.Length)];
        var randomValue = Random.Range(1, _maxValue);
        // With null categoryIcons the icon is null, but a category missing from a non-null
        // dictionary throws KeyNotFoundException.
        var icon = _categoryIcons?[objectAndCategory.Value];

        return new Loot() 
        { 
            BaseValue = randomValue, 
            Description = "", 
            Icon = icon, 
            RarityBackground = _valueBackground, 
            ValueBackgroundColour = GetValueColour(randomValue), 
            Name = "The " + objectName + " of " + randomAction + "." 
        };
    }

    public static Loot Generate(params string[] rarityList)
    {
        // rarityList must hold at least one name; names are matched to LootValue entries ignoring
        // case, and First throws if no band has that name.
        var rarityName = rarityList[Random.Range(0, rarityList.Length)].ToLower();
        var rarity = _valueColours.First(v => v.Name.ToLower() == rarityName);
        var objectAndCategory = _objectsAndCategories[Random.Range(0, _objectsAndCategories.Count)];
        var objectName = objectAndCategory.Key;
        var randomAction = _actions[Random.Range(0, _actions.Length)];
        // The roll stops one below rarity.MaxValue, because the int overload excludes its maximum.
        var randomValue = Random.Range(rarity.MinValue, rarity.MaxValue);
        var icon = _categoryIcons?[objectAndCategory.Value];
        
        return new Loot()
        {
            BaseValue = randomValue,
            Description = "",
            Icon = icon,
            RarityBackground = _valueBackground,
            ValueBackgroundColour = GetValueColour(randomValue),
            Name = "The " + objectName + " of " + randomAction + "."
        };
    }

    /// <summary>
    /// On a shared boundary, such as 50 in bands 0 to 50 and 50 to 100, the band earlier in the
    /// list wins.
    /// </summary>
    private static Color GetValueColour(int value)
    {
        // Each band covers MinValue to MaxValue inclusive, e.g. 0 to 50 covers 0 to 50.
        // Bands must cover every rolled value or First throws.
        return _valueColours.First(c => c.MinValue <= value && value <= c.MaxValue).Colour;
    }
}
