/*
 * Loading screen. It shows one of five random backgrounds, then a coroutine loads the "Touch"
 * scene additively and preloads sounds. With Touch.Ready blocking page refreshes, it loads two
 * batches of five page scenes, hiding each batch back down to one page. The screen stays up for at
 * least 1.5 seconds, then fades out through iTween; on completion it unloads "Start" and calls
 * PageTouch.StartTouch.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ReadyTouch : MonoBehaviour
{
	public Image	m_Bkgnd;
	public Text		m_Text;

	private Touch	m_Touch;
	private CanvasGroup m_CanvasGroup;

	// スタート
	void Start()
	{
		m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();

		// 初期化
		m_Touch = null;

		// 開始画像
		int rand = UnityEngine.Random.Range(0,5);
		// Range(0,5) gives 0 to 4. Backgrounds 1 and 2 switch the text to white.
		m_Bkgnd.sprite = Resources.Load<Sprite>("Loading/" + rand);
		if (rand == 1 || rand == 2)
		{
			m_Text.color = Color.white;
		}

		// 読み込み開始
		StartCoroutine(CoReady());
    }

	IEnumerator CoReady()
	{
		float start_time = Time.realtimeSinceStartup;

		// タッチ読み込み
		SceneManager.LoadSceneAsync("Touch",LoadSceneMode.Additive);

		// タッチが読み込まれるのを待つ
		GameObject obj = null;
		// Polls once per frame until the Touch object exists.
		while((obj = GameObject.Find("Touch")) == null)
		{
			yield return null;
		}

		// タッチ
		m_Touch = obj.GetComponent<Touch>();

		// 効果音のロード
		PageTouch touch_page = (PageTouch)m_Touch.GetPage(0);
		// Page 0 is cast to PageTouch, so the cast throws if it is another page type.
		touch_page.LoadSound();

		// ページ切り替えを抑制
		m_Touch.Ready = true;
		// These five scenes plus the Touch page make the six pages the next loop waits for.
		SceneManager.LoadSceneAsync("Course",LoadSceneMode.Additive);
		SceneManager.LoadSceneAsync("Lesson",LoadSceneMode.Additive);
		SceneManager.LoadSceneAsync("Topic",LoadSceneMode.Additive);
		SceneManager.LoadSceneAsync("Low",LoadSceneMode.Additive);
		SceneManager.LoadSceneAsync("Topic2",LoadSceneMode.Additive);

		// シーンが読み込まれるのを待つ
		while(m_Touch.GetPageNum() < 6)
		{
			yield return null;
		}

		// 暗幕避け
		yield return new WaitForSeconds(0.05f);

		// 隠す
		PageAbstract page = m_Touch.GetLastPage();
		// Hides five pages, walking back from the last, and then waits until only the first page
		// remains.
		for (int i = 0; i < 5; i++)
		{
			page.Hide();
			page = m_Touch.GetPrevPage(page);
		}

		// すべてのページが疑似的に読み込まれるのを待つ
		while(m_Touch.GetPageNum() != 1)
		{
			yield return null;
		}

		// 暗幕避け
		yield return new WaitForSeconds(0.05f);

		// ページ切り替えを抑制
		SceneManager.LoadSceneAsync("Achieve",LoadSceneMode.Additive);
		SceneManager.LoadSceneAsync("HighMenu",LoadSceneMode.Additive);
		SceneManager.LoadSceneAsync("Low3",LoadSceneMode.Additive);
		SceneManager.LoadSceneAsync("Middle2",LoadSceneMode.Additive);
		SceneManager.LoadSceneAsync("High2",LoadSceneMode.Additive);

		// シーンが読み込まれるのを待つ
		while(m_Touch.GetPageNum() < 6)
		{
			yield return null;
		}

		// 暗幕避け
		yield return new WaitForSeconds(0.05f);

		// 隠す
		page = m_Touch.GetLastPage();
		for (int i = 0; i < 5; i++)
		{
			page.Hide();
			page = m_Touch.GetPrevPage(page);
		}

		// すべてのページが疑似的に読み込まれるのを待つ
		while(m_Touch.GetPageNum() != 1)
		{
			yield return null;
		}

		// 暗幕避け
		yield return new WaitForSeconds(0.15f);

		// ローディング画像を最低でも１．５秒は表示する
		while(Time.realtimeSinceStartup - start_time < 1.5f)
		{
			yield return null;
		}

		// ページ切り替えを解除
		m_Touch.Ready = false;

		// クリアする
		Hide();
    }

	// 隠す
	//-----------------------------------
	public void Hide()
	{
		// コンポーネント
		iTween.ValueTo(gameObject,iTween.Hash("from",1f,"to",0f,"time",0.2f,"onupdate","OnValueUpdate",
														"oncomplete","OnHideComplete","oncompletetarget",gameObject));
    }

	// 隠した時の処理
	//-----------------------------------
	void OnHideComplete()
	{
		// スタート画面終了
		SceneManager.UnloadSceneAsync("Start");

		// PageTouch.StartTouch runs only after the fade has finished and "Start" is being
		// unloaded.
		Resources.UnloadUnusedAssets();

		PageTouch page = (PageTouch)m_Touch.GetPage(0);
		page.StartTouch();
	}

	// 更新
	//-----------------------------------
	void OnValueUpdate(float value)
	{
		// Receives iTween values from 1 to 0 over 0.2 seconds to fade the whole screen.
		m_CanvasGroup.alpha = value;
	}
}
