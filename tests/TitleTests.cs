/*
 * Tests the title flow end to end through a test harness. Each fact opens a Play scope in a using
 * statement, seeds PlayerPrefs or JSON files under the persistent data path, then boots or loads
 * the scene. It drives the scene with text commands or direct calls and asserts on the screen
 * text, stored preferences, mixer values and active scene index. The last two tests build a single
 * component on a bare GameObject and set its private fields by name.
 */
using System.IO;
using System.Linq;
using DungeonsOfLoot.Example;
using DungeonsOfLoot.Managers.General;
using DungeonsOfLoot.UI.Options;
using Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using TitleUIManager = DungeonsOfLoot.Managers.TitleScreen.UIManager;

namespace DungeonsOfLoot.Tests
{
    public class TitleTests
    {
        [Fact]
        public void SplashPlaysItsStagesInTurnThenTheTitleComesUpThroughGameManager()
        {
            using var play = new Play();
            SceneManager.LoadScene(0);
            EngineLoop.Frame(Game.FrameTime);
            var logo = Game.Find<Image>("Logo");
            var text = Game.Find<TextMeshProUGUI>("Studio");
            EngineLoop.Frame(Game.FrameTime);
            bool logoDone = false;
            // logoDone is updated after the assertion, so it still holds the previous frame's
            // result. The text must therefore keep alpha 0 until one frame after the logo reaches
            // full alpha and scale 1.
            while (Game.ActiveScene == 0)
            {
                Assert.True(logoDone || text.color.a == 0f, "the text fades only after the logo");
                logoDone = logo.color.a == 1f && logo.transform.localScale.x == 1f;
                EngineLoop.Frame(Game.FrameTime);
            }
            // Leaving scene 0 is only allowed once the text fade has finished at full alpha.
            Assert.Equal(1f, text.color.a);
            EngineLoop.Frame(Game.FrameTime);
            // With no PlayerGold stored, the gold label falls back to 0.
            Assert.Equal("Stashed Gold: 0", Game.Find<TextMeshProUGUI>("Stashed Gold").text);
        }

        [Fact]
        public void TitleShowsStoredGoldVersionThemeVolumesAndUnreadBadge()
        {
            using var play = new Play();
            PlayerPrefs.SetInt("PlayerGold", 250);
            PlayerPrefs.SetFloat("MusicVolume", 40);
            PlayerPrefs.SetFloat("EffectsVolume", 60);
            // The badge state comes from this file; one unread Unlocks entry should turn the badge
            // on.
            File.WriteAllText(Application.persistentDataPath + "\\notificationstates.json", "{\"NotificationStates\":[{\"Id\":\"Unlocks\",\"Unread\":true}]}");
            var screen = play.Boot();

            Assert.Contains("Stashed Gold: 250", screen);
            Assert.Contains("Version: ", screen);
            Assert.Contains("Unlocks Badge: New!", screen);
            var button = Game.Find<Button>("Story Mode");
            Assert.Equal(("button 1", "button selected 1"), (button.image.sprite.name, button.spriteState.selectedSprite.name));
            play.Game.Mixer.GetFloat("Music Volume", out var music);
            play.Game.Mixer.GetFloat("Sfx Volume", out var effects);
            // Stored volumes on a 0 to 100 scale are remapped to the mixer's -80 to 0 dB range.
            // For example, 40 gives -80 + 0.4 × 80 = -48, and 60 gives -32.
            Assert.Equal((-48f, -32f), (music, effects));
        }

        [Fact]
        public void ModeAndDungeonChoiceStoreTheRunAndLoadOnlyAfterTheHeldSelect()
        {
            using var play = new Play();
            // The unlock file lists owned item ids, which decide which dungeon buttons show as
            // locked below.
            File.WriteAllText(Application.persistentDataPath + "\\unlocks.json", "{\"Items\":[1,6]}");
            play.Boot();

            var screen = play.Do("random");
            // Which dungeon is locked depends on the mode. Random leaves dungeon 2 open and
            // dungeon 3 locked, and story reverses this for the same unlock file.
            Assert.Contains("Mode: Random Mode", screen);
            Assert.Contains("Dungeon 2: [button 1]\n", screen);
            Assert.Contains("Dungeon 3: [button 1] (locked)", screen);
            // The chosen mode is stored as RandomLoot: 1 for random and 0 after switching back to
            // story.
            Assert.Equal(1, PlayerPrefs.GetInt("RandomLoot"));
            screen = play.Do("back", "story");
            Assert.Contains("Dungeon 2: [button 1] (locked)", screen);
            Assert.Contains("Dungeon 3: [button 1]\n", screen);
            Assert.Equal(0, PlayerPrefs.GetInt("RandomLoot"));

            play.Do("difficulty 3");
            Assert.Equal(3f, PlayerPrefs.GetFloat("DifficultyDivider"));
            // Submitting the dungeon and pressing start stores DungeonNumber 3 and moves to scene
            // 1. The scene shows that dungeon's name and the keyboard prompt, since no controller
            // was paired.
            Game.Find<Button>("Dungeon 3").OnSubmit(null);
            Game.Find<TitleUIManager>().OnStartClicked();
            play.Game.Pass(5);
            Assert.Equal(1, Game.ActiveScene);
            Assert.Equal(3, PlayerPrefs.GetInt("DungeonNumber"));
            Assert.Equal("Tomb of Queen Daphne", Game.Find<TextMeshProUGUI>("Dungeon").text);
            Assert.Equal("keyboard select", Game.Find<Image>("Press").sprite.name);

            // Scene 2 is reached only after the select command, not on entering scene 1.
            play.Do("select");
            Assert.Equal(2, Game.ActiveScene);
        }

        [Fact]
        public void UnlockScreenListsOwnedAndHiddenEntriesAndReadsTheBadge()
        {
            using var play = new Play();
            File.WriteAllText(Application.persistentDataPath + "\\unlocks.json", "{\"Items\":[1]}");
            File.WriteAllText(Application.persistentDataPath + "\\notificationstates.json", "{\"NotificationStates\":[{\"Id\":\"Unlocks\",\"Unread\":true}]}");
            play.Boot();

            // Opening the screen twice checks that reopening neither duplicates the entries nor
            // restores the badge.
            var screen = play.Do("unlocks", "back", "unlocks");
            var views = EngineLoop.SceneObjects.Select(o => o.GetComponent<UnlockItemView>()).Where(v => v != null).ToList();
            // Nine entries are built. With only item 1 owned, only the second view is unlocked,
            // and locked views show ??? on a gray background.
            Assert.Equal(9, views.Count);
            Assert.Equal(new[] { false, true, false }, views.Take(3).Select(v => v.Unlocked));
            Assert.Equal("???", Play.Field<TextMeshProUGUI>(views[0], "_title").text);
            Assert.Equal("Loot of Lilium", Play.Field<TextMeshProUGUI>(views[1], "_title").text);
            Assert.Equal(Color.gray, Play.Field<Image>(views[0], "_background").color);
            // Visiting the screen writes Unread false back to the file and hides the badge.
            Assert.Contains("\"Unread\":false", Play.DataFile("notificationstates.json"));
            Assert.False(Game.Find<TextMeshProUGUI>("Unlocks Badge").gameObject.activeSelf);
        }

        [Fact]
        public void OptionsChangeTheStoredVolumesTheMixerAndTheModifiers()
        {
            using var play = new Play();
            play.Boot();

            // With no stored volume the music option starts at 0, and two presses leave it at 20.
            Assert.Contains("Music Volume: = 0", play.Do("options"));
            play.Do("option Music Volume", "option Music Volume");
            Assert.Equal(20f, WorldManager.BackgroundMusicVolume);
            play.Game.Mixer.GetFloat("Music Volume", out var music);
            // The mixer receives the remapped value, so 20 becomes -80 + 0.2 × 80 = -64 dB.
            Assert.Equal(20f.Remap(0, 100, -80, 0), music);

            // Leaving options keeps the effects value in both WorldManager and PlayerPrefs, and
            // reopening shows 70 again.
            play.Do("effects 70", "back");
            Assert.Equal((70f, 70f), (WorldManager.SoundEffectsVolume, PlayerPrefs.GetFloat("EffectsVolume")));
            Assert.Contains("Effects Slider: = 70", play.Do("options"));

            Assert.False(WorldManager.ShowRoomsWithLoot);
            play.Do("tab modifiers", "option ShowRoomsWithLoot", "back");
            Assert.True(WorldManager.ShowRoomsWithLoot);
            Assert.Equal(1, Game.Find<OptionsButton>("ShowRoomsWithLoot").CurrentValue);
            // After back, the Title canvas group is fully visible again.
            Assert.True(Game.Find<CanvasGroup>("Title").alpha == 1);
        }

        [Fact]
        public void PairedControllerSwitchesTheIconsAndUnknownDevicesGoBackToKeyboard()
        {
            using var play = new Play();
            play.Boot();

            // Pairing a DualShock switches the prompt icon shown on the dungeon screen.
            play.Do("pair DualShock4GamepadHID", "random", "dungeon 1");
            Assert.Equal("dualshock select", Game.Find<Image>("Press").sprite.name);
            play.Do("pair XInputControllerWindows2");
            Assert.Equal((true, Entities.General.DisplayInputType.XInputControllerWindows), (WorldManager.DisplayControllerIcons, WorldManager.CurrentInputType));
            // An unrecognized controller turns controller icons off and resets the input type to
            // Keyboard.
            play.Do("pair SwitchProControllerHID");
            Assert.Equal((false, Entities.General.DisplayInputType.Keyboard), (WorldManager.DisplayControllerIcons, WorldManager.CurrentInputType));
        }

        [Fact]
        public void QuitEndsTheProgram()
        {
            using var play = new Play();
            play.Boot();
            play.Do("quit");
            Assert.True(EngineLoop.QuitRequested);
        }

        /// <summary>
        /// Each row gives the click type, stored start, min, max and step, the value after one
        /// click and the stored value after two. Increment goes 90 to 100, then wraps to min 0.
        /// Double goes 4 to 8, then past max 8 back to min 1. Toggle flips 1 to 0 to 1, and Blank
        /// leaves 5 unchanged.
        /// </summary>
        [Theory]
        [InlineData(OnClickType.Toggle, 1, 0, 1, 1, 0, 1)]
        [InlineData(OnClickType.Increment, 90, 0, 100, 10, 100, 0)]
        [InlineData(OnClickType.Double, 4, 1, 8, 1, 8, 1)]
        [InlineData(OnClickType.Blank, 5, 0, 9, 1, 5, 5)]
        public void OptionsButtonChangesItsValueByClickTypeAndStoresIt(OnClickType type, int start, int min, int max, int step, int afterOne, int afterTwo)
        {
            using var play = new Play();
            PlayerPrefs.SetInt("Key", start);
            var button = new GameObject().AddComponent<OptionsButton>();
            foreach (var (field, value) in new (string, object)[] { ("_playerPrefsKey", "Key"), ("_onClickType", type), ("_minValue", min), ("_maxValue", max), ("_step", step) })
                Play.Set(button, field, value);
            // StartMe runs before the clicks, so the first click starts from the stored start
            // value.
            button.StartMe(null);
            button.Click();
            Assert.Equal(afterOne, button.CurrentValue);
            button.Click();
            Assert.Equal(afterTwo, PlayerPrefs.GetInt("Key"));
        }

        [Fact]
        public void ControlSetFallsBackToKeyboardWithoutControllerIconsOrAMatchingSet()
        {
            var visuals = new GameObject().AddComponent<VisualManager>();
            var keyboard = new ControlSet { DeviceType = Entities.General.DisplayInputType.Keyboard };
            var pad = new ControlSet { DeviceType = Entities.General.DisplayInputType.DualShock4GamepadHID, Controller = true };
            // The pad set comes first in the list. A set is returned only when controller icons
            // are on and its device type matches. Otherwise, including XInput with no set of its
            // own, the keyboard set is returned.
            Play.Set(visuals, "_controlSets", new System.Collections.Generic.List<ControlSet> { pad, keyboard });

            Assert.Same(pad, visuals.GetControlSet(true, Entities.General.DisplayInputType.DualShock4GamepadHID));
            Assert.Same(keyboard, visuals.GetControlSet(false, Entities.General.DisplayInputType.DualShock4GamepadHID));
            Assert.Same(keyboard, visuals.GetControlSet(true, Entities.General.DisplayInputType.XInputControllerWindows));
        }
    }
}
