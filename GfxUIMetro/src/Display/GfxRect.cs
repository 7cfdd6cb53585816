/*
 * A display's rectangle in desktop pixels, as MonitorControl.RealRect and MonitorPositions use it.
 * Unlike System.Windows.Rect, rectangles that only touch do not intersect: their intersection has
 * no area and IsEmpty is true.
 */
using System;
using System.Windows;

namespace GfxUIMetro.Display
{
    public class GfxRect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }

        public bool IsEmpty
        {
            get { return Width <= 0 || Height <= 0; }
        }

        public GfxRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The overlapping part; with no overlap its width or height is 0.
        /// </summary>
        public GfxRect GetIntersectionWith(GfxRect other)
        {
            double left = Math.Max(Left, other.Left);
            double top = Math.Max(Top, other.Top);
            double right = Math.Min(Right, other.Right);
            double bottom = Math.Min(Bottom, other.Bottom);
            return new GfxRect(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
        }

        /// <summary>
        /// The smallest rectangle holding both.
        /// </summary>
        public GfxRect UnionWith(GfxRect other)
        {
            double left = Math.Min(Left, other.Left);
            double top = Math.Min(Top, other.Top);
            return new GfxRect(left, top, Math.Max(Right, other.Right) - left, Math.Max(Bottom, other.Bottom) - top);
        }

        /// <summary>
        /// One pixel larger on every side, so that a rectangle touching this one intersects it.
        /// </summary>
        public GfxRect ExpandByOne()
        {
            return new GfxRect(X - 1, Y - 1, Width + 2, Height + 2);
        }

        /// <summary>
        /// The gap on each axis between this rectangle and the other one: moving the other one by
        /// minus the result makes it touch this one. An axis on which the two already overlap or
        /// touch gives 0. For this (0, 0, 100, 100) and other (150, 20, 50, 50) the result is (50, 0).
        /// </summary>
        public Point GetMinDistanceToAttach(GfxRect other)
        {
            return new Point(GetGap(Left, Right, other.Left, other.Right), GetGap(Top, Bottom, other.Top, other.Bottom));
        }

        private static double GetGap(double start, double end, double otherStart, double otherEnd)
        {
            if (otherStart > end)
            {
                return otherStart - end;
            }
            if (otherEnd < start)
            {
                return otherEnd - start;
            }
            return 0;
        }
    }
}
