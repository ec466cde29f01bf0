// Stand-in for LeanTween (tweening library): value tweens ticked after LateUpdate, cancel, and the easing functions as plain math.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject obj;
    internal Vector2 from, to;
    internal float time, passed;
    internal bool done;
    internal Func<float, float, float, float> ease = LeanTween.linear;
    Action<float> onUpdateFloat;
    Action<Vector2> onUpdateVector2;
    Action onComplete;

    public LTDescr setEaseOutQuad() { ease = LeanTween.easeOutQuad; return this; }
    public LTDescr setEaseInCirc() { ease = LeanTween.easeInCirc; return this; }
    public LTDescr setEaseOutCirc() { ease = LeanTween.easeOutCirc; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Vector2> onUpdate) { onUpdateVector2 = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    // Advances by dt; returns true when the tween has finished.
    internal bool Advance(float dt)
    {
        passed += dt;
        float r = time > 0f ? Math.Min(passed / time, 1f) : 1f;
        var v = new Vector2(ease(from.x, to.x, r), ease(from.y, to.y, r));
        onUpdateFloat?.Invoke(v.x);
        onUpdateVector2?.Invoke(v);
        if (r < 1f || done) return done;
        done = true;
        onComplete?.Invoke();
        return true;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static bool hooked;

    static LeanTween() => PlayerLoop.OnReset += () => { tweens.Clear(); PlayerLoop.AfterLateUpdate -= Tick; hooked = false; };

    public static LTDescr value(GameObject gameObject, float from, float to, float time) => Add(gameObject, new Vector2(from, 0f), new Vector2(to, 0f), time);
    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time) => Add(gameObject, from, to, time);

    static LTDescr Add(GameObject go, Vector2 from, Vector2 to, float time)
    {
        // Tweens advance only when Tick runs after LateUpdate, unlike LeanTween, which updates
        // them from Update on its own GameObject, so callbacks here fire later in the frame.
        if (!hooked) { PlayerLoop.AfterLateUpdate += Tick; hooked = true; }
        var d = new LTDescr { obj = go, from = from, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (var d in tweens) if (ReferenceEquals(d.obj, gameObject)) d.done = true;
        tweens.RemoveAll(d => d.done);
    }

    public static void cancelAll()
    {
        foreach (var d in tweens) d.done = true;
        tweens.Clear();
    }

    // One frame: tweens started during the tick begin on the next frame; those whose object is destroyed are dropped.
    static void Tick()
    {
        float dt = Time.deltaTime;
        foreach (var d in tweens.ToArray())
        {
            if (d.done) continue;
            if (d.obj == null) { d.done = true; continue; }
            d.Advance(dt);
        }
        tweens.RemoveAll(d => d.done);
    }

    public static float linear(float start, float end, float t) => start + (end - start) * t;
    public static float easeInQuad(float start, float end, float t) => start + (end - start) * t * t;
    public static float easeOutQuad(float start, float end, float t) => start + (end - start) * t * (2f - t);
    public static float easeInCubic(float start, float end, float t) => start + (end - start) * t * t * t;
    public static float easeOutCubic(float start, float end, float t) { t -= 1f; return start + (end - start) * (t * t * t + 1f); }
    public static float easeInOutQuart(float start, float end, float t)
    {
        t *= 2f;
        if (t < 1f) return start + (end - start) * 0.5f * t * t * t * t;
        t -= 2f;
        return start + (end - start) * 0.5f * (2f - t * t * t * t);
    }
    public static float easeInCirc(float start, float end, float t) => start + (end - start) * (1f - MathF.Sqrt(1f - t * t));
    public static float easeOutCirc(float start, float end, float t) { t -= 1f; return start + (end - start) * MathF.Sqrt(1f - t * t); }
}
