/*
 * Keeps the loading overlay drawn above its siblings every frame until Close fades its alpha from
 * 1 to 0 over one second and then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    public CanvasGroup self;

    private void Awake()
    {
        name = "Loading";
    }

    private void LateUpdate()
    {
        // Running in LateUpdate moves it back to the end after any sibling added during the frame,
        // so it stays drawn last.
        transform.SetAsLastSibling();
    }

    public IEnumerator Close()
    {
        float duration = 1.0f;
        float accum = 0f;
        while (accum < duration )
        {
            self.alpha = LeanTween.easeInCirc(1f, 0f, accum / duration);

            accum += Time.deltaTime;
            yield return null;
        }

        Destroy(gameObject);
    }
}
