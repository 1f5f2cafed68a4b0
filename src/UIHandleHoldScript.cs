/*
 * display can only be set, and it switches this GameObject's active flag.
 */
using UnityEngine;

/// <summary>
/// ハンドル持ちかえの表示切替.
/// </summary>
public class UIHandleHoldScript : MonoBehaviour
{
	public bool display
	{
		set { gameObject.SetActive(value); }
	}
}
