/*
 * Asset bundling object categories and action words in the shapes LootGenerator.Initialise
 * accepts.
 */
using UnityEngine;
public class ItemParts : ScriptableObject
{
    public ObjectsAndCategory[] Objects;
    public string[] Actions;
}
