/*
 * Shows the drift grade as a sprite chosen from spriteName by the grade's enum value.
 */
using System;
using UnityEngine;

/// <summary>
/// ドリフトの判定
/// 「LATE EARLY GOOD EXCELLENT ULTIMATE」の表示
/// </summary>
public class UIEvalDriftScript : MonoBehaviour
{
	// ドリフトの判定名の配列
	[SerializeField] private string[] spriteName;

	// 判定を表示するスプライト
	private UISprite spriteEval;

	//================================================================
	public RaceUIScript.EvalDrift evalution
	{
		set
		{
			try
			{
				// The enum's integer indexes spriteName. Any exception, such as an index past the
				// end, hides the sprite instead.
				spriteEval.spriteName = spriteName[(int)value];
				spriteEval.MakePixelPerfect();
				spriteEval.gameObject.SetActive(true);
			}
			catch(Exception)
			{
				spriteEval.gameObject.SetActive(false);
			}
		}
	}
	//================================================================
	void Awake()
	{
		spriteEval = GetComponent<UISprite>();
	}
}
