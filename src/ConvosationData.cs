/*
 * Asset holding an ordered ConvosationSegment array; Length mirrors it and is 0 for a fresh asset,
 * because the array starts empty.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Dungeon of Loot/Convosation")]
public sealed class ConvosationData : ScriptableObject
{
    public int Length => Convosation.Length;
    public ConvosationSegment[] Convosation = Array.Empty<ConvosationSegment>();
}
