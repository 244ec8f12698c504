/*
 * Plays the game from text. Main fixes number formatting, Boot registers the scene and has Host
 * load it, and Run prints the screen after one frame, then executes each input line and prints its
 * reply until input ends or the game quits. Execute turns tap, click, type and wait into injected
 * touches, direct calls of the actions GameScene wired, input field edits and runs of Host.Frame.
 * Shown, used by both the button lookup and the UI print, judges visibility from active state,
 * canvas bounds and the overlays' draw order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// The start: loads the scene and plays it from typed commands, one a line, printing the screen
    /// as text after each.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// This is the reply to an unknown command and to a wait whose seconds do not parse.
        /// </summary>
        public const string Help = "commands: tap | click NAME | type TEXT | wait SECONDS";

        public static void Main()
        {
            // The screen prints numbers the same way whatever the machine's language.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Boot must come before Run, because Run's first frame and print read the scene's
            // objects.
            Boot();
            Run(Console.In, Console.Out);
        }

        public static void Boot()
        {
            // Registering first gives Host.Boot a builder for the name. Host.Boot also clears the
            // last run's objects and reloads saved prefs, so Boot can start the program afresh.
            GameScene.Register();
            Host.Boot(GameScene.Name);
        }

        public static void Run(TextReader input, TextWriter output)
        {
            // One frame runs before the first print, so the scripts' Start and first Update have
            // shaped the opening screen.
            Host.Frame();
            output.WriteLine(Screen());
            string line;
            // Reading stops at the end of input or as soon as the game has quit.
            while (!Host.quitting && (line = input.ReadLine()) != null)
                output.WriteLine(Execute(line));
            // Closing the game at the end of the input quits it as the phone would.
            if (!Host.quitting) Application.Quit();
        }

        public static string Execute(string line)
        {
            // Only the first space splits, so "type two words" gives the command type and the
            // argument "two words". A trailing carriage return from Windows line ends is cut off.
            var parts = line.TrimStart().TrimEnd('\r').Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "tap":
                    // This is a touch off any button, seen by the scripts during this one frame;
                    // Host.Frame clears it at the end.
                    Input.Inject(false);
                    Host.Frame();
                    break;
                case "click":
                    // Only a wired button that is shown can be clicked, found by name. A locked
                    // one, not interactable, is refused with no frame run.
                    var button = FindButton(argument);
                    if (button == null) return "no button " + argument + " on the screen";
                    if (!button.interactable) return argument + " is locked";
                    // The touch is flagged as over a button, so the event system reports it that
                    // way. The action runs at once, and the frame after it still sees the touch.
                    Input.Inject(true);
                    GameScene.Clicks[button]();
                    Host.Frame();
                    break;
                case "type":
                    var field = GameManagerController.instance.InputText;
                    if (!Shown(field.gameObject)) return "no name field on the screen";
                    // The field is emptied, then one character is added at a time with
                    // ChangedInputField after each. Typing "ab" gives calls with "", "a" and "ab".
                    field.text = "";
                    GameManagerController.instance.ChangedInputField();
                    foreach (var c in argument)
                    {
                        field.text += c;
                        GameManagerController.instance.ChangedInputField();
                    }
                    Host.Frame();
                    break;
                case "wait":
                    // The seconds always parse with a dot as the decimal mark. Anything unparsable
                    // returns Help without running frames.
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) return Help;
                    // The number of frames is seconds times frame rate, rounded: 0.5 s at 60 fps
                    // gives 30 frames, while 0.005 s gives 0.3, which rounds to none. The bound is
                    // recomputed on each pass, and the loop ends early if the game quits.
                    for (var i = 0; i < Math.Round(seconds * Host.FrameRate) && !Host.quitting; i++) Host.Frame();
                    break;
                default:
                    return Help;
            }
            return Host.quitting ? "the game has quit" : Screen();
        }

        private static Button FindButton(string name)
        {
            // Several buttons share a name, such as Restart on the pause and result panels; the
            // first shown one in Clicks wins.
            foreach (var button in GameScene.Clicks.Keys)
                if (button.name == name && Shown(button.gameObject)) return button;
            return null;
        }

        // Shown: active, inside the canvas, not slid off it, and not under a full-screen panel drawn later.
        public static bool Shown(GameObject go)
        {
            var p = go.transform.position;
            // The bounds test uses the world position, so a panel moved to x 600 is off-screen
            // because 600 > 540.
            if (!go.activeInHierarchy || Math.Abs(p.x) > GameScene.CanvasHalfWidth || Math.Abs(p.y) > GameScene.CanvasHalfHeight) return false;
            // The walk climbs to the canvas's direct child, so go must lie under the canvas.
            var top = go.transform;
            while (top.parent != GameScene.Canvas.transform) top = top.parent;
            foreach (var overlay in GameScene.Overlays)
                if (overlay.activeInHierarchy && DrawOrder(overlay.transform) > DrawOrder(top)) return false;
            return true;
        }

        private static int DrawOrder(Transform t)
        {
            // This scans for t's index among its siblings, so t must have a parent.
            var i = 0;
            while (t.parent.GetChild(i) != t) i++;
            return i;
        }

        public static string Screen()
        {
            var s = new StringBuilder();
            // Either dead flag marks the game as dead in the header.
            s.AppendLine($"== {Host.unscaledTime:0.00} s | speed {GameManagerController.speed:0.00} | score {GameManagerController.score} | x{GameManagerController.mult} | " +
                         $"obesity {GameManagerController.degreeOfObesity} | shakers {GameManagerController.shakerScore} | {GameManagerController.biom}" +
                         (GameManagerController.paused ? " | paused" : "") + (GameManagerController.dead || GameManagerController.dead2 ? " | dead" : ""));
            DescribeUi(s, GameScene.Canvas.transform, "");
            var raccoon = GameScene.Raccoon.transform;
            // Child 1 is the Hat that GameScene makes after SideChecker; a missing sprite prints
            // as nothing.
            s.AppendLine($"Raccoon {raccoon.position} hat {raccoon.GetChild(1).GetComponent<SpriteRenderer>().sprite?.name}");
            s.Append("World:");
            // objectsParent tests false until the pools exist, which leaves "World:" empty.
            if (PoolManager.objectsParent) DescribeWorld(s, PoolManager.objectsParent.transform);
            s.AppendLine();
            // The first renderer under Background names the current background sprite.
            var pieces = GameScene.Background.GetComponentsInChildren<SpriteRenderer>();
            s.Append($"Background {pieces[0].sprite?.name}:");
            foreach (Transform piece in GameScene.Background.GetComponent<BackGround_Changer>().children) s.Append($" {piece.position.x:0.00}");
            s.AppendLine();
            s.Append("Playing:");
            foreach (var system in new[] { GameManagerController.instance.butter, GameManagerController.instance.straw, GameManagerController.instance.star })
                if (system.isPlaying)
                    s.Append($" {system.name} x {system.velocityOverLifetime.x.constantMin:0.00}..{system.velocityOverLifetime.x.constantMax:0.00}");
            foreach (var source in Host.Active<AudioSource>())
                if (source.isPlaying) s.Append(" " + source.clip.name);
            return s.ToString();
        }

        private static void DescribeUi(StringBuilder s, Transform t, string indent)
        {
            for (var i = 0; i < t.childCount; i++)
            {
                var go = t.GetChild(i).gameObject;
                // A hidden object is skipped along with its whole subtree. Each level indents two
                // more spaces. Text goes in quotes, input in brackets and the sprite in angle
                // brackets; "(locked)" marks a button that is not interactable, and the local y is
                // shown for objects that have children.
                if (!Shown(go)) continue;
                s.Append(indent + go.name);
                if (go.GetComponent<Text>() is Text text) s.Append($" \"{text.text}\"");
                if (go.GetComponent<InputField>() is InputField field) s.Append($" [{field.text}]");
                if (go.GetComponent<Image>() is Image image) s.Append($" <{image.sprite?.name}>");
                if (go.GetComponent<Button>() is Button button && !button.interactable) s.Append(" (locked)");
                if (go.transform.childCount > 0) s.Append($" at y {go.transform.localPosition.y}");
                s.AppendLine();
                DescribeUi(s, go.transform, indent + "  ");
            }
        }

        private static void DescribeWorld(StringBuilder s, Transform t)
        {
            for (var i = 0; i < t.childCount; i++)
            {
                var go = t.GetChild(i).gameObject;
                if (!go.activeInHierarchy) continue;
                var p = go.transform.position;
                // Only pooled objects within 10 of the origin horizontally are printed, but the
                // children of every active object are still searched.
                if (go.GetComponent<PoolObject>() && Math.Abs(p.x) <= 10)
                    s.Append($" {go.name}<{go.GetComponent<SpriteRenderer>().sprite?.name}>{p}");
                DescribeWorld(s, go.transform);
            }
        }
    }
}
