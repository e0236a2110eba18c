using UnityEngine;
using UnityEngine.UI;

//	ローマ字表の一マス
public class RomeNode : MonoBehaviour
{
	public int				id;		//	かな番号
	public Text				text;	//	かな
	public Text				text2;	//	ローマ字
	public Image			frame;	//	枠（EventTrigger 付き）
	public RectTransform	rt;
}
