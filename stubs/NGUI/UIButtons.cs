// Stand-in for NGUI (Tasharen) input components: UIButtonColor, UIButton, UIButtonMessage, UIEventTrigger, UICamera.
// A press reaches a button as NGUI's "OnPress" message (the host: GameObject.SendMessage("OnPress", true/false)).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Pressed, Disabled }

	public State state { get; set; }

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected virtual void OnEnable()
	{
		if (!isEnabled) state = State.Disabled;
	}

	protected virtual void OnDisable()
	{
		state = State.Normal;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) state = isPressed ? State.Pressed : State.Normal;
	}
}

public class UIButton : UIButtonColor
{
	bool mColliderEnabled = true;	// NGUI switches the button's collider

	public override bool isEnabled
	{
		get { return enabled && mColliderEnabled; }
		set
		{
			if (isEnabled != value)
			{
				mColliderEnabled = value;
				state = value ? State.Normal : State.Disabled;
			}
		}
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		if (pressed) EventDelegate.Execute(onPress);
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject fallThrough;

	// NGUI: true while a UIInput field is selected; this program has no UIInput
	public static bool inputHasFocus { get { return false; } }
}
