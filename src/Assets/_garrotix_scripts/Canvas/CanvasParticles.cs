/*
 * Renders a particle effect, such as rain or snow, through its own camera into a screen-sized
 * render texture, which a canvas can then show. Spawn instantiates the prefab. Awake builds the
 * texture and makes it the camera's target, and OnDestroy releases it. Only one effect lives under
 * effectRoot at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasParticles : MonoBehaviour
{
    public RenderTexture texture { get; protected set; }
    public Camera rtCamera { get; protected set; }

    public Transform effectRoot;
    [Space(20)]
    public GameObject rainPrefab;
    public GameObject snowPrefab;

    private GameObject activeEffect = null;

    public static CanvasParticles Spawn()
    {
        GameObject obj = Object.Instantiate(Game.Get().uiPrefabs.CanvasParticlesPrefab);
        return obj.GetComponent<CanvasParticles>();
    }

    private void Awake()
    {
        rtCamera = GetComponent<Camera>();
        // The size is taken from the screen when Awake runs and is not changed after that. Depth
        // is 0 and anti-aliasing is 4x.
        texture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        texture.antiAliasing = 4;
        rtCamera.targetTexture = texture;
    }

    private void OnDestroy()
    {
        Destroy(texture);
    }

    public void PlayEffect(GameObject Prefab)
    {
        // A new effect replaces the current one instead of stacking on top of it.
        if (activeEffect != null)
            Stop();

        activeEffect = Object.Instantiate(Prefab, effectRoot);
    }

    public void Stop()
    {
        if (activeEffect != null)
        {
            Destroy(activeEffect);
            activeEffect = null;
        }
    }
}
