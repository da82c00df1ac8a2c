/*
 * Inspector-editable category and icon pairs, with an extension that copies a list of them into a
 * Dictionary keyed by Category.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IconDictionaryKeyValue
{
    public string Category;
    public Sprite Icon;
}

public static class IconDictionaryExtensions
{
    public static Dictionary<string, Sprite> ToDictionary(this List<IconDictionaryKeyValue> icons)
    {
        var dictionary = new Dictionary<string, Sprite>();
        foreach (var icon in icons)
        {
            // Dictionary.Add throws on a repeated or null Category, so each entry needs a distinct
            // name.
            dictionary.Add(icon.Category, icon.Icon);
        }
        return dictionary;
    }
}
