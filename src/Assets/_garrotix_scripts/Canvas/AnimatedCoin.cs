/*
 * Animates coins flying between the top-bar purse icon and the confessionary person viewport to
 * show money being paid or received. Initialize must run first: it stores the game and computes
 * three shared screen positions. ShowTransaction then spawns one coin per unit of delta, spaced
 * gapTime apart, and each coin runs Pay or Receive on its own. A shared counter tracks live coins,
 * so WaitForCoinAnimations can block until every coin has been destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatedCoin : MonoBehaviour
{
    public RectTransform self;
    public CanvasGroup selfGroup;

    private static Game game = null;

    private static Vector3 topBarCoinPos;
    private static Vector3 coinGiveEnd;
    private static Vector3 coinReceiveStart;

    private const float animTime = 0.66f;
    private const float gapTime = 0.15f;

    /// <summary>
    /// Raised in Spawn and lowered in OnAnimationDone, so it counts coins that are still animating.
    /// </summary>
    private static int activeCoins = 0;

    public static AnimatedCoin Spawn()
    {
        // Relies on Initialize having set game; the coin is parented to game.rt.
        GameObject obj = Object.Instantiate(game.uiPrefabs.AnimatedCoinPrefab, game.rt);
        ++activeCoins;
        return obj.GetComponent<AnimatedCoin>();
    }

    public IEnumerator Pay()
    {
        float accum = 0f;
        while (accum < animTime)
        {
            // Normalized progress from 0 toward 1. For example, 0.33 s elapsed divided by 0.66
            // gives 0.5.
            float lerpF = accum / animTime;
            Vector3 newPos = new Vector3();
            newPos.x = LeanTween.easeOutQuad(topBarCoinPos.x, coinGiveEnd.x, lerpF);
            newPos.y = LeanTween.easeOutQuad(topBarCoinPos.y, coinGiveEnd.y, lerpF);
            newPos.z = LeanTween.easeOutQuad(topBarCoinPos.z, coinGiveEnd.z, lerpF);
            transform.position = newPos;

            // Fades in over the first 20% of the flight: at lerpF 0.1 the alpha is 0.1 / 0.2 =
            // 0.5.
            if (lerpF < 0.2f)
                selfGroup.alpha = lerpF / 0.2f;
            else
                selfGroup.alpha = 1f;

            // Fades out over the last 20% of the flight, overriding the value above: at lerpF 0.9
            // the alpha is 1 - 0.1 / 0.2 = 0.5.
            if (lerpF > 0.8f)
                selfGroup.alpha = 1.0f - ((lerpF - 0.8f) / 0.2f);

            accum += Time.deltaTime;
            yield return null;
        }

        OnAnimationDone();
    }

    public IEnumerator Receive()
    {
        float accum = 0f;
        while (accum < animTime)
        {
            float lerpF = accum / animTime;
            Vector3 newPos = new Vector3();
            // The same easing and fading as Pay, but the path runs from the viewport start point
            // to the purse.
            newPos.x = LeanTween.easeOutQuad(coinReceiveStart.x, topBarCoinPos.x, lerpF);
            newPos.y = LeanTween.easeOutQuad(coinReceiveStart.y, topBarCoinPos.y, lerpF);
            newPos.z = LeanTween.easeOutQuad(coinReceiveStart.z, topBarCoinPos.z, lerpF);
            transform.position = newPos;

            if (lerpF < 0.2f)
                selfGroup.alpha = lerpF / 0.2f;
            else
                selfGroup.alpha = 1f;

            if (lerpF > 0.8f)
                selfGroup.alpha = 1.0f - ((lerpF - 0.8f) / 0.2f);

            accum += Time.deltaTime;
            yield return null;
        }

        OnAnimationDone();
    }

    private void OnAnimationDone()
    {
        // Destroy is deferred to the end of the frame, so the counter decrement below still runs.
        Destroy(gameObject);
        --activeCoins;
    }

    public static void Initialize(Game game)
    {
        AnimatedCoin.game = game;
        
        // grab this position from the top purse:
        RectTransform top = game.topPanel.purseText.transform.parent.Find("Image").GetComponent<RectTransform>();
        topBarCoinPos = top.position;
        // Shifts the target left by half the icon width.
        topBarCoinPos.x -= top.rect.width / 2;

        // calculate the opposite end position:
        RectTransform personViewport = game.confessionary.skin.personViewport.GetComponent<RectTransform>();
        coinReceiveStart = personViewport.position;
        coinReceiveStart.x += 100f;
        // The receive start sits 100 units right of the viewport position and three-quarters of
        // the viewport height below it. The pay end is offset 75 units right and 75 units down.
        coinReceiveStart.y -= personViewport.sizeDelta.y * .75f;
        coinGiveEnd = personViewport.position;
        coinGiveEnd.x += 75f;
        coinGiveEnd.y -= 75f;
    }

    public static void ShowTransaction(int delta, bool paying)
    {
        game.StartCoroutine(DoTransaction(delta, paying));
    }

    private static IEnumerator DoTransaction(int delta, bool paying)
    {
        // Spawns nothing when delta is zero or negative. For delta 3, coins start at 0 s, 0.15 s
        // and 0.30 s, and each flies for 0.66 s.
        for (int i = 0; i < delta; i++)
        {
            AnimatedCoin coin = Spawn();

            if (paying)
                coin.StartCoroutine(coin.Pay());
            else
                coin.StartCoroutine(coin.Receive());

            yield return new WaitForSeconds(gapTime);
        }
    }

    public static IEnumerator WaitForCoinAnimations()
    {
        // Polls once per frame and finishes as soon as no spawned coin is still alive.
        while (activeCoins > 0)
        {
            yield return null;
        }
    }
}
