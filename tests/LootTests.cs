/*
 * Runs the example game to check loot and the tiles that hand it out or talk: random and story
 * loot boxes, NPCs and statues, the dog statue, and the two ways a run ends. The tests reach their
 * targets with Play.GoToRoom and Play.WalkTo, then act with typed commands such as take, drop, pet
 * and next. Some set room flags directly and rebuild the room with UpdateRoom to force a feature
 * in. The results are read from the screen text, from which sprite a tile shows, from PlayerPrefs
 * and from the JSON files written to the run's data folder.
 */
using System.Linq;
using DungeonsOfLoot.Entities.Gameplay;
using DungeonsOfLoot.Example;
using UnityEngine;
using Xunit;

namespace DungeonsOfLoot.Tests
{
    public class LootTests
    {
        /// <summary>
        /// Walks to the first room, other than the end room, that holds loot, and returns its tile
        /// that shows "loot closed". Either First throws if no such room or tile exists.
        /// </summary>
        static DungeonTile GoToClosedLoot(Play play)
        {
            play.GoToRoom(Play.State.Rooms.First(r => r.ContainsLoot && r.Room.name != "end room"));
            return Play.Tiles.First(t => Play.Shown(t) == "loot closed");
        }

        /// <summary>
        /// A plain item of base value 1 with an empty effect list, used only to fill inventory
        /// slots.
        /// </summary>
        static Loot Item()
        {
            var loot = new Loot { BaseValue = 1 };
            loot.ApplyEffects(new Effect[0]);
            return loot;
        }

        /// <summary>
        /// Reads GameplayManager's private running total of inventory value through reflection.
        /// </summary>
        static int InventoryValue => Play.Field<int>(Play.Gameplay, "_inventoryValue");

        [Fact]
        public void LootBoxShowsAGeneratedItemThatCanBeDroppedOrTakenOnce()
        {
            using var play = new Play();
            play.StartRun("random", 1, Play.NoEmptiness);
            var box = GoToClosedLoot(play);
            var screen = play.WalkTo(box.TileX, box.TileY);
            Assert.Matches(@"Loot: The (Sword|Axe|Ring|Amulet) of (Wonder|Despair|Echoes)\.\nLoot Icon: \[(weapon|trinket) icon\]", screen);

            // Dropping only hides the pickup panel. The box keeps its closed sprite, so the item
            // can still be taken later.
            play.Do("drop");
            Assert.False(Game.Find<RandomLootItemPickupUi>().gameObject.activeSelf);
            Assert.Equal("loot closed", Play.Shown(box));
            var floor = Play.Position;
            // Steps to the tile at x-1, or to x 2 when the player stands at x 1. Stepping off must
            // not bring the panel back.
            play.WalkTo(floor.x == 1 ? 2 : floor.x - 1, floor.y);
            Assert.False(Game.Find<RandomLootItemPickupUi>().gameObject.activeSelf);

            play.WalkTo(floor.x, floor.y);
            screen = play.Do("take");
            // Taking plays the pickup sound, fills inventory slot 1, opens the box and raises the
            // inventory value above 0.
            Assert.Contains("(sounds: pickup)", screen);
            Assert.Contains("Slot 1 Item: [", screen);
            Assert.Equal("loot open", Play.Shown(box));
            Assert.True(InventoryValue > 0);

            var room = Play.State.CurrentRoom;
            // Leaves the room and comes back, so the room is rebuilt from its saved state.
            play.GoToRoom(Play.State.Rooms.First(r => r.IsStart));
            play.GoToRoom(room);
            Assert.Equal("loot open", Play.Shown(Play.Tile(floor.x, floor.y)));
            screen = play.WalkTo(floor.x, floor.y);
            // An opened box only gives the empty pickup message and offers no loot.
            Assert.Contains("empty pickup", screen);
            Assert.DoesNotContain("Loot:", screen);
        }

        [Fact]
        public void StoryLootBoxOffersTheDungeonsNextStoryItem()
        {
            using var play = new Play();
            play.StartRun("story", 1, Play.NoEmptiness);
            var box = GoToClosedLoot(play);
            var screen = play.WalkTo(box.TileX, box.TileY);
            // The first story box of dungeon 1 offers the first story item, together with its
            // story text.
            Assert.Contains("Item: Relic 1 of Lilium\nItem Story: Part 1 of the story of Lilium.", screen);

            var pickup = Game.Find<ItemPickupUi>();
            var loot = new Loot();
            loot.ApplyEffects(new[] { new Effect { Type = BuffOrDebuff.Buff, EffectsWhat = EffectsWhat.LootSpawns, Amount = 10 } });
            // Setting up the same pickup twice must leave a single effect row, not two. The wait
            // advances the game 0.1 s before the rows are counted.
            pickup.Setup(loot, null, null);
            pickup.Setup(loot, null, null);
            play.Do("wait 0.1");
            Assert.Single(Play.Field<Transform>(pickup, "_buffDebuffHolder").Cast<Transform>());
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(0, 0)]
        public void NpcAndStatueTilesTellTheirConversation(int npcs, int statues)
        {
            // Runs once with NPCs and statues allowed (1, 1) and once with both turned off (0, 0).
            // Forcing ContainsNpcOrStatues and rebuilding the room shows whether the settings let
            // a talker appear.
            using var play = Play.Until(r => r.Room.name != "end room", "random", Play.NoEmptiness, ("DungeonsHaveNpcs", npcs), ("DungeonsHaveStatues", statues));
            var room = Play.State.CurrentRoom;
            room.ContainsNpcOrStatues = true;
            Play.Gameplay.UpdateRoom(room, false);

            var talker = Play.Tiles.FirstOrDefault(t => Play.Shown(t) == "npc" || Play.Shown(t) == "statue");
            Assert.Equal(npcs == 1, talker != null);
            if (talker == null)
                return;
            var screen = play.WalkTo(talker.TileX, talker.TileY);
            // The first line of a conversation names the speaker, gives a line of text, and offers
            // Next on the select key inside border 1.
            Assert.Matches("Speaker: (Old Miner|Stone Queen)\nSays: [^\n]+\nCommand: Next\nCommand Key: \\[keyboard select\\]\nSpeech Border: \\[border 1\\]", screen);
            Assert.Contains("Speaker: Player", play.Do("next"));
            // Presses next until the conversation panel hides. The test would hang if the
            // conversation never ended.
            while (Game.Find<ConvosationDisplay>().gameObject.activeSelf)
                play.Do("next");
        }

        [Fact]
        public void DogStatueGivesOneItemWhenPetted()
        {
            using var play = Play.Until(r => r.Room.name == "room a", "random", Play.NoEmptiness);
            var room = Play.State.CurrentRoom;
            // Setting the flag and rebuilding "room a" puts the dog statue at (3, 2) in that
            // room's layout.
            room.HasDogStatue = true;
            Play.Gameplay.UpdateRoom(room, false);
            Assert.Equal("dog statue", Play.Shown(Play.Tile(3, 2)));

            Assert.Contains("Dog Border: [border 1]", play.WalkTo(3, 2));
            Assert.Contains("Loot: The ", play.Do("pet"));
            play.Do("take");
            // After the first pet and take, the inventory holds one item.
            Assert.True(Play.Player.InventoryFull(1));
            play.WalkTo(3, 1);
            play.WalkTo(3, 2);
            // Walks off and back, then pets and takes again. The inventory must stay short of two
            // items, because the statue gives only once.
            play.Do("pet", "take");
            Assert.False(Play.Player.InventoryFull(2));
            play.Do("ignore");
            Assert.False(Game.Find<DogLootPickupUi>().gameObject.activeSelf);
        }

        [Fact]
        public void RandomRunFinishesWithItsGoldStashedAndTheDungeonUnlocked()
        {
            using var play = new Play();
            // The stash of 100 gold is stored before boot, so the result text and PlayerPrefs can
            // be checked as 100 plus the inventory value.
            play.StartRun("random", 1, Play.NoEmptiness, ("PlayerGold", 100));
            var box = GoToClosedLoot(play);
            play.WalkTo(box.TileX, box.TileY);
            play.Do("take");
            int value = InventoryValue;
            play.GoToRoom(Play.State.GetEndRoom());
            var end = Play.Tiles.First(t => t.TileType == TileType.End);

            var screen = play.WalkTo(end.TileX, end.TileY);
            // Scene 3 shows the result. Stepping on the end tile also writes unlock 1 and an
            // unread notification, and waiting 9 s returns to scene 1.
            Assert.Equal(3, Game.ActiveScene);
            Assert.Contains($"Result: You made {value} gold coins, bringing your stash to {100 + value}!", screen);
            Assert.Equal(100 + value, PlayerPrefs.GetInt("PlayerGold"));
            Assert.Contains("1]", Play.DataFile("unlocks.json"));
            Assert.Contains("\"Unread\":true", Play.DataFile("notificationstates.json"));
            play.Do("wait 9");
            Assert.Equal(1, Game.ActiveScene);
        }

        [Fact]
        public void StoryEndRoomOpensWithTwelveItemsAndItsFinalItemFinishesTheDungeon()
        {
            using var play = new Play();
            play.StartRun("story", 1, Play.NoEmptiness);
            var end = Play.State.GetEndRoom();
            // Finds a non-end room next to the end room, so a single door leads from it into the
            // end room.
            var before = Play.State.Rooms.First(r => !r.IsEnd && System.Math.Abs(r.X - end.X) + System.Math.Abs(r.Y - end.Y) == 1);
            var toEnd = Play.Towards(before, end);
            play.GoToRoom(before);
            // Brings the inventory to 11 items, one short of what the story end room needs.
            for (int i = 0; i < 11; i++)
                Play.Player.AddLoot(Item());

            // Saves the spot so the player can walk back to it after the refused door.
            var (x, y) = Play.Position;
            play.ThroughDoor(toEnd);
            // With 11 items the door does not let the player in, and the player stays in the same
            // room.
            Assert.Same(before, Play.State.CurrentRoom);
            play.WalkTo(x, y);
            // The twelfth item makes the same door let the player into the end room.
            Play.Player.AddLoot(Item());
            play.ThroughDoor(toEnd);
            Assert.Same(end, Play.State.CurrentRoom);

            var tile = Play.Tiles.First(t => t.TileType == TileType.End);
            Assert.Contains("Item: Heart of Lilium", play.WalkTo(tile.TileX, tile.TileY));
            var screen = play.Do("take");
            Assert.Contains("Result: You've found all the secrets to this dungeon...", screen);
            // Finishing the story dungeon writes unlock 5 and returns to scene 1 on select.
            Assert.Contains("5]", Play.DataFile("unlocks.json"));
            play.Do("select");
            Assert.Equal(1, Game.ActiveScene);
        }

        /// <summary>
        /// Stepping into emptiness fails a random run and halves the stash, 100 down to 50. A
        /// failed story run keeps the 100 gold but loses the collected loot.
        /// </summary>
        [Theory]
        [InlineData("random", "You've lost half of your stashed gold as well...", 50)]
        [InlineData("story", "You've lost all the loot you've collected...", 100)]
        public void SteppingIntoEmptinessFailsTheRun(string mode, string text, int gold)
        {
            using var play = new Play();
            play.StartRun(mode, 1, Play.NoEmptiness, ("PlayerGold", 100));
            var room = Play.State.CurrentRoom;
            var (x, y) = Play.Position;
            var hole = new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) }.First(p => Play.Gameplay.CanMoveToTile(p.Item1, p.Item2));
            // Marks a reachable neighbour empty and rebuilds the room. WalkTo allows its last step
            // onto Empty, so the player steps straight in and scene 4 follows.
            room.IsEmpty[hole.Item1, hole.Item2] = true;
            Play.Gameplay.UpdateRoom(room, false);

            var screen = play.WalkTo(hole.Item1, hole.Item2);
            Assert.Equal(4, Game.ActiveScene);
            Assert.Contains(text, screen);
            Assert.Equal(gold, PlayerPrefs.GetInt("PlayerGold"));
            play.Do("wait 9");
            Assert.Equal(1, Game.ActiveScene);
        }
    }
}
