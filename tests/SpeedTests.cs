/*
 * Covers the speed test's three stages, the local top-ten list, score registration against a local
 * server and the new-version notice. Record writes one stored speed result. Ranked seeds a
 * returning player with a best of 150. Others posts other players' scores straight to the server
 * before the game asks it. The score is the average of the three stage speeds, scaled by the
 * average accuracy percentage.
 */
using System;
using System.Linq;
using Xunit;

// Speed test, local ranking, score server and version notice.
public class SpeedTests : Game
{
	static void Record(User u, int i, int score)
	{
		// Score and speed are set to the same value at 100 percent accuracy, so the rank list
		// shows that number in both columns.
		u.m_SpeedData[i].nScore = u.m_SpeedData[i].nSpeed = score;
		u.m_SpeedData[i].nPer = 100;
		u.m_SpeedData[i].time = new DateTime(2020, 1, 2);
	}

	// A returning user who has the speed test and a best score of 150 under the name "Neko".
	void Ranked()
	{
		Saved(u =>
		{
			u.m_nRewardLV[5] = 1;
			u.m_strNetName = "Neko";
			Record(u, 0, 150);
		});
	}

	// Other players' registrations, straight to the server.
	void Others(int count, int score, string name = null)
	{
		for (int i = 0; i < count; i++)
		{
			int code;
			// Without a name, entries are called p0, p1 and so on. The password field follows the
			// score by the same formula for each entry.
			m_Server.Answer("/score/score.cgi", "?action=true&name=" + (name ?? "p" + i) + "&email=&score=" + score + "&speed=" + score
				+ "&per=100&password=" + (score * 5 + 400), out code);
		}
	}

	[Fact]
	public void SpeedTestThreeStagesScoreAndLocalRanking()
	{
		Saved(u =>
		{
			u.m_nRewardLV[5] = 1;
			Record(u, 0, 500);
			Record(u, 1, 60);
		});
		Menu();
		Send("T", "!toggle m_Check[0]", "F");
		Assert.Equal("Touch > Course2 > Speed", Stack);
		Type();
		Send("{Enter}");
		Assert.Equal("Touch > Course2 > Speed2", Stack);
		Type();
		Send("{Enter}");
		Assert.Equal("Touch > Course2 > Speed3", Stack);
		Type();
		Assert.Equal("Touch > Course2 > Speed3 > Topic4", Stack);
		int[] v = Enumerable.Range(0, 8).Select(i => int.Parse(Text("m_ResultText[" + i + "]").TrimEnd('％', '／', '分'))).ToArray();
		// The final speed is the integer mean of the three stage speeds, and the rank entry is
		// that speed times the accuracy over 100.
		Assert.Equal((v[0] + v[2] + v[4]) / 3, v[6]);
		Assert.Equal(100, v[7]);
		// With stored scores of 500 and 60, a new score between them lands second.
		Assert.Equal("今までで2番目のスコアでした！", Text("m_Message[0]"));
		Assert.Equal("2", Text("m_RankText"));
		Send("{Enter}");
		Assert.Equal("Touch > Course2 > Rank", Stack);
		Assert.Equal((v[6] * v[7] / 100).ToString(), Text("m_gRank[1]/text[0]"));
		Assert.Equal("60", Text("m_gRank[2]/text[0]"));
		Boot();
		Send("T", "R");
		Assert.Equal((v[6] * v[7] / 100).ToString(), Text("m_gRank[1]/text[0]"));
	}

	[Fact]
	public void RegistrationOnTheScoreServerAndVersionNotice()
	{
		Serve("110");
		Saved(u =>
		{
			u.m_nRewardLV[5] = 1;
			Record(u, 0, 150);
		});
		Menu();
		Send("{wait 1}");
		Assert.Contains("新しいバージョン1.10があります", m_strScreen);
		Send("T", "R", "{Enter}");
		Assert.Equal("Touch > Course2 > Rank > Regist", Stack);
		Send("!click m_InputName", "Neko", "{Enter}");
		Assert.Equal("Touch > Course2 > Rank > Regist2", Stack);
		Assert.Equal("スコア登録完了", Text("m_Text[0]"));
		Assert.Equal("1位にランクインしました！", Text("m_Text[1]"));
		Assert.Contains("ネットランキングに", m_strScreen);
		Send("!OnRanking");
		Assert.Contains("url: http://scores.example/score/score.cgi?type=1&ranking=1", m_strScreen);
		Boot();
		Send("T");
		Assert.Equal("現在1位にランクインしています", Text("m_PopText2"));
	}

	[Theory]
	[InlineData(1, 150, "Neko", "すでに同じスコアで1位に", "登録されています")]
	[InlineData(1, 170, "Neko", "1位にあなたのさらに上の", "スコアが登録されています")]
	[InlineData(1000, 151, null, "残念ながらランク外でした…", "")]
	[InlineData(-1, 0, null, "時間をおいて実行してみてください", "")]
	public void RegistrationAnswers(int others, int score, string name, string line1, string line2)
	{
		// With -1 no server is set up and Others posts nothing, so registration is expected to
		// fail.
		if (others >= 0) Serve(null);
		Ranked();
		Others(others, score, name);
		Menu();
		Send("T", "R", "{Enter}", "{Enter}");
		Assert.Equal("Touch > Course2 > Rank > Regist2", Stack);
		Assert.Equal(others < 0 ? "スコア登録失敗" : "スコア登録完了", Text("m_Text[0]"));
		Assert.Equal(line1, Text("m_Text[1]"));
		// A missing second line reads as null and is compared as empty.
		Assert.Equal(line2, Text("m_Text[2]") ?? "");
	}

	[Fact]
	public void RegistrationWithoutANameFails()
	{
		Serve(null);
		Ranked();
		Menu();
		Send("T", "R", "{Enter}", "!click m_InputName", "{BS}{BS}{BS}{BS}  ", "{Enter}");
		Assert.Equal("スコア登録失敗", Text("m_Text[0]"));
		Assert.Equal("名前を入力してください", Text("m_Text[1]"));
	}

	[Theory]
	[InlineData("101", true)]
	[InlineData("100", false)]
	[InlineData("99", false)]
	[InlineData("1001", false)]
	[InlineData("new", false)]
	[InlineData("", false)]
	public void VersionNotice(string version, bool notice)
	{
		Serve(version);
		Saved(u => { });
		Menu();
		Send("{wait 1}");
		// Inserting a dot after the first character turns "101" into "1.01". Math.Min keeps the
		// empty case from throwing, giving ".".
		Assert.Equal(notice, m_strScreen.Contains("新しいバージョン" + version.Insert(Math.Min(1, version.Length), ".") + "があります"));
		Assert.Equal(notice, m_strScreen.Contains("新しいバージョン"));
	}

	[Theory]
	[InlineData(new[] { 300, 180, 100 }, 1)]
	[InlineData(new[] { 500, 500, 500, 500, 500, 500, 500, 500, 500, 500 }, -1)]
	public void SpeedScoreAndRank(int[] scores, int rank)
	{
		Saved(u =>
		{
			u.m_nRewardLV[5] = 1;
			for (int i = 0; i < scores.Length; i++) Record(u, i, scores[i]);
		});
		Menu();
		Send("T");
		Touch touch = Player.Touch;
		int[] data = { 100, 90, 200, 100, 300, 80 };
		for (int i = 0; i < 6; i++) touch.SetSpeedData(i, data[i]);
		touch.SpeedStep = 2;
		// Stages are pairs of speed and accuracy: (100,90), (200,100) and (300,80). Speeds average
		// 200 and accuracies 90, so 200 * 90 / 100 = 180.
		Assert.Equal(180, touch.GetScore());
		touch.SpeedNext();
		Send("{wait 1}");
		Assert.Equal("Touch > Course2 > Rank", Stack);
		var list = scores.ToList();
		// The new 180 is expected at index 1, below 300. With ten scores of 500 it stays out of
		// the list, which is left unchanged.
		if (rank >= 0) list.Insert(rank, 180);
		for (int i = 0; i < 10; i++)
		{
			Assert.Equal(i < list.Count ? list[i].ToString() : null, Text("m_gRank[" + i + "]/text[0]"));
		}
		Assert.Equal(rank >= 0 ? "200打鍵／分" : "500打鍵／分", Text("m_gRank[" + Math.Max(rank, 0) + "]/text[1]"));
	}
}
