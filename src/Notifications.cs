/*
 * Stores notification read states in a serializable form, and converts between that list and a
 * dictionary from id to unread.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
  class NotificationState
{
  public string Id;
  public bool Unread;
}

[Serializable]
  class Notifications
{
  public List<NotificationState> NotificationStates;

  public Dictionary<string,bool> ToDictionary()
  {
    // Duplicate or null ids make ToDictionary throw, and so does a null list.
    return NotificationStates.ToDictionary(n =>n.Id, n => n.Unread );
  }
}

internal static class DictionaryExtensions
{
  public static Notifications ToNotifications(this Dictionary<string, bool> dic)
  {
    // Entries follow the dictionary's enumeration order, one state per key.
    return new Notifications()
    {
      NotificationStates = dic.Select(i => new NotificationState() {Id = i.Key, Unread = i.Value}).ToList()
    };
  }
}
