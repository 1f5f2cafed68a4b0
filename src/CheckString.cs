/*
 * Helpers that validate text entered on screen and convert it to and from UTF-8 Base64. Each check
 * returns a bool, and decoding returns null when the input is not Base64.
 */
using System;
using System.Text;

// 画面から受け取った文字列のチェックと変換
public static class CheckString
{
	public static string DecodeBase64(string base64)
	{
		try {
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
		} catch (FormatException) {
			return null;	// base64 でない
		}
	}

	public static string EncodeBase64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	// null、空、空白のみ (全角スペースも空白)
	public static bool IsNullOrWhiteSpace(string text)
	{
		return string.IsNullOrWhiteSpace(text);
	}

	// 不正および未対応文字 (制御文字、絵文字などのサロゲート) を含むか
	public static bool IsInvalidString(string text)
	{
		foreach (char c in text)
		{
			// Surrogates are rejected one char at a time, so any character outside the Basic
			// Multilingual Plane, emoji included, fails.
			if (char.IsControl(c) || char.IsSurrogate(c))
				return true;
		}
		return false;
	}

	public static bool IsDigitString(string text)
	{
		if (string.IsNullOrEmpty(text))
			return false;
		foreach (char c in text)
		{
			// Only ASCII digits pass; full-width digits are rejected, unlike with char.IsDigit.
			if (c < '0' || c > '9')
				return false;
		}
		return true;
	}

	// お手軽引継ぎID: 半角英数字
	public static bool IsKantanIDString(string text)
	{
		foreach (char c in text)
		{
			// An empty string passes here, unlike IsDigitString.
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')))
				return false;
		}
		return true;
	}
}
