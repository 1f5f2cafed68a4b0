/*
 * Holds the display language, loaded from a saved preference or else the device language, and maps
 * it to a two-letter ISO 639-1 code.
 */
using UnityEngine;

// ゲームの表示言語
public class GameLanguage
{
	public enum Language { Japanese, English }

	public Language language = Language.Japanese;

	// 保存された設定、なければ端末の言語
	public void Load()
	{
		// -1 marks that no value was saved; any non-negative saved int is cast to Language as is.
		int saved = PlayerPrefs.GetInt("GameLanguage", -1);
		if (saved >= 0)
			language = (Language)saved;
		else
			language = (Application.systemLanguage == SystemLanguage.Japanese) ? Language.Japanese : Language.English;
	}

	public string GetISO639alpha2Code()
	{
		return GetISO639alpha2Code(language);
	}

	public static string GetISO639alpha2Code(Language lang)
	{
		// Every value other than Japanese maps to en.
		return (lang == Language.Japanese) ? "ja" : "en";
	}
}
