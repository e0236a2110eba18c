//	セーブデータ（FileController が LitJson で保存する。公開フィールドとジャグ配列のみ）
public class User
{
	public int[][]			m_nConfig;		//	画面ごとの設定 [9][3]
	public LessonData[][]	m_LessonData;	//	初級・中級のレッスン記録 [5][14]
	public LessonData[][]	m_HighData;		//	上級（英語）の記録 [6][6]
	public LessonData[][]	m_HighData2;	//	上級（日本語）の記録 [6][6]
	public RecordData[]		m_SpeedData;	//	スピードテストの上位 10 件
	public int[]			m_nPlayNum;		//	プレイ回数 Low, Low2, Low3, Middle, Middle2, High, High2
	public int[]			m_nRewardLV;	//	報酬レベル
	public bool[]			m_bTuto;		//	チュートリアルのクリア
	public bool				m_bRomeMode		= true;	//	ローマ字入力（false はかな入力）
	public bool				m_bTranslate	= true;
	public bool				m_bNormalHome	= true;
	public bool				m_bSimpleClear;
	public bool				m_bSimpleItem;
	public bool				m_bBgm			= true;
	public bool				m_bSE			= true;
	public bool				m_bAnimation	= true;
	public bool				m_bCatHand;
	public int				m_nCat;
	public int				m_nRun;			//	起動回数
	public int				m_nBgm;
	public int				m_nBkgnd;
	public int				m_nRank;
	public int				m_nRankInNum;
	public int				m_nSpeedUpdate;
	public int				m_nCatTouch;
	public int				m_nBestCatTouch;
	/// <summary>
	/// Both strings start empty, so a new save holds no null string here.
	/// </summary>
	public string			m_strNetName	= "";
	public string			m_strID			= "";
	public int[]			m_nRomeID		= new int[200];	//	ローマ字表の綴りの選択
	public int[]			m_nLastMenu		= new int[3];	//	ショートカットの再開先
	public bool[]			m_bAchieve		= new bool[35];	//	達成した実績

	/// <summary>
	/// Builds every array at its listed size and fills the object arrays with new instances, so a
	/// fresh save has no null slot in the config, lesson, high-level or speed tables.
	/// </summary>
	public User()
	{
		m_nConfig		= new int[9][];
		for (int i = 0; i < 9; i++) {
			m_nConfig[i]	= new int[3];
		}
		m_LessonData	= NewLessonData(5, 14);
		m_HighData		= NewLessonData(6, 6);
		m_HighData2		= NewLessonData(6, 6);
		// Ten ranking slots, each a new RecordData rather than null.
		m_SpeedData		= new RecordData[10];
		for (int i = 0; i < 10; i++) {
			m_SpeedData[i]	= new RecordData();
		}
		// Play counts and reward levels both get seven slots.
		m_nPlayNum		= new int[7];
		m_nRewardLV		= new int[7];
		// Three tutorial flags, all false at first.
		m_bTuto			= new bool[3];
	}

	/// <summary>
	/// Makes nRow rows of nCol new LessonData each, e.g. (5, 14) gives 70 records.
	/// </summary>
	static LessonData[][] NewLessonData(int nRow, int nCol)
	{
		LessonData[][] data = new LessonData[nRow][];
		for (int i = 0; i < nRow; i++) {
			data[i] = new LessonData[nCol];
			for (int j = 0; j < nCol; j++) {
				data[i][j] = new LessonData();
			}
		}
		return data;
	}
}
