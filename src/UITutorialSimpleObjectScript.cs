/*
 * display reads and writes this GameObject's own active flag, whatever its parents' state is.
 */
using UnityEngine;

/// <summary>
/// チュートリアルの矢印, 指などの表示切替.
/// </summary>
public class UITutorialSimpleObjectScript : MonoBehaviour
{
	public bool display
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}
}
