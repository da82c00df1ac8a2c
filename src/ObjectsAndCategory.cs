/*
 * Serializable group of object names listed under one category name.
 */
using System;
using UnityEngine;
[Serializable]
public class ObjectsAndCategory
{
    public string Category;
    public string[] Objects;
}
