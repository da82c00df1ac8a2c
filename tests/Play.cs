/*
 * Drives the example game for the tests, one player and one run at a time. The constructor points
 * the data variable at a new temp folder, clears WorldManager's static initialised flag, seeds
 * Random and creates a Game that writes into a StringWriter. Do types commands and returns only
 * the text they added. StartRun and Until boot and enter a dungeon. The static accessors find the
 * live objects in the current scene and read private fields by reflection, so two runs must never
 * overlap; the assembly attribute turns off parallel tests for that reason. WalkTo searches
 * breadth first over tiles, ThroughDoor picks the door on one edge, and GoToRoom searches breadth
 * first over rooms and crosses their doors one by one. Dispose clears the variable and deletes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DungeonsOfLoot.Entities.Gameplay;
using DungeonsOfLoot.Example;
using DungeonsOfLoot.Managers.CoreGame;
using DungeonsOfLoot.Managers.General;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DungeonsOfLoot.Tests
{
    /// <summary>
    /// One player at the example's game, with saved data in a fresh folder.
    /// </summary>
    public sealed class Play : IDisposable
    {
        /// <summary>
        /// A Guid makes the folder name unique for each instance. Dispose deletes the folder.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "dol-test-" + Guid.NewGuid().ToString("N"));
        readonly StringWriter _output = new StringWriter();

        public Play(int seed = 1)
        {
            Environment.SetEnvironmentVariable("DUNGEONS_OF_LOOT_DATA", Path.Combine(_folder, "data"));
            // Resets WorldManager's private static _initialised flag. Static fields outlive each
            // Play within the test process, so the flag would otherwise stay set from an earlier
            // test.
            typeof(WorldManager).GetField("_initialised", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Seeds Random before the Game is built, so the same seed repeats the same sequence of
            // Range results, and with it the same dungeon.
            UnityEngine.Random.InitState(seed);
            Game = new Game(_output);
        }

        public Game Game { get; }

        public string Boot()
        {
            Game.Boot();
            return _output.ToString();
        }

        /// <summary>Types the commands and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            // Records how much text has been written so far, so only what these commands add is
            // returned. With 120 characters already written and 30 added, Substring(120) gives
            // those 30.
            int start = _output.ToString().Length;
            foreach (var command in commands)
                Game.Command(command);
            return _output.ToString().Substring(start);
        }

        /// <summary>
        /// Joins persistentDataPath and the file name with a backslash.
        /// </summary>
        public static string DataFile(string name) => File.ReadAllText(Application.persistentDataPath + "\\" + name);

        /// <summary>Boots and enters a dungeon, with the settings given stored first.</summary>
        public string StartRun(string mode, int dungeon = 1, params (string key, int value)[] prefs)
        {
            // The prefs are stored before Boot, so the game already has them when it starts.
            foreach (var (key, value) in prefs)
                PlayerPrefs.SetInt(key, value);
            Boot();
            // Types the mode, picks the dungeon and confirms. The assert checks that scene 2, the
            // dungeon, is active.
            var printed = Do(mode, $"dungeon {dungeon}", "select");
            Assert.Equal(2, Game.ActiveScene);
            return printed;
        }

        /// <summary>Tries seeds in turn until a run starts in a room that fits.</summary>
        public static Play Until(Func<RoomLocation, bool> wanted, string mode = "random", params (string key, int value)[] prefs)
        {
            // Tries seeds 1 to 99, disposing each run whose start room does not fit, and throws
            // after the last one.
            for (int seed = 1; seed < 100; seed++)
            {
                var play = new Play(seed);
                play.StartRun(mode, 1, prefs);
                if (wanted(State.CurrentRoom))
                    return play;
                play.Dispose();
            }
            throw new InvalidOperationException("no seed starts in such a room");
        }

        public static GameplayManager Gameplay => Game.Find<GameplayManager>();
        public static DungeonState State => Field<DungeonState>(Gameplay, "_dungeonState");
        public static PlayerObject Player => Game.Find<PlayerObject>();
        /// <summary>
        /// The casts truncate the transform's float coordinates toward zero.
        /// </summary>
        public static (int x, int y) Position => ((int)Player.transform.position.x, (int)Player.transform.position.y);

        /// <summary>
        /// Only active scene objects that carry a DungeonTile count, so tiles of rooms that are not
        /// shown are skipped.
        /// </summary>
        public static IEnumerable<DungeonTile> Tiles => EngineLoop.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<DungeonTile>()).Where(t => t != null);
        public static DungeonTile Tile(int x, int y) => Tiles.First(t => t.TileX == x && t.TileY == y);
        /// <summary>
        /// Prefers the sprite of the tile's first child, the overlay, and falls back to the tile's
        /// own sprite when the child has none.
        /// </summary>
        public static string Shown(DungeonTile tile) => tile.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite?.name ?? tile.GetComponent<SpriteRenderer>().sprite?.name;

        public static T Field<T>(object target, string name)
        {
            // Walks up the base types with DeclaredOnly, so private fields declared on a base
            // class are found too. Throws MissingFieldException when no type declares the name.
            for (var type = target.GetType(); type != null; type = type.BaseType)
                if (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is FieldInfo field)
                    return (T)field.GetValue(target);
            throw new MissingFieldException(name);
        }

        public static T Set<T>(T target, string name, object value)
        {
            // Sets the field on every type in the chain that declares a non-public field of that
            // name. When none does, nothing happens. Returns the target, so calls can be nested.
            for (var type = target.GetType(); type != null; type = type.BaseType)
                type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
            return target;
        }

        /// <summary>
        /// Walks to the tile with the move keys, over floor only (no doors, end or emptiness on
        /// the way); the last step may be onto anything. Returns what the last step printed.
        /// </summary>
        public string WalkTo(int x, int y)
        {
            // Maps each reached tile to the tile it was reached from. The start tile maps to
            // itself.
            var from = new Dictionary<(int, int), (int, int)> { [Position] = Position };
            var queue = new Queue<(int x, int y)>(new[] { Position });
            while (queue.Count > 0 && !from.ContainsKey((x, y)))
            {
                var at = queue.Dequeue();
                // Doors, end tiles, empty tiles and the dog statue are reached but not expanded,
                // so they can only be the last step. The player's own tile is always expanded.
                if (at != Position && Tile(at.x, at.y) is var tile && (tile.TileType == TileType.Door || tile.TileType == TileType.End || tile.TileType == TileType.Empty || tile.TileType == TileType.DogStatue))
                    continue;
                foreach (var next in new[] { (at.x + 1, at.y), (at.x - 1, at.y), (at.x, at.y + 1), (at.x, at.y - 1) })
                {
                    if (!from.ContainsKey(next) && Gameplay.CanMoveToTile(next.Item1, next.Item2))
                    {
                        from[next] = at;
                        queue.Enqueue(next);
                    }
                }
            }
            var path = new List<(int x, int y)>();
            // Rebuilds the path backwards from the target. An unreachable target throws
            // KeyNotFoundException, and a target equal to the start gives an empty path and "".
            for (var at = (x, y); at != Position; at = from[at])
                path.Insert(0, at);
            string printed = "";
            var position = Position;
            foreach (var step in path)
            {
                // A larger x means right and a smaller x means left. Otherwise a larger y means
                // up, since y grows upward.
                printed = Do(step.x > position.x ? "right" : step.x < position.x ? "left" : step.y > position.y ? "up" : "down");
                position = step;
            }
            return printed;
        }

        /// <summary>Walks through the current room's door on that side.</summary>
        public string ThroughDoor(TransitionDirection direction)
        {
            // Takes the room's largest x and y as its far edges. With tiles at x 0 to 6, a Right
            // door is the Door tile at x 6.
            int width = Tiles.Max(t => t.TileX), height = Tiles.Max(t => t.TileY);
            var door = Tiles.First(t => t.TileType == TileType.Door && direction switch
            {
                TransitionDirection.Left => t.TileX == 0,
                TransitionDirection.Right => t.TileX == width,
                TransitionDirection.Down => t.TileY == 0,
                _ => t.TileY == height,
            });
            return WalkTo(door.TileX, door.TileY);
        }

        public static readonly (string, int) NoEmptiness = ("EmptinessSpawns", 0);

        /// <summary>The side of a room that its neighbour lies on.</summary>
        public static TransitionDirection Towards(RoomLocation from, RoomLocation to) =>
            to.X > from.X ? TransitionDirection.Right : to.X < from.X ? TransitionDirection.Left : to.Y > from.Y ? TransitionDirection.Up : TransitionDirection.Down;

        /// <summary>Goes from room to room through the doors until it stands in the room.</summary>
        public void GoToRoom(RoomLocation target)
        {
            // Maps each room to the room it was reached from, with null for the current room, so
            // the rebuild loop below knows where to stop.
            var from = new Dictionary<RoomLocation, RoomLocation> { [State.CurrentRoom] = null };
            var queue = new Queue<RoomLocation>(new[] { State.CurrentRoom });
            while (queue.Count > 0)
            {
                var room = queue.Dequeue();
                foreach (var next in State.Rooms.Where(r => Math.Abs(r.X - room.X) + Math.Abs(r.Y - room.Y) == 1 && !from.ContainsKey(r)))
                {
                    from[next] = room;
                    // End rooms are recorded but not searched on from unless they are the target,
                    // so no route passes through an end room.
                    if (!next.IsEnd || next == target)
                        queue.Enqueue(next);
                }
            }
            var path = new List<RoomLocation>();
            // Throws KeyNotFoundException when the target was never reached.
            for (var room = target; from[room] != null; room = from[room])
                path.Insert(0, room);
            foreach (var room in path)
            {
                var current = State.CurrentRoom;
                ThroughDoor(Towards(current, room));
                // Each door must lead into the expected room before the next one is tried.
                Assert.Same(room, State.CurrentRoom);
            }
        }

        public void Dispose()
        {
            // Clears the variable, then deletes the folder and everything in it, if the run
            // created it.
            Environment.SetEnvironmentVariable("DUNGEONS_OF_LOOT_DATA", null);
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }
    }
}
