/*
 * Small helpers: a printable-character test covering ASCII and half-width katakana, a logging-only
 * assertion, and a %d formatter.
 */
using System.Text.RegularExpressions;
using UnityEngine;

//	C 言語風の補助関数
public static class C
{
	//	表示できる文字か（英数字、記号、スペース、半角カナ）
	public static bool IsPrint(char c)
	{
		return (c >= 0x20 && c <= 0x7E) || (c >= 0xFF61 && c <= 0xFF9F);
	}

	public static void ASSERT(bool b)
	{
		if (!b) Debug.Log("ASSERT failed: " + System.Environment.StackTrace);
	}

	//	%d と幅指定（%4d, %2d）
	public static string sprintf(string format, params object[] args)
	{
		int n = 0;
		// Arguments fill the %d codes in order, so "%4d" with 12 gives "  12".
		return Regex.Replace(format, "%(\\d*)d", m => args[n++].ToString().PadLeft(m.Groups[1].Length > 0 ? int.Parse(m.Groups[1].Value) : 0));
	}
}
