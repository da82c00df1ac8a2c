/*
 * Serializable conversation line: its text plus a flag telling whether the player speaks it.
 */
using System;
using UnityEngine;

[Serializable]
public struct ConvosationSegment
{
    #region Public Fields

    public bool PlayerSpeaking;
    public string Text;

    #endregion
}
