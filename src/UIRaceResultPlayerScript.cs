/*
 * Holds the player's result labels for time, maximum speed and 0–100 acceleration, and exposes the
 * linked user profile script. The UILabel components are looked up in Awake, so the setters work
 * only after this object has awoken.
 */
using UnityEngine;

public class UIRaceResultPlayerScript : MonoBehaviour {
	[SerializeField]
	private GameObject	objectTime;
	private UILabel		labelTime;
	[SerializeField]
	private GameObject	objectMaxSpeed;
	private UILabel		labelMaxSpeed;
	[SerializeField]
	private GameObject	object0_100Accel;
	private UILabel		label0_100Accel;

	[SerializeField]
	private UIUserProfileScript userProfileScript;

	// Time
	public void SetTime(string text)
	{
		labelTime.text = text;
	}

	// MaxSpeed
	public void SetMaxSpeed(string text)
	{
		labelMaxSpeed.text = text;
	}

	// 0_100Accel
	public void Set0_100Accel(string text)
	{
		label0_100Accel.text = text;
	}

	public UIUserProfileScript GetUserProfileScript()
	{
		return userProfileScript;
	}

	// Awake is called before initializing
	void Awake()
	{
		// Each referenced object needs a UILabel; otherwise the matching setter fails when called.
		labelTime = objectTime.GetComponent<UILabel>();
		labelMaxSpeed = objectMaxSpeed.GetComponent<UILabel>();
		label0_100Accel = object0_100Accel.GetComponent<UILabel>();
	}
}
