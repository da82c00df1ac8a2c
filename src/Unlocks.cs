/*
 * Serializable container for a list of integers held in Items.
 */
using System;
using System.Collections.Generic;

[Serializable]
class Unlocks
{
    public List<int> Items;
}
