/*
 * Begin records the slider's current value as from; each update then lerps from it to the target
 * by the factor.
 */
using UnityEngine;

/// <summary>
/// UISlider の value を今の値から指定の値まで動かす NGUI 式のトゥイーン.
/// </summary>
public class UITweenProgressBarScript : UITweener
{
	private float from;
	private float to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		GetComponent<UISlider>().value = Mathf.Lerp(from, to, factor);
	}

	public static void Begin(GameObject slider, float duration, float value)
	{
		UITweenProgressBarScript comp = UITweener.Begin<UITweenProgressBarScript>(slider, duration);
		// The value is read when Begin is called, so a restarted tween begins from the bar's
		// current position.
		comp.from = slider.GetComponent<UISlider>().value;
		comp.to = value;
	}
}
