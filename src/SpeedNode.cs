using UnityEngine;
using UnityEngine.UI;

//	ランキングの一行
public class SpeedNode : MonoBehaviour
{
	public Text		rank;					//	順位
	public Image	fillter;				//	今回の記録の強調
	public Text[]	text = new Text[4];		//	スコア、速度、正確率、日付
}
