/*
 * Integer 2D point with value equality, addition, subtraction and integer scaling, serializable
 * for the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public struct Point2D : System.IEquatable<Point2D> 
{
	public int x;
	public int y;
	
	public Point2D(int p_x = 0, int p_y = 0) 
	{
		x = p_x; 
		y = p_y;
	}
	
	public static readonly Point2D zero = new Point2D(0,0);
	
	public int MagnitudeSquared 
	{ 
		get { 
			int x2 = x * x;
			int y2 = y * y;
			
			return x2 + y2; 
		} 
	}
	
	public float Magnitude 
	{ 
		get { 
			// Each square is computed in int before it is converted to float.
			float x2 = x * x;
			float y2 = y * y;
			
			return Mathf.Sqrt(x2 + y2); 
		} 
	}
	
	public override bool Equals (object obj) 
	{
		// Only a boxed Point2D can compare equal, and the comparison is field by field through the
		// == operator.
		if (obj != null && obj is Point2D)
		{
			Point2D Pos2 = (Point2D)obj;
			return this == Pos2;
		}
		return false;
	}
	/// <summary>
	/// Shifts x into the upper bits and adds y: (1, 2) gives 65538; distinct points may share a
	/// hash, and equality then tells them apart.
	/// </summary>
	public override int GetHashCode () { return (x << 16) + y; }
	public override string ToString (){ return "[" + x + "," + y + "]"; }
	
	public bool Equals (Point2D other) { return this == other; }
	
	public static bool operator != (Point2D p_lhs, Point2D p_rhs) 
	{ 
		return !(p_lhs.x == p_rhs.x && p_lhs.y == p_rhs.y); 
	}
	public static bool operator == (Point2D p_lhs, Point2D p_rhs) 
	{ 
		return p_lhs.x == p_rhs.x && p_lhs.y == p_rhs.y; 
	}
	
	public static Point2D operator + (Point2D p_lhs, Point2D p_rhs) 
	{ 
		return new Point2D(p_lhs.x + p_rhs.x, p_lhs.y + p_rhs.y); 
	}
	public static Point2D operator - (Point2D p_lhs, Point2D p_rhs) 
	{ 
		return new Point2D(p_lhs.x - p_rhs.x, p_lhs.y - p_rhs.y); 
	}
	public static Point2D operator * (int p_lhs, Point2D p_rhs) 
	{ 
		return new Point2D(p_rhs.x * p_lhs, p_rhs.y * p_lhs); 
	}
	public static Point2D operator * (Point2D p_lhs, int p_rhs) 
	{ 
		return new Point2D(p_lhs.x * p_rhs, p_lhs.y * p_rhs); 
	}
}
