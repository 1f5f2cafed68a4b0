/*
 * Turns a keyboard key into a press and click on this object by sending the messages a pointer
 * press would; nothing is sent while a UI text input has focus.
 */
using UnityEngine;

public class UIButtonKeyScript : MonoBehaviour
{
	public KeyCode keyCode;
	
	void Update()
	{
		if (UICamera.inputHasFocus == false)
		{
			if (Input.GetKeyDown(keyCode))
			{
				SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			}

			// Key up sends the release and then OnClick, in the same order as a pointer click.
			if (Input.GetKeyUp(keyCode))
			{
				SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
