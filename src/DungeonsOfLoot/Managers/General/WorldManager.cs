/*
 * Holds game-wide state in static members: gold, 0–100 volumes, input type and controller icons,
 * dungeon modifier flags, marketing data and unread-notification flags. Initialise loads these
 * once from PlayerPrefs and JSON files, and the unlock and notification methods depend on the path
 * and dictionary it sets up. The gold methods return false and leave gold alone until Initialise
 * has run. Unlocks and notification states persist as JSON files, everything else through
 * PlayerPrefs.
 */
using DungeonsOfLoot.Entities.General;
using Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Math = Extensions.Math;

namespace DungeonsOfLoot.Managers.General
{
	public static class WorldManager
	{
		public static bool DisplayControllerIcons { get; private set; }
		private static int _currentGold;
		public static float BackgroundMusicVolume { get; private set; }
		public static float SoundEffectsVolume { get; private set; }

		private static bool _initialised;

		public static bool IsDemoMode { get; private set; }
		public static MarketingData MarketingData { get; private set; }

		public static DisplayInputType CurrentInputType { get; private set; }

		public static bool EmptinessSpawns { get; private set; }
		public static bool DungeonLayoutVisible { get; private set; }
		public static bool TrapPlants { get; private set; }
		public static bool MoodsActive { get; private set; }
		public static bool ShowRoomsWithLoot { get; private set; }
		public static bool DungeonsHaveNpcs { get; private set; }
		public static bool DungeonsHaveStatues { get; private set; }

		private static string _unlockFilePath;
		private static Dictionary<string, bool> _unreadNotifications;

		public static void Initialise(int gold)
		{
			// The guard stops a repeat call from reloading files or overwriting gold that has
			// changed since the first call.
			if (!_initialised)
			{
				_currentGold = gold;
				_unlockFilePath = Application.persistentDataPath + "\\unlocks.json";

				if (File.Exists(Application.persistentDataPath + "\\notificationstates.json"))
				{
					// JsonUtility cannot read a Dictionary directly, so the file holds a
					// Notifications object that is converted here.
					_unreadNotifications = JsonUtility.FromJson<Notifications>(File.ReadAllText(Application.persistentDataPath + "\\notificationstates.json")).ToDictionary();
				}
				else
				{
					SetupUnreadNotifications();
				}
				// This path is relative to the working directory, not persistentDataPath. Without
				// the file, the marketing screen stays off.
				if (File.Exists(".\\marketing.json"))
				{
					MarketingData = JsonUtility.FromJson<MarketingData>(File.ReadAllText(".\\marketing.json"));
				}
				else
				{
					MarketingData = new MarketingData() { ShowMarketingScreen = false, MarketingText = string.Empty };
				}
				// Missing keys read as 0, so on a first run both volumes are 0 until ResetVolumes
				// or a setter writes them.
				BackgroundMusicVolume = PlayerPrefs.GetFloat("MusicVolume");
				SoundEffectsVolume = PlayerPrefs.GetFloat("EffectsVolume");

				// Flags are stored as 1 or 0. The second argument applies when the key is absent,
				// so only DungeonLayoutVisible and ShowRoomsWithLoot default to off.
				EmptinessSpawns = PlayerPrefs.GetInt("EmptinessSpawns", 1) == 1;
				DungeonLayoutVisible = PlayerPrefs.GetInt("DungeonLayoutVisible", 0) == 1;
				TrapPlants = PlayerPrefs.GetInt("TrapPlants", 1) == 1;
				MoodsActive = PlayerPrefs.GetInt("MoodsActive", 1) == 1;
				ShowRoomsWithLoot = PlayerPrefs.GetInt("ShowRoomsWithLoot", 0) == 1;
				DungeonsHaveNpcs = PlayerPrefs.GetInt("DungeonsHaveNpcs", 1) == 1;
				DungeonsHaveStatues = PlayerPrefs.GetInt("DungeonsHaveStatues", 1) == 1;
			}


			// Runs on every call, repeats included, so demo mode is off after any Initialise.
			IsDemoMode = false;
			_initialised = true;
		}

		private static void SetupUnreadNotifications()
		{
			_unreadNotifications = new Dictionary<string, bool>();
			_unreadNotifications.Add("Unlocks", false);
		}

		public static bool TryGetGold(out int gold)
		{
			gold = 0;
			if (_initialised)
			{
				gold = _currentGold;
			}
			return _initialised;
		}

		public static bool TrySetGold(int add, Action completeAction = null)
		{
			if (_initialised)
			{
				_currentGold += add;
				if (completeAction != null)
				{
					completeAction();
				}

				PlayerPrefs.SetInt("PlayerGold", _currentGold);
			}
			return _initialised;
		}

		public static bool TryHalveGold()
		{
			if (_initialised)
			{
				if (_currentGold > 1)
				{
					// Integer division rounds down, so 7 becomes 3, and gold of 0 or 1 is left as
					// is. The result is not written to PlayerPrefs until SaveGold or TrySetGold
					// runs.
					_currentGold /= 2;
				}
			}
			return _initialised;
		}

		public static void SaveGold()
		{
			PlayerPrefs.SetInt("PlayerGold", _currentGold);
		}


		public static bool ToggleUsingController()
		{
			DisplayControllerIcons = !DisplayControllerIcons;
			return DisplayControllerIcons;
		}

		public static void UpdateMusicVolume(float newVolume)
		{
			// Kept as the 0–100 setting, as PlayerPrefs stores it; the title maps it for the mixer.
			BackgroundMusicVolume = newVolume;
			PlayerPrefs.SetFloat("MusicVolume", newVolume);
		}

		public static void UpdateSfxVolume(float newVolume)
		{
			SoundEffectsVolume = newVolume;
			PlayerPrefs.SetFloat("EffectsVolume", newVolume);
		}

		public static void ResetVolumes()
		{
			BackgroundMusicVolume = 50;
			SoundEffectsVolume = 50;

			PlayerPrefs.SetFloat("MusicVolume", 50);
			PlayerPrefs.SetFloat("EffectsVolume", 50);
		}

		public static List<int> LoadUnlocks()
		{
			if (!File.Exists(_unlockFilePath)) { return new List<int>(); }

			return JsonUtility.FromJson<Unlocks>(File.ReadAllText(_unlockFilePath)).Items;
		}

		public static void SaveUnlocks(List<int> unlocks)
		{
			// The list is wrapped in Unlocks because JsonUtility serialises objects, not bare
			// lists. Each save overwrites the whole file.
			string jsonFile = JsonUtility.ToJson(new Unlocks()
			{
				Items = unlocks
			});

			File.WriteAllText(_unlockFilePath, jsonFile);
		}

		public static void UpdateInputType(DisplayInputType inputType)
		{
			CurrentInputType = inputType;

			// Only these two gamepad types turn controller icons on; every other type turns them
			// off.
			if(inputType == DisplayInputType.XInputControllerWindows || inputType == DisplayInputType.DualShock4GamepadHID)
			{
				DisplayControllerIcons = true;
			}
			else
			{
				DisplayControllerIcons = false;
			}
		}

		public static bool HasUnreadNotification(string id)
		{
			// Indexing throws for an id missing from the dictionary. A fresh setup adds only
			// "Unlocks".
			return _unreadNotifications[id];
		}

		public static void SetUnreadNotificationState(string id, bool unread, Action postUpdate)
		{
			// Each change rewrites the whole notification file before postUpdate runs, and
			// postUpdate cannot be null.
			_unreadNotifications[id] = unread;
			string jsonFile = JsonUtility.ToJson(_unreadNotifications.ToNotifications());
			File.WriteAllText(Application.persistentDataPath + "\\notificationstates.json", jsonFile);

			postUpdate.Invoke();
		}


		// Modifiers
		public static void UpdateModifiers()
		{
			// Uses the same keys and defaults as Initialise, so values written to PlayerPrefs
			// afterwards take effect without a restart.
			EmptinessSpawns = PlayerPrefs.GetInt("EmptinessSpawns", 1) == 1;
			DungeonLayoutVisible = PlayerPrefs.GetInt("DungeonLayoutVisible", 0) == 1;
			TrapPlants = PlayerPrefs.GetInt("TrapPlants", 1) == 1;
			MoodsActive = PlayerPrefs.GetInt("MoodsActive", 1) == 1;
			ShowRoomsWithLoot = PlayerPrefs.GetInt("ShowRoomsWithLoot", 0) == 1;
			DungeonsHaveNpcs = PlayerPrefs.GetInt("DungeonsHaveNpcs", 1) == 1;
			DungeonsHaveStatues = PlayerPrefs.GetInt("DungeonsHaveStatues", 1) == 1;
		}
	}
}
