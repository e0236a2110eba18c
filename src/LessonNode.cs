/*
 * Drives one lesson entry's look by fading its button, button label and text together to a shared
 * alpha, and by showing up to three separate clear marks.
 */
using UnityEngine;
using UnityEngine.UI;

public class LessonNode : MonoBehaviour {
    public Button button;
    public Text text;
    public Image clear;
    public Image clear2;
    public Image clear3;
    public Text btn_text;
    public RectTransform rtButton;
    public RectTransform rtButtonText;
    public RectTransform rtText;

    /// <summary>
    /// The tint is white, so only transparency changes; the three clear images are left untouched.
    /// </summary>
    public void SetAlpha(float a) {
        Color color = new Color(1,1,1,a);
        button.image.color = color;
        btn_text.color = color;
        text.color = color;
    }

    public void ResetAlpha() {
        button.image.color = Color.white;
        btn_text.color = Color.white;
        text.color = Color.white;
    }

    /// <summary>
    /// Each mark is written only when its enabled state differs from the requested one.
    /// </summary>
    public void SetClear(bool flag, bool flag2, bool flag3) {
        if (clear.enabled != flag) {
            clear.enabled = flag;
        }
        if (clear2.enabled != flag2) {
            clear2.enabled = flag2;
        }
        if (clear3.enabled != flag3) {
            clear3.enabled = flag3;
        }
    }
}
