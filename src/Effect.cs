/*
 * Plays a sprite animation on a UI Image or, when its resource folder holds a single sprite, a
 * blinking fade. Start loads all sprites under "Effect/" plus effect_name and hides the image. Run
 * shows the first frame, and Update then advances one step every `time` seconds until a
 * non-looping animation ends, run_time is exceeded or Stop is called. The Image's enabled state
 * doubles as the running flag that IsRun reports, and Run must come after Start has loaded the
 * sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effect : MonoBehaviour {

    public string   effect_name     = string.Empty;
    /// <summary>
    /// Seconds between animation steps.
    /// </summary>
    public float    time;
    /// <summary>
    /// Starting alpha for the blinking mode.
    /// </summary>
    public float    alpha;
    /// <summary>
    /// Total seconds before the effect stops itself; 0 means no limit.
    /// </summary>
    public float    run_time;

    private Image       m_Image;
    private RectTransform  m_rtImage;
    private bool        m_bEnable       = true;
    private bool        m_bLoop         = true;
    private bool        m_bNormal;
    private int         m_nEffect;
    private float       m_fTime;
    private Sprite[]    m_sptEffect;
    private float       m_fAlpha;
    private float       m_fDiffAlpha;
    private float       m_fRunTime;
    private Color       m_clrImage;

	// Use this for initialization
	void Start () {
        m_bNormal       = true;
        // Run reads frame 0, so the folder needs at least one sprite.
        m_sptEffect     = Resources.LoadAll<Sprite>("Effect/" + effect_name);

        if (m_sptEffect.Length == 1) {
            //  点滅エフェクト
            m_bNormal   = false;
        }

        m_clrImage      = new Color(1, 1, 1, 1);
        m_fAlpha        = 0;

        m_Image         = gameObject.GetComponent<Image>();
        m_rtImage       = gameObject.GetComponent<RectTransform>();

        m_Image.enabled = false;
	}

	//----------------------
	//	エフェクトの有効化
	//----------------------
	public void Enable(bool flag)
	{
		m_bEnable = flag;
	}

    //----------------------
    //  エフェクトのループ
    //----------------------
    public void SetLoop(bool flag)
    {
        m_bLoop = flag;
    }

    //----------------------
    //  エフェクトの座標設定
    //----------------------
    public void     SetPos(Vector2 pos)
    {
        m_rtImage.localPosition = pos;
    }

    //----------------------
    //  エフェクトの透明度設定
    //----------------------
    public void     SetAlpha(float a)
    {
        // Used only in frame mode, and only when above zero, at the next Run.
        m_fAlpha    = a;
    }

    //----------------------
    //  エフェクトが動作中かどうか
    //----------------------
    public bool IsRun()
    {
        if (m_Image != null) {
            return m_Image.enabled;
        }
        return false;
    }

    //----------------------------
    //  エフェクトの処理をはじめる
    //----------------------------
    public void Run()
    {
		if (!m_bEnable)	return;
        m_nEffect       = 0;
        m_fTime         = Time.time;
        m_Image.sprite  = m_sptEffect[0];
        m_Image.enabled = true;
        m_fRunTime      = 0;
        if (m_bNormal) {
            // A zero alpha leaves the image's current colour in place.
            if (m_fAlpha > 0) {
                m_clrImage.a    = m_fAlpha;
                m_Image.color   = m_clrImage;
            }
        }
        else {
            // Blinking restarts from the inspector alpha and rises by 0.1 per step.
            m_fAlpha        = alpha;
            m_fDiffAlpha    = 0.1f;
            m_clrImage.a    = m_fAlpha;
            m_Image.color   = m_clrImage;
        }
    }

    //----------------------
    //  エフェクトを削除
    //----------------------
    public void Stop()
    {
        if (m_Image != null) {
            m_Image.enabled = false;
        }
    }

    //----------------------
    //  エフェクトのアップデート
    //----------------------
    void Update()
    {
        if (!m_Image.enabled) {
            return;
        }

        if (Time.time - m_fTime < time) {
            return;
        }
        m_fTime     = Time.time;
        // Run time grows by the step length, not the real elapsed time; with time 0.5 and run_time
        // 2, the effect stops on the fifth step.
        m_fRunTime  += time;
        if (run_time != 0 && m_fRunTime > run_time) {
            Stop();
            return;
        }

        if (m_bNormal) {
            // After the last frame it wraps to frame 0, or stops when looping is off, so a
            // one-shot effect shows each frame once.
            m_nEffect++;
            if (m_nEffect >= m_sptEffect.Length) {
                m_nEffect = 0;
                if (!m_bLoop) {
                    Stop();
                    return;
                }
            }
            m_Image.sprite = m_sptEffect[m_nEffect];
        }
        else {
            // Alpha bounces between 0 and 1 in steps of 0.1 and is clamped at each end.
            m_fAlpha        += m_fDiffAlpha;
            if (m_fAlpha > 1.0f) {
                m_fDiffAlpha    = -0.1f;
                m_fAlpha        = 1.0f;
            }
            if (m_fAlpha < 0.0f) {
                m_fDiffAlpha    = 0.1f;
                m_fAlpha        = 0.0f;
            }
            m_clrImage.a    = m_fAlpha;
            m_Image.color   = m_clrImage;
        }
    }
}
