/*
 * Runs the game through its typing courses from end to end. Each test boots the player on its own
 * fresh save folder (set up by Game), picks menu entries by key, and types what the page asks for
 * with Type or Shown. It then checks the page stack and the printed texts. Several tests call Boot
 * a second time on the same folder, which proves that an achievement, unlock, record or option was
 * saved rather than only shown.
 */
using System.Text.RegularExpressions;
using Xunit;

// Tutorial, beginner, intermediate and advanced courses, practice options.
public class CourseTests : Game
{
	/// <summary>
	/// The stack of a lesson's Topic page; practice pages opened from it append a name such as "
	/// &gt; Low".
	/// </summary>
	const string TOPIC = "Touch > Course > Lesson > Topic";

	[Fact]
	public void TutorialPracticePartEndsWithAnAchievement()
	{
		Menu();
		Send("F", "J");
		Assert.Equal("Touch > Course > Tuto", Stack);
		Type();
		Assert.Equal("Touch > Course", Stack);
		// m_Log holds everything printed since the last Boot, so a message shown partway through
		// typing can still be found.
		Assert.Contains("チュートリアル「練習編」を", m_Log.ToString());
		// Boot clears the log and restarts on the same save, so the 1/1 count must come from the
		// saved record.
		Boot();
		Send("A");
		Assert.Equal("1/1", Text("m_gAchieve[1]/text[2]"));
	}

	[Fact]
	public void BeginnerBasicPassesAfterThreeClearsAndUnlocksTheNextLesson()
	{
		Menu();
		Send("J", "F", "2");
		Assert.Equal("Touch > Course > Lesson", Stack);
		Send("1", "{Enter}");
		Assert.Equal(TOPIC + " > Low", Stack);
		Type();
		Assert.Equal("あと2回連続でクリアーして下さい", Text("m_Message[1]"));
		Send("{Enter}");
		Type();
		Assert.Equal("あと1回クリアーして下さい", Text("m_Message[1]"));
		// Leaves the lesson and reopens lesson 1; Pass then types three clears from its Topic
		// page.
		Send("{Esc}", "{Esc}", "2");
		Assert.Equal("Touch > Course > Lesson", Stack);
		Send("1");
		Pass();
		Assert.Contains("m_Message[1]: レッスン1合格です", m_Log.ToString());
		Assert.Equal(TOPIC, Stack);
		Send("{Esc}", "2");
		Assert.Equal("レッスン2", Text("m_Text"));
		// Restarting shows lesson 2 is still unlocked, so the pass was saved.
		Boot();
		Send("J", "F", "2");
		Assert.Equal("レッスン2", Text("m_Text"));
	}

	[Fact]
	public void BeginnerWordsShowTheTranslation()
	{
		Menu();
		Send("J", "K", "1", "{Enter}");
		Assert.Equal(TOPIC + " > Low2", Stack);
		// The shown word must be followed by two spaces and a second word in parentheses.
		Assert.Matches(@"\S+  \(\S+\)", Text("m_SubText"));
		Type();
		Assert.Equal(TOPIC + " > Low2 > Topic2", Stack);
		Assert.Equal("正確さ 100％", Text("m_ResultText[0]"));
		Assert.Equal("あと2回連続でクリアーして下さい", Text("m_Message[1]"));
	}

	[Fact]
	public void BeginnerJapaneseShowsTheWeakKey()
	{
		Menu();
		Send("J", "J", "1", "{Enter}");
		Assert.Equal(TOPIC + " > Low3", Stack);
		string first = Shown().Substring(0, 1).ToUpper();
		// The miss "xxx" goes in once before the first right key, so accuracy drops into the
		// nineties and the first key becomes the weak one.
		Type(miss: "xxx");
		Assert.Equal(TOPIC + " > Low3 > Topic2", Stack);
		Assert.Matches(@"^正確さ 9\d％$", Text("m_ResultText[0]"));
		Assert.StartsWith(first + " ", Text("m_ResultText[1]"));
		// m_strScreen keeps the rich-text tags that Text strips, so this checks that the weak key
		// is coloured. IgnoreCase matches both the hex digits and the key letter.
		Assert.Matches(new Regex("m_ResultText\\[1\\]: <color=#ff3232>" + first + " ", RegexOptions.IgnoreCase), m_strScreen);
	}

	[Fact]
	public void IntermediateEnglishClearsThenTimesOut()
	{
		Menu();
		Send("K", "J", "1", "{Enter}");
		Assert.Equal(TOPIC + " > Middle", Stack);
		Type();
		Assert.Equal(TOPIC + " > Middle > Topic2", Stack);
		Assert.Equal("ミス  0", Text("m_ResultText[5]"));
		Assert.Equal("訂正回数  0", Text("m_ResultText[6]"));
		Assert.Contains(Text("m_Message[1]"), new[] { "あと2回連続でクリアして下さい", "もう2回ステップをクリアしましょう" });
		Send("{Enter}");
		Send(Shown().Substring(0, 3), "{wait 90}");
		Assert.Equal(TOPIC + " > Middle > Topic2", Stack);
		Assert.Contains(Text("m_Message[0]"), new[] { "時間切れです", "制限時間をオーバーしました" });
		Assert.Equal("最初に戻ります", Text("m_Message[1]"));
	}

	[Fact]
	public void ATouchOnTheOnScreenKeyTypesTheCurrentCharacter()
	{
		Menu();
		Send("K", "J", "1", "{Enter}");
		string keys = "1234567890-^\\QWERTYUIOP@[ASDFGHJKL;:]ZXCVBNM,./_ ";
		char c = Shown()[0];
		// Clicks a key other than the current character: Q, or W when the character is q. Only the
		// cursor "_" may show afterwards. For 'a', the first click is Key13 (Q) and the second is
		// Key25 (A).
		Send("!click Key" + keys.IndexOf(c == 'q' ? 'W' : 'Q'));
		Assert.Equal("_", Text("m_Input[0]"));
		Send("!click Key" + keys.IndexOf(char.ToUpper(c)));
		Assert.Equal(c + "_", Text("m_Input[0]"));
	}

	[Fact]
	public void IntermediateJapaneseRecordsTheBestSpeed()
	{
		Saved(u => u.m_nConfig[4][0] = 1);
		Menu();
		Send("K", "F", "1", "{Enter}");
		Assert.Equal(TOPIC + " > Middle2", Stack);
		Assert.False(string.IsNullOrEmpty(Text("m_Genre")));
		Type();
		Assert.Equal(TOPIC + " > Middle2 > Topic2", Stack);
		// Kept so that after the reboot, the lesson list must start with the same best speed.
		string speed = Regex.Match(Text("m_ResultText[4]"), @"^打鍵数 (\d+)／分$").Groups[1].Value;
		Assert.NotEqual("", speed);
		Assert.Equal("ミス  0", Text("m_ResultText[5]"));
		Boot();
		Send("K", "F", "R");
		Assert.StartsWith(speed + "打鍵数／分", Text("m_gLesson[0]/text").Trim());
		Send("{Esc}");
		Assert.Equal("中級コース", Text("m_TitleText[0]"));
		Assert.Equal("レッスン (1)", Text("m_gLesson[0]/btn_text"));
	}

	[Fact]
	public void AdvancedPassageResultAndRecord()
	{
		Menu();
		Send("L", "J", "1");
		Assert.Equal("Touch > Course > HighMenu > High", Stack);
		Assert.Equal("兎の穴をまっさかさま", Text("m_Title"));
		Type();
		Assert.Equal("Touch > Course > HighMenu > High > Topic3", Stack);
		string speed = Regex.Match(Text("m_ResultText[0]"), @"^(\d+)文字／分$").Groups[1].Value;
		Assert.NotEqual("", speed);
		Assert.Equal("正確さ 100％", Text("m_ResultText[2]"));
		Assert.EndsWith("正確さが完璧です", Text("m_Message[1]"));
		Boot();
		Send("L", "J", "A");
		Assert.StartsWith(speed + "文字／分", Text("m_RecordText[0]").Trim());
		// Opens the options and toggles m_Check[4] before starting the second passage.
		Send("{Esc}", "{Esc}", "F", "1", "!OnCustom", "!toggle m_Check[4]", "{Esc}");
		Assert.Equal("Touch > Course > HighMenu > High2", Stack);
		Type();
		Assert.Equal("Touch > Course > HighMenu > High2 > Topic3", Stack);
		Assert.Equal("正確さ 100％", Text("m_ResultText[2]"));
	}

	[Fact]
	public void PracticeOptionsShowTheInputPartAndStopTheClock()
	{
		Menu();
		Send("K", "F", "1", "{Enter}");
		Assert.Null(Text("m_InputPart"));
		Send("!OnCustom", "!toggle m_Check[4]", "{Esc}");
		Assert.Equal(TOPIC + " > Middle2", Stack);
		Send(Shown());
		float left = float.Parse(Regex.Match(Text("m_Time"), @"[\d.]+").Value);
		// Waits 20 with the options open; the remaining time may drop by at most 3, so the clock
		// stops while they are open.
		Send("!OnCustom", "{wait 20}", "{Esc}");
		Assert.Equal(TOPIC + " > Middle2", Stack);
		Assert.InRange(float.Parse(Regex.Match(Text("m_Time"), @"[\d.]+").Value), left - 3, left);
		Boot();
		Send("K", "F", "1", "{Enter}");
		// The reboot keeps the toggled option, so the input part is now shown from the start.
		Assert.NotNull(Text("m_InputPart"));
	}

	[Fact]
	public void LessonLocks()
	{
		Menu();
		Send("K", "J", "2");
		Assert.Equal("Touch > Course > Lesson", Stack);
		// Beginner lesson 3 opens its Topic page, while lesson 4 stays on the lesson list.
		Send("{Esc}", "{Esc}", "J", "J", "3");
		Assert.Equal(TOPIC, Stack);
		Send("{Esc}", "4");
		Assert.Equal("Touch > Course > Lesson", Stack);
	}

	[Fact]
	public void MissesCorrectionsAccuracyAndSpeed()
	{
		Menu();
		Send("J", "F", "1", "{Enter}");
		Send(Shown());
		Send(Shown());
		Send("x");
		Assert.Equal("残り 48文字   ミス 1回", Text("m_GageText2[0]"));
		Assert.Equal("66％", Text("m_GageText2[1]"));
		Send("{Esc}", "{Esc}", "{Esc}", "{Esc}", "K", "J", "1", "{Enter}");
		string line = Text("m_Text");
		// Types x, Backspace, the right first character, '#' in place of the second, then the
		// rest. The expected result is one miss, one correction and 115 to 125 characters a
		// minute.
		Send("x{BS}" + line.Substring(0, 1) + "#" + line.Substring(2));
		Assert.Equal(TOPIC + " > Middle > Topic2", Stack);
		Assert.Equal("ミス  1", Text("m_ResultText[5]"));
		Assert.Equal("訂正回数  1", Text("m_ResultText[6]"));
		Assert.Matches("^1(1[5-9]|2[0-5])文字／分$", Text("m_ResultText[4]"));
	}
}
