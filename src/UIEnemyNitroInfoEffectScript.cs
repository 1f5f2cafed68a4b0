/*
 * Blinks the rival's nitro sprite while display is true and hides it otherwise, switching between
 * the on and off sprite names within each cycle of duration seconds.
 */
using UnityEngine;

/// <summary>
/// 対戦者の（UIプロフィールの）ニトロエフェクト　
/// </summary>
public class UIEnemyNitroInfoEffectScript : MonoBehaviour
{
	private bool displayFlag;
	private UISprite sprite;
	private float timeWork;
	
	[SerializeField] private float duration = 1f;
	[SerializeField] private float displayRate = 0.5f;
	
	//================================================================
	public bool display{
		get {
			return displayFlag;
		}
		set {
			// Only a change resets the cycle, so setting the same value every frame does not
			// restart the blink.
			if(displayFlag != value)
			{
				timeWork = 0f;
				displayFlag = value;
			}
		}
	}
	
	void Update()
	{
		sprite.enabled = display;
		if(display)
		{
			// With duration 1 and displayRate 0.5, the on sprite shows for the first half second
			// of each cycle and the off sprite for the second.
			if(timeWork < duration * displayRate)
			{
				sprite.spriteName = "RivalNitro";
			}
			else
			{
				sprite.spriteName = "RivalNitroOff";
			}
			timeWork += Time.deltaTime;
			// Subtracting instead of zeroing carries the overshoot into the next cycle.
			if(timeWork > duration)
			{
				timeWork -= duration;
			}
		}
	}

	public void Awake()
	{
		sprite = GetComponent<UISprite>();
		sprite.enabled = false;
	}
}
