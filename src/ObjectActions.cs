/*
 * Serializable holder for an array of action strings.
 */
using System;
using UnityEngine;
[Serializable]
public class ObjectActions
{
    public string[] Actions;
}
