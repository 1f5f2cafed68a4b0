/*
 * Shows a drift distance as a number plus a line that drops from the top, stops at a height
 * derived from the distance, holds, then keeps falling while it grows. Setting driftDiff passes
 * the value to UIDriftDiffNumberScript, computes the stop height and resets the clock that Update
 * advances and MoveLine reads each frame.
 */
using UnityEngine;

/// <summary>
/// ドリフトの距離体感表示
/// </summary>
public class UIDriftDiffScript : MonoBehaviour
{
	[SerializeField] private GameObject objectNumber;
	private UIDriftDiffNumberScript numberScript;
	[SerializeField] private GameObject objectLine;
	private float targetLineY;
	/// <summary>
	/// The line's authored y, added to every computed offset.
	/// </summary>
	private float posYZero;
	private float currentTime;
	[SerializeField] private float speedLineY = 100f;
	[SerializeField] private float dispLineTime = 1.5f;

	public float driftDiff
	{
		set
		{
			numberScript.Diff = value;
			targetLineY = Mathf.Clamp(calcLineY(value), bottomLineY, topLineY);
			// Resetting the clock replays the drop from topLineY.
			currentTime = 0f;
		}
	}
	public bool isYard{
		get { return numberScript.isYard; }
		set { numberScript.isYard = value; }
	}

	void Start()
	{
	}

	void Update()
	{
		// The clock stops after twice dispLineTime, which freezes the line at its last position.
		if(currentTime < dispLineTime * 2f)
		{
			currentTime += Time.deltaTime;
		}
		MoveLine();
	}
	private void MoveLine()
	{
		// Trace with speed 100, dispLineTime 1.5 and a target of -18: the line falls from 62 and
		// reaches -18 at 0.8 s. It holds until 1.5 s, then falls again to -168 by 3 s and freezes
		// there.
		float targetY = topLineY - speedLineY * currentTime;
		if(targetY < targetLineY)
		{
			targetY = targetLineY;
		}
		if(currentTime > dispLineTime)
		{
			targetY -= speedLineY * (currentTime - dispLineTime);
		}
		Vector3 pos = objectLine.transform.localPosition;
		pos.y = targetY + posYZero;
		objectLine.transform.localPosition = pos;

		Vector3 scale = objectLine.transform.localScale;
		// Scale grows as the line goes down: about 0.73 at y 62, 1 at y 0 and 1.21 at y -50.
		scale.x = scale.y = calcLineScale(targetY);
		objectLine.transform.localScale = scale;
	}

	//================================================================

	/// <summary>ドリフトの距離体感のラインのY座標に変換</summary>
	private float calcLineY(float diff)
	{
		if(diff > 10f)	//ある程度以上は線は同じy座標でいい
		{
			diff = 10f;
		}
		// The cap at 10 keeps the denominator from reaching zero. Examples: 0 gives 0, 2 gives
		// -18, 10 gives -210 (clamped by the caller to -50) and -10 gives about 48.5.
		return 126f * diff / ( diff - 16);
	}
	
	/// <summary>ドリフトの距離体感のスケール値に変換</summary>
	private float calcLineScale(float y)
	{
		return -0.004285714f * y + 1.0f;
	}

	//================================================================

	void Awake()
	{
		numberScript = objectNumber.GetComponent<UIDriftDiffNumberScript>();
		posYZero = objectLine.transform.localPosition.y;
	}

	//================================================================
	private readonly float topLineY = 62f;
	private readonly float bottomLineY = -50f;
}
