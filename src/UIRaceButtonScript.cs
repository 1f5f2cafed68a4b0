/*
 * Turns an NGUI button's pressed state into one-frame press and release flags. Each Update pushes
 * display and enableButton onto the button, then compares this frame's pressed state with the last
 * frame's.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レース中に使うボタンUIの共通処理を持ったクラス<br />
/// 主にUIButtonのStateでボタンが押されているかを判断する。
/// ※UIButtonはUIButtonColorを継承しているので、UIButtonのふりをする。<br />
///  ボタンのstateがDefaultからPressedになるとisPressedがtrueになりe,<br />
/// PressedからReleasedになっている間に一度のみtrueになる。
/// </summary>
public class UIRaceButtonScript : MonoBehaviour
{
	[SerializeField]
	protected GameObject	buttonObject		= null;

	protected UIButton		buttonInstance		= null;
	
	[SerializeField]
	private SoundManager.SoundID pressSound;
	
	private bool PrevOn	= false;
	/// <summary>
	/// ボタンのオブジェクトを更新する
	/// </summary>
	protected void Update()
	{
		if (this.buttonObject != null)
		{
			this.buttonObject.SetActive(display);
			this.buttonInstance.isEnabled = enableButton;
		}
		if (enableButton)
		{
			bool	On = isOn;
			
			// Rising edge: isPressed holds only in the frame the state first reads Pressed; the
			// falling edge below sets isReleased in the same way.
			if (On && (!PrevOn))
			{
				this.isPressed	= true;
			}
			else
			{
				this.isPressed	= false;
			}
			
			if ((!On) && PrevOn)
			{
				this.isReleased	= true;
			}
			else
			{
				this.isReleased	= false;
			}
			
			PrevOn = On;
		}
		else
		{
			// While disabled, the flags and the history are cleared, so a button still held when
			// re-enabled reports a fresh press.
			disableButton();
		}
	}

	protected void Awake()
	{
		this.enableButton = true;
		if (this.buttonObject)
		{
			this.buttonInstance = this.buttonObject.GetComponent<UIButton>();
			
			// The added trigger only plays pressSound; the edge flags come from the polled state,
			// not from this event.
			UIEventTrigger	trigger	= this.buttonObject.AddComponent<UIEventTrigger>();
			trigger.onPress = new List<EventDelegate>(1);
			trigger.onPress.Add(new EventDelegate(pressButton));
		}
	}
	
	private void OnDisable()
	{
		disableButton();
	}
	
	private void disableButton()
	{
		this.isPressed	= false;
		this.isReleased	= false;
		this.PrevOn		= false;
	}

	public bool display {get; set;	}
	
	public bool enableButton	{get; set;	}		

	void pressButton()
	{
		if (pressSound != SoundManager.SoundID.NONE)
		{
			SoundManager.Play(pressSound);
		}
	}
	
	public bool isOn
	{
		get {
			return this.buttonInstance.state == UIButtonColor.State.Pressed;
		}
	}
	
	public bool isPressed	{get; private set;	}
	public bool isReleased	{get; private set;	}
}
