// Stand-in for Unity's Texture and Sprite: a sprite keeps its rect, pivot and pixels per unit for its bounds; nothing is drawn.

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        Rect rectValue;
        Vector2 pivotPixels;
        float pixelsPerUnitValue = 100f;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { rectValue = rect, pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnitValue = pixelsPerUnit <= 0 ? 100f : pixelsPerUnit };
        }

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
