/*
 * Passes each call unchanged to UnityEngine.PlayerPrefs, so other code reaches stored settings
 * through a component. A missing key gives PlayerPrefs' own default (an empty string, 0 or 0f)
 * unless the caller passes a default.
 */
using UnityEngine;

// 設定値の保存 (UnityEngine.PlayerPrefs)
public class PlayerPrefsService : MonoBehaviour
{
	public bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	public string GetString(string key) { return PlayerPrefs.GetString(key); }
	public void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
	public int GetInt(string key) { return PlayerPrefs.GetInt(key); }
	/// <summary>
	/// Returns defaultValue only when the key is absent.
	/// </summary>
	public int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
	public void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	public float GetFloat(string key) { return PlayerPrefs.GetFloat(key); }
	public void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
	public void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
	public void DeleteAll() { PlayerPrefs.DeleteAll(); }
	// ディスクに書き出す
	public void SaveData() { PlayerPrefs.Save(); }
}
