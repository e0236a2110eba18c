/*
 * Mutable integer 2D point with copy, equality and in-place offset helpers; RECT's hit tests and
 * offsets take it.
 */
using UnityEngine;

public class Point
{
	public int x;
	public int y;

	public Point(int x1, int y1)
	{
		x = x1;
		y = y1;
	}

	public Point() { x = 0; y = 0; }

	// 複製
	//-----------------------------------
	public Point Clone()
	{
		// Both fields are ints, so the clone does not share state with the original.
		return (Point)MemberwiseClone();
	}

	// 判定
	//-----------------------------------
	public bool Equals(Point point)
	{
		// Compares field by field; point must not be null.
		return (x == point.x && y == point.y) ? true : false;
	}

	// 加算
	//-----------------------------------
	public void Offset(Point point)
	{
		x += point.x;
		y += point.y;
	}

	public void Offset(int x1,int y1)
	{
		x += x1;
		y += y1;
	}
}
