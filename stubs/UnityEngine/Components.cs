// Stand-in for UnityEngine's built-in components without rendering or sound: Camera (identity-like 2D maps), Canvas, CanvasGroup, CanvasRenderer, AudioSource.
using System;
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public static Camera main
        {
            get
            {
                foreach (var g in Engine.objects)
                    if (!g.gone && g.activeInHierarchy && g.tag == "MainCamera" && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                // When no enabled, active camera tagged MainCamera exists, this stub creates one,
                // unlike Unity, which returns null.
                var n = new GameObject("Main Camera") { tag = "MainCamera" };
                return n.AddComponent<Camera>();
            }
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        /// <summary>
        /// Returns the point unchanged in this stub, unlike Unity, which maps it through the
        /// camera's transform and projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public static void ForceUpdateCanvases() { }
        void Awake()
        {
            if (!isRootCanvas || renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt)) return;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component { }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] double startedAt = -1;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying => startedAt >= 0 && clip != null && (loop || Time.m_unscaled < startedAt + clip.length);
        public void Play() => startedAt = Time.m_unscaled;
        public void Pause() => startedAt = -1;
        public void Stop() => startedAt = -1;
    }
}
