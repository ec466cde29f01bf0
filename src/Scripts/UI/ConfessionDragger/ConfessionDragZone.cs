/*
 * Bind starts a drag at a screen position. DoUpdate recomputes radiusRatio and whether the point
 * lies in this zone's rect, firing onStatusChanged only when that changes. Unbind ends the drag.
 */
using UnityEngine;
using UnityEngine.Events;

public class ConfessionDragZone : MonoBehaviour
{
    public UnityAction<bool> onStatusChanged;

    // 0 where the drag started, 1 at the zone's centre.
    public float radiusRatio { get; protected set; }
    bool inside;

    RectTransform dragged;
    Vector2 start;

    public void Bind(RectTransform dragged, Vector2 position)
    {
        this.dragged = dragged;
        start = position;
        radiusRatio = 0f;
        SetInside(false);
    }

    public void DoUpdate(Vector2 position)
    {
        if (dragged == null)
            return;

        RectTransform zone = GetComponent<RectTransform>();
        Vector2 center = RectUtils.GetPosition(zone);
        float full = Mathf.Sqrt((start - center).sqrMagnitude);
        // This is the distance to the centre over the start's distance: with the start 200 away
        // and the pointer 50 away it gives 0.75, and anything farther than the start clamps to 0.
        radiusRatio = full > 0f ? Mathf.Clamp01(1f - Mathf.Sqrt((position - center).sqrMagnitude) / full) : 0f;

        SetInside(RectTransformUtility.RectangleContainsScreenPoint(zone, position, null));
    }

    // Ends the drag; true when the card was released inside the zone.
    public bool Unbind()
    {
        bool released = dragged != null && inside;
        dragged = null;
        radiusRatio = 0f;
        // inside is reset directly, so releasing inside fires no onStatusChanged(false).
        inside = false;
        return released;
    }

    void SetInside(bool value)
    {
        if (inside == value)
            return;
        inside = value;
        if (onStatusChanged != null)
            onStatusChanged(value);
    }
}
