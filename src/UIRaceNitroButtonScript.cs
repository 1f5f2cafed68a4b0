/*
 * Button that blinks its Lamp child while nitro is active. Setting NowNitro also disables the
 * button. When nitro ends, the blink finishes in the phase that matches the button's new state.
 */
using UnityEngine;

public class UIRaceNitroButtonScript : UIRaceButtonScript
{
	private GameObject	objectLamp;
	
	private readonly float	lampOffTime = 0.2f;
	private readonly float	effectCycle = 0.4f;
	
	private bool	effectNow		= false;
	private bool	effectEndOn		= false;
	private bool	effectEndOff	= false;	
	private float	effectTimer		= 0;
	private bool	NowNitro_		= false;
	
	
	new private	void	Update()
	{
		base.Update();

		if (NowNitro)
		{
			if (effectNow == false)
			{
				startEffect();
			}
		}
		else
		{
			if (enableButton)
			{
				if (effectNow)
				{	
					// Stops the blink at its next lit phase, so an enabled button is left with its
					// lamp on; effectEndOff below stops it in an unlit phase instead.
					effectEndOn = true;
				}
				else
				{
					objectLamp.SetActive(true);
				}
			}
			else
			{
				if (effectNow)
				{	
					effectEndOff = true;
				}
				else
				{
					objectLamp.SetActive(false);
				}
			}
		}
		execEffect();
	}
	
	public bool NowNitro
	{
		set
		{
			NowNitro_ = value;
			enableButton = !value;
		}
		get
		{
			return NowNitro_;
		}
	}

	// カセットボタンのエフェクト用の処理
	private void startEffect()
	{
		effectTimer = 0;
		effectNow = true;
		effectEndOn = false;
		effectEndOff = false;
	}
	
	private void execEffect()
	{
		if (effectNow == true)
		{
			effectTimer += Time.deltaTime;
			
			// One 0.4 s cycle: the lamp is off for the first 0.2 s and on for the rest; the timer
			// keeps its overshoot when it wraps.
			if (effectTimer < lampOffTime)
			{
				objectLamp.SetActive(false);	
				if (effectEndOff)
				{
					effectNow = false;
				}
			}
			else if	(effectTimer < effectCycle)
			{
				objectLamp.SetActive(true);		
				if (effectEndOn)
				{
					effectNow = false;
				}
			}
			else
			{
				effectTimer -= effectCycle;
				objectLamp.SetActive(false);	
			}
		}
	}
	
	new private	void	Awake()
	{
		base.Awake();
		
		this.objectLamp	= this.buttonObject.transform.FindChild("Lamp").gameObject;
	}
}
