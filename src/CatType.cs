/*
 * Runs a typing minigame in which up to three cats appear one at a time at random spots and are
 * cleared by typing the letter each one shows. SetCat must run first to hand over the UI images,
 * effects and the Touch owner; SetCatID then loads the spawn areas, Play starts the game, and the
 * caller drives Update each frame. Update spawns an idle cat through StartCat, whose intro tween
 * ends in DoTweenComplete, which settles the cat into a looping idle animation and may give it the
 * focus. The focused cat, chosen by SetFocus and cycled with Tab through ChangeFocus, shows a ring
 * and the finger hint for its key. m_nRunID marks the cat still in its intro and blocks new spawns
 * until that intro finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//---------------------------------------------
//  キャットタイプゲーム
//---------------------------------------------
public class CatType {
    //  定数
    const int MAX_NUM   = 3;        //  ねこの数
    /// <summary>
    /// Number of entries read from the key and finger tables in the constructor.
    /// </summary>
    const int KEY_NUM   = 51;       //  キー数

    //  クラス
    Touch       m_Touch;        //  Touch.cs

    /// <summary>
    /// Update does nothing while this is false; Play sets it after Reset, and Stop and Reset clear
    /// it.
    /// </summary>
    private bool     m_bPlay        = false;    //  プレイ中かどうか
    /// <summary>
    /// Holds three tweens per cat (rotation, fade, scale). SetCat allocates the inner arrays,
    /// StartCat and DoTweenComplete fill them, and a hit or Stop kills them.
    /// </summary>
    private Tweener[][]   m_DoTween;             //  Tweener クラス
    /// <summary>
    /// Holds the fade and spin tweens of the focus ring; EraseFinger kills both.
    /// </summary>
    private Tweener[]     m_DoFocus;             //  Tweener クラス
    private Image[]       m_Image;               //  画像
    private Image[]       m_Finger;              //  指
    private Image         m_Focus;               //  フォーカス
    private RectTransform[] m_rtImage      = null;  //  RectTransform　クラス
    private RectTransform m_rtFocus        = null;  //  RectTransform

    private int      m_nCatID;      //  ステージ番号
    /// <summary>
    /// Index of the cat still playing its intro tween, or -1. While it is set, Update spawns no
    /// other cat, and that cat can't be hit or focused.
    /// </summary>
    private int      m_nRunID       = -1;   //  実行中のねこ
    /// <summary>
    /// Index of the cat showing the focus ring and finger hint, or -1.
    /// </summary>
    private int      m_nFocus       = -1;   //  フォーカスのあるねこ

    private Effect[]  m_Effect;       //  エフェクト
    private CatChar[] m_Cat;          //  ねこ

    private Text         m_TouchText;    //  タッチ数テキスト
    /// <summary>
    /// Starts at -600 so the 600-second cooldown in CheckAchieve is already met on the first check.
    /// </summary>
    private float        m_fAchieveTime = -600f;     //  実績解除時間

    //  キー
    //  キー文字列と番号
    private System.Collections.Generic.Dictionary<string, int>  m_KeyData;
    //  キー情報
    private KeyInfo[]   m_KeyInfo;

    //  エリア
    private RECT[]      m_Area;
    /// <summary>
    /// Reused buffer for the focus ring position.
    /// </summary>
    private Vector2     m_vtFocus;

    /// <summary>
    /// Allocates the fixed arrays and builds the key lookup. The per-cat tween arrays and UI
    /// references stay null until SetCat, and the m_Cat entries stay null until Reset, so Play must
    /// run before Update or Stop uses them.
    /// </summary>
    public CatType()
    {
        m_Image     = new Image[MAX_NUM];
        m_Finger    = new Image[8];
        m_rtImage   = new RectTransform[MAX_NUM];
        m_DoTween   = new Tweener[MAX_NUM][];
        m_DoFocus   = new Tweener[2];
        m_Effect    = new Effect[MAX_NUM];
        m_Cat       = new CatChar[MAX_NUM];
        m_vtFocus   = new Vector2();

        for (int i = 0; i < MAX_NUM; i++) {
            m_DoTween[i] = null;
        }

        for (int i = 0; i < 2; i++) {
            m_DoFocus[i] = null;
        }

        //  キー設定
        m_KeyData = new System.Collections.Generic.Dictionary<string, int>();
        m_KeyInfo = new KeyInfo[KEY_NUM];

        //  キー配列
        string[] strKey = {
            "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "^", "\\",
            "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "@", "[",
            "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", ":", "]",
            "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "", " ",
            "SHIFT-L", "SHIFT-R"
        };
        //  指配列
        int[] nFinger = {
            0, 1, 2, 3, 3, 4, 4, 5, 6, 7, 8, 8, 8,
            0, 1, 2, 3, 3, 4, 4, 5, 6, 7, 8, 8,
            0, 1, 2, 3, 3, 4, 4, 5, 6, 7, 8, 8,
            0, 1, 2, 3, 3, 4, 4, 5, 6, 7, 8, 8,
            8, 8, 8
        };
        // Maps each non-empty key label to its index and records a finger for every index, so the
        // empty label gets a finger but no dictionary entry; for example "Q" maps to 13, whose
        // finger is 0.
        for (int i = 0; i < KEY_NUM; i++) {
            if (strKey[i].Length > 0) {
                m_KeyData.Add(strKey[i], i);
            }
            m_KeyInfo[i]           = new KeyInfo();
            m_KeyInfo[i].finger    = nFinger[i];
        }
    }

    //------------------------------
	//  ねこの設定
    //------------------------------
    public void SetCat(Touch touch, Image[] image, Image[] finger, Image focus, GameObject[] g, Text text)
    {
		// Expects at least MAX_NUM images and effect objects and at least eight finger images;
		// each g[i] must carry an Effect component.
		m_Touch	= touch;

        for (int i = 0; i < MAX_NUM; i++) {
            // Three slots per cat, matching the three tweens that StartCat and DoTweenComplete
            // create.
            m_DoTween[i] = new Tweener[3];

            m_Image[i]     = image[i];
            m_rtImage[i]   = m_Image[i].GetComponent<RectTransform>();

            m_Effect[i]    = g[i].GetComponent<Effect>();
        }

        for (int i = 0; i < 8; i++) {
            m_Finger[i]    = finger[i];
        }

        m_Focus        = focus;
        m_rtFocus      = m_Focus.GetComponent<RectTransform>();

		m_TouchText		= text;
    }

    //------------------------------
	//  情報のリセット
    //------------------------------
	public void Reset()
	{
		m_bPlay = false;

        m_nRunID    = -1;
        m_nFocus    = -1;

        // Hides every cat at 10% scale and zero alpha, ready for StartCat to grow and fade it in,
        // and replaces each CatChar with a fresh one.
        for (int i = 0; i < MAX_NUM; i++) {
            m_Image[i].color        = new Color(1, 1, 1, 0);
            m_rtImage[i].localScale = new Vector3(0.1f, 0.1f, 0.1f);
            m_Image[i].enabled      = false;
            m_Cat[i]                = new CatChar();
        }
        EraseFinger();
	}

    //------------------------------
    //  ステージ番号
    //------------------------------
    public void SetCatID(int nID)
    {
		m_nCatID = nID;
        // The area string comes from Touch for this stage, so SetCat must already have run.
        SetArea(m_Touch.GetAreaText(m_nCatID));
    }

    //------------------------------
	//  キャットタイプ画面に移行
    //------------------------------
	public void Play()
	{
		// Reset runs first so a replay starts from hidden cats with no focus.
		Reset();
		m_bPlay = true;
	}

    //------------------------------
	//  キャットタイプ画面から外れる
    //------------------------------
	public void Stop()
	{
		m_bPlay = false;

        // Unlike Reset, this also kills running tweens, clears sprites and stops effects, and it
        // resets the existing CatChar instead of replacing it.
        for (int i = 0; i < MAX_NUM; i++) {
            if (m_DoTween[i] != null) {
                for (int j = 0; j < m_DoTween[i].Length; j++) {
                    m_DoTween[i][j].Kill();
                }
            }
            m_Image[i].sprite       = null;
            m_Image[i].color        = new Color(1, 1, 1, 0);
            m_rtImage[i].localScale = new Vector3(0.1f, 0.1f, 0.1f);
            m_Image[i].enabled      = false;
            m_Cat[i].Reset();
            m_Effect[i].Stop();
        }
        EraseFinger();
	}

    //----------------------------
    //  アップデート
    //----------------------------
    public void Update()
    {
		if (!m_bPlay) {
			return;
		}

        // Spawns at most one cat per frame and none while another cat is in its intro; a cat is
        // spawned once it is idle (mode 0) and its time has passed.
        for (int i = 0; i < MAX_NUM; i++) {
            if (m_nRunID >= 0) {
                break;
            }

            if (m_Cat[i].mode == 0 && Time.time > m_Cat[i].time) {
                StartCat(i);
                break;
            }
        }

        // Tab is handled before text input, so it never counts as a typed key.
        if (Input.GetKeyDown(KeyCode.Tab)) {
            //  次のフォーカスに移動する
            ChangeFocus();
            return;
        }

        //  キー入力の文字列がなければ終了
        if (Input.inputString.Length == 0) {
            return;
        }

        //  キー入力の文字列を取得
        char key    = Input.inputString[0];
        if (!C.IsPrint(key)) {
            return;
        }

        User user = m_Touch.GetUser();

        // Uppercased because StartCat only gives cats the keys A–Z.
        key = char.ToUpper(key);
        for (int i = 0; i < MAX_NUM; i++) {
            // Finds the first settled cat (mode 1) showing the typed key, skipping the cat still
            // in its intro.
            if (m_Cat[i].mode == 1 && key == m_Cat[i].key) {
                if (m_nRunID == i) {
                    continue;
                }

                bool overlap    = false;
                // If a later cat with the same letter holds the focus, this one is passed over so
                // the focused cat is cleared instead; for example, when cats 0 and 2 both show K
                // and cat 2 has the focus, typing K clears cat 2.
                for (int j = i + 1; j < MAX_NUM; j++) {
                    if (j == m_nFocus && m_Cat[j].mode == 1 && key == m_Cat[j].key) {
                        overlap = true;
                    }
                }

                if (overlap) {
                    continue;
                }

                //  タッチ数
				user.m_nCatTouch++;
				// The best count follows the highest running count reached.
				if (user.m_nCatTouch > user.m_nBestCatTouch) {
					user.m_nBestCatTouch	= user.m_nCatTouch;
				}
				m_TouchText.text	= user.m_nCatTouch.ToString();

                //  実績解除
                CheckAchieve(user);

                // Returns the hit cat to the same hidden look that Reset gives.
                for (int j = 0; j < m_DoTween[i].Length; j++) {
                    m_DoTween[i][j].Kill();
                }
                m_Image[i].sprite       = null;
                m_Image[i].color        = new Color(1, 1, 1, 0);
                m_rtImage[i].localScale = new Vector3(0.1f, 0.1f, 0.1f);
                m_Image[i].enabled      = false;
                m_Cat[i].Reset();
                // If the cleared cat had the focus, the focus is dropped and SetFocus picks the
                // earliest remaining settled cat.
                if (i == m_nFocus) {
                    m_nFocus    = -1;
                    EraseFinger();
                }
                SetFocus();

                //  消えるエフェクト
                m_Effect[i].SetLoop(false);
                // The effect is placed where the cat was and plays once, since looping is turned
                // off.
                m_Effect[i].SetPos(m_rtImage[i].localPosition);
                m_Effect[i].Run();
                m_Touch.PlaySE(6);
    			return;
			}
		}

		// Reached only when no cat matched. A miss costs MAX_NUM (3) from the count, floored at
		// zero, so 2 becomes 0.
		user.m_nCatTouch -= MAX_NUM;
		if (user.m_nCatTouch < 0) {
            user.m_nCatTouch    = 0;
        }
		m_TouchText.text	= user.m_nCatTouch.ToString();
		//	ミスSEを鳴らす
		m_Touch.PlaySE(7);
    }

    //----------------------------
    //  フォーカス
    //----------------------------
    void    SetFocus()
    {
        // Keeps an existing focus. Otherwise it picks the settled cat, not in its intro, with the
        // earliest spawn time, or -1 if there is none.
        if (m_nFocus >= 0) {
            return;
        }

        float fTime = Time.time;
        int nFocus  = -1;
        for (int i = 0; i < MAX_NUM; i++) {
            if (m_Cat[i].mode == 1 && i != m_nRunID && m_Cat[i].time < fTime) {
                nFocus = i;
                fTime = m_Cat[i].time;
            }
        }
        m_nFocus    = nFocus;
        if (m_nFocus >= 0) {
            RefreshFinger(m_Cat[m_nFocus].key);
        }
    }

    //----------------------------
    //  フォーカスの入れ替え
    //----------------------------
    public void     ChangeFocus()
    {
        if (m_nFocus < 0) {
            return;
        }

        // Moves to the earliest settled cat spawned after the current focus. With spawn times 5, 8
        // and 12 and the focus on 8, Tab moves to 12; from 12 no later cat exists, so the focus is
        // cleared and SetFocus wraps to 5.
        float fPrevTime = m_Cat[m_nFocus].time;
        float fTime = Time.time;
        int nFocus  = -1;
        for (int i = 0; i < MAX_NUM; i++) {
            if (i == m_nRunID) {
                continue;
            }

            if (i == m_nFocus) {
                continue;
            }

            if (m_Cat[i].mode == 1 && m_Cat[i].time > fPrevTime && m_Cat[i].time < fTime) {
                nFocus = i;
                fTime = m_Cat[i].time;
            }
        }

        if (nFocus >= 0) {
            m_nFocus    = nFocus;
            RefreshFinger(m_Cat[m_nFocus].key);
        }
        else {
            m_nFocus    = -1;
            SetFocus();
        }
    }

    //----------------------------
    //  指の表示更新
    //----------------------------
    void    RefreshFinger(char c)
    {

        int nFinger    = GetFinger(c);

        // EraseFinger first kills the previous ring tweens so new ones don't stack on them.
        EraseFinger();

        // GetFinger returns at most 7, so this check only skips negative results.
        if (nFinger >= 0 && nFinger < 8) {
            m_Finger[nFinger].enabled   = true;
        }

        m_Focus.enabled             = true;
        m_vtFocus.x                 = m_Cat[m_nFocus].pos.x;
        // Places the ring 7 units above the focused cat.
        m_vtFocus.y                 = m_Cat[m_nFocus].pos.y + 7.0f;
        m_rtFocus.localPosition = m_vtFocus;
        m_Focus.color               = new Color(1, 1, 1, 0);
        // The ring fades in to about half opacity, then spins -720 degrees every 10 seconds and
        // reverses on each loop.
        m_DoFocus[0]                = m_Focus.DOFade(128.0f / 255, 0.3f);
        m_DoFocus[1]                = m_rtFocus.DOLocalRotate(new Vector3(0, 0, -720), 10.0f, RotateMode.FastBeyond360).SetLoops(10000, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    //----------------------------
    //  指を消す
    //----------------------------
    void    EraseFinger()
    {
        for (int i = 0; i < 8; i++) {
            // All eight fingers are hidden before RefreshFinger lights one.
            m_Finger[i].enabled   = false;
        }
        for (int i = 0; i < 2; i++) {
            if (m_DoFocus[i] != null) {
                m_DoFocus[i].Kill();
            }
        }
        m_Focus.enabled = false;
    }

    //----------------------------
    //  フォーカスする文字
    //----------------------------
    int    GetFinger(char c)
    {
        string strKey  = c.ToString();

        if (strKey.Length == 0) {
            return -1;
        }

        // The lookup throws for a character with no entry; the letters A–Z that StartCat assigns
        // are always present.
        int nKeyData   = m_KeyData[strKey];
        int nFinger    = m_KeyInfo[nKeyData].finger;
        // Keys whose finger is 8 (for example "@") are shown on finger 7.
        if (nFinger >= 8) {
            nFinger = 7;
        }
        return nFinger;
    }

    //--------------------
    //  エリア設定
    //--------------------
    void    SetArea(string strArea)
    {
        // Parses "x,y,w,h" entries separated by '|' into rects centred on (x,y); "0,0,100,60"
        // gives left -50, top -30, right 50, bottom 30. A malformed number makes int.Parse throw.
        string[] strData    = strArea.Split('|');
        m_Area              = new RECT[strData.Length];
        for (int i = 0; i < strData.Length; i++) {
            string[]    crt = strData[i].Split(',');

            int x = int.Parse(crt[0]);
            int y = int.Parse(crt[1]);
            int w = int.Parse(crt[2]);
            int h = int.Parse(crt[3]);
            m_Area[i]           = new RECT();
            m_Area[i].left      = x - w / 2;
            m_Area[i].top       = y - h / 2;
            m_Area[i].right     = m_Area[i].left + w;
            m_Area[i].bottom    = m_Area[i].top + h;
        }
    }

    //--------------------
    //  キャット開始
    //--------------------
    void    StartCat(int nID)
    {
        // One index from 0 to 25 picks both the sprite and the key; nChar 2 selects GetPink(2) and
        // the key 'C' (0x41 + 2).
        int     nChar   = UnityEngine.Random.Range(0, 26);
        Vector2 pos     = GetPos(nID);
        // GetPos returns -1 in x when no area is usable. The cat then stays idle, and Update
        // retries it on a later frame.
        if (pos.x == -1.0f) {
            return;
        }

        m_Cat[nID].pos      = pos;
        m_Cat[nID].key      = System.Convert.ToChar(nChar + 0x41);
        m_Cat[nID].mode     = 1;
        m_Cat[nID].time     = Time.time;

        // Blocks further spawns, and hits on this cat, until DoTweenComplete clears it.
        m_nRunID    = nID;

        m_Image[nID].enabled          = true;
        m_Image[nID].sprite           = m_Touch.GetPink(nChar);
        m_rtImage[nID].localPosition  = m_Cat[nID].pos;
        // Only the rotation has a completion callback. All three tweens last 0.8 s, so the cat
        // spins in while it grows to full size and fades to 224/255 alpha.
        m_DoTween[nID][0]   = m_rtImage[nID].DOLocalRotate(new Vector3(0, 0, -350), 0.8f, RotateMode.FastBeyond360).OnComplete(DoTweenComplete);
        m_DoTween[nID][1]   = m_Image[nID].DOFade(224.0f / 255, 0.8f);
        m_DoTween[nID][2]   = m_rtImage[nID].DOScale(Vector2.one, 0.8f);
    }

    //--------------------
    //  ランダム座標取得
    //--------------------
    Vector2    GetPos(int nID)
    {
        RECT    rc;
        int     i;
        Vector2 pos                 = new Vector2(-1, -1);

        // Counts the leading areas with nonzero Width() and Height(). The first empty rect ends
        // the usable list, so with areas A, B, empty, C only A and B are drawn from.
        for (i = 0; i < m_Area.Length; i++) {
            rc                      = m_Area[i];
            if (rc.Width() == 0 || rc.Height() == 0) {
                break;
            }
        }

        if (i == 0) {
            return pos;
        }

        // Tries up to 30 random points. A point within 50 of the fixed bounds (-303 to 297 in x,
        // -229 to 186 in y) is nudged 50 inward, and a point is accepted when it lies at least 100
        // from every other active cat.
        int nWidth  = 50;
        int nIndex;
        for (int j = 0; j < 30; j++) {
            nIndex  = UnityEngine.Random.Range(0, i);
            rc      = m_Area[nIndex];

            pos.x   = UnityEngine.Random.Range(rc.left, rc.right);
            pos.y   = UnityEngine.Random.Range(rc.top, rc.bottom);

            if (pos.x < -303 + nWidth) {
                pos.x  += nWidth;
            }

            if (pos.x > 297 - nWidth) {
                pos.x  -= nWidth;
            }

            if (pos.y < -229 + nWidth) {
                pos.y  += nWidth;
            }

            if (pos.y > 186 - nWidth) {
                pos.y  -= nWidth;
            }

            bool    bOk     = true;

            for (int k = 0; k < MAX_NUM; k++) {
                if (k == nID) {
                    continue;
                }

                if (m_Cat[k].mode == 0) {
                    continue;
                }

                if (Vector2.Distance(pos, m_Cat[k].pos) < 100.0f) {
                    bOk     = false;
                    break;
                }
            }

            if (bOk) {
                return pos;
            }
        }

        // After 30 failed tries, the last point is used even if it is close to another cat.
        return pos;
    }

    //------------------------
    //  回転終了時
    //------------------------
    void DoTweenComplete()
    {
        // Relies on m_nRunID still naming the cat whose intro finished, so it is cleared only at
        // the end. The intro tweens are replaced by looping sway, shake and pulse tweens.
        for (int i = 0; i < m_DoTween[m_nRunID].Length; i++) {
            m_DoTween[m_nRunID][i].Kill();
        }
        m_DoTween[m_nRunID][0]    = m_rtImage[m_nRunID].DOLocalRotate(new Vector3(0, 0, -370), 1.0f, RotateMode.Fast).SetLoops(10000, LoopType.Yoyo).SetEase(Ease.Linear);
        m_DoTween[m_nRunID][1]    = m_rtImage[m_nRunID].DOShakeScale(3, 0.12f, 1, 0.1f).SetLoops(10000);
        m_DoTween[m_nRunID][2]    = m_Image[m_nRunID].DOFade(160.0f / 255, 2.0f).SetLoops(10000, LoopType.Yoyo);
        // The first cat to settle takes the focus if no cat holds it.
        if (m_nFocus == -1) {
            m_nFocus = m_nRunID;
            RefreshFinger(m_Cat[m_nFocus].key);
        }

        m_nRunID    = -1;
    }

    //------------------------
    //  実績のチェック
    //------------------------
    void    CheckAchieve(User user)
    {
        // Compares the best count with the thresholds of achievements 5, 6 and 7 from Touch; a
        // match triggers the achievement check in Touch at most once per 600 seconds.
        int[] AchieveID  = {5, 6, 7};
        for (int i = 0; i < MAX_NUM; i++) {
            if (user.m_nBestCatTouch == m_Touch.GetAchieveNum(AchieveID[i]) && Time.time - m_fAchieveTime > 600) {
                int index   = m_Touch.CheckAchieve();
                if (index != -1) {
                    m_Touch.Notice(index);
                }
                // Set inside the loop, so a second matching threshold in the same call is blocked
                // by the cooldown.
                m_fAchieveTime    = Time.time;
            }
        }
    }
}
