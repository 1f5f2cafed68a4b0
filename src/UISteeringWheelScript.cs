/*
 * Steering wheel button whose Background sprite turns toward the set Rotation at up to 540° per
 * second, about 9° a frame at 60 fps; the inherited button logic supplies the press flags.
 */
using UnityEngine;

/// <summary>
/// ハンドルUIの制御クラス
/// </summary>
public class UISteeringWheelScript : UIRaceButtonScript
{
	private Transform transformSprite;

	private float	currentRotate;
	private float	displayRotate;
	
	private BoxCollider	buttonCollider			= null;
	private Vector3		buttonColliderSize		= Vector3.zero;
	
	public float Rotation
	{
		set
		{
			// ハンドルを逆方向に回してもらうため、-1(逆の符号)をかける
			this.currentRotate = -value;
		}
	}
	
	public void Press(bool isPressed)
	{
		if (this.buttonObject != null)
		{
			// Sends the same OnPress message that input would, so the UIButton state, and with it
			// isOn, changes as for a real touch.
			this.buttonObject.SendMessage("OnPress", isPressed);
		}
	}

	public void EnableButtonCollider(bool isEnabled)
	{
		if (this.buttonCollider == null) {
			// The first call caches the collider and its size; disabling shrinks it to zero and
			// enabling restores the cached size. Start clears the cache.
			this.buttonCollider = this.buttonObject.GetComponent<Collider>() as BoxCollider;
			this.buttonColliderSize	= buttonCollider.size;
		}
		if (this.buttonCollider != null) {
			buttonCollider.size = (isEnabled == true) ? this.buttonColliderSize : Vector3.zero;
		}
	}	
	
	private void Start()
	{
		this.currentRotate	= this.displayRotate = 0;
		this.buttonCollider	= null;
	}
	
	new private void Update()
	{
		base.Update();
		
		float limit = 540.0f * Time.deltaTime;
		float sub	= currentRotate - displayRotate;
		if (sub < -limit)
		{
			this.displayRotate -= limit;
		}
		else if (sub > limit)
		{
			this.displayRotate += limit;
		}
		else
		{
			this.displayRotate	= this.currentRotate;
		}

		this.transformSprite.localRotation  = Quaternion.Euler(0, 0, displayRotate);
	}

	new private void Awake()
	{
		base.Awake();
		this.transformSprite = this.buttonObject.transform.FindChild("Background");
	}
}
