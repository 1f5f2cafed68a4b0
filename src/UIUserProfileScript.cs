/*
 * Fills a profile panel from plain values. The public setters format the values and pass them to
 * two null-checked helpers, so a panel with some inspector fields unassigned still works.
 */
using UnityEngine;

/// <summary>
/// ユーザのプロフィール (アバター, 名前, 称号, レベル, 車, チーム) のパネル.
/// </summary>
public class UIUserProfileScript : MonoBehaviour
{
	[SerializeField] private UITexture textureAvatar;
	[SerializeField] private UILabel labelUserName;
	[SerializeField] private UILabel labelAchievement;
	[SerializeField] private UILabel labelLevel;
	[SerializeField] private UILabel labelCar;
	[SerializeField] private UILabel labelRP;
	[SerializeField] private GameObject objectTeam;
	[SerializeField] private UILabel labelTeamName;
	[SerializeField] private UITexture textureEmblemMain;
	[SerializeField] private UITexture textureEmblemBg;

	/// <summary>
	/// Hides or shows the whole panel, including the team section.
	/// </summary>
	public bool display
	{
		set { gameObject.SetActive(value); }
	}

	/// <summary>
	/// Affects only the team sub-object, and does nothing if none is assigned.
	/// </summary>
	public bool displayTeam
	{
		set {
			if (objectTeam != null) {
				objectTeam.SetActive(value);
			}
		}
	}

	public void SetUserProfile(Texture2D avatar, string name, string achievement, int level, int ranking_class)
	{
		setTexture(textureAvatar, avatar);
		setLabel(labelUserName, name);
		setLabel(labelAchievement, achievement);
		// Shown as "Lv." followed by the number: level 12 gives "Lv.12".
		setLabel(labelLevel, "Lv." + level);
	}

	public void SetCarProfile(string carName, int rarity, int rp)
	{
		setLabel(labelCar, carName);
		setLabel(labelRP, rp.ToString());
	}

	public void SetTeamProfile(string teamName, Texture2D emblemMain, Texture2D emblemBg, RaceUIScript.TeamRole role, RaceUIScript.TeamRank rank)
	{
		setLabel(labelTeamName, teamName);
		setTexture(textureEmblemMain, emblemMain);
		setTexture(textureEmblemBg, emblemBg);
	}

	private static void setLabel(UILabel label, string text)
	{
		if (label != null) {
			label.text = text;
		}
	}

	private static void setTexture(UITexture texture, Texture2D tex)
	{
		// A null image keeps the previous texture, so reusing the panel for a user with no avatar
		// leaves the old picture in place.
		if (texture != null && tex != null) {
			texture.mainTexture = tex;
		}
	}
}
