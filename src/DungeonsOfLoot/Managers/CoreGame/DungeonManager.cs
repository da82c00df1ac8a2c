/*
 * Holds the dungeon configuration set in the inspector and hands out rooms, layouts, end rooms,
 * room names and loot for the current dungeon. SetupDungeon should run first: it records the
 * dungeon number and story mode, and outside story mode it initialises LootGenerator with five
 * value bands. Dungeon numbers 1 to 4 select the northern, eastern, southern and western assets,
 * and any other number gives null or an empty list. In story mode, GetLoot steps through the
 * current dungeon's non-final narrative loot with a shared counter and hands out the final entry
 * when asked.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Entities.General;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DungeonsOfLoot.Managers.CoreGame
{
    public class DungeonManager : ManagedObjectBehaviour
    {
        [SerializeField] private int _maxEffectCount = 3;
        [SerializeField, Range(10, 20)] private int _minLootRooms = 10;
        [SerializeField] private List<DungeonRoomData> _dungeonRooms;
        [SerializeField] private Loot[] _availableLoot;
        [SerializeField] private Effect[] _availableEffects;
        [SerializeField] private ItemParts _randomItemData;
        [SerializeField] private GameObject _tilePrefab;
        [SerializeField] private Sprite _valueBackground;
        [SerializeField] private RoomNames _roomNames;
        [SerializeField] private List<IconDictionaryKeyValue> _icons;

        [SerializeField] private List<DungeonLayoutData> _dungeonLayouts;
        [SerializeField] private DungeonLayoutData _northernLayout;
        [SerializeField] private DungeonLayoutData _easternLayout;
        [SerializeField] private DungeonLayoutData _southernLayout;
        [SerializeField] private DungeonLayoutData _westernLayout;
        [SerializeField] private DungeonRoomData _northEnd;
        [SerializeField] private DungeonRoomData _eastEnd;
        [SerializeField] private DungeonRoomData _southEnd;
        [SerializeField] private DungeonRoomData _westEnd;
        [SerializeField] private List<NarrativeLoot> _northernLoot;
        [SerializeField] private List<NarrativeLoot> _easternLoot;
        [SerializeField] private List<NarrativeLoot> _southernLoot;
        [SerializeField] private List<NarrativeLoot> _westernLoot;
        private Loot[] _lootInDungeon;
        private int _dungeonNumber = 1;
        private bool _storyMode;
        /// <summary>
        /// Index of the next non-final narrative item for the current dungeon; only GetLoot
        /// advances it, and SetupDungeon leaves it unchanged.
        /// </summary>
        private int _currentStoryItem;
        public override void StartMe(GameObject managers)
        {

        }

        public override void UpdateMe()
        {

        }

        public void SetupDungeon(int dungeonNumber, bool storyMode)
        {
            _storyMode = storyMode;
            _dungeonNumber = dungeonNumber;

            if (!_storyMode)
            {
                // The bands cover 0 to 250 as contiguous integer ranges that do not overlap, so a
                // value of 120 lies in the Rare band (101 to 150).
                List<LootValue> lootValues = new List<LootValue>
                {
                    new LootValue { MinValue = 0, MaxValue = 50, Name = "Common", Colour = Color.white },
                    new LootValue { MinValue = 51, MaxValue = 100, Name = "Uncommon", Colour = Color.green },
                    new LootValue { MinValue = 101, MaxValue = 150, Name = "Rare", Colour = Color.cyan },
                    new LootValue { MinValue = 151, MaxValue = 200, Name = "Legendary", Colour = Color.magenta },
                    new LootValue { MinValue = 201, MaxValue = 250, Name = "Exotic", Colour = Color.yellow }
                };

                // Runs only outside story mode, which matches GetLoot calling
                // LootGenerator.Generate only in that mode.
                LootGenerator.Initialise(_icons.ToDictionary(), lootValues, _randomItemData.Objects, _randomItemData.Actions, _valueBackground);
            }
        }

        public List<DungeonRoomData> GetDungeonRooms() => _dungeonRooms;

        public List<DungeonLayoutData> GetDungeonLayouts() => _dungeonLayouts;

        public DungeonLayoutData GetCurrentStoryLayout()
        {
            if (!_storyMode)
            {
                return null;
            }

            // A dungeon number outside 1 to 4 falls to the default case, so the caller receives
            // null even in story mode.
            switch (_dungeonNumber)
            {
                case 1: return _northernLayout;
                case 2: return _easternLayout;
                case 3: return _southernLayout;
                case 4: return _westernLayout;
                default: return null;
            }
        }

        public DungeonRoomData GetEndRoom()
        {
            // Unlike GetCurrentStoryLayout, this returns the end room whether or not story mode is
            // on.
            switch (_dungeonNumber)
            {
                case 1: return _northEnd;
                case 2: return _eastEnd;
                case 3: return _southEnd;
                case 4: return _westEnd;
                default: return null;
            }
        }

        public GameObject GetTilePrefab() => _tilePrefab;

        public Loot GetLoot(bool isFinal = false)
        {
            // This is the fallback result when story mode matches neither branch below. For
            // example, once the counter reaches 12 and isFinal is false, a plain new Loot is
            // returned.
            Loot loot = new Loot();

            if (!_storyMode)
            {
                loot = LootGenerator.Generate();
            }
            else 
            if(_storyMode && !isFinal && _currentStoryItem < 12)
            {
                // The filtered list is rebuilt on every call, so a story dungeon needs at least 12
                // non-final entries for indices 0 to 11 to be in range.
                loot = GetNarrativeLootForDungeon()[_currentStoryItem].ToLoot();
                _currentStoryItem++;
            }
            else
            if(_storyMode && isFinal)
            {
                // This uses the first entry marked IsFinal and leaves the narrative counter
                // unchanged. First throws if the list has no final entry.
                loot = GetFinalLootForDungeon().ToLoot();
            }

            // Loot from every branch passes through here with an empty effect array.
            loot.ApplyEffects(new Effect[] { });
            return loot;
        }

        public List<RoomName> GetRoomNamesByDungeonNumber()
        {
            // This builds a new list on each call and returns an empty list when no name matches
            // the current dungeon.
            var rooms = _roomNames.Rooms.Where(n => n.Dungeon == _dungeonNumber).ToList();
            return rooms;

        }

        private List<NarrativeLoot> GetNarrativeLootForDungeon()
        {
            switch(_dungeonNumber)
            {
                // The filter keeps the order of the inspector list, so that order sets the
                // sequence in which GetLoot hands out items.
                case 1: return _northernLoot.Where(l => l.IsFinal == false).ToList();
                case 2: return _easternLoot.Where(l => l.IsFinal == false).ToList();
                case 3: return _southernLoot.Where(l => l.IsFinal == false).ToList();
                case 4: return _westernLoot.Where(l => l.IsFinal == false).ToList();
                default: return new List<NarrativeLoot>();
            }
        }

        private NarrativeLoot GetFinalLootForDungeon()
        {
            switch (_dungeonNumber)
            {
                case 1: return _northernLoot.First(l => l.IsFinal == true);
                case 2: return _easternLoot.First(l => l.IsFinal == true);
                case 3: return _southernLoot.First(l => l.IsFinal == true);
                case 4: return _westernLoot.First(l => l.IsFinal == true);
                default: return null;
            }
        }
    }
}
