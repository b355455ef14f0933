// Stand-in for the game engine's scene loading. Scenes are not files here: the host registers each
// scene's build method under its name, and LoadScene destroys every object and runs it again.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static Scene activeScene;

        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;

        public static Scene GetActiveScene() => activeScene;

        public static void LoadScene(string sceneName)
        {
            GameObject.all.ToList().ForEach(Object.Destroy);
            activeScene = new Scene { name = sceneName };
            scenes[sceneName]();
        }
    }
}
