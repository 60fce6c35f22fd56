/*
 * Extension methods that read and write a RectTransform's offsets as insets from its four edges.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    public static void SetRect(this RectTransform trs, float left, float top, float right, float bottom)
    {
        trs.offsetMin = new Vector2(left, bottom);
        // Right and top are negated; SetRect(10, 20, 30, 40) gives offsetMin (10, 40) and
        // offsetMax (-30, -20).
        trs.offsetMax = new Vector2(-right, -top);
    }

    public static Vector2 LeftBottom(this RectTransform trs)
    {
        return trs.offsetMin;
    }

    public static Vector2 RightTop(this RectTransform trs)
    {
        var v = trs.offsetMax;
        // Undoes that negation, so RightTop after that call returns (30, 20).
        return new Vector2(-v.x, -trs.offsetMax.y);
    }
}
