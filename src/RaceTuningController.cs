/*
 * Five text fields are kept as shared static state, in this order: front camber, rear camber,
 * front offset, rear offset and height increment. showAlignGUI must run inside an OnGUI pass to
 * edit them, and fixNums then parses them into a WheelAlignParameter.
 */
using UnityEngine;

// ホイールアライメントの調整値（テスト用）: showAlignGUI で入力し、fixNums で車のパラメータへ書き込む。
// Values in the units of CarParameter.WheelAlignParameter: camber in degrees, offsets and height in metres.
public static class RaceTuningController
{
	private static readonly string[] names = { "camber前", "camber後", "offset前", "offset後", "車高増分" };
	private static readonly string[] nums = { "0", "0", "0", "0", "0" };

	public static void clearNums()
	{
		for (int i = 0; i < nums.Length; i++) {
			nums[i] = "0";
		}
	}

	public static void showAlignGUI(GUILayoutOption option)
	{
		for (int i = 0; i < nums.Length; i++) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(names[i]);
			nums[i] = GUILayout.TextField(nums[i], option);
			GUILayout.EndHorizontal();
		}
	}

	public static void fixNums(CarParameter.WheelAlignParameter align)
	{
		float[] v = new float[nums.Length];
		for (int i = 0; i < nums.Length; i++) {
			// Text that fails to parse leaves 0 in v[i], so an entry such as "1..2" writes 0
			// instead of keeping the old value.
			float.TryParse(nums[i], out v[i]);
		}
		align.camberF = v[0];
		align.camberR = v[1];
		align.offsetF = v[2];
		align.offsetR = v[3];
		align.shakou = v[4];
	}
}
