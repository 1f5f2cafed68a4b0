/// <summary>
/// フォーカスを吸わないUIButton
/// </summary>
public class UIFallThroughButtonScript : UIButton
{
	/// <summary>
	/// While enabled, this object is NGUI's fall-through receiver and gets events that hit no other
	/// collider.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		UICamera.fallThrough = gameObject;
	}
	/// <summary>
	/// The receiver is cleared to null whichever object holds it at that moment.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		UICamera.fallThrough = null;
	}

	protected override void OnPress (bool isPressed)
	{
		base.OnPress (isPressed);
	}
}
