/*
 * Detects a mostly horizontal swipe on this object and, once the horizontal travel passes the
 * fixed threshold, stops the parent view's coroutines and starts its thumbnail swap coroutine.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SinCategoryViewChanger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public SinCategoryView parentView;
    private bool inDrag = false;
    private Vector2 startPos;

    private float dragThreshold = 100;

    public void OnBeginDrag(PointerEventData eventData)
    {
        this.startPos = eventData.position;
        this.inDrag = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!this.inDrag)
            return;

        this.inDrag = false;

        Vector2 delta = eventData.position - this.startPos;
        var dx = Mathf.Abs(delta.x);
        var dy = Mathf.Abs(delta.y);

        // Drags that move further vertically than horizontally are ignored, so vertical scrolling
        // never swaps views; e.g. a delta of (120, 150) returns here.
        if (dx < dy)
            return;

        if (dx > this.dragThreshold)
        {
            this.parentView.StopAllCoroutines();
            this.parentView.StartCoroutine(this.parentView.SwapThumbView(false));
        }
    }
}
