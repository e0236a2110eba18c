using System.Collections.Generic;
using UnityEngine;

// 日本語入力（ローマ字表、エンジン、文章）
public partial class Touch
{
	const int ROME_NUM = 200;

	TypeRome m_TypeRome;
	TypeRome2 m_TypeRome2;
	TypeRomes m_TypeRomes;
	string[][] m_strRomeTbl;
	string[] m_strKanaTbl;
	Dictionary<char, char> m_KanaKey;
	string[] m_strJapanese;
	List<string>[,] m_LowList;
	Dictionary<string, string> m_HighText2;

	// Resources/Data/<name>.txt の行（空行と // で始まる行は除く）
	List<string> LoadLines(string name)
	{
		List<string> list = new List<string>();
		foreach (string s in Resources.Load<TextAsset>("Data/" + name).text.Split('\n'))
		{
			string str = s.TrimEnd('\r');
			if (str.Length > 0 && !str.StartsWith("//"))
			{
				list.Add(str);
			}
		}
		return list;
	}

	void LoadRome()
	{
		if (m_strRomeTbl != null)
		{
			return;
		}
		m_strRomeTbl = new string[ROME_NUM][];
		m_strKanaTbl = new string[ROME_NUM];
		foreach (string s in LoadLines("rome"))
		{
			string[] str = s.Split(' ');
			m_strRomeTbl[int.Parse(str[0])] = new List<string>(str).GetRange(1, str.Length - 1).ToArray();
		}
		foreach (string s in LoadLines("kana"))
		{
			string[] str = s.Split(' ');
			m_strKanaTbl[int.Parse(str[0])] = str[1];
		}
		m_KanaKey = new Dictionary<char, char>();
		foreach (string s in LoadLines("kanakey"))
		{
			if (s.Length == 2)
			{
				m_KanaKey[s[0]] = s[1];
			}
		}
		m_strJapanese = LoadLines("japanese").ToArray();
		m_LowList = new List<string>[7, 3];
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				m_LowList[i, j] = new List<string>();
			}
		}
		foreach (string s in LoadLines("low3"))
		{
			string[] str = s.Split(new char[] { ' ' }, 3);
			m_LowList[int.Parse(str[0]), int.Parse(str[1])].Add(str[2]);
		}
		m_HighText2 = new Dictionary<string, string>();
		foreach (string s in LoadLines("high2"))
		{
			string[] str = s.Split('\t');
			m_HighText2[str[0]] = str[1];
		}
	}

	public TypeRome GetTypeRome()
	{
		LoadRome();
		if (m_TypeRome == null)
		{
			m_TypeRome = new TypeRome();
			m_TypeRome.SetRome(m_strRomeTbl);
			m_TypeRome.SetKana(m_strKanaTbl);
			m_TypeRome.SetKanaData(m_KanaKey);
			m_TypeRome.SetMiddleFile(m_strJapanese);
			m_TypeRome.SetTouch(this);
			m_TypeRome.SetSprite(m_sptAlpha);
		}
		// the user's choices, read live (the save data may have been replaced)
		m_TypeRome.SetRomeID(GetUser().m_nRomeID);
		return m_TypeRome;
	}

	public TypeRome2 GetTypeRome2()
	{
		LoadRome();
		if (m_TypeRome2 == null)
		{
			m_TypeRome2 = new TypeRome2();
			m_TypeRome2.SetRome(m_strRomeTbl);
			m_TypeRome2.SetKana(m_strKanaTbl);
			m_TypeRome2.SetKanaData(m_KanaKey);
			m_TypeRome2.SetLowFile(m_LowList);
			m_TypeRome2.SetTouch(this);
			m_TypeRome2.SetSprite(m_sptAlpha);
		}
		m_TypeRome2.SetRomeID(GetUser().m_nRomeID);
		return m_TypeRome2;
	}

	public TypeRomes GetTypeRomes()
	{
		LoadRome();
		if (m_TypeRomes == null)
		{
			m_TypeRomes = new TypeRomes();
			m_TypeRomes.SetRome(m_strRomeTbl);
			m_TypeRomes.SetKana(m_strKanaTbl);
			m_TypeRomes.SetKanaData(m_KanaKey);
			m_TypeRomes.SetTouch(this);
			m_TypeRomes.SetSprite(m_sptAlpha);
		}
		m_TypeRomes.SetRomeID(GetUser().m_nRomeID);
		return m_TypeRomes;
	}

	// かな入力のキー配列（キーの文字 → 半角カナ）
	public Dictionary<char, char> GetKanaKey()
	{
		LoadRome();
		return m_KanaKey;
	}

	// 現在の上級タイトルの日本語文章（'$'で行区切り）
	public string GetHighText2()
	{
		LoadRome();
		string str;
		if (m_HighText2.TryGetValue(GetHighTitle(), out str))
		{
			return str;
		}
		return string.Empty;
	}

	// ローマ字表
	public string GetRome(int id)
	{
		LoadRome();
		return m_strRomeTbl[id][GetUser().m_nRomeID[id]];
	}
	public string GetJP(int id)
	{
		LoadRome();
		return TypeRome.ToHira(m_strKanaTbl[id]);
	}
	public bool IsChangeRome(int id)
	{
		LoadRome();
		return m_strRomeTbl[id] != null && m_strRomeTbl[id].Length >= 2;
	}
	public void PlusRomeID(int id)
	{
		LoadRome();
		int[] nRomeID = GetUser().m_nRomeID;
		nRomeID[id] = (nRomeID[id] + 1) % m_strRomeTbl[id].Length;
		SaveUser();
	}
	public void ResetRomeID()
	{
		int[] nRomeID = GetUser().m_nRomeID;
		for (int i = 0; i < nRomeID.Length; i++)
		{
			nRomeID[i] = 0;
		}
		SaveUser();
	}
}
