// Stand-in for Unity's Texture, Texture2D and Sprite: sizes and pixels are stored and read back; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        protected int widthValue = 1;
        protected int heightValue = 1;

        public virtual int width { get { return widthValue; } set { widthValue = value; } }
        public virtual int height { get { return heightValue; } set { heightValue = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize { get { return new Vector2(1f / width, 1f / height); } }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = Math.Max(1, width);
            heightValue = Math.Max(1, height);
            format = textureFormat;
            pixels = new Color[widthValue * heightValue];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
        }

        public TextureFormat format { get; private set; }
        public bool isReadable { get { return true; } }
        public int mipmapCount { get { return 1; } }

        public static Texture2D whiteTexture { get { return new Texture2D(4, 4) { name = "UnityWhite" }; } }
        public static Texture2D blackTexture
        {
            get
            {
                var t = new Texture2D(4, 4) { name = "UnityBlack" };
                t.SetPixels(new Color[16]);
                return t;
            }
        }

        int Index(int x, int y)
        {
            x = Mathf.Clamp(x, 0, widthValue - 1);
            y = Mathf.Clamp(y, 0, heightValue - 1);
            return y * widthValue + x;
        }

        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= widthValue || y >= heightValue) return;
            pixels[Index(x, y)] = color;
        }
        public Color GetPixelBilinear(float u, float v)
        {
            return GetPixel(Mathf.FloorToInt(Mathf.Repeat(u, 1f) * widthValue), Mathf.FloorToInt(Mathf.Repeat(v, 1f) * heightValue));
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be width * height");
            pixels = (Color[])colors.Clone();
        }
        public Color32[] GetPixels32()
        {
            var result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be width * height");
            for (int i = 0; i < colors.Length; i++) pixels[i] = colors[i];
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height)
        {
            widthValue = Math.Max(1, width);
            heightValue = Math.Max(1, height);
            pixels = new Color[widthValue * heightValue];
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D textureValue;
        Rect rectValue;
        Vector2 pivotPixels;
        float pixelsPerUnitValue = 100f;

        Sprite() { }

        /// <summary>Pivot is given normalized (0..1) over the rect, as Unity's Sprite.Create takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnitValue = pixelsPerUnit <= 0 ? 100f : pixelsPerUnit,
                name = texture != null ? texture.name : string.Empty,
            };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
        {
            return Create(texture, rect, pivot, pixelsPerUnit);
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return Create(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture { get { return textureValue; } }
        public Rect rect { get { return rectValue; } }
        public Rect textureRect { get { return rectValue; } }
        /// <summary>In pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get { return pivotPixels; } }
        public float pixelsPerUnit { get { return pixelsPerUnitValue; } }
        public Vector4 border { get { return Vector4.zero; } }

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
