using System.Linq;
using UnityEngine;

/// <summary>
/// ハンドル離しメッセージ制御.
/// </summary>
public class UIHandleReleaseMessageScript : MonoBehaviour
{
	/// <summary> スプライトパネル </summary>
	private UISprite	uiSprite	= null;
	
	/// <summary> 表示開始位置(子の相対位置) </summary>
	public static Vector3	fromPos	= new Vector3(0f, 0f, 0f);

	/// <summary> 表示終了位置(子の相対位置) </summary>
	public static Vector3	toPos	= new Vector3(0f, -80f, 0f);
	
	/// <summary>
	/// 画像更新用名称リスト.
	/// </summary>
	[SerializeField]
	private string[]	spriteNames	= null;

	
	/// <summary>
	/// 表示を設定
	/// </summary>
	/// <value>true:表示 false:非表示.</value>
	public bool display {
		set {
			this.startDisplay(value);
		}
		get {
			return base.gameObject.activeSelf;
		}
	}

	/// <summary>
	/// 言語設定.
	/// </summary>
	public GameLanguage language {
		protected get;
		set;
	}

	
	/// <summary>
	/// Same order as the hold message: the sprite is reset to spriteNames[0], the tween is rewound
	/// and replayed, then visibility is set, even when value is false. spriteNames needs one entry
	/// if a UISprite is present.
	/// </summary>
	private void startDisplay(bool value)
	{
		// 矢印画像を下向きに戻しておく
		if (this.uiSprite != null) {
			this.uiSprite.spriteName = this.spriteNames[0];
		}
	    
	    // 動作初期化
		var    tween = base.gameObject.GetComponent<UITweener>();
		tween.ResetToBeginning();
		tween.Play(true);
	    
	    // 表示する
	    base.gameObject.SetActive(value);

		// TweenPositionのFromをアタッチした位置に修正
		var	tweenPos	= base.gameObject.GetComponent("TweenPosition") as TweenPosition;
		if (tweenPos == null) {
			// 縦画面
			return;
		}
		tweenPos.from	= UIHandleReleaseMessageScript.fromPos;	// 開始位置設定
		tweenPos.to		= UIHandleReleaseMessageScript.toPos;	// 終了位置設定
		// TweenPosition.Begin starts from the current value, so value is set to fromPos first. The
		// slide then runs 0.25 s toward toPos, which is (0, -80, 0).
		tweenPos.value	= UIHandleReleaseMessageScript.fromPos;	// 現在値設定

		// 動作開始
		TweenPosition.Begin(base.gameObject, 0.25f, UIHandleReleaseMessageScript.toPos);


	}
	
	private void Awake()
	{
		this.uiSprite = base.gameObject.GetComponent<UISprite>();
		
		base.gameObject.SetActive(false);
	}
}
