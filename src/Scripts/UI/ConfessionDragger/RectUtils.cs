using UnityEngine;

public static class RectUtils
{
    // The centre of the rect in world space, whatever its pivot.
    public static Vector2 GetPosition(RectTransform rect)
    {
        Vector3[] corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        Vector2 min = corners[0];
        Vector2 max = corners[2];
        return (min + max) / 2f;
    }
}
