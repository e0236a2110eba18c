/*
 * Holds the texts, images and progress slider of one achievement row.
 */
using UnityEngine;
using UnityEngine.UI;

//	実績一覧の一行
public class AchieveNode : MonoBehaviour
{
	public Text[]	text	= new Text[3];		//	実績、報酬、達成数
	public Image[]	image	= new Image[2];		//	報酬アイコン、達成マーク
	public Slider	slider;						//	達成度
}
