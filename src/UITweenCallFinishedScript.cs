/*
 * Gives tweens a finish target that deactivates this object.
 */
using UnityEngine;

/// <summary>
/// TweenScaleやTweenRotationで終了時に呼ばれるクラス。
/// コンポーネントスクリプトを作成しないためこの名前にする。
/// </summary>
public class UITweenCallFinishedScript : MonoBehaviour
{
	///<summary>Tween終了時に非表示</summary>
	public void InActive()
	{
		gameObject.SetActive(false);
	}
}
