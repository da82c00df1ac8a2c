/*
 * Room name entries, each tagged with a dungeon number and a SecretOnly flag, held either in a
 * RoomNames asset or in a serializable RoomList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class RoomNames : ScriptableObject
{
    public List<RoomName> Rooms;
}

[Serializable]
public class RoomList
{
    public List<RoomName> Rooms;
}

[Serializable]
public class RoomName
{
    public int Dungeon;
    public string Name;
    public bool SecretOnly;
}
