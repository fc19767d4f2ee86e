/*
 * Holds four separately stored corner points, named clockwise from top-left.
 */
using System.Windows;

namespace MIREVO
{
    public struct StructPathFigureRect
    {
        public Point pTopLeft;
        public Point pTopRight;
        public Point pBottomRight;
        public Point pBottomLeft;
    }
}
