/*
 * Boots the game in-process for tests and drives it through command strings. Its prefs storage is
 * pointed at a temp file through the PLAYERPREFS environment variable. On its first call, NewStart
 * snapshots every writable static field of global-namespace types in the game assembly, and it
 * restores them before each Boot so one test's statics don't reach the next. Seed writes a prefs
 * file that a following NewStart(true) points PLAYERPREFS at, and Running chains Seed,
 * NewStart(true) and a click on Play. Test parallelization is off assembly-wide because these
 * statics and the environment variable are shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameStart;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game as a new program would and drives it with the start's commands.</summary>
    public static class Play
    {
        public static string PrefsFile;
        /// <summary>
        /// Taken once per process on the first NewStart, before any Boot, and reused for every
        /// later start.
        /// </summary>
        private static Dictionary<FieldInfo, object> initial;

        // A new start with fresh prefs, or with the prefs of the last start when asked.
        public static GameManagerController NewStart(bool keepPrefs = false)
        {
            // A GUID-named path means no earlier prefs are found. With keepPrefs, the path set by
            // Seed or the last start is reused, and if PrefsFile is still null the next line
            // removes the variable.
            if (!keepPrefs) PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
            Environment.SetEnvironmentVariable("PLAYERPREFS", PrefsFile);
            if (initial == null)
            {
                initial = new Dictionary<FieldInfo, object>();
                // Compiler-generated types (names containing '<') are skipped, and consts and
                // readonly fields are left out of the snapshot.
                foreach (var type in typeof(GameManagerController).Assembly.GetTypes())
                    if (type.Namespace == null && !type.Name.Contains('<'))
                        foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                            if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
            }
            // Reference-type fields get their original object back, so an object mutated in place
            // keeps its changes.
            foreach (var field in initial) field.Key.SetValue(null, field.Value);
            Program.Boot();
            return GameManagerController.instance;
        }

        /// <summary>
        /// Only the last command's result is returned, or null when no commands are given.
        /// </summary>
        public static string Do(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands) screen = Program.Execute(command);
            return screen;
        }

        // Prefs written as a former start would have left them.
        public static void Seed(params (string key, object value)[] values)
        {
            PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
            var lines = new List<string>();
            foreach (var (key, value) in values)
                lines.Add(key + "\t" + (value is int ? "int" : value is float ? "float" : "string") + "\t" + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            File.WriteAllLines(PrefsFile, lines);
        }

        // A run under way on plain platforms: the tutorial was seen before, Play clicked and the menu gone.
        public static GameManagerController Running(params (string key, object value)[] prefs)
        {
            // showTutorial is appended after the caller's prefs, so a caller passing it too writes
            // both lines.
            var list = new List<(string, object)>(prefs) { ("showTutorial", 1) };
            Seed(list.ToArray());
            var gm = NewStart(true);
            var generator = Host.Active<GeneratorOfPlatforms>()[0];
            // The platform list is cut to its first entry after Boot and before any wait.
            generator.platforms = new[] { generator.platforms[0] };
            Do("wait 0.1", "click Play", "wait 0.5");
            Assert.True(GameManagerController.begin);
            return gm;
        }

        public static List<GameObject> Platforms()
        {
            var found = new List<GameObject>();
            foreach (var scroller in Host.Active<PlatformScroller>()) found.Add(scroller.gameObject);
            // Ordered left to right by x position.
            found.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
            return found;
        }

        public static Transform Raccoon => GameScene.Raccoon.transform;

        public static string Hat() => GameManagerController.instance.shop.GetComponent<ShopController>().characterHat.sprite.name;

        public static string Sound(Component holder)
        {
            var source = holder.GetComponent<AudioSource>();
            // Null while nothing is playing.
            return source.isPlaying ? source.clip.name : null;
        }

        public static GameObject Put(string name, float x, float y) => PoolManager.GetObject(name, new Vector3(x, y, 0));
    }
}
