// The two scenes that Unity loaded apart from the game's: the test scene (Test, TestData and TestRunner with their
// TestView) and the UIEffect demo. Each is built from its prefab under Resources/Test/; the tests call them too.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static class TestScene
    {
        public static GameObject Build() => Load<Test>("Test/TestScene");

        public static GameObject BuildEffectDemo() => Load<Coffee.UIExtensions.UIEffect_Demo>("Test/UIEffectDemo");

        static GameObject Load<T>(string path) where T : Component
        {
            new GameObject("EventSystem", typeof(EventSystem));
            var scene = Object.Instantiate(Resources.Load<T>(path).gameObject);
            scene.name = path.Substring(path.LastIndexOf('/') + 1);
            return scene;
        }
    }
}
