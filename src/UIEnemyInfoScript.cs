/*
 * Fills and toggles the rival's profile panel: avatar, name, car, battle points, team and a
 * blinking nitro indicator. Awake caches the panel's labels by child name and hides both the panel
 * and the nitro indicator. The display property then shows or hides them together. Title prefixes
 * come from the shared text list by key.
 */
using UnityEngine;

/// <summary>
/// 対戦者のプロフィール表示
/// </summary>
public class UIEnemyInfoScript : MonoBehaviour
{
	/// <summary>
	/// Keys into the shared text list; the text found is put in front of the value.
	/// </summary>
	private const string textIdBattlePointTitle = "100002001";
	private const string textIdTeamTitle		= "100002002";
	
	[SerializeField] private GameObject objectPanel;
	[SerializeField] private GameObject objectNitroInfo;
	private UITexture textureAvatar;
	private UILabel labelUserName;
	private UILabel labelCarName;
	private UILabel labelRP;
	private UILabel labelTeamName;
	private UIEnemyNitroInfoEffectScript nitroEffect;

	public bool display
	{
		// Uses activeInHierarchy, so this reads false while any parent is inactive.
		get {
			if(objectPanel != null)	{ return objectPanel.activeInHierarchy;	}
			else					{ return false;	}
		}
		set
		{
			if(objectPanel != null)		{ objectPanel.SetActive(value); }
			if(objectNitroInfo != null)	{ objectNitroInfo.SetActive(value); }
		}
	}
	
	public void SetAvatarTexture(Texture2D texture)
	{
		// A null texture is ignored and the previous avatar stays.
		if(texture != null)
		{
			textureAvatar.mainTexture = texture;
		}
	}
	public string userName
	{
		get { return getLabelText(labelUserName); }
		set { setLabelText(labelUserName, value); }
	}
	public int RP{
		// The looked-up title is joined directly to the number, with no separator added here.
		set {
			string text = GARRIREXRacing.service.textList.GetText(textIdBattlePointTitle);
			setLabelText(labelRP, text + value.ToString());
		}
	}
	public string teamName
	{
		set { 
			string teamText = GARRIREXRacing.service.textList.GetText(textIdTeamTitle);
			setLabelText(labelTeamName, teamText + value);
			// An empty or null team name hides the label, although its text is still set to the
			// bare title.
			labelTeamName.gameObject.SetActive( !string.IsNullOrEmpty(value) );
		}
	}
	public void SetCarName(string carName, string makerName)
	{
		// The maker name comes first, followed by one space.
		var name = makerName + " " + carName;
		labelCarName.text = name;
	}

	public bool useNitro
	{
		set {
			nitroEffect.display = value;
		}
	}

	/// <summary>
	/// A null label is skipped; getLabelText returns an empty string for one.
	/// </summary>
	private static void setLabelText(UILabel label, string text)
	{
		if(label != null)
		{
			label.text =  text;
		}
	}
	private static string getLabelText(UILabel label)
	{
		if(label != null)
		{
			return label.text;
		}
		else
		{
			return string.Empty;
		}
	}
	//================================================================
	void Awake()
	{
		Transform trans = objectPanel.transform;
		textureAvatar = trans.Find("Avatar").GetComponent<UITexture>();
		labelUserName = trans.Find("UserName").GetComponent<UILabel>();
		labelCarName = trans.Find("CarName").GetComponent<UILabel>();
		labelRP = trans.Find("RP").GetComponent<UILabel>();
		labelTeamName = trans.Find("TeamName").GetComponent<UILabel>();
		nitroEffect = objectNitroInfo.GetComponent<UIEnemyNitroInfoEffectScript>();
		objectPanel.SetActive(false);
		objectNitroInfo.SetActive(false);
	}
}
