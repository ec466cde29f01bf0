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
        transform.SetAsLastSibling();
    }

    public IEnumerator Close()
    {
        float duration = 1.0f;
        float accum = 0f;
        while (accum < duration )
        {
            float lerpF = LeanTween.easeInCirc(1f, 0f, accum / duration);
            self.alpha = lerpF;

            accum += Time.deltaTime;
            yield return null;
        }

        Destroy(gameObject);
    }
}
