/*
 * Describes an integer grid-aligned rectangle with a top-left cell and a size counted in cells, so
 * the corner properties and Contains treat both edges as inclusive. Assuming componentwise Point2D
 * arithmetic, TopLeft (2,3) with Size (4,2) gives BottomRight (5,4), and Contains accepts x from 2
 * to 5 and y from 3 to 4. A zero size puts BottomRight before TopLeft, so Contains rejects every
 * point.
 */
using System;
using UnityEngine;


// Not a true Rectangle - grid aligned.
// This is not based on a circle but is just your normal rectanlge, square
public struct Rectangle : IEquatable<Rectangle>
{
    public Rectangle(Point2D p_topLeft, Point2D p_size)
        : this()
    {
        TopLeft = p_topLeft;
        Size = p_size;
    }

    /// <summary>
    /// w becomes Size.x and d becomes Size.y.
    /// </summary>
    public Rectangle(int x, int y, int w, int d)
        : this(new Point2D(x, y), new Point2D(w, d))
    {
    }

    public Point2D TopLeft { get; set; }

    public Point2D Size { get; set; }

    public Point2D TopRight
    {
        get{
            return this.TopLeft + new Point2D((this.Size.x-1),0);
        }
    }

    public Point2D BottomLeft
    {
        get{
            return this.TopLeft + new Point2D(0,(this.Size.y-1));
        }
    }

    public Point2D BottomRight
    {
        get{
            return this.TopLeft + this.Size - new Point2D(1,1);
        }
    }

    public bool Contains( Point2D pPoint )
    {
        Point2D tl = this.TopLeft;
        Point2D br = this.BottomRight;

        return (pPoint.x >= tl.x) && (pPoint.x <= br.x) &&
               (pPoint.y >= tl.y) && (pPoint.y <= br.y);
    }

    public override string ToString()
    {
        return string.Format("[TopLeft={0}, Size={1}]", TopLeft, Size);
    }

    public bool Equals(Rectangle other)
    {
        // Value equality on both points, relying on Point2D's == operator.
        return TopLeft == other.TopLeft && Size == other.Size;
    }
}
