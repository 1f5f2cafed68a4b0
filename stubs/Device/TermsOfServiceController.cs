// Stand-in for the native terms-of-service, birthday and purchase-age dialogs TermsOfServiceController (not the device).
// Each dialog prints "[dialog <id>] <text> (buttons: ...)" and waits for the host's typed "click <button>".
// - Terms of service: the acceptance is kept in PlayerPrefs with the TOS version it was given for. CheckTermsOfService answers
//   true at once only when the current version was accepted before; otherwise it asks (Accept / Decline). CheckTOSUpdate reads
//   the version file: a different version becomes the current one, so the next CheckTermsOfService asks again.
// - Birthday: there is no date entry. InputBirthdayDialog answers true at once when a birthday is stored (SaveBirthday, e.g. from
//   a transfer); otherwise it asks (OK / Decline): OK goes on WITHOUT a birthday, Decline answers false.
// - CheckPurchase: no stored birthday -> false; otherwise it asks (Accept / Decline), showing the age.
// - Init(url) keeps the TOS url and deletes the stored acceptance and birthday (the debug menu uses it for that), as ClearData does.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class TermsOfServiceController : MonoBehaviour
{
	public enum DlgType { ConfirmURL, ConfirmTOS, InputBirthday, ConfirmPurchase, ShowTOS, InputBirthdayEx, ConfirmBirthday, ErrorConfirm, ConfirmPurchaseEx }

	const string AcceptedKey = "TermsOfService.accepted", VersionKey = "TermsOfService.version", BirthdayKey = "TermsOfService.birthday";
	string url = "legal_a/TOS/TOS.html";
	string[] buttons;
	Action<string> answer;

	string version { get { return PlayerPrefs.GetString(VersionKey, "1"); } }

	public static bool IsiPhone() { return false; }
	public void Init(string url) { this.url = url; ClearData(); }
	public void SetErrorHtmlPath(string path) {}
	public void SetFrameSizePercent(DlgType type, int x, int y, int width, int height) {}

	public void CheckTermsOfService(Action<bool> callback)
	{
		if (PlayerPrefs.GetString(AcceptedKey, "") == version) {
			callback(true);
			return;
		}
		Ask("TOS", "Terms of service, version " + version + ": " + url, b => {
			if (b == "Accept") {
				PlayerPrefs.SetString(AcceptedKey, version);
				PlayerPrefs.Save();
			}
			callback(b == "Accept");
		}, "Accept", "Decline");
	}

	public void ShowTOSDialog() { Ask("TOS", "Terms of service: " + url, null, "Close"); }

	public void CheckTOSUpdate(string versionUrl) { StartCoroutine(ReadVersion(versionUrl)); }

	IEnumerator ReadVersion(string versionUrl)
	{
		var www = new WWW(versionUrl);
		while (!www.isDone) yield return null;
		string v = string.IsNullOrEmpty(www.error) && www.text != null ? www.text.Trim() : "";
		if (v != "" && v != version) {
			PlayerPrefs.SetString(VersionKey, v);
			PlayerPrefs.Save();
		}
	}

	public void InputBirthdayDialog(Action<bool> callback)
	{
		if (GetBirthday() != null) {
			callback(true);
			return;
		}
		Ask("Birthday", "Enter your date of birth (no date entry here: OK goes on without one)", b => callback(b == "OK"), "OK", "Decline");
	}

	public void CheckPurchase(Action<bool> callback)
	{
		DateTime birthday;
		if (!DateTime.TryParseExact(GetBirthday(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday)) {
			HostLoop.Print("[dialog Purchase] No birthday stored: purchase refused");
			callback(false);
			return;
		}
		int age = DateTime.Today.Year - birthday.Year;
		if (birthday.AddYears(age) > DateTime.Today) age--;
		Ask("Purchase", "Confirm the purchase (age " + age + ")", b => callback(b == "Accept"), "Accept", "Decline");
	}

	public string GetBirthday()
	{
		string birthday = PlayerPrefs.GetString(BirthdayKey, "");
		return birthday == "" ? null : birthday;
	}

	public void SaveBirthday(string birthday)
	{
		PlayerPrefs.SetString(BirthdayKey, birthday);
		PlayerPrefs.Save();
	}

	public void ClearData()
	{
		PlayerPrefs.DeleteKey(AcceptedKey);
		PlayerPrefs.DeleteKey(BirthdayKey);
		PlayerPrefs.Save();
	}

	void Ask(string id, string text, Action<string> onAnswer, params string[] labels)
	{
		HostLoop.Print("[dialog " + id + "] " + text + " (buttons: " + string.Join(", ", labels) + ")");
		buttons = labels;
		answer = onAnswer;
	}

	void Update()
	{
		if (buttons == null) return;
		foreach (string b in buttons) {
			if (HostLoop.TakeClick(b)) {
				var onAnswer = answer;
				buttons = null;
				answer = null;
				if (onAnswer != null) onAnswer(b);
				return;
			}
		}
	}
}
