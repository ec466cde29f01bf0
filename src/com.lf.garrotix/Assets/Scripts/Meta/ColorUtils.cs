/*
 * Sets a UI Graphic's alpha while keeping its RGB, by copying its color, changing the copy and
 * assigning it back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLDANO
{
    public static class ColorUtils
    {
        public static void SetTransparent(Graphic graphic)
        {
            SetOpacity(graphic, 0f);
        }

        public static void SetOpacity(Graphic graphic, float opacity)
        {
            Color color = graphic.color;
            color.a = opacity;
            graphic.color = color;
        }
    }
}
