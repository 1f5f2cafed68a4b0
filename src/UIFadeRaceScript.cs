/*
 * Fades full-screen planes, one per fade level, with alpha tweens. A fade-in goes from opaque to
 * clear, and Update then deactivates the plane; a fade-out goes from clear to opaque and leaves
 * the plane up.
 */
using UnityEngine;

/// <summary>
/// レースのUIのフェード プレーンを表示
/// </summary>
public class UIFadeRaceScript : MonoBehaviour
{

	[SerializeField] private GameObject[] objectPlane;

	public void StartFadeIn(RaceUIScript.FadeLevel level, float duration)
	{
		// FadeLevel's integer value indexes objectPlane.
		GameObject obj = objectPlane[(int)level];
		obj.SetActive(true);
		TweenAlpha tween = TweenAlpha.Begin(obj, duration, 0f);
		tween.from = 1f;
		// The tween follows Time.timeScale, so it stalls while the scale is zero.
		tween.ignoreTimeScale = false;
	}
	public void StartFadeOut(RaceUIScript.FadeLevel level, float duration)
	{
		GameObject obj = objectPlane[(int)level];
		obj.SetActive(true);
		TweenAlpha tween = TweenAlpha.Begin(obj, duration, 1f);
		tween.from = 0f;
		tween.ignoreTimeScale = false;
	}
	public bool isFade(RaceUIScript.FadeLevel level)
	{
		GameObject obj = objectPlane[(int)level];
		TweenAlpha tween = obj.GetComponent<TweenAlpha>();
		if(tween != null)
		{
			// True while the tween is still running; false for a plane that was never tweened.
			return tween.tweenFactor < 1f;
		}
		else
		{
			return false;
		}
	}

	/// <summary>更新</summary>
	void Update()
	{
		foreach(var o in objectPlane)
		{
			TweenAlpha tween = o.GetComponent<TweenAlpha>();
			// Only planes that have finished fading to zero alpha are switched off.
			if(tween != null && tween.value == 0f && tween.tweenFactor >= 1f)
			{
				o.SetActive(false);
			}
		}
	}

	void Awake()
	{
		foreach(var o in objectPlane)
		{
			o.SetActive(false);
		}
	}
}
