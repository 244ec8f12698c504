// Stand-in for the game engine's scene loading: a scene is built by the code the start registers for its name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string activeScene;

        // Stand-in only: what the engine would read from the scene file.
        public static void Register(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        // Loaded at the end of the frame.
        public static void LoadScene(string name) { Host.pendingScene = name; }
    }
}
