// Stand-in for Unity's Texture and Sprite: sizes and pixels are stored and read back; nothing is drawn.

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public sealed class Sprite : Object
    {
        Rect rectValue;
        Vector2 pivotPixels;
        float pixelsPerUnitValue = 100f;

        Sprite() { }

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rectValue.width / pixelsPerUnitValue, rectValue.height / pixelsPerUnitValue, 0.2f);
                var center = new Vector3((rectValue.width * 0.5f - pivotPixels.x) / pixelsPerUnitValue, (rectValue.height * 0.5f - pivotPixels.y) / pixelsPerUnitValue, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
