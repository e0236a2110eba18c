/*
 * Shows the result screen after a typing run and records its outcome. It reads the finished run
 * from the previous page and uses the level in `GetMenu(0)` (1, 2 or 3). `Awake` lays out the
 * screen: pages named "Topic2" go through `HelpTopic2` and every other name through `HelpTopic3`.
 * It then fills the two message lines with `SetLowMsg`, `SetMiddleMsg` or `SetHighMsg`. These
 * methods share state on `m_Touch`: `Clear`, the `Step` count of clears and the menu selection.
 * `HelpTopic2` raises `Step` before the message methods read it, so they see the count that
 * includes this run. After the show animation, `OnShowComplete` saves the record and resets
 * `Step`, and `OnHideComplete` stops the looping tweens stored in `m_DoTween`.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PageTopic2 : PageAbstract
{
  public GameObject m_Low, m_Middle;
  public Image m_Result;
  public Image[] m_Image;
  /// <summary>
  /// Only indices 0–6 of `m_ResultText` are touched here; indices 0–2 also get cached rect
  /// transforms in `m_rtResultText`.
  /// </summary>
  public Text[] m_ResultText = new Text[7], m_Message = new Text[2];
  /// <summary>
  /// Four slots for tweens that loop long enough to outlive the page: 0 is the result fade, 1 the
  /// rotation, and 2–3 the new-record pulse. `OnHideComplete` kills whatever is stored here.
  /// </summary>
  private Tweener[] m_DoTween;
  private RectTransform[] m_rtImage, m_rtResultText = new RectTransform [3];
 
  protected override void Awake ()
  {
    base.Awake();

    // Parallel to `m_Image`, so the same index finds the image and its `RectTransform`. Slots stay
    // null where the image is missing.
    m_rtImage = new RectTransform [m_Image.Length];

    for(int i = 0; i < m_Image.Length; i ++){
      if( m_Image[i] != null ){
        m_rtImage[i] = m_Image[i].GetComponent<RectTransform>();
      }
    }

    m_DoTween = new Tweener [4];
    for(int i = 0; i < 4; i ++){
      m_DoTween[i] = null;
    }

    // The run's results come from the page shown before this one, so that page must still be
    // reachable through `m_Touch`.
    PageAbstract page = m_Touch.GetPrevPage(this);
    My.Type type = page.GetMyType();

    if( m_strName == "Topic2" ){
      HelpTopic2( type );
    }
    else {
      HelpTopic3( type );
    }

    // The completion sound follows the level. Levels 1 and 2 play it only once `Step` has reached
    // 3, after `HelpTopic2` has counted this clear. Level 3 plays it on any clear.
    if( m_Touch.GetMenu(0) == 1 ){
      SetLowMsg(type);

      if( m_Touch.Clear == true && m_Touch.Step >= 3 ){
        m_Touch.PlaySE(3);
      }
    }
    if( m_Touch.GetMenu(0) == 2 ){
      SetMiddleMsg(type);

      if( m_Touch.Clear == true && m_Touch.Step >= 3 ){
        m_Touch.PlaySE(3);
      }
    }
    if( m_Touch.GetMenu(0) == 3 ){
      SetHighMsg(type);

      if( m_Touch.Clear == true ){
        m_Touch.PlaySE(3);
      }
    }
  }

  /// <summary>
  /// Queues animations before `base.Start`. On a clear, the first skeleton jumps and waves, then
  /// loops the last wave, and the second claps in a loop. On a failure, the first spine object is
  /// swapped for the second, and `m_Animation[0]` is repointed so the cry animation plays on the
  /// visible one.
  /// </summary>
  protected override void Start ()
  {
    if( m_Touch.Clear == true ){
      if( m_Touch.IsAnimation() == true && m_Animation[0] != null ){
        m_Animation[0].state.AddAnimation(0, "jump2", false, 0.2f);
        m_Animation[0].state.AddAnimation(0, "wave3", false, 0.7f);
        m_Animation[0].state.AddAnimation(0, "wave3", false, 0);
        m_Animation[0].state.AddAnimation(0, "wave2", true, 0);
      }
      if( m_Touch.IsAnimation() == true && m_Animation[1] != null ){
        m_Animation[1].state.AddAnimation(0, "clap", true, 0.3f);
      }
    }
    else {
      if( m_Spine[0] != null ){
        m_Spine[0].SetActive(false);
      }
      if( m_Spine[1] != null ){
        m_Spine[1].SetActive(true);
        m_Animation[0] = m_Spine[1].GetComponent<Spine.Unity.SkeletonAnimation>();
      }

      if( m_Touch.IsAnimation() == true && m_Animation[0] != null ){
        m_Animation[0].state.AddAnimation(0, "cry", true, 0.3f);
      }
      // A third spine object is optional; it is hidden only when it exists.
      if( m_Spine.Length >= 3 && m_Spine[2] != null ){
        m_Spine[2].SetActive(false);
      }
    }
 
    base.Start();
  }

  /// <summary>
  /// Runs after the page has finished showing. A clear saves the record first, because `SaveData`
  /// reads `Step` to decide whether to count a completion. `Step` then goes back to 0 after the
  /// third clear. A failure always resets it, so clears must be consecutive.
  /// </summary>
  protected override void OnShowComplete ()
  {
    base.OnShowComplete();

    if( m_Touch.Clear == true ){
      PageAbstract page = m_Touch.GetPrevPage(this);
      My.Type type = page.GetMyType();

      SaveData(type);

      if( m_Touch.Step >= 3 ){
        m_Touch.Step = 0;
      }
    }
    else {
      m_Touch.Step = 0;
    }
  }

  public override void OnHideComplete()
  {	
    // Kill(false) stops each stored tween where it is without jumping it to its end value.
    for(int i = 0; i < 4; i ++){
      if( m_DoTween[i] != null ){
        m_DoTween[i].Kill(false);
      }
    }
    base.OnHideComplete();
  }

  protected override void ButtonClick (int nSel)
  {
    if( IsOK() == false ){
      return;
    }

    m_Touch.PlaySE(0);

    // Retry replays the previous page before hiding this one.
    if( nSel == 0 ){ //Retry
      PageAbstract page = m_Touch.GetPrevPage(this);

      page.Play();

      Hide();
    }
  }

  //基礎言語・入力言語
  void HelpTopic2 (My.Type type)
  {
    // Records the current menu selection as the last one used. When the third clear unlocks the
    // next item, this is overwritten below.
    m_Touch.SetLastMenu(m_Touch.GetMenu(0), m_Touch.GetMenu(1), m_Touch.GetMenu(2));

    User user = m_Touch.GetUser();
    if( m_Touch.Clear == true ){
      // Counts this clear toward the three needed; a failure leaves `Step` alone here.
      m_Touch.Step ++;

      m_Result.gameObject.SetActive(true);
      m_Image[0].gameObject.SetActive(true);

      // Fades the image to full opacity over 2 seconds and back, repeating 100 times.
      m_DoTween[0] = m_Image[0].DOFade(1, 2).SetLoops(100, LoopType.Yoyo);

      for(int i = 1; i < 4; i ++){
        m_Image[i].gameObject.SetActive(false);
      }

      for(int i = 0; i < 3; i ++){
        m_rtResultText[i] = m_ResultText[i].GetComponent<RectTransform>();
      }

      if( m_Touch.GetMenu(0) == 1 ){ //Low
        m_Button[0].image.sprite = m_Touch.GetButton2(2);
        m_CloseButton.image.sprite = m_Touch.GetButton2(2);

        m_Low.SetActive(true);
        m_Middle.SetActive(false);

        m_ResultText[0].text = "正確さ " + type.GetPer() + "％";

        string str = m_Touch.GetWeakKey();
        // An empty weak-key string shows the alternative text in slot 3. Keyboard Japanese
        // practice without rome mode shows the keys as given in slot 2. Every other case shows
        // them upper-cased in slot 1.
        if( str.Length == 0 ){
          m_ResultText[3].enabled = true;
          m_ResultText[1].enabled = false;
          m_ResultText[2].enabled = false;
        }
        else if( m_Touch.GetMenu(1) == 2 && user.m_bRomeMode == false ){
          m_ResultText[1].enabled = false;
          m_ResultText[2].enabled = true;

          m_ResultText[2].text = str;
        }
        else {
          m_ResultText[1].enabled = true;
          m_ResultText[2].enabled = false;

          m_ResultText[1].text = str.ToUpper();
        }
      }
      else if( m_Touch.GetMenu(0) == 2 ){ //Middle
        m_Button[0].image.sprite = m_Touch.GetButton2(3);
        m_CloseButton.image.sprite = m_Touch.GetButton2(3);

        m_Low.SetActive(false);
        m_Middle.SetActive(true);

        // Menu(1) value 0 labels speed as characters per minute; any other value labels it as
        // keystrokes per minute.
        if( m_Touch.GetMenu(1) == 0 ){ //Input
          m_ResultText[4].text = type.GetSpeed() + "文字／分";
        }
        else { //KeyBoard
          m_ResultText[4].text = "打鍵数 " + type.GetSpeed() + "／分";
        }

        m_ResultText[5].text = "ミス  " + type.Miss();
        m_ResultText[6].text = "訂正回数  " + type.BsCount();

        if( IsNewRecord(type) == true ){ //new record
          m_Image[4].gameObject.SetActive(true);
          // Pulses the new-record badge once: it fades and scales up to 1.02, then back, over 0.3
          // seconds each way. `DoNewComplete` then starts the slower loop.
          m_Image[4].DOFade(1, 0.3f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnComplete(DoNewComplete);
          m_rtImage[4].DOScale(new Vector2(1.02f, 1.02f), 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear);
        }
      }

      // Third consecutive clear: shows the swinging clear badge and turns the second button into
      // the close button. `m_Button[1]` is nulled after the swap, and the page's label strings are
      // rewritten to match.
      if( m_Touch.Step >= 3 ){ //clear
        m_Image[3].gameObject.SetActive(true);
        m_DoTween[1] = m_rtImage[3].DOLocalRotate(new Vector3(0, 0, -5), 3f, RotateMode.Fast).SetLoops(100, LoopType.Yoyo).SetEase(Ease.Linear);

        m_Button[0].gameObject.SetActive(false);
        m_Button[1].gameObject.SetActive(true);

        m_CloseButton.gameObject.SetActive(false);
        m_CloseButton = m_Button[1];
        m_Button[1] = null;
 
        // `nBase` caps the unlock index for the mode. Low Input and Middle use 13, and Low
        // Keyboard uses 6. For example, Low Keyboard with `GetMenu(2)` = 5 unlocks 6, while
        // `GetMenu(2)` = 6 would give 7 and is clamped to 6.
        int nBase = 0;
        if( m_Touch.GetMenu(0) == 1 ){ //Low
          m_CloseButton.image.sprite = m_Touch.GetButton2(2);

          if( m_Touch.GetMenu(1) == 0 ){ //Input
            nBase = 13;
          }
          else { //KeyBoard
            nBase = 6;
          }
        }
        if( m_Touch.GetMenu(0) == 2 ){ //Middle
          m_CloseButton.image.sprite = m_Touch.GetButton2(3);

          nBase = 13;
        }

        int nUnlock = m_Touch.GetMenu(2) + 1;
        if( nUnlock > nBase ){
          nUnlock = nBase;
        }

        m_Touch.SetLastMenu(m_Touch.GetMenu(0), m_Touch.GetMenu(1), nUnlock);

        m_CloseButton.onClick.AddListener(OnCloseButtonClick);
        m_strButton[0] = string.Empty;

        m_strClose = "Return";
      }
    }
    else {
      // Failure layout: the result panel and image 0 are hidden, images 1–2 are shown, and the
      // image 2 banner slides to (30, 520). The slide runs over 1.6 seconds with ease-out after a
      // 0.2 second delay.
      m_Result.gameObject.SetActive(false);

      m_Image[0].gameObject.SetActive(false);
      for(int i = 1; i < 3; i ++){
        m_Image[i].gameObject.SetActive(true);
      }

      if( m_Touch.GetMenu(0) == 1 ){ //Low
        m_Button[0].image.sprite = m_Touch.GetButton2(2);
        m_CloseButton.image.sprite = m_Touch.GetButton2(2);
      }
      if( m_Touch.GetMenu(0) == 2 ){ //Middle
        m_Button[0].image.sprite = m_Touch.GetButton2(3);
        m_CloseButton.image.sprite = m_Touch.GetButton2(3);
      }

      RectTransform rtBanner = m_Image[2].GetComponent<RectTransform>();
      rtBanner.DOLocalMove(new Vector2(30, 520), 1.6f).SetDelay(0.2f).SetEase(Ease.OutCubic);
     }
  }

  /// <summary>
  /// Called when the two-step new-record pulse ends. It starts the long fade and scale loop and
  /// stores it in slots 2 and 3 so that `OnHideComplete` can stop it.
  /// </summary>
  private void DoNewComplete ()
  {
    m_DoTween[2] = m_Image[4].DOFade(1, 1).SetEase(Ease.Linear).SetLoops(100, LoopType.Yoyo);
    m_DoTween[3] = m_rtImage[4].DOScale(Vector2.one, 1f).SetLoops(100, LoopType.Yoyo).SetEase(Ease.Linear);
  }

  /// <summary>
  /// Same as `DoNewComplete`, but for the badge at index 5 that `HelpTopic3` uses.
  /// </summary>
  private void DoNewComplete2 ()
  {
    m_DoTween[2] = m_Image[5].DOFade(1, 1).SetEase(Ease.Linear).SetLoops(100, LoopType.Yoyo);
    m_DoTween[3] = m_rtImage[5].DOScale(Vector2.one, 1f).SetLoops(100, LoopType.Yoyo).SetEase(Ease.Linear);
  }

  void HelpTopic3 (My.Type type)
  {
    // Page 2 is cast to `PageHighMenu`; its `Tab` becomes the third remembered menu value.
    PageHighMenu page = (PageHighMenu)m_Touch.GetPage(2);
    m_Touch.SetLastMenu(m_Touch.GetMenu(0), m_Touch.GetMenu(1), page.Tab);

    if( m_Touch.Clear == true ){
      m_Result.gameObject.SetActive(true);

      for(int i = 0; i < 2; i ++){
        m_Image[i].gameObject.SetActive(true);
      }

      m_DoTween[1] = m_rtImage[0].DOLocalRotate(new Vector3(0, 0, -5), 3f, RotateMode.Fast).SetLoops(100, LoopType.Yoyo).SetEase(Ease.Linear);
      for(int i = 2; i < 5; i ++){
        m_Image[i].gameObject.SetActive(false);
      }

      for(int i = 0; i < 3; i ++){
        m_rtResultText[i] = m_ResultText[i].GetComponent<RectTransform>();
      }

      // The speed picks a clear ID, and that ID picks the trophy sprite. `SetHighMsg` uses the
      // same ID for its message.
      int nID = m_Touch.GetHighClearID(type.GetSpeed());
      m_Image[1].sprite = m_Touch.GetTrophy(nID);

      if( m_Touch.GetMenu(1) == 0 ){ //Input
        m_ResultText[0].text = type.GetSpeed() + "文字／分";
      }
      else { //KeyBoard
        m_ResultText[0].text = "打鍵数 " + type.GetSpeed() + "／分";
      }

      m_ResultText[1].text = "訂正回数 " + type.BsCount();
      m_ResultText[2].text = "正確さ " + type.GetPer() + "％";

      if( IsNewRecord(type) == true ){ //new record
        m_Image[5].gameObject.SetActive(true);
        m_Image[5].DOFade(1, 0.3f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnComplete(DoNewComplete2);
        m_rtImage[5].DOScale(new Vector2(1.02f, 1.02f), 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear);
      }
    }
    else {
      m_Result.gameObject.SetActive(false);
      for(int i = 0; i < 2; i ++){
        m_Image[i].gameObject.SetActive(false);
      }

      m_Image[2].gameObject.SetActive(true);

      // On failure one of two images, index 3 or 4, is shown at random with equal chance.
      int nRand = Random.Range(0, 2);
      if( nRand == 0 ){
        m_Image[3].gameObject.SetActive(true);
      }
      else {
        m_Image[4].gameObject.SetActive(true);
      }
    }
  }

  private void SetLowMsg (My.Type type)
  {
    int hit,miss,count, per;

    hit = type.Hit();
    miss = type.Miss();
    count = type.GetCount();
    // Accuracy is the share of hits that were not misses, truncated to an integer. For example,
    // hit 200 and miss 6 give 194/200 = 0.97, so per = 97.
    per = (int)(((float)(hit-miss)/(float)hit) * 100);

    int checkPer = type.CheckPer;

    string[] msg = {
      "まさに正確なタイピングです",
      "ミスの少ないすばらしいタイピングです",
      "なかなかのタイピングです"
    };

    // Reaching `CheckPer` chooses praise by accuracy: exactly 100, from 95 to 99, or lower. Below
    // `CheckPer`, the text depends on whether misses are at most half of `GetCount()`, using
    // integer division.
    if( per >= checkPer ){
      if( per == 100 ){
        m_Message[0].text = msg[0];
      }
      else if( 95 <= per && per < 100 ){
        m_Message[0].text = msg[1];
      }
      else {
        m_Message[0].text = msg[2];
      }
    }
    else {
      if( miss <= count / 2 ){ //Half
        m_Message[0].text = "ミスが目立ちます";
      }
      else {
        m_Message[0].text = "ミスだらけです";
      }
    }

    string[] msg2 = {
      "あと2回連続でクリアーして下さい",
      "あと1回クリアーして下さい",
      "練習を繰り返して下さい",
      "最初に戻ります"
    };

    // The second line follows `Step`, which already includes this run. Step 1 or 2 tells how many
    // clears remain, and 3 or more announces the lesson, shown 1-based. A failure at `Step` 0 says
    // to keep practising; otherwise it says the count starts over.
    if( m_Touch.Clear == true ){
      if( m_Touch.Step == 1 ){
        m_Message[1].text = msg2[0];
      }
      if( m_Touch.Step == 2 ){
        m_Message[1].text = msg2[1];
      }
      if( m_Touch.Step >= 3 ){
        m_Message[1].text = "レッスン" + (m_Touch.Lesson+1) + "合格です";
      }
    }
    else {
      if( m_Touch.Step == 0 ){
        m_Message[1].text = msg2[2];
      }
      if( m_Touch.Step == 1 ){
        m_Message[1].text = msg2[3];
      }
      if( m_Touch.Step >= 2 ){
        m_Message[1].text = msg2[3];
      }
    }
  }

  private void SetMiddleMsg (My.Type type)
  {
    int miss, count,bs;

    miss = type.Miss();
    count = type.GetCount();
    bs = type.BsCount();

    int checkMiss = type.CheckMiss;

    // One random draw per call picks between the paired texts, so every choice in this method uses
    // the same variant.
    int nRand = Random.Range(0, 2);

    // Within `CheckMiss`, the first text is chosen by misses. Zero misses is graded further by
    // backspace count: 0, fewer than 3, or more. The backspace checks below can then replace it.
    // For example, with count 40, a bs of 10–19 gives the mild warning, 20–39 the stronger one,
    // and over 40 the strongest.
    if( miss <= checkMiss ){
      if( miss == 0 ){
        if( bs == 0 ){
          m_Message[0].text = "まさに正確なタイピングです！";
        }
        else if( bs < 3 ){
          if( nRand == 0 ){
            m_Message[0].text = "とてもいい感じです";
          }
          else {
            m_Message[0].text = "すぱらしいタイピングです";
          }
        }
        else {
          if( nRand == 0 ){
            m_Message[0].text = "なかなかのタイピングです";
          }
          else {
            m_Message[0].text = "いい感じですよ";
          }
        }
      }
      else if( miss <= 1 ){
        if( nRand == 0 ){
          m_Message[0].text = "とてもいい感じです";
        }
        else {
          m_Message[0].text = "すぱらしいタイピングです";
        }
      }
      else {
        m_Message[0].text = "なかなかのタイピングです";
      }

      if( 10 <= bs && bs < count / 2 ){
        if( nRand == 0 ){
          m_Message[0].text = "入力ミスが少し目立ちます";
        }
        else {
          m_Message[0].text = "もう少し正確さを意識していきましょう";
        }
      }
      else if( count / 2 <= bs && bs < count ){
        m_Message[0].text = "入力ミスが目立ちます";
      }
      else if( count < bs ){
        m_Message[0].text = "もっと正確さを意識して練習しましょう";
      }
    }
    else {
      if( miss <= count / 2 ){ //Half
        if( nRand == 0 ){
          m_Message[0].text = "ミスを減らしていきましょう";
        }
        else {
          m_Message[0].text = "ミスしたらBack Spaceキーで修正しましょう";
        }
      }
      else {
        if( nRand == 0 ){
          m_Message[0].text = "ミスが多すぎます";
        }
        else {
          m_Message[0].text = "ミスしたらBack Spaceキーで修正しましょう";
        }
      }
    }

    if( m_Touch.Clear == true ){
      if( m_Touch.Step == 1 ){
        if( nRand == 0 ){
          m_Message[1].text = "あと2回連続でクリアして下さい";
        }
        else {
          m_Message[1].text = "もう2回ステップをクリアしましょう";
        }
      }
      if( m_Touch.Step == 2 ){
        if( nRand == 0 ){
          m_Message[1].text = "あと1回クリアして下さい";
        }
        else {
          m_Message[1].text = "もう1回クリアすれば合格です";
        }
      }
      if( m_Touch.Step >= 3 ){
        if( nRand == 0 ){
          m_Message[1].text = "レッスン" + (m_Touch.Lesson+1) + "合格です";
        }
        else {
          m_Message[1].text = "レッスン" + (m_Touch.Lesson+1) + "を合格しました";
        }
      }
    }
    else {
      // A timeout replaces the first line on failure, whatever the miss branch chose.
      if( m_Touch.Timeout == true ){
        if( nRand == 0 ){
          m_Message[0].text = "時間切れです";
        }
        else {
          m_Message[0].text = "制限時間をオーバーしました";
        }
      }

      if( m_Touch.Step == 0 ){
        m_Message[1].text = "練習を繰り返して下さい";
      }
      if( m_Touch.Step == 1 ){
        m_Message[1].text = "最初に戻ります";
      }
      if( m_Touch.Step >= 2 ){
        m_Message[1].text = "最初に戻ります";
      }
    }
  }

  private void SetHighMsg (My.Type type)
  {
    // A failure shows a fixed two-line hint and skips the speed and accuracy grading.
    if( m_Touch.Clear == false ){
      m_Message[0].text = "入力ミスしたらBack Spaceキーで戻って";
      m_Message[1].text = "修正しましょう";

      return;
    }

    // Clear IDs 0–3 run from fastest to slowest; any other value leaves the first line unchanged.
    int clear = m_Touch.GetHighClearID(type.GetSpeed());

    switch( clear ){
    case 0 : //fast
      m_Message[0].text = "これはもはや神速の域！";
      break;

    case 1 : //veryfast
      m_Message[0].text = "入力速度はかなりの速さです！";
      break;

    case 2 : //goodfast
      m_Message[0].text = "入力速度はいい感じです";
      break;

    case 3 : //normal
      m_Message[0].text = "もう少し入力速度を上げてみましょう";
      break;
    }

    // The second line is a connecting word plus a remark, chosen by accuracy band: below 50, below
    // 85, below 95, below 100, and 100. The connector depends on the speed ID. In the two middle
    // bands, ID 3 replaces the remark entirely. For example, per 90 with ID 1 gives the connector
    // for IDs up to 2 followed by the general remark.
    int per = type.GetPer();

    string str = string.Empty;

    if( per < 50 ){
      if( clear <= 2 ){
        str = "ですが";
      }
      if( clear == 3 ){
        str = "それと";
      }
      str += "入力ミスが多すぎます";
    }
    else if( per < 85 ){
      if( clear <= 1 ){
        str = "ただし";
      }
      if( clear == 2 ){
        str = "あとは";
      }
      if( clear == 3 ){
        str = "それと";
        str += "入力ミスを減らすように気をつけて";
      }
      else {
        str += "入力ミスをもっと少なくしましょう";
      }
    }
    else if( per < 95 ){
      if( clear <= 2 ){
        str = "あとは";
      }
      if( clear == 3 ){
        str = "それと";
        str += "正確さももう少し上がるといいですね";
      }
      else {
        str += "正確さをもっと上げてみましょう";
      }
    }
    else if( per < 100 ){
      if( clear <= 2 ){
        str = "それに";
      }
      else {
        str = "ただし";
      }
      str += "入力ミスが少なくていいですね";
    }
    else { //100%
      if( clear <= 2 ){
        str = "それに加えて";
      }
      else {
        str = "ですが";
      }
      str += "正確さが完璧です";
    }

    m_Message[1].text = str;
  }

  /// <summary>
  /// A new record needs a clear in Middle or High mode, a saved best above 0 and a speed strictly
  /// above it. For example, a best of 120 and a speed of 121 return true, while an equal speed
  /// returns false. A first result never counts as a new record.
  /// </summary>
  private bool IsNewRecord (My.Type type)
  {
    if( m_Touch.Clear == false ){
      return false;
    }

    LessonData data = null;
    User user = m_Touch.GetUser();

    if( m_Touch.GetMenu(0) == 2 ){ //Middle
      if( m_Touch.GetMenu(1) == 0 ){ //Input
        data = user.m_LessonData[3][m_Touch.Lesson];
      }
      if( m_Touch.GetMenu(1) == 1 ){ //Keyboard
        data = user.m_LessonData[4][m_Touch.Lesson];
      }
    }
    if( m_Touch.GetMenu(0) == 3 ){ //High
      if( m_Touch.GetMenu(1) == 0 ){ //Yutori English
        data = user.m_HighData[Touch.HighMenu][Touch.HighMenu2];
      }
      if( m_Touch.GetMenu(1) == 1 ){ //Yutori Japanese
        data = user.m_HighData2[Touch.HighMenu][Touch.HighMenu2];
      }
    }

    if( data == null ){
      return false;
    }

    if( data.nData == 0 ){
      return false;
    }

    if( type.GetSpeed() > data.nData ){
      return true;
    }

    return false;
  }

  private void SaveData (My.Type type)
  {
    if( m_Touch.Clear == false ){
      return;
    }

    // Nothing is saved while `Ready` is set.
    if( m_Touch.Ready == true ){
      return;
    }

    LessonData data = null;
    User user = m_Touch.GetUser();
    string str = string.Empty;

    // Selects the user's lesson entry by level and menu(1). Levels 1 and 2 index `m_LessonData` by
    // `Lesson`, and level 3 indexes the high-level tables by the static `HighMenu` pair. Any other
    // combination leaves data null and saves nothing.
    if( m_Touch.GetMenu(0) == 1 ){ //Low
      if( m_Touch.GetMenu(1) == 0 ){ //Input
        data = user.m_LessonData[0][m_Touch.Lesson];
        str = "初級 基本クリア";
      }
      if( m_Touch.GetMenu(1) == 1 ){ //Keyboard EasyEnglish
        data = user.m_LessonData[1][m_Touch.Lesson];
        str = "初級 英単語クリア";
      }
      if( m_Touch.GetMenu(1) == 2 ){ //Keyboard EasyJapanese
        data = user.m_LessonData[2][m_Touch.Lesson];
        str = "初級 日本語クリア";
      }
    }

    if( m_Touch.GetMenu(0) == 2 ){ //Middle
      if( m_Touch.GetMenu(1) == 0 ){ //Input
        data = user.m_LessonData[3][m_Touch.Lesson];
        str = "中級 英単語クリア";
      }
      if( m_Touch.GetMenu(1) == 1 ){ //Keyboard
        data = user.m_LessonData[4][m_Touch.Lesson];
        str = "中級 日本語クリア";
      }
    }
    if( m_Touch.GetMenu(0) == 3 ){ //High
      if( m_Touch.GetMenu(1) == 0 ){ //Yutori English
        data = user.m_HighData[Touch.HighMenu][Touch.HighMenu2];
        str = "上級 英文クリア";
      }
      if( m_Touch.GetMenu(1) == 1 ){ //Yutori Japanese
        data = user.m_HighData2[Touch.HighMenu][Touch.HighMenu2];
        str = "上級 日本語クリア";
      }
    }

    if( data == null ){
      return;
    }

    int speed = type.GetSpeed();

    // Only a strictly faster speed replaces the stored best and its timestamp.
    if( speed > data.nData ){
      data.nData = speed;
        data.time = System.DateTime.Now;
    }

    // High mode counts every clear. Low and Middle count only the third consecutive clear, which
    // is why `OnShowComplete` must call this before resetting `Step`.
    if( m_Touch.GetMenu(0) == 3 ){ //High
      data.nClear ++;
    }
    else if( m_Touch.Step >= 3 ){
      data.nClear ++;
    }

    // A return of -1 from `CheckAchieve` means nothing new, so no notice is shown. The user is
    // saved in either case.
    int nID = m_Touch.CheckAchieve();
    if( nID != -1 ){
      m_Touch.Notice(nID);
    }

    m_Touch.SaveUser();
  }
}
