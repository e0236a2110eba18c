/*
 * Integer rectangle whose left and top edges are inclusive and whose right and bottom edges are
 * exclusive. It offers size, hit testing, moving, growing and shrinking, union, intersection and
 * normalisation, all working in place on its own fields. Union and intersection build each field
 * only from the same field of the two inputs, so this rectangle can also be passed as one of them.
 */
using UnityEngine;

public class RECT
{
	public int left;
	public int top;
	public int right;
	public int bottom;

	// 左上右下
	public RECT(int x1,int y1,int x2,int y2)
	{
		left = x1;
		top = y1;
		right = x2;
		bottom = y2;
	}

	// デフォルト
	public RECT() { left = 0; top = 0; right = 0; bottom = 0; }

	// 複製
	//-----------------------------------
	public RECT Clone()
	{
		return (RECT)MemberwiseClone();
	}

	// 大きさ
	//-----------------------------------
	public int Width()
	{
		// Negative when the edges are reversed; NormalizeRect fixes that.
		return right - left;
	}

	public int Height()
	{
		return bottom - top; 
	}

	// RECT構造体の各座標に0（ゼロ）を設定
	//-----------------------------------
	public void SetRECTEmpty()
	{
		left = 0;
		top = 0;
		right = 0;
		bottom = 0;
	}

	// 指定した座標が、指定した長方形の内部にある
	//-----------------------------------
	public bool PtInRect(Point point)
	{
		// For example, (0,0,10,10) contains (0,0) and (9,9) but not (10,5).
		if (point.x >= left && point.x < right && point.y >= top && point.y < bottom)
		{
			return true;
		}
		return false;
	}

	public bool PtInRect(int x,int y)
	{
		if (x >= left && x < right && y >= top && y < bottom)
		{
			return true;
		}
		return false;
	}

	// 座標の移動
	//-----------------------------------
	public void OffsetRect(Point point)
	{
		left += point.x;
		right += point.x;
		top += point.y;
		bottom += point.y;
	}

	public void OffsetRect(int x,int y)
	{
		left += x;
		right += x;
		top += y;
		bottom += y;
	}

	// 指定した値だけ長方形を拡大
	//-----------------------------------
	public void InflateRect(int x, int y)
	{
		// Moves every side outward, so the width grows by 2x. For example, (0,0,10,10) inflated by
		// (2,1) becomes (-2,-1,12,11).
		left -= x;
		right += x;
		top -= y;
		bottom += y;
	}

	public void InflateRect(Size size)
	{
		left -= size.cx;
		right += size.cx;
		top -= size.cy;
		bottom += size.cy;
	}

	// 指定した値だけ長方形を拡大
	//-----------------------------------
	public void InflateRect(int x,int y,int x2,int y2)
	{
		left -= x;
		right += x2;
		top -= y;
		bottom += y2;
	}

	// 指定した値だけ長方形を縮小
	//-----------------------------------
	public void DeflateRect(int x,int y)
	{
		// Shrinks the width by 2x; a large enough value reverses the edges, and IsRECTEmpty then
		// returns true.
		left += x;
		right -= x;
		top += y;
		bottom -= y;
	}

	public void DeflateRect(Size size)
	{
		left += size.cx;
		right -= size.cx;
		top += size.cy;
		bottom -= size.cy;
	}

	// 指定した値だけ長方形を縮小
	//-----------------------------------
	public void DeflateRect(int x, int y, int x2, int y2)
	{
		left += x;
		right -= x2;
		top += y;
		bottom -= y2;
	}

	// 指定した長方形が空かどうかを判
	//-----------------------------------
	public bool IsRECTEmpty()
	{
		// Empty when either width or height is zero or negative, as the rectangle then holds no
		// point.
		if (Width() <= 0 || Height() <= 0)
		{
			return true;
		}
		return false;
	}

	// 矩形の結合
	//-----------------------------------
	public void UnionRect(RECT rc1, RECT rc2)
	{
		// 左
		if (rc1.left < rc2.left)
		{
			// Keeps the smaller left and top and the larger right and bottom. For example,
			// (0,0,5,5) and (3,3,8,8) give (0,0,8,8); an empty input still widens the result.
			left = rc1.left;
		}
		else
		{
			left = rc2.left;
		}

		// 上
		if (rc1.top < rc2.top)
		{
			top = rc1.top;
		}
		else
		{
			top = rc2.top;
		}

		// 右
		if (rc1.right > rc2.right)
		{
			right = rc1.right;
		}
		else
		{
			right = rc2.right;
		}

		// 下
		if (rc1.bottom > rc2.bottom)
		{
			bottom = rc1.bottom;
		}
		else
		{
			bottom = rc2.bottom;
		}
	}

	// 矩形の交差
	//-----------------------------------
	public bool IntersectRect(RECT rc1, RECT rc2)
	{
		// 左
		if (rc1.left > rc2.left)
		{
			left = rc1.left;
		}
		else
		{
			left = rc2.left;
		}

		// 上
		if (rc1.top > rc2.top)
		{
			top = rc1.top;
		}
		else
		{
			top = rc2.top;
		}

		// 右
		if (rc1.right < rc2.right)
		{
			right = rc1.right;
		}
		else
		{
			right = rc2.right;
		}

		// 下
		if (rc1.bottom < rc2.bottom)
		{
			bottom = rc1.bottom;
		}
		else
		{
			bottom = rc2.bottom;
		}

		// 交差していない
		if (Width() <= 0)
		{
			return false;
		}
		if (Height() <= 0)
		{
			return false;
		}
		return true;
	}

	// 矩形の正規化
	//-----------------------------------
	public void NormalizeRect()
	{
		int nTemp;
		// Swaps reversed edges, so (10,5,2,8) becomes (2,5,10,8).
		if (left > right)
		{
			nTemp = left;
			left = right;
			right = nTemp;
		}
		if (top > bottom)
		{
			nTemp = top;
			top = bottom;
			bottom = nTemp;
		}
	}
}
