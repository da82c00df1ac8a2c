using System;
using UnityEngine;

/// <summary>
/// A struct that represents a pairing between a NPC and a convosation, used to add to npcs
/// </summary>
[Serializable]
public struct NpcConvosatoinPair
{
    #region Public Fields

    /// <summary>
    /// Serializable, so Unity can store the pair inside serialized fields.
    /// </summary>
    public NPC Npc;
    public ConvosationData Convostation;

    #endregion
}
