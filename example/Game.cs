/*
 * Drives the game from text commands without a player: the constructor resets the engine, applies
 * an optional seed, registers the scenes and loads scene 0, then Do maps each command onto fed
 * mouse or key input, a button's listeners or run frames. Click, key, swipe and tap each run at
 * least one frame, and wait runs the engine for the given seconds. Screen describes what is shown,
 * filtered through Visible and, for buttons, Reachable, and empties the engine's list of played
 * sounds on each print.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SolleLor;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Starts the game and turns typed commands into taps, keys and frames; `wait` and `show`
    /// print the screen.
    /// </summary>
    public class Game
    {
        public Game(int? seed)
        {
            Engine.Reset();
            // The seed is set before any scene is registered or loaded, so the random draws made
            // while building and playing all follow from it.
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            Scenes.Register();
            SceneManager.LoadScene(0);
            Engine.Frame();
        }

        private bool _quit;

        public bool Quit { get { return _quit || Engine.QuitRequested; } }

        /// <summary>Runs one command and returns what it prints.</summary>
        public string Do(string command)
        {
            // Empty entries are dropped, so "  tap   7 " gives tap and 7; words after the second
            // are ignored, and a blank line falls to the empty case.
            string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string arg = words.Length > 1 ? words[1] : string.Empty;
            string output = string.Empty;
            switch (words.Length > 0 ? words[0] : string.Empty)
            {
                case "click":
                    output = Click(arg);
                    break;
                case "key":
                    // An unknown key still runs a frame.
                    if (arg == "space" || arg == "escape") Input.FeedKeyDown(arg == "space" ? KeyCode.Space : KeyCode.Escape);
                    else output = "unknown key: " + arg + "\n";
                    Engine.Frame();
                    break;
                case "swipe":
                    output = Swipe(arg);
                    break;
                case "tap":
                    output = Tap(arg);
                    break;
                case "wait":
                    // InvariantCulture reads "wait 0.5" with a dot as the decimal point whatever
                    // the locale.
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    output = Screen();
                    break;
                case "show":
                    output = Screen();
                    break;
                case "quit":
                    _quit = true;
                    break;
                case "":
                    break;
                default:
                    output = "commands: click NAME, key space|escape, swipe up|down|left|right, tap CELL, wait SECONDS, show, quit\n";
                    break;
            }
            // The quit line follows any command once Quit is true, also when it was the engine
            // that asked to stop.
            return output + (Quit ? "quit\n" : string.Empty);
        }

        private static IEnumerable<T> Visible<T>() where T : Component
        {
            // At most one T per object; objects without one, inactive objects and anything under a
            // parked banner are left out.
            return Engine.Objects.Where(o => o.activeInHierarchy && !Hidden(o)).Select(o => o.GetComponent<T>()).Where(c => c != null);
        }

        // The banner rests below the screen edge until it is played.
        private static bool Hidden(GameObject go)
        {
            BigWinMessage banner = go.GetComponentInParent<BigWinMessage>();
            // A banner at y -300 hides itself and its children; once it is above -280 they are
            // listed.
            return banner != null && ((RectTransform)banner.transform).anchoredPosition.y <= -280f;
        }

        /// <summary>
        /// Buttons that a tap can reach: while a window's dark background is shown, only the
        /// windows' own buttons (under the DialogManager) are.
        /// </summary>
        private static IEnumerable<Button> Reachable()
        {
            DialogManager windows = DialogManager.Instance;
            // GetComponentsInChildren() skips inactive objects, so only a shown background makes
            // the screen modal.
            bool modal = windows != null && windows.GetComponentsInChildren<Image>().Any(i => i.name.StartsWith("darkBg"));
            return Visible<Button>().Where(b => !modal || b.GetComponentInParent<DialogManager>() != null);
        }

        /// <summary>Windows on top (created last) are searched first.</summary>
        private string Click(string name)
        {
            // Names match exactly, and after Reverse the last match in the engine's object order
            // wins. A frame runs even when nothing was pressed.
            Button button = Reachable().Reverse().FirstOrDefault(b => b.name == name);
            string output = string.Empty;
            if (button == null) output = "no button " + name + " on screen\n";
            else if (!button.interactable) output = "button " + name + " is off\n";
            else button.onClick.Invoke();
            Engine.Frame();
            return output;
        }

        private string Swipe(string direction)
        {
            // Each direction moves 300 units from (640, 360); for example, left ends at (340,
            // 360).
            var dirs = new Dictionary<string, Vector3> { { "up", new Vector3(0, 300) }, { "down", new Vector3(0, -300) }, { "left", new Vector3(-300, 0) }, { "right", new Vector3(300, 0) } };
            if (!dirs.ContainsKey(direction)) return "unknown direction: " + direction + "\n";
            var start = new Vector3(640, 360);
            // One frame each for the press at the start, the hold at the end point and the release
            // there.
            Input.FeedMouse(start, true, true, false);
            Engine.Frame();
            Input.FeedMouse(start + dirs[direction], false, true, false);
            Engine.Frame();
            Input.FeedMouse(start + dirs[direction], false, false, true);
            Engine.Frame();
            return string.Empty;
        }

        /// <summary>Mouse down on the reel symbol in grid cell 0-14, column by column.</summary>
        private string Tap(string cellText)
        {
            Machine machine = Visible<Machine>().FirstOrDefault();
            if (machine == null || !int.TryParse(cellText, out int cell) || cell < 0 || cell > 14) return "no reel cell " + cellText + "\n";
            // Cell 7 is child 7 / 3 = 2, symbol 7 % 3 = 1; cell 14 is the last symbol of child 4.
            // The machine's first five children are taken to be its reels.
            Symbol symbol = machine.transform.GetChild(cell / 3).GetComponent<Reel>().GetSymbols()[cell % 3];
            Input.FeedMouse(new Vector3(640, 360), true, true, false);
            BoxCollider2D collider = symbol.GetComponent<BoxCollider2D>();
            // Only a symbol with an enabled BoxCollider2D gets OnMouseDown; the others see just
            // the press and release.
            if (collider != null && collider.enabled) symbol.gameObject.SendMessage("OnMouseDown");
            Engine.Frame();
            Input.FeedMouse(new Vector3(640, 360), false, false, true);
            Engine.Frame();
            return string.Empty;
        }

        /// <summary>The active scene, visible texts, buttons, images, the reels' grid and the sounds since the last print.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
            // Alpha at or below 0.01 counts as unseen, so a cleared colour keeps a graphic out of
            // the print.
            foreach (Graphic g in Visible<Graphic>().Where(g => g.color.a > 0.01f))
            {
                string text = g is Text t ? t.text : g is TextMeshProUGUI p ? p.text : null;
                if (!string.IsNullOrEmpty(text)) sb.AppendLine("  " + g.name + ": " + text.Replace("\n", " / "));
            }
            sb.AppendLine("buttons: " + string.Join(", ", Reachable().Select(b => b.name + (b.interactable ? " on" : " off"))));
            sb.AppendLine("images: " + string.Join(", ", Visible<Image>().Where(i => i.sprite != null && i.color.a > 0.01f).Select(i => i.name + ": " + i.sprite.name)));
            Machine machine = Visible<Machine>().FirstOrDefault();
            if (machine != null)
            {
                uint[] grid = machine.GetSymbols();
                for (int row = 0; row < 3; row++)
                {
                    // grid runs column by column, three per column; row 1 prints grid[1], grid[4],
                    // grid[7], grid[10], grid[13].
                    sb.AppendLine("reels: " + string.Join(" ", Enumerable.Range(0, 5).Select(col => grid[col * 3 + row].ToString().PadLeft(2))));
                }
            }
            sb.AppendLine("lines: " + string.Join(", ", Visible<LineRenderer>().Select(l => (l.loop ? "frame " : "line ") + ColorHelper.ColorToHex(l.startColor))));
            sb.AppendLine("sounds: " + string.Join(", ", AudioSource.Played));
            // Each print thus lists only the sounds played since the previous one.
            AudioSource.Played.Clear();
            return sb.ToString();
        }
    }
}
