using DungeonsOfLoot.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DungeonsOfLoot.Managers.General
{
	public class UnlockManager: ManagedObjectBehaviour
	{
		[SerializeField]
		private List<UnlockItem> _unlocks;

		private List<int> _unlockedItems;

		public override void StartMe(GameObject managers)
		{
		}
		public override void UpdateMe()
		{
			
		}

		/// <summary>
		/// Keeps the passed list itself rather than a copy, so TryUnlock adds to the caller's list.
		/// </summary>
		public void Initialise(List<int> unlockedItems)
		{
			_unlockedItems = unlockedItems;
		}

		public List<UnlockItem> GetItems() => _unlocks;
		public List<int> GetUnlockedIds => _unlockedItems;

		public bool IsUnlocked(int unlockId) => _unlockedItems.Contains(unlockId);
		
		/// <summary>
		/// Returns false when the id is not defined in _unlocks or is already unlocked. On success
		/// it saves the whole list, flags the "Unlocks" notification and runs success.
		/// </summary>
		public bool TryUnlock(int unlockId, Action success = null)
		{
			var unlockedItem = _unlocks.FirstOrDefault(u => u.Id == unlockId);
			if(unlockedItem == null || IsUnlocked(unlockId))
			{
				return false;
			}

			Debug.Log($"Unlocked Item {unlockId}");
			_unlockedItems.Add(unlockId);
			WorldManager.SaveUnlocks(_unlockedItems);
			WorldManager.SetUnreadNotificationState("Unlocks", true, () => { });
			success?.Invoke();
			return true;
		}

		public UnlockItem GetUnlockById(int id)
		{
			return _unlocks.FirstOrDefault(u => u.Id == id);
		}
	}
}
