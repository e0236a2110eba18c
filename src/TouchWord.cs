using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// English typing engines and their texts (part of Touch).
public partial class Touch
{
	TypeHome m_TypeHome;
	TypeWord m_TypeWord;
	TypeWord2 m_TypeWord2;
	TypeWords m_TypeWords;
	string[] m_strWord;
	SortInfo[] m_WordInfo;
	Dictionary<string, string> m_HighText;
	string m_strHighTitle = string.Empty;
	string m_strWeakKey = string.Empty;

	public TypeHome GetTypeHome()
	{
		if (m_TypeHome == null)
		{
			m_TypeHome = new TypeHome();
			m_TypeHome.SetTouch(this);
			m_TypeHome.SetSprite(m_sptAlpha);
		}
		return m_TypeHome;
	}
	public TypeWord GetTypeWord()
	{
		if (m_TypeWord == null)
		{
			LoadWord();
			m_TypeWord = new TypeWord();
			m_TypeWord.SetWord(m_strWord, m_WordInfo);
			m_TypeWord.SetTouch(this);
			m_TypeWord.SetSprite(m_sptAlpha);
		}
		return m_TypeWord;
	}
	public TypeWord2 GetTypeWord2()
	{
		if (m_TypeWord2 == null)
		{
			LoadWord();
			m_TypeWord2 = new TypeWord2();
			m_TypeWord2.SetWord(m_strWord, m_WordInfo);
			m_TypeWord2.SetTouch(this);
			m_TypeWord2.SetSprite(m_sptAlpha);
		}
		return m_TypeWord2;
	}
	public TypeWords GetTypeWords()
	{
		if (m_TypeWords == null)
		{
			m_TypeWords = new TypeWords();
			m_TypeWords.SetTouch(this);
			m_TypeWords.SetSprite(m_sptAlpha);
		}
		return m_TypeWords;
	}
	// words.txt: one "word,meaning,reading" a line; the table is ordered by word length.
	void LoadWord()
	{
		if (m_strWord != null) return;
		m_strWord = Resources.Load<TextAsset>("Data/words").text.Replace("\r", "").Trim().Split('\n');
		m_WordInfo = new SortInfo[m_strWord.Length];
		for (int i = 0; i < m_strWord.Length; i++)
		{
			m_WordInfo[i].nID = i;
			m_WordInfo[i].nLength = m_strWord[i].Split(',')[0].Length;
		}
		m_WordInfo = m_WordInfo.OrderBy(w => w.nLength).ToArray();
	}
	public void SetHighTitle(string title)
	{
		m_strHighTitle = title;
	}
	public string GetHighTitle()
	{
		return m_strHighTitle;
	}
	// high.txt: blocks split by an empty line; a block's first line is its title, the rest the lines to type.
	public string GetHighText()
	{
		if (m_HighText == null)
		{
			m_HighText = new Dictionary<string, string>();
			string text = Resources.Load<TextAsset>("Data/high").text.Replace("\r", "");
			foreach (string block in text.Split(new string[] { "\n\n" }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				string s = block.Trim('\n');
				m_HighText[s.Substring(0, s.IndexOf('\n'))] = s;
			}
		}
		return m_HighText[m_strHighTitle];
	}
	public int GetSpeedID(int count)
	{
		return Random.Range(0, count);
	}
	// Speed bands 0 (fastest) to 3, per minute: English characters, Japanese keystrokes (PageLesson's 神/凄腕 rates).
	public int GetHighClearID(int speed)
	{
		int[] border = GetMenu(1) == 0 ? new int[] { 320, 270, 150 } : new int[] { 340, 280, 160 };
		for (int i = 0; i < border.Length; i++)
		{
			if (speed >= border[i]) return i;
		}
		return border.Length;
	}
	public void SetWeakKey(string str)
	{
		m_strWeakKey = str;
	}
	public string GetWeakKey()
	{
		return m_strWeakKey;
	}
}
