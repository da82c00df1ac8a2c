// Unity's part: stands in for the display. Prints what changed on screen since the last print: the
// texts, sprites and states of the shown UI, the sounds played, and in the dungeon the room drawn
// as characters (one per tile, the player as @) beside the minimap.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DungeonsOfLoot.Entities.Gameplay;
using DungeonsOfLoot.UI.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DungeonsOfLoot.Example
{
    /// <summary>
    /// Keeps what it last printed between calls, so each Print writes only what differs from the
    /// print before it.
    /// </summary>
    public sealed class ScreenPrinter
    {
        /// <summary>
        /// Indexed by Game.ActiveScene, so only scene indices 0 to 4 have a name here.
        /// </summary>
        static readonly string[] SceneNames = { "splash", "title screen", "dungeon", "finish screen", "finish screen (failed run)" };

        /// <summary>
        /// Keyed by the name of the sprite a tile shows. A missing sprite or an unlisted name
        /// prints as '?'.
        /// </summary>
        static readonly Dictionary<string, char> TileChars = new Dictionary<string, char>
        {
            ["wall"] = '#', ["floor"] = '.', ["door"] = '+', ["emptiness"] = ' ', ["emptiness 1"] = '1', ["emptiness 2"] = '2', ["emptiness 3"] = '3',
            ["end"] = 'E', ["loot closed"] = '$', ["loot open"] = 'o', ["dog statue"] = 'd', ["npc"] = 'N', ["statue"] = 'S',
        };

        /// <summary>
        /// Keyed by the exact colour of a minimap pixel. Any other colour prints as '?'.
        /// </summary>
        static readonly Dictionary<Color, char> MapChars = new Dictionary<Color, char>
        {
            [Color.black] = ' ', [Color.grey] = '?', [Color.yellow] = 'x', [Color.cyan] = '@', [Color.green] = 'E', [Color.red] = '$', [Color.white] = 'N',
        };

        readonly TextWriter _out;
        Dictionary<GameObject, string> _shown = new Dictionary<GameObject, string>();
        /// <summary>
        /// -1 matches no scene index, so the first Print always writes a header.
        /// </summary>
        int _scene = -1;
        string _room;

        public ScreenPrinter(TextWriter output) => _out = output;

        public void Print()
        {
            if (Game.ActiveScene != _scene)
            {
                _scene = Game.ActiveScene;
                _out.WriteLine($"== {SceneNames[_scene]} ==");
                // Clearing both makes every shown object, and the room, print in full under the
                // new header.
                _shown.Clear();
                _room = null;
            }

            var now = new Dictionary<GameObject, string>();
            foreach (var go in EngineLoop.SceneObjects.Where(Visible))
            {
                var value = Describe(go);
                // An object with nothing to describe counts as not shown, so it can later appear
                // in the hidden list.
                if (value.Length > 0)
                    now[go] = value;
            }
            // A description that already begins with the object's name, such as a label whose text
            // is its own name, is printed without the name a second time.
            foreach (var (go, value) in now)
                if (!_shown.TryGetValue(go, out var old) || old != value)
                    _out.WriteLine(value.StartsWith(go.name) ? value : $"{go.name}: {value}");
            // Only objects still in the scene are listed as hidden. Ones that left the scene are
            // dropped without a line.
            var hidden = _shown.Keys.Where(go => !now.ContainsKey(go) && EngineLoop.SceneObjects.Contains(go)).Select(go => go.name).ToList();
            if (hidden.Count > 0)
                _out.WriteLine($"(hidden: {string.Join(", ", hidden)})");
            _shown = now;

            if (AudioSource.Played.Count > 0)
                _out.WriteLine($"(sounds: {string.Join(", ", AudioSource.Played)})");
            // Cleared on every call, so each sound is reported once, with the print that follows
            // it.
            AudioSource.Played.Clear();

            var room = DrawRoom();
            // An unchanged drawing prints nothing, and so does a null one, so leaving the dungeon
            // writes no blank room.
            if (room != _room)
                _out.Write(room);
            _room = room;
        }

        /// <summary>Shown: active, and under no hidden canvas group.</summary>
        static bool Visible(GameObject go)
        {
            if (!go.activeInHierarchy || go.GetComponent<DungeonTile>() != null || go.name.StartsWith("Tile"))
                return false;
            // Starts at the object itself and walks through every parent. A zero-alpha group hides
            // all its children, while a group that is only partly faded still counts as shown.
            for (var t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha == 0)
                    return false;
            return true;
        }

        static string Describe(GameObject go)
        {
            var parts = new List<string>();
            if (go.GetComponent<TMP_Text>() is TMP_Text tmp && !string.IsNullOrEmpty(tmp.text))
                parts.Add(tmp.text.Replace("\n", " / "));
            if (go.GetComponent<Text>() is Text text && !string.IsNullOrEmpty(text.text))
                parts.Add(text.text);
            // E.g. a locked button with text "Play" and sprite "button" reads "Play [button]
            // (locked)". The tint is added only for a colour other than white.
            if (go.GetComponent<Image>() is Image image && image.sprite != null)
                parts.Add($"[{image.sprite.name}]" + (image.color == Color.white ? "" : $" tinted {image.color}"));
            if (go.GetComponent<Selectable>() is Selectable selectable && !selectable.interactable)
                parts.Add("(locked)");
            if (go.GetComponent<OptionsButton>() is OptionsButton option)
                parts.Add($"= {option.CurrentValue}");
            if (go.GetComponent<Slider>() is Slider slider)
                parts.Add($"= {slider.value}");
            return string.Join(" ", parts);
        }

        static string DrawRoom()
        {
            var tiles = EngineLoop.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<DungeonTile>()).Where(t => t != null).ToList();
            var player = Game.Find<PlayerObject>();
            if (tiles.Count == 0 || player == null)
                return null;

            // Size comes from the largest tile coordinates: tiles up to TileX 9 and TileY 6 give a
            // grid 10 wide and 7 high.
            int width = tiles.Max(t => t.TileX) + 1, height = tiles.Max(t => t.TileY) + 1;
            var grid = new char[height, width];
            foreach (var tile in tiles)
            {
                // The first child's sprite wins over the tile's own sprite whenever it is set.
                var shown = tile.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite ?? tile.GetComponent<SpriteRenderer>().sprite;
                grid[tile.TileY, tile.TileX] = shown != null && TileChars.TryGetValue(shown.name, out var c) ? c : '?';
            }
            // The player's position is cut to whole tiles and marked over whatever tile lies
            // there.
            grid[(int)player.transform.position.y, (int)player.transform.position.x] = '@';

            var map = Game.Find<RawImage>("Minimap").texture;
            var lines = new List<string>();
            for (int row = 0; row < System.Math.Max(height, map.height); row++)
            {
                // Text runs downward while y grows upward, so row 0 prints the top: with height 7,
                // row 0 is y 6. The loop runs for the taller of room and minimap.
                int y = height - 1 - row, mapY = map.height - 1 - row;
                // Rows past the room become spaces of room width, keeping the minimap column
                // aligned.
                var roomLine = y >= 0 ? new string(Enumerable.Range(0, width).Select(x => grid[y, x]).ToArray()) : new string(' ', width);
                var mapLine = mapY >= 0 ? new string(Enumerable.Range(0, map.width).Select(x => MapChars.GetValueOrDefault(map.GetPixel(x, mapY), '?')).ToArray()) : "";
                lines.Add($"  {roomLine}    {mapLine}");
            }
            return string.Join("\n", lines) + "\n";
        }
    }
}
