// The scene that Unity loaded: builds what the game's scene gave it. One method, the start, that the tests call too.
using UnityEngine;

namespace Host
{
    public static class Scene
    {
        public static GameObject Build()
        {
            var canvas = new GameObject("GameCanvas", typeof(RectTransform), typeof(Canvas));

            var loading = new GameObject("Loading", typeof(RectTransform), typeof(CanvasGroup));
            loading.transform.SetParent(canvas.transform);
            loading.AddComponent<LoadingScreen>().self = loading.GetComponent<CanvasGroup>();
            return canvas;
        }
    }
}
