/*
 * Slides a sprite across the full screen width and hides it when the slide ends; the sprite starts
 * hidden, and display shows it.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// フライングロケットスタートメッセージを制御
/// </summary>
public class UIRocketStartScript : MonoBehaviour
{
	[SerializeField]
	private GameObject spriteObject		= null;
	
	/// <summary>
	/// 表示を設定
	/// </summary>
	/// <value>true:表示 false:非表示</value>
	public bool	display
	{
		set
		{
			this.spriteObject.SetActive(value);
		}
	}
	

	private void Start()
	{
		UIRoot   root			= FindObjectOfType(typeof(UIRoot)) as UIRoot;
		UIWidget widget			= GetComponent<UIWidget>();
		Camera   camera			= widget.anchorCamera;
		
		// Screen width in UIRoot units: height 720 at 16:9 gives 1280, and with a sprite scale of
		// 200 the tween runs from −740 to 740, just beyond both edges.
		float   width			= root.activeHeight * camera.aspect;
		float   spriteScale		= this.spriteObject.transform.localScale.x;
		
		var		tp				= this.spriteObject.GetComponent<TweenPosition>();
		        tp.from.x		= -(width + spriteScale) * 0.5f;
		        tp.to.x			= -tp.from.x;
        EventDelegate.Add(tp.onFinished, OnTweenFinished);
	}
	
	private void Awake()
	{
		this.spriteObject.SetActive(false);
	}

    /// <summary>
    /// Callback to be triggered when the tween has finished.
    /// </summary>
    private void OnTweenFinished()
    {
		this.spriteObject.SetActive(false);
    }
	
}
