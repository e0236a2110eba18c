/*
 * One cat: its position, character and state, which Reset clears while scheduling its next showing
 * 0.5 to 1.5 seconds ahead.
 */
using UnityEngine;

//	キャットタイプのねこ一匹
public class CatChar
{
	public Vector2	pos;	//	座標
	public char		key;	//	文字
	public int		mode;	//	0:待ち 1:表示中
	public float	time;	//	表示した時間（待ち中は次に出る時間）

	public CatChar()
	{
		Reset();
	}

	public void Reset()
	{
		pos		= Vector2.zero;
		key		= '\0';
		mode	= 0;
		time	= Time.time + Random.Range(0.5f, 1.5f);
	}
}
