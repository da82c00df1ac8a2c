/*
 * Serializable wrapper holding an array of LootData records as one object.
 */
using System;
using UnityEngine;
[Serializable]
public class LootCollection
{
    public LootData[] Items;
}
