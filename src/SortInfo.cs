//	単語の並べ替え情報（nLength の昇順に並べる）
public struct SortInfo
{
	public int	nID;		//	単語リストの番号
	public int	nLength;	//	単語の長さ
}
