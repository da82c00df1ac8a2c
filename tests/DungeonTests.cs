/*
 * Runs the example game end to end for the dungeon rules: where a run starts, how the player
 * moves, doors between rooms, emptiness spreading, rooms shuffling and pausing. Each test makes a
 * Play, which gives it a fresh data folder and a seeded Random, and starts a run by typing
 * commands. It then checks the printed screen text and the live game state, which Play's static
 * accessors read from the current scene, partly through private fields. Play.Until is used where a
 * test needs a given start room, and Play.NoEmptiness where spreading emptiness would disturb the
 * checks.
 */
using System.Collections.Generic;
using System.Linq;
using DungeonsOfLoot.Entities.Gameplay;
using DungeonsOfLoot.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DungeonsOfLoot.Tests
{
    public class DungeonTests
    {
        [Fact]
        public void RunStartsInTheStartRoomWithItsNameMinimapAndControlHelper()
        {
            using var play = new Play();
            var screen = play.StartRun("random");
            var room = Play.State.CurrentRoom;

            Assert.True(room.IsStart);
            Assert.Contains($"Room: {room.Name}\n", screen);
            Assert.EndsWith(" of Lilium", room.Name);
            Assert.Contains(Play.Field<DungeonLayoutData>(Play.Gameplay, "_currentDungeonLayout").name, new[] { "layout 1", "layout 2" });
            Assert.Equal(room.Room.XSize * room.Room.YSize, Play.Tiles.Count());
            Assert.Equal(TileType.Floor, Play.Tile(Play.Position.x, Play.Position.y).TileType);
            foreach (var door in room.Room.GetDoors())
            {
                int x = (int)door.x, y = (int)door.y;
                // Finds the side a door is on from its coordinates: x 0 is west (-1, 0), x XSize-1
                // is east, y 0 is south (0, -1), and anything else is north. A door at (0, 3)
                // gives dx -1, so its neighbour would be the room at X-1 on the same row.
                var (dx, dy) = x == 0 ? (-1, 0) : x == room.Room.XSize - 1 ? (1, 0) : y == 0 ? (0, -1) : (0, 1);
                bool neighbour = Play.State.Rooms.Any(r => r.X == room.X + dx && r.Y == room.Y + dy);
                // A door position shows as a Door tile only when a room lies on that side, and as
                // a Wall otherwise.
                Assert.Equal(neighbour ? TileType.Door : TileType.Wall, Play.Tile(x, y).TileType);
            }
            var map = Game.Find<RawImage>("Minimap").texture;
            var end = Play.State.GetEndRoom();
            // Each room has one minimap pixel at its grid coordinates: cyan for the room the
            // player is in, green for the end room.
            Assert.Equal((Color.cyan, Color.green), (map.GetPixel(room.X, room.Y), map.GetPixel(end.X, end.Y)));

            Assert.Contains("Select Key: [keyboard select]", screen);
            // The select hint is gone after five waited seconds in all. The test does not pin down
            // the exact moment within them.
            play.Do("wait 4");
            Assert.False(play.Do("wait 1").Contains("Select Key"));
            Assert.False(Game.Find<ControlHelperUi>().gameObject.activeSelf);
        }

        [Fact]
        public void StoryModeUsesTheDungeonsOwnLayout()
        {
            using var play = new Play();
            play.StartRun("story", 1);
            Assert.Equal("layout 1", Play.Field<DungeonLayoutData>(Play.Gameplay, "_currentDungeonLayout").name);
        }

        [Fact]
        public void PlayerStepsOneTileWallsAndEdgesStopItAndStepsToggleWalls()
        {
            // The coordinates below depend on the layout of "room a": the tiles left of and below
            // (1, 1) block movement, columns -1 and 7 lie outside it, and (3, 4) is the wall that
            // toggles.
            using var play = Play.Until(r => r.Room.name == "room a", "random", Play.NoEmptiness);
            play.WalkTo(1, 1);
            play.Do("left", "down");
            Assert.Equal((1, 1), Play.Position);
            play.Do("up");
            Assert.Equal((1, 2), Play.Position);
            Assert.False(Play.Gameplay.CanMoveToTile(-1, 3));
            Assert.False(Play.Gameplay.CanMoveToTile(7, 3));

            var toggle = Play.Tile(3, 4);
            Assert.Equal(TileType.Wall, toggle.TileType);
            var seen = new List<TileType>();
            // Takes 22 alternating steps and reads the toggling tile after each one. It must show
            // Floor at least once and be a Wall again after the last step.
            for (int i = 0; i < 22; i++)
            {
                play.Do(i % 2 == 0 ? "down" : "up");
                seen.Add(toggle.TileType);
            }
            Assert.Contains(TileType.Floor, seen);
            Assert.Equal(TileType.Wall, seen.Last());
        }

        [Fact]
        public void DoorLeadsToTheNeighbourAndBackToTheRoomAsItWasLeft()
        {
            using var play = new Play();
            play.StartRun("random", 1, Play.NoEmptiness);
            var start = Play.State.CurrentRoom;
            var types = Play.Tiles.ToDictionary(t => (t.TileX, t.TileY), t => t.TileType);
            // Takes a non-end room at grid distance 1, so it shares a door with the start room.
            var next = Play.State.Rooms.First(r => !r.IsEnd && System.Math.Abs(r.X - start.X) + System.Math.Abs(r.Y - start.Y) == 1);
            var direction = Play.Towards(start, next);

            var screen = play.ThroughDoor(direction);
            Assert.Same(next, Play.State.CurrentRoom);
            Assert.Contains($"Room: {next.Name}", screen);
            var (x, y) = Play.Position;
            // Leaving through the right side brings the player in by the next room's west door,
            // and so on. The player must then stand one tile (Manhattan distance 1) from that
            // door's spawn point.
            var door = direction switch
            {
                TransitionDirection.Right => next.WestDoorSpawn,
                TransitionDirection.Left => next.EastDoorSpawn,
                TransitionDirection.Up => next.SouthDoorSpawn,
                _ => next.NorthDoorSpawn,
            };
            Assert.Equal(1, System.Math.Abs(door.x - x) + System.Math.Abs(door.y - y));
            var map = Game.Find<RawImage>("Minimap").texture;
            // The room just left turns yellow on the minimap, and the room the player is now in
            // turns cyan.
            Assert.Equal((Color.yellow, Color.cyan), (map.GetPixel(start.X, start.Y), map.GetPixel(next.X, next.Y)));

            play.ThroughDoor(Play.Towards(next, start));
            Assert.Same(start, Play.State.CurrentRoom);
            // With emptiness off, coming back must rebuild every tile with the same type it had in
            // the snapshot taken at the start.
            Assert.Equal(types, Play.Tiles.ToDictionary(t => (t.TileX, t.TileY), t => t.TileType));
        }

        [Fact]
        public void EmptinessBuildsUpUntilTilesTurnEmptyStayEmptyAndGrantUnlockZero()
        {
            using var play = Play.Until(r => r.Room.name != "end room");
            bool builtUp = false;
            // Makes up to 80 steps, stopping once any cell of the current room's IsEmpty grid is
            // true. Each step goes to a neighbouring floor or loot tile that still has
            // EmptinessStage 0. First throws if no such neighbour exists.
            for (int i = 0; i < 80 && !Play.State.CurrentRoom.IsEmpty.Cast<bool>().Any(e => e); i++)
            {
                var (x, y) = Play.Position;
                var step = new[] { (x + 1, y, "right"), (x - 1, y, "left"), (x, y + 1, "up"), (x, y - 1, "down") }
                    .First(s => Play.Gameplay.CanMoveToTile(s.Item1, s.Item2) && Play.Tile(s.Item1, s.Item2) is var t && t.EmptinessStage == 0
                                && (t.TileType == TileType.Floor || t.TileType == TileType.FloorWithLoot));
                play.Do(step.Item3);
                // Records whether a partial stage, a sprite named "emptiness " followed by more
                // text, ever appeared before a tile became fully empty.
                builtUp |= Play.Tiles.Any(t => t.GetComponent<SpriteRenderer>().sprite.name.StartsWith("emptiness "));
            }

            Assert.True(builtUp);
            var empty = Play.Tiles.First(t => t.TileType == TileType.Empty);
            Assert.True(Play.State.CurrentRoom.IsEmpty[empty.TileX, empty.TileY]);
            Assert.Equal("emptiness", empty.GetComponent<SpriteRenderer>().sprite.name);
            // A fully empty tile must also write unlock id 0 to unlocks.json.
            Assert.Contains("\"Items\":[0]", Play.DataFile("unlocks.json"));
        }

        [Fact]
        public void NothingSpreadsWithTheEmptinessModifierOff()
        {
            // With EmptinessSpawns stored as 0, thirty steps back and forth must leave every tile
            // at stage 0.
            using var play = Play.Until(r => r.Room.name != "end room", "random", Play.NoEmptiness);
            for (int i = 0; i < 30; i++)
                play.Do(i % 2 == 0 ? "right" : "left");
            Assert.All(Play.Tiles, t => Assert.Equal(0, t.EmptinessStage));
        }

        /// <summary>
        /// The rows show the timer's rules. Divider 4 shuffles within 3 s and divider 5 does not,
        /// though it does within 10 s. A DungeonShifting buff of 100 stops the divider-4 shuffle
        /// within 3 s.
        /// </summary>
        [Theory]
        [InlineData(4, 3, true, 0)]
        [InlineData(5, 3, false, 0)]
        [InlineData(5, 10, true, 0)]
        [InlineData(4, 3, false, 100)]
        public void RoomsShuffleOnTheTimerFasterWithAHigherDividerAndSlowerWithAShiftBuff(int divider, float wait, bool shuffled, float shiftBuff)
        {
            using var play = new Play();
            play.StartRun("random", 1, Play.NoEmptiness, ("DifficultyDivider", divider));
            var loot = new Loot { BaseValue = 1 };
            // The buff counts only once it sits on a loot item the player holds. ApplyEffects is
            // called before AddLoot so the effect is in place when the item is added.
            loot.ApplyEffects(new[] { new Effect { Type = BuffOrDebuff.Buff, EffectsWhat = EffectsWhat.DungeonShifting, Amount = shiftBuff } });
            Play.Player.AddLoot(loot);
            var order = Play.State.Rooms.Select(r => r.Id).ToList();
            play.Do($"wait {wait}");
            // The shuffle is detected by comparing room Ids in list order. After it, each room's
            // Index must still equal its position in the list.
            Assert.Equal(shuffled, !order.SequenceEqual(Play.State.Rooms.Select(r => r.Id)));
            Assert.All(Play.State.Rooms, r => Assert.Equal(r.Index, Play.State.Rooms.IndexOf(r)));
        }

        [Fact]
        public void PauseStopsMovesAndExitReturnsToTheTitle()
        {
            using var play = new Play();
            play.StartRun("random", 1, Play.NoEmptiness);
            var at = Play.Position;
            Assert.Contains("Paused", play.Do("pause"));
            // While paused, none of the four move commands may change the player's position.
            play.Do("up", "down", "left", "right");
            Assert.Equal(at, Play.Position);
            // The first pause and exit still leaves scene 2 active. Only the second one reaches
            // scene 1, the title.
            play.Do("pause", "exit");
            Assert.Equal(2, Game.ActiveScene);
            play.Do("pause", "exit");
            Assert.Equal(1, Game.ActiveScene);
        }
    }
}
