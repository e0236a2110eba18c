/*
 * Drives the game through its menus with scripted input and checks the page stack, on-screen
 * texts, the log and the saved user after restarts. Each test first seeds the save with Saved when
 * it needs one, then opens the menu and sends keys, clicks and waits. It asserts on Stack, Text or
 * the printed screen. Tests that call Boot mid-way check that the state survives a fresh start.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Cat touch, settings, shortcut menu, romaji table, achievements, help.
public class MenuTests : Game
{
	[Fact]
	public void CatTouchCountsTouchesAndReachesAnAchievement()
	{
		// Reward level entry 5 is set ahead of time; without it the test does not start from a
		// save that has any rewards.
		Saved(u => u.m_nRewardLV[5] = 1);
		Menu();
		Send("!OnClick m_Cat[2]");
		Assert.Equal("Touch > Popup", Stack);
		Send("!OnSwitch");
		Assert.Equal("ストップ", Text("m_ButtonText"));
		string seen = "";
		// The loop stops at 20 touches or after 200 rounds, so a cat that never becomes touchable
		// fails the assertion below instead of hanging.
		for (int i = 0; i < 200 && Text("m_TouchText") != "20"; i++)
		{
			// a cat shown on the last print too is past its entrance and can be touched
			string shown = string.Concat(Regex.Matches(m_strScreen, @"m_Alpha\[\d\]: \[(\w)\]").Select(m => m.Groups[1].Value));
			// FirstOrDefault gives '\0' when no letter appears in both prints, and then the step
			// just waits a second.
			char key = shown.FirstOrDefault(c => seen.IndexOf(c) >= 0);
			seen = shown;
			// The letter is read from the screen and sent lower-cased as a key press.
			Send(key == 0 ? "{wait 1}" : char.ToLower(key).ToString());
		}
		Assert.Equal("20", Text("m_TouchText"));
		Assert.Contains("タッチ数20に達する", m_Log.ToString());
		Send("{Esc}");
		Assert.Equal("Touch", Stack);
		// After a restart, the best touch count of 20 is expected in the startup analytics line.
		Boot();
		Assert.Contains("ねこタッチ=20,", m_strScreen);
	}

	[Fact]
	public void SettingsAndMenuTogglesAreKept()
	{
		Saved(u => u.m_nRewardLV[4] = 1);
		Menu();
		// Three settings are switched off and the BGM choice moves to entry 1, which the screen
		// reports as bgm02.
		Send("S", "!toggle m_RomeToggle[1]", "!toggle m_AnimeToggle[1]", "!toggle m_BgmToggle[1]");
		Assert.Contains("bgm:bgm02", m_strScreen);
		Send("!OnClick 3", "{Esc}");
		Assert.Equal("Touch", Stack);
		Send("!toggle m_Toggle[1]", "!toggle m_Sound[0]");
		Assert.Contains("bgm:stop", m_strScreen);
		// After a restart no BGM may start, because sound was turned off just before. The saved
		// user must keep every toggle and choice made above.
		Boot();
		Assert.DoesNotContain("bgm:bgm", m_strScreen);
		User user = Player.Touch.GetUser();
		Assert.False(user.m_bRomeMode);
		Assert.False(user.m_bAnimation);
		Assert.Equal(1, user.m_nBgm);
		Assert.Equal(3, user.m_nBkgnd);
		Assert.Equal(1, user.m_nCat);
	}

	[Fact]
	public void ShortcutMenuOpensACourseAndResumesTheLastLesson()
	{
		Menu();
		Send("{RightClick}");
		Assert.Equal("Touch > Shortcut", Stack);
		Send("L");
		Assert.Equal("Touch > Course > Lesson", Stack);
		Assert.Equal("英単語練習", Text("m_TitleText[1]"));
		Send("1", "{Enter}");
		Type();
		Assert.Equal("Touch > Course > Lesson > Topic > Middle > Topic2", Stack);
		// After Boot, Shift+Enter followed by F is expected to reopen the last lesson's topic
		// page, with its title and speed text.
		Boot();
		Send("{Shift+Enter}", "F");
		Assert.Equal("Touch > Course > Lesson > Topic", Stack);
		Assert.Equal("レッスン1", Text("m_Text"));
		Assert.Equal("英単語練習   50字／分", Text("m_Text2"));
	}

	[Fact]
	public void ANoticeSetWhileTheLastOneFadesOutStaysItsTime()
	{
		Menu();
		Send("J", "F", "1", "{Enter}");
		Assert.Contains("notice m_Panel2/m_Text2[0]: 設定変更ボタンで", m_strScreen);
		// the Middle2 notice comes in the last second of the Low one, while it fades out
		Send("{RightClick}", "K", "1", "{wait 1}", "{Enter}", "{wait 2}");
		Assert.Equal("Touch > Course > Lesson > Topic > Middle2", Stack);
		// The new notice text must still be on screen after the old one has gone.
		Assert.Contains("notice m_Panel2/m_Text2[0]: 設定変更ボタンで<color=#ff3232>漢字の読み", m_strScreen);
	}

	[Fact]
	public void RomajiTableSpellingIsUsedAndCanBeReset()
	{
		Menu();
		Send("S", "R");
		Assert.Equal("Touch > Setting > Rome", Stack);
		// Clicking the fifth romaji cell switches the spelling for し from shi to si.
		Send("!OnClick Rome(Clone)#4");
		Assert.Contains("text: し\nRome/Rome(Clone)/text2: si\n", m_strScreen);
		Boot();
		Send("J", "J", "1", "{Enter}");
		Type();
		Assert.Equal("Touch > Course > Lesson > Topic > Low3 > Topic2", Stack);
		Assert.Contains("m_Text: すし\nm_InputPart: susi\n", m_Log.ToString());
		// Four Escapes go back to the main menu. Then S and R reopen the romaji table, and R with
		// Enter resets it to shi.
		Send("{Esc}", "{Esc}", "{Esc}", "{Esc}", "S", "R", "R", "{Enter}");
		Assert.Equal("Touch > Setting > Rome", Stack);
		Assert.Contains("text: し\nRome/Rome(Clone)/text2: shi\n", m_strScreen);
	}

	[Fact]
	public void TenLessonPassesUnlockTheSpeedTest()
	{
		Menu();
		Send("T");
		Assert.Equal("をクリアするまで開放されません", Text("m_PopText2"));
		Send("{Esc}", "K", "J", "1");
		// Ten passes of the same lesson are expected to log the "10 times" achievement and then
		// show the unlock notice after a five-second wait.
		for (int i = 0; i < 10; i++) Pass();
		Assert.Contains("notice m_Panel/m_Text[1]: 10回に達する", m_Log.ToString());
		Send("{wait 5}");
		Assert.Contains("notice m_Panel/m_Text[0]: スピードテスト＆ねこタッチ開放！", m_strScreen);
		Send("{wait 5}", "{Esc}", "{Esc}", "{Esc}", "A");
		Assert.Equal("10/10", Text("m_gAchieve[3]/text[2]"));
		Send("{Esc}", "T");
		Assert.Equal("世界最速を目指しましょう！", Text("m_PopText"));
	}

	[Fact]
	public void HelpLinksTheHomePageAndExplainsRomaji()
	{
		Menu();
		Send("!OnHelp");
		Assert.Equal("Touch > Popup2", Stack);
		Send("!OnHomePage");
		Assert.Contains("url: http://www.product-home.example", m_strScreen);
		Send("{Esc}", "J", "J", "1", "!OnRome");
		Assert.Equal("Touch > Course > Lesson > Topic > Popup4", Stack);
		Send("{Enter}", "{Enter}");
		Assert.Equal("閉じる (Enter)", Text("m_RomeText"));
		Send("{Enter}");
		Assert.Equal("Touch > Course > Lesson > Topic", Stack);
	}

	/// <summary>
	/// Each kind is tried one below its threshold and at it, so the achievement count moves from
	/// 0/30 to 1/30. For example, cat 19 gives 0 and cat 20 gives 1.
	/// </summary>
	[Theory]
	[InlineData("cat", 19, 0)]
	[InlineData("cat", 20, 1)]
	[InlineData("clear", 9, 0)]
	[InlineData("clear", 10, 1)]
	[InlineData("play", 29, 0)]
	[InlineData("play", 30, 1)]
	[InlineData("best", 199, 0)]
	[InlineData("best", 200, 1)]
	[InlineData("speed", 99, 0)]
	[InlineData("speed", 100, 1)]
	[InlineData("high", 4, 0)]
	[InlineData("high", 5, 1)]
	public void AchievementThresholds(string kind, int value, int reached)
	{
		Saved(u =>
		{
			switch (kind)
			{
			case "cat": u.m_nBestCatTouch = value; break;
			case "clear": u.m_LessonData[1][0].nClear = value; break;
			case "play": u.m_nPlayNum[3] = value; break;
			case "best": u.m_LessonData[3][2].nData = value; break;
			case "speed": u.m_SpeedData[0].nScore = value; break;
			// Marks the diagonal entries [0][0] through [value-1][value-1] as cleared, so 5 yields
			// five cleared entries.
			case "high": for (int i = 0; i < value; i++) u.m_HighData[i][i].nClear = 1; break;
			}
		});
		Menu();
		Send("A");
		Assert.Equal(reached + "/30", Text("m_Text"));
	}
}
