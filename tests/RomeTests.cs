/*
 * Checks how typed keys are matched against a kana reading on the intermediate lesson page. Each
 * case replaces the page's reading with InitString, types keys that may include backspaces, and
 * expects the result page with a given miss count. The kana flag turns romaji mode off, so the
 * keys are read as kana key presses.
 */
using Xunit;

// Romaji and kana input rules of TypeRome/TypePart, on the intermediate Japanese page.
public class RomeTests : Game
{
	[Theory]
	[InlineData("しんぶん", "shinbunn", 0)]
	[InlineData("しんぶん", "sinnbunn", 0)]
	[InlineData("つくえ", "tukue", 0)]
	[InlineData("つくえ", "tsukue", 0)]
	[InlineData("きって", "kitte", 0)]
	[InlineData("ほんや", "honnya", 0)]
	[InlineData("かんい", "kanni", 0)]
	[InlineData("かんい", "kaxni", 0)]
	[InlineData("かんい", "kanii", 1)]
	[InlineData("あいうえんか", "aiuenka", 0)]
	[InlineData("あいうえんか", "aiuenk{BS}{BS}xnka", 0)]
	[InlineData("ちゃいろ", "tyairo", 0)]
	[InlineData("ねこ", ",b", 0, true)]
	[InlineData("がっこう", "t@Zb4", 0, true)]
	[InlineData("ねこ", "nb", 1, true)]
	public void TypedReadings(string reading, string keys, int misses, bool kana = false)
	{
		Saved(u => u.m_bRomeMode = !kana);
		Menu();
		Send("K", "F", "1", "{Enter}");
		Assert.Equal("Touch > Course > Lesson > Topic > Middle2", Stack);
		// The reading is swapped in after the page opens, so the typed keys are checked against it
		// rather than the lesson's own word.
		Player.Touch.GetTypeRome().InitString(reading);
		Send(keys);
		Assert.Equal("Touch > Course > Lesson > Topic > Middle2 > Topic2", Stack);
		Assert.Equal("ミス  " + misses, Text("m_ResultText[5]"));
	}
}
