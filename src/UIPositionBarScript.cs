/*
 * Shows a rate as the fill of this object's sprite, clamped to 0–1, so 1.3 fills fully and −0.2
 * empties it.
 */
using UnityEngine;

/// <summary>
/// ポジションバー表示クラス.
/// </summary>
public class UIPositionBarScript : MonoBehaviour
{
    private UISprite	spriteBar;
    
    
    /// <summary>
    /// 現在位置プロパティ.
    /// </summary>
    public float	Position
    {
    	set {
    		if (this.spriteBar != null  ) {
        	    this.spriteBar.fillAmount = Mathf.Clamp01(value);
    		}
    	}
    }
    

    private void Awake()
    {
        this.spriteBar = GetComponent<UISprite>();
    }
}
