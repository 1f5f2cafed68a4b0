/*
 * StartTween collects the tweeners once, and isDone checks only that set; isDone is true before
 * any start, because the list is empty.
 */
using UnityEngine;

/// <summary>
/// 子を含む UITweener をまとめて最初から再生し、全部終わったかを返す.
/// </summary>
public class UITweenerControlScript : MonoBehaviour
{
	private UITweener[] tweeners = new UITweener[0];

	public bool isDone
	{
		get { return System.Array.TrueForAll(tweeners, t => !t.enabled); }
	}

	public void StartTween()
	{
		tweeners = GetComponentsInChildren<UITweener>();
		foreach (UITweener t in tweeners) {
			t.ResetToBeginning();
			t.Play(true);
		}
	}
}
