/*
 * Checks startup, the first-launch setup, launch counting, full screen and the save file. Saved
 * seeds a user before Boot. The later assertions read the analytics line, the page stack and the
 * user loaded after a restart.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// Start, first launch, the save file, full screen.
public class StartTests : Game
{
	[Fact]
	public void StartShowsTheMainMenuWithTipsMusicAndAnalytics()
	{
		Saved(u => u.m_nRun = 4);
		Boot();
		Assert.Equal("Touch", Stack);
		Assert.False(string.IsNullOrEmpty(Text("m_Text[0]")));
		Assert.False(string.IsNullOrEmpty(Text("m_Text2[0]")));
		Assert.Contains("bgm:bgm00", m_strScreen);
		// Four stored runs become 5 in the analytics line, so starting the game is expected to
		// count itself.
		Assert.Contains("analytics: 猫タイピング: 起動=5,", m_strScreen);
	}

	[Fact]
	public void FirstLaunchSetupWithAdvancedDefaults()
	{
		Boot();
		Assert.Equal("Touch > First", Stack);
		Send("{Enter}", "!toggle m_Toggle[1]", "{Enter}");
		Assert.Equal("Touch > First3", Stack);
		Send("{Enter}");
		Assert.Equal("Touch", Stack);
		Assert.Contains("bgm:bgm00", m_Log.ToString());
		Boot();
		Assert.Equal("Touch", Stack);
		User user = Player.Touch.GetUser();
		Assert.Equal(1, user.m_nConfig[0][0]);
		Assert.Equal(1, user.m_nConfig[7][0]);
		Assert.False(user.m_bSimpleItem);
	}

	[Fact]
	public void ASecondStartSeesTheFirstOnesResults()
	{
		Menu();
		Send("F", "F");
		// Enter is pressed up to ten times until the course page shows, so the number of tutorial
		// steps need not be fixed.
		for (int i = 0; i < 10 && Stack != "Touch > Course"; i++) Send("{Enter}");
		Assert.Equal("Touch > Course", Stack);
		byte[] file = File.ReadAllBytes(Path.Combine(m_strDir, "user"));
		// The save bytes must not contain the field name as plain text.
		Assert.DoesNotContain("m_bTuto", Encoding.UTF8.GetString(file));
		Boot();
		Assert.Equal("Touch", Stack);
		Assert.Contains("起動=2, アチーブメント=1, チュートリアル=1,", m_strScreen);
	}

	[Fact]
	public void WhatNothingSavesAtOnceIsSavedWhenTheGameQuits()
	{
		Menu();
		Send("!toggle m_Toggle[1]");
		Boot();
		Boot();
		// Menu plus two Boots give three launches. The toggle made without a save must still be
		// stored by the time the game quits.
		Assert.Contains("起動=3,", m_strScreen);
		Assert.Equal(1, Player.Touch.GetUser().m_nCat);
	}

	[Fact]
	public void F11TogglesFullScreenOnAnyPage()
	{
		Menu();
		Send("{F11}");
		Assert.True(Screen.fullScreen);
		Send("J", "{F11}");
		Assert.False(Screen.fullScreen);
		// Leaving full screen is expected to report a resolution height of 768.
		Assert.Equal(768, Screen.currentResolution.height);
	}

	[Fact]
	public void SaveFileRoundTripsThroughCryptAndLitJson()
	{
		User user = new User();
		user.m_strNetName = "ねこ太郎";
		user.m_nConfig[8][1] = 1;
		user.m_LessonData[4][13].nData = 234;
		user.m_LessonData[4][13].time = new DateTime(2021, 3, 4, 5, 6, 7);
		user.m_SpeedData[9].nScore = 77;
		user.m_nRomeID[199] = 2;
		user.m_bAchieve[34] = true;
		user.m_bRomeMode = false;
		Assert.True(FileController.Save(m_strDir, user));
		Assert.True(FileController.IsUserFile(m_strDir));
		string raw = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(m_strDir, "user")));
		Assert.DoesNotContain("m_strNetName", raw);
		User back = FileController.Load<User>(m_strDir);
		Assert.Equal("ねこ太郎", back.m_strNetName);
		Assert.Equal(1, back.m_nConfig[8][1]);
		Assert.Equal(234, back.m_LessonData[4][13].nData);
		Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), back.m_LessonData[4][13].time);
		Assert.Equal(77, back.m_SpeedData[9].nScore);
		Assert.Equal(2, back.m_nRomeID[199]);
		Assert.True(back.m_bAchieve[34]);
		Assert.False(back.m_bRomeMode);
		// m_bBgm is never set above, yet it must read true after the load.
		Assert.True(back.m_bBgm);
	}

	[Fact]
	public void AnUnwritableSaveFolderIsNoticed()
	{
		// A folder in place of the save file makes writing fail, and the message must name the
		// save directory.
		Directory.CreateDirectory(Path.Combine(m_strDir, "user"));
		Boot();
		Assert.Contains("データを保存できません", m_strScreen);
		Assert.Contains(m_strDir, m_strScreen);
	}
}
