// Stand-in for UnityEngine.Rect, RectInt and RectOffset: plain 2D rectangles and paddings.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) { x = position.x; y = position.y; width = size.x; height = size.y; }

        [JsonIgnore] public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
        [JsonIgnore] public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
        [JsonIgnore] public Vector2 center { get => new Vector2(x + width / 2f, y + height / 2f); set { x = value.x - width / 2f; y = value.y - height / 2f; } }
        [JsonIgnore] public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        /// <summary>
        /// Unity's xMin is always x and its xMax is x + width. These getters take the smaller and
        /// larger edge instead, so Rect(10, 0, -4, 1) gives xMin 6 and xMax 10 here but 10 and 6 in
        /// Unity. The xMin setter reads xMax, so it differs the same way, and yMin and yMax follow
        /// the same rule.
        /// </summary>
        [JsonIgnore] public float xMin { get => Math.Min(x, x + width); set { float oldMax = xMax; x = value; width = oldMax - x; } }
        [JsonIgnore] public float yMin { get => Math.Min(y, y + height); set { float oldMax = yMax; y = value; height = oldMax - y; } }
        [JsonIgnore] public float xMax { get => Math.Max(x, x + width); set => width = value - x; }
        [JsonIgnore] public float yMax { get => Math.Max(y, y + height); set => height = value - y; }

        /// <summary>
        /// Because of those getters, a rect with a negative width or height still contains points
        /// here, such as (7, 0.5) in Rect(10, 0, -4, 1). Unity's one-argument Contains returns
        /// false for such a rect.
        /// </summary>
        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));


        public bool Equals(Rect other) => x == other.x && y == other.y && width == other.width && height == other.height;
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);

        public override string ToString() =>
            "(x:" + x.ToString("F2", CultureInfo.InvariantCulture) + ", y:" + y.ToString("F2", CultureInfo.InvariantCulture) +
            ", width:" + width.ToString("F2", CultureInfo.InvariantCulture) + ", height:" + height.ToString("F2", CultureInfo.InvariantCulture) + ")";
    }

    [Serializable]
    public struct RectInt : IEquatable<RectInt>
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public RectInt(int xMin, int yMin, int width, int height) { x = xMin; y = yMin; this.width = width; this.height = height; }

        [JsonIgnore] public Vector2Int position { get => new Vector2Int(x, y); set { x = value.x; y = value.y; } }

        public bool Equals(RectInt other) => x == other.x && y == other.y && width == other.width && height == other.height;
        public override bool Equals(object other) => other is RectInt r && Equals(r);
        public override int GetHashCode() => x ^ (width << 2) ^ (y >> 2) ^ (height >> 1);

        public override string ToString() => "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }


        public override string ToString() => "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
    }
}
