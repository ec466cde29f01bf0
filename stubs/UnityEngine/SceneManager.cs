// Stand-in for UnityEngine.SceneManagement: loading a scene destroys the scene objects (not DontDestroyOnLoad ones) and calls the host's scene builder.
using System;
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        public GameObject[] GetRootGameObjects() => Engine.objects.FindAll(g => !g.gone && g.tr.parentT == null).ToArray();
    }

    public static class SceneManager
    {
        static Scene active;
        internal static void Reset() => active = new Scene { buildIndex = 0, name = "Scene0" };
        public static Scene GetActiveScene() { if (active.name == null) Reset(); return active; }
        public static void LoadScene(int sceneBuildIndex)
        {
            if (Engine.inFrame) Engine.sceneToLoad = sceneBuildIndex; else DoLoad(sceneBuildIndex);
        }
        internal static void DoLoad(int index)
        {
            foreach (var g in Engine.objects.ToArray())
                if (!g.gone && g.tr.parentT == null && !g.keep) Engine.DestroyNow(g);
            // Any index is accepted, and the scene is named "Scene" plus the index. Unity takes
            // scene names from the build settings.
            active = new Scene { buildIndex = index, name = "Scene" + index };
            PlayerLoop.SceneBuilder?.Invoke();
        }
    }
}
