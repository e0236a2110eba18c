// Stand-in for the sound device SoundPlayer: no audio; it records the music started and stopped and the effects
// played ("bgm:<name>", "bgm:stop", "se:<name>") in Record for the host.
using System.Collections.Generic;
using UnityEngine;

public class SoundPlayer
{
	public static SoundPlayer instance = new SoundPlayer();
	public static List<string> Record = new List<string>();

	private string m_strBgm;	// the loaded track PlayBGM starts

	static SoundPlayer()
	{
		Engine.Resetting += Record.Clear;
	}

	// play false only loads the effect
	public void PlaySE(string name, bool play)
	{
		if (play)
		{
			Record.Add("se:" + name);
		}
	}

	public void LoadBGM(string name, float volume)
	{
		m_strBgm = name;
	}

	public void PlayBGM()
	{
		Record.Add("bgm:" + m_strBgm);
	}

	public void StopBGM()
	{
		Record.Add("bgm:stop");
	}
}
