/*
 * Tests game rules on objects built by hand, without a running game: how layout and room textures
 * decode, where the start and end rooms go, how emptiness spreading picks its tiles, spawner
 * timing, loot generation, effect amounts, the order of story loot and unlocking. Row builds a
 * texture one pixel high from a list of colours. Tiles builds a grid of DungeonTile objects from
 * rows of characters, and RoomOf wraps such a grid in a room. Dungeon creates a DungeonManager and
 * fills its private fields through Play.Set. Only the unlock test uses a Play, for its fresh data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DungeonsOfLoot.Entities.Gameplay;
using DungeonsOfLoot.Managers.CoreGame;
using DungeonsOfLoot.Managers.General;
using UnityEngine;
using Xunit;

namespace DungeonsOfLoot.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Pixel x of the texture takes colours[x], so a texture made from n colours is n wide and
        /// 1 high.
        /// </summary>
        static Texture2D Row(params Color[] colours)
        {
            var texture = new Texture2D(colours.Length, 1);
            for (int x = 0; x < colours.Length; x++)
                texture.SetPixel(x, 0, colours[x]);
            return texture;
        }

        [Fact]
        public void LayoutColoursReadAsSectionsAndMinimapStates()
        {
            var layout = new DungeonLayoutData
            {
                Layout = Row(Color.white, new Color(0.6f, 0.7f, 0.8f), Color.cyan, Color.green, Color.magenta, Color.red, Color.blue, Color.grey,
                             new Color(0.2509f, 0.2509f, 0.2509f), new Color(1f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 1f), new Color(1f, 1f, 0f),
                             new Color(0.5f, 1f, 0.5f), Color.black, new Color(0.5f, 0.5f, 0.5f, 0.5f)),
            };
            // The first two colours both read as section 1, black and the half-transparent grey
            // read as 0, and the other colours give 2 to 12 in order.
            Assert.Equal(new[] { 1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 0, 0 }, layout.LayoutToSectionNumber().Cast<int>());
            var states = layout.ToMinimapState();
            // Pixels 11, 12 and 13 read as unexplored, end and empty on the minimap.
            Assert.Equal((MiniMapState.Unexplored, MiniMapState.End, MiniMapState.Empty), (states[11, 0], states[12, 0], states[13, 0]));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RandomStartAndEndRoomsAreNeverTheSameRoom(bool presetEnd)
        {
            // One single-pixel room type, 13 names, and a layout two cells wide. The second cell
            // is preset as the end when presetEnd is true.
            var rooms = new List<DungeonRoomData> { new DungeonRoomData { Layout = Row(Color.white) } };
            var names = Enumerable.Range(0, 13).Select(i => new RoomName { Name = $"room {i}" }).ToList();
            var layout = new DungeonLayoutData { Layout = Row(Color.white, presetEnd ? new Color(0.5f, 1f, 0.5f) : Color.white) };
            // Over 20 seeds, the start room is never the end, and exactly one room is the end.
            for (int seed = 0; seed < 20; seed++)
            {
                UnityEngine.Random.InitState(seed);
                var state = new DungeonState();
                var start = state.InitialiseState(rooms, names, layout, 0, 0);
                Assert.False(start.IsEnd);
                Assert.Single(state.Rooms, r => r.IsEnd);
            }
        }

        [Fact]
        public void RoomColoursReadAsTileTypesWithEmptinessAndTheDogStatueFlag()
        {
            var room = new DungeonRoomData
            {
                Layout = Row(Color.white, Color.black, Color.blue, Color.clear, Color.yellow, Color.green, Color.magenta, Color.grey, Color.red, Color.cyan, new Color(0.3f, 0.3f, 0.3f)),
            };
            var isEmpty = new bool[11, 1];
            // The expected type for each pixel in turn. Cyan reads as plain Floor while the dog
            // statue flag is off.
            var expected = new[] { TileType.Floor, TileType.Wall, TileType.Door, TileType.Empty, TileType.FloorWithLoot, TileType.End, TileType.EmptinessSpawner, TileType.TogglableWall, TileType.Trap, TileType.Floor, TileType.NoTile };
            Assert.Equal(expected, room.LayoutToTileTypes(isEmpty, false).Cast<TileType>());
            isEmpty[0, 0] = true;
            // A cell marked in isEmpty reads as Empty whatever its colour. With the flag on, cyan
            // becomes the dog statue.
            var tiles = room.LayoutToTileTypes(isEmpty, true);
            Assert.Equal((TileType.Empty, TileType.DogStatue), (tiles[0, 0], tiles[9, 0]));
            // Only the pixel at x 2 is a door.
            Assert.Equal(new[] { new Vector2(2, 0) }, room.GetDoors());
        }

        /// <summary>Tiles set up from rows of characters, the top row first.</summary>
        static DungeonTile[,] Tiles(params string[] rows)
        {
            var types = new Dictionary<char, TileType> { ['.'] = TileType.Floor, ['#'] = TileType.Wall, ['D'] = TileType.Door, [' '] = TileType.Empty, ['M'] = TileType.EmptinessSpawner };
            var tiles = new DungeonTile[rows[0].Length, rows.Length];
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[0].Length; x++)
                {
                    var go = new GameObject();
                    // Wires two SpriteRenderers into the private _base and _extraInfo fields
                    // before SetupTile runs.
                    var tile = Play.Set(Play.Set(go.AddComponent<DungeonTile>(), "_base", go.AddComponent<SpriteRenderer>()), "_extraInfo", go.AddComponent<SpriteRenderer>());
                    var type = types[rows[y][x]];
                    // Empty tiles get true and 99 in the two slots that depend on type. Every
                    // other tile gets false and 0 there.
                    tile.SetupTile(null, type, false, false, type == TileType.Empty, false, false, Vector2.zero, type == TileType.Empty ? 99 : 0, false, 0, TransitionDirection.Up);
                    tile.TileX = x;
                    // Flips the rows, so the top row gets the highest y. With three rows, row 0
                    // gets y 2.
                    tile.TileY = rows.Length - 1 - y;
                    tiles[x, tile.TileY] = tile;
                }
            }
            return tiles;
        }

        /// <summary>
        /// A room whose layout texture only carries the grid's width and height.
        /// </summary>
        static RoomLocation RoomOf(DungeonTile[,] tiles) => new RoomLocation { Room = new DungeonRoomData { Layout = new Texture2D(tiles.GetLength(0), tiles.GetLength(1)) } };

        [Fact]
        public void CompleteSpawningPicksAnyTileButEmptinessAndThePlayersUpToItsCap()
        {
            var tiles = Tiles(". #");
            // In ". #" the player stands on the floor at (0, 0), x 1 is empty and x 2 is a wall.
            // Asked for 8 tiles, the spawner returns the wall 5 times and nothing else.
            var picked = new CompleteEmptinessSpawning().SpawnEmptiness(8, RoomOf(tiles), Vector2.zero, tiles, new List<DungeonTile>());
            Assert.Equal(5, picked.Count);
            Assert.All(picked, t => Assert.Same(tiles[2, 0], t));

            tiles = Tiles(".  ");
            // Leaves nothing to pick when only the player's tile and empty tiles remain.
            Assert.Empty(new CompleteEmptinessSpawning().SpawnEmptiness(1, RoomOf(tiles), Vector2.zero, tiles, new List<DungeonTile>()));
        }

        [Fact]
        public void SpawnersGrowOntoNeighbouringFloorOnly()
        {
            // Reading top down: y 2 is "#D#", y 1 is "#M." and y 0 is "# #". The spawner at (1, 1)
            // has a door above it, a wall to its left, floor to its right and emptiness below.
            // Only the floor at (2, 1) is picked, all 3 times, and with no spawners in the list
            // nothing is picked.
            var tiles = Tiles("#D#", "#M.", "# #");
            var spawning = new SpawnFromSpawners();
            var picked = spawning.SpawnEmptiness(3, RoomOf(tiles), Vector2.zero, tiles, new List<DungeonTile> { tiles[1, 1] });
            Assert.Equal(3, picked.Count);
            Assert.All(picked, t => Assert.Same(tiles[2, 1], t));
            Assert.Empty(spawning.SpawnEmptiness(3, RoomOf(tiles), Vector2.zero, tiles, new List<DungeonTile>()));
        }

        [Theory]
        [InlineData(false, true, 8, 8)]
        [InlineData(true, true, 8, 6)]
        [InlineData(false, false, 0, 0)]
        public void SpawnerTriggersAfterItsStepsAndSoonerEachTimeInAutoMode(bool auto, bool enabled, int first, int second)
        {
            // _maxSpawnSteps is set to 10 before Initialise. The loop records the step of the
            // first trigger, then the number of steps from the first trigger to the second.
            var config = Play.Set(new SpawnerConfig(), "_maxSpawnSteps", 10);
            config.Initialise(3, auto, enabled);
            var triggers = new List<int>();
            for (int step = 1; step <= 20 && triggers.Count < 2; step++)
            {
                config.ProgressSpawn();
                if (config.ShouldSpawn())
                    triggers.Add(triggers.Count == 0 ? step : step - triggers[0]);
            }
            // Without auto mode both intervals are 8 steps. In auto mode the second interval
            // shrinks to 6. When disabled, the spawner never triggers within 20 steps.
            Assert.Equal(enabled ? new[] { first, second } : new int[0], triggers);
        }

        static DungeonManager Dungeon(params (string field, object value)[] fields)
        {
            // Creates a DungeonManager on a new GameObject and sets each named private field on
            // it.
            var dungeon = new GameObject().AddComponent<DungeonManager>();
            foreach (var (field, value) in fields)
                Play.Set(dungeon, field, value);
            return dungeon;
        }

        [Fact]
        public void LootValuesFallInTheirBandInclusiveOfBothBoundsAndRaritiesMatchByName()
        {
            UnityEngine.Random.InitState(7);
            var parts = new ItemParts { Objects = new[] { new ObjectsAndCategory { Category = "Weapon", Objects = new[] { "Sword" } } }, Actions = new[] { "Wonder" } };
            // With one category, one object and one action, every generated name is the same.
            Dungeon(("_icons", new List<IconDictionaryKeyValue> { new IconDictionaryKeyValue { Category = "Weapon" } }), ("_randomItemData", parts)).SetupDungeon(1, false);
            var bands = new[] { ("common", 0, 50, Color.white), ("UNCOMMON", 51, 100, Color.green), ("Rare", 101, 150, Color.cyan), ("legendary", 151, 200, Color.magenta), ("Exotic", 201, 250, Color.yellow) };
            foreach (var (name, min, max, colour) in bands)
            {
                // Draws 400 items per rarity. The names mix upper and lower case, so the rarity
                // must match regardless of case.
                var loot = Enumerable.Range(0, 400).Select(_ => LootGenerator.Generate(name)).ToList();
                Assert.All(loot, l => Assert.Equal(colour, l.ValueBackgroundColour));
                // The lowest and highest values drawn must be exactly min and max-1. For common
                // that is 0 and 49.
                Assert.Equal((min, max - 1), (loot.Min(l => l.Value), loot.Max(l => l.Value)));
            }
            Assert.Equal("The Sword of Wonder.", LootGenerator.Generate().Name);
            // A rarity name that matches no band throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => LootGenerator.Generate("mythic"));
        }

        [Theory]
        [InlineData(BuffOrDebuff.Buff, EffectsWhat.DungeonShifting, 15f, 30f, "Raises time between dungeon shifts by 15%")]
        [InlineData(BuffOrDebuff.Debuff, EffectsWhat.EmptinessSpread, 15f, -30f, "Lowers time between the spread of emptiness by 15%")]
        [InlineData(BuffOrDebuff.Buff, EffectsWhat.LootSpawns, 12.4f, 24.8f, "Raises the value of loot spawns by 12%")]
        public void EffectAmountsRaiseForBuffsAndLowerForDebuffs(BuffOrDebuff type, EffectsWhat what, float amount, float expected, string description)
        {
            var effect = new Effect { Type = type, EffectsWhat = what, Amount = amount };
            // The amount is a percentage of the base, positive for buffs and negative for debuffs:
            // 15 % of 200 is 30, and 12.4 % is 24.8. The description rounds 12.4 to 12.
            Assert.Equal(expected, effect.CalculateEffectAmount(200), 3);
            Assert.Equal(description, effect.Description);
        }

        [Fact]
        public void StoryLootComesInOrderThenTheFinalItem()
        {
            var loot = Enumerable.Range(1, 12).Select(i => new NarrativeLoot { Name = $"relic {i}" }).ToList();
            // Puts the final item in the middle of the list to show that GetLoot skips it wherever
            // it sits.
            loot.Insert(5, new NarrativeLoot { Name = "heart", IsFinal = true });
            var layout = new DungeonLayoutData();
            var dungeon = Dungeon(("_easternLoot", loot), ("_easternLayout", layout));
            // Story mode for dungeon 2 reads the _eastern fields set here.
            dungeon.SetupDungeon(2, true);

            Assert.Same(layout, dungeon.GetCurrentStoryLayout());
            Assert.Equal(Enumerable.Range(1, 12).Select(i => $"relic {i}"), Enumerable.Range(0, 12).Select(_ => dungeon.GetLoot().Name));
            // Once the 12 relics are used up, GetLoot returns an item with a null name.
            // GetLoot(true) returns the final item.
            Assert.Null(dungeon.GetLoot().Name);
            Assert.Equal("heart", dungeon.GetLoot(true).Name);
        }

        [Fact]
        public void UnlockIsRefusedForUnknownOrOwnedIds()
        {
            using var play = new Play();
            // The Play exists only for its data folder and the reset flag. The WorldManager is
            // initialised directly with 0.
            WorldManager.Initialise(0);
            var unlocks = Play.Set(new GameObject().AddComponent<UnlockManager>(), "_unlocks", new List<UnlockItem> { new UnlockItem { Id = 3 } });
            unlocks.Initialise(new List<int>());
            bool succeeded = false;

            // An unknown id is refused without running the callback and without writing
            // unlocks.json.
            Assert.False(unlocks.TryUnlock(9, () => succeeded = true));
            Assert.False(File.Exists(Application.persistentDataPath + "\\unlocks.json"));
            Assert.True(unlocks.TryUnlock(3, () => succeeded = true));
            Assert.True(succeeded);
            // A successful unlock runs the callback and saves the owned ids. A second unlock of
            // the same id is refused.
            Assert.Equal("{\"Items\":[3]}", Play.DataFile("unlocks.json"));
            Assert.False(unlocks.TryUnlock(3));
        }
    }
}
