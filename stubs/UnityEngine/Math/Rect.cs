// Stand-in for UnityEngine.Rect (x, y = top-left corner in GUI space; width, height).
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin { get { return x; } set { width += x - value; x = value; } }
        public float yMin { get { return y; } set { height += y - value; y = value; } }
        public float xMax { get { return x + width; } set { width = value - x; } }
        public float yMax { get { return y + height; } set { height = value - y; } }
        public float top { get { return yMin; } }
        public float bottom { get { return yMax; } }
        public Vector2 center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }

        // Min edges inclusive, max edges exclusive (negative sizes allowed, as Unity).
        public bool Contains(Vector2 point)
        {
            // Swapping the edges lets a rect with a negative width or height still contain points
            // here. Unity's Contains(Vector2) instead tests xMin/xMax and yMin/yMax as stored, so
            // no point is ever inside such a rect.
            float x0 = width < 0 ? x + width : x, x1 = width < 0 ? x : x + width;
            float y0 = height < 0 ? y + height : y, y1 = height < 0 ? y : y + height;
            return point.x >= x0 && point.x < x1 && point.y >= y0 && point.y < y1;
        }

        public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }

        public override bool Equals(object other)
        {
            return other is Rect && this == (Rect)other;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
