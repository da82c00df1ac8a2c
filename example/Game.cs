// Unity's part: runs the frames, hands typed commands to the scripts as presses and clicks, and
// prints what the screen shows. The scenes themselves are built in Scenes.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DungeonsOfLoot.Example
{
    public sealed partial class Game
    {
        public const float FrameTime = 0.05f;
        const float CommandTime = 1.2f;

        readonly TextWriter _out;
        readonly ScreenPrinter _screen;
        readonly Dictionary<string, Action<string>> _commands = new Dictionary<string, Action<string>>();
        List<SplashProcessor> _splashStages = new List<SplashProcessor>();

        /// <summary>The audio mixer asset, shared by every scene.</summary>
        public AudioMixer Mixer { get; } = new AudioMixer { name = "Mixer" };

        public Game(TextWriter output)
        {
            _out = output;
            _screen = new ScreenPrinter(output);
            SceneManager.AddScene(0, BuildSplash);
            SceneManager.AddScene(1, BuildTitle);
            SceneManager.AddScene(2, BuildDungeon);
            SceneManager.AddScene(3, () => BuildFinish(false));
            SceneManager.AddScene(4, () => BuildFinish(true));
        }

        public static void Main()
        {
            var game = new Game(Console.Out);
            game.Boot();
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
                game.Command(line);
        }

        public static int ActiveScene => SceneManager.GetActiveScene().buildIndex;

        /// <summary>Loads the splash and runs frames until the title screen shows.</summary>
        public void Boot()
        {
            AudioSource.Played.Clear();
            SceneManager.LoadScene(0);
            Frame();
            var finished = new HashSet<SplashProcessor>();
            while (ActiveScene != 1)
            {
                Frame();
                foreach (var stage in _splashStages.Where(s => s.IsFinished && finished.Add(s)))
                    _out.WriteLine($"splash: {stage.name} finished");
            }
            Frame();
            _screen.Print();
        }

        public void Command(string line)
        {
            _out.WriteLine($"> {line}");
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            if (words[0] == "wait")
                Pass(words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f);
            else if (_commands.TryGetValue(words[0], out var command))
            {
                command(words.Length > 1 ? words[1] : null);
                Pass(CommandTime);
            }
            else
                _out.WriteLine($"no such command here: {words[0]}");
            _screen.Print();
        }

        public void Pass(float seconds)
        {
            for (float time = 0; time < seconds - 0.001f; time += FrameTime)
                Frame();
        }

        static void Frame() => EngineLoop.Frame(FrameTime);

        /// <summary>A click on the named button; only a shown, interactable one reacts.</summary>
        void Click(string buttonName)
        {
            var button = Find<Button>(buttonName);
            if (button == null)
                _out.WriteLine($"no button named {buttonName}");
            else
                button.OnSubmit(new BaseEventData(EventSystem.current));
        }

        /// <summary>A press and release of a key or stick bound to the action.</summary>
        static void Tap(InputAction action, object value = null)
        {
            action.Press(value);
            action.Release();
        }

        /// <summary>Binds a handler the way a PlayerInput's Unity event does: every phase is passed on.</summary>
        static InputAction Bind(InputAction action, Action<InputAction.CallbackContext> handler)
        {
            action.started += handler;
            action.performed += handler;
            action.canceled += handler;
            return action;
        }

        public static T Find<T>(string objectName = null)
        {
            return EngineLoop.SceneObjects.Where(o => objectName == null || o.name == objectName)
                                          .Select(o => o.GetComponent<T>())
                                          .FirstOrDefault(c => c != null);
        }
    }
}
