//	苦手キー情報（配列を new しただけで使えるよう構造体）
public struct WeakInfo
{
	public char		key;	//	キー
	public int		miss;	//	ミス数
	public float	input;	//	入力時間の合計（平均）
	public int		num;	//	入力数
}
