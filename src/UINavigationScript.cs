/*
 * Drives the race navigation panel. It forwards position, drift difference, drift rating and
 * distance unit to their widgets. It also fades a monitor object in, holds it and fades it out on
 * a timer that startShowMonitor restarts. Update advances currentTime until maxTime and recomputes
 * the monitor alpha every frame.
 */
using UnityEngine;

/// <summary>
/// ナビゲーション管理スクリプト.
/// </summary>
public class UINavigationScript : MonoBehaviour
{
	[SerializeField]
	private GameObject		objectPanel		= null;
	
	[SerializeField]
	private UIPositionBarScript	postionBar		= null;

	[SerializeField]
	private GameObject		objectMonitor		= null;
	
	[SerializeField]
	private float			displayTime		= 2.0f;
	[SerializeField]
	private float			fadeDuration	= 0.5f;
	private float			currentTime;
	private float			maxTime;
	private float			fadeOutStartTime;

    [SerializeField]
	private UIDriftDiffScript	driftDiff			= null;
    
    [SerializeField]
	private UIEvalDriftScript	evalDrift			= null;
    
	/// <summary>
	/// パネル表示設定.
	/// </summary>
	public bool display
	{
		set
		{
			this.objectPanel.SetActive(value);
		}
	}
	
	/// <summary>
	/// ポジションパー更新.
	/// </summary>
	/// <value>0.0～1.0で設定する.</value>
	public void	updatePositionBar(float rate)
	{
		if (this.postionBar != null) {
	        this.postionBar.Position = rate;
		}
	}

	public void	startShowMonitor()
	{
		// Starting just above zero keeps the first alpha positive, so the monitor is not switched
		// off again in the same frame; a start of 0 would give alpha 0.
		this.currentTime = float.Epsilon;
		this.objectMonitor.SetActive(true);
	}
	
	/// <summary>
	/// ドリフトバー更新.
	/// </summary>
	/// <param name="diff">最大値=1 センター=0 最小値=-1</param>
	public void	setDriftDiff(float diff)
	{
		if (this.driftDiff != null) {
	        this.driftDiff.driftDiff = diff;
	    }
	}
	
	/// <summary>
	/// ドリフト評価
	/// </summary>
	/// <param name="evalution">評価</param>
	public void	setDriftEvalution(RaceUIScript.EvalDrift evalution)
	{
    	this.evalDrift.evalution = evalution;
	}

	/// <summary>
	/// ドリフトバーの単位(y/m)
	/// </summary>
	/// Value true: 単位切替: Yard 　false: 単位切替: Meter
	public bool isYard
	{
		set {
			if (this.driftDiff != null) {
				this.driftDiff.isYard = value;
			}
		}
		get {
			if (this.driftDiff != null) {
		        return this.driftDiff.isYard;
			}
			return false;
		}
	}
		
	private void Start()
	{
		// With displayTime 2 and fadeDuration 0.5, fade-in runs 0–0.5, full alpha lasts until 2.5
		// and fade-out until 3.0. Starting at maxTime keeps the monitor hidden until
		// startShowMonitor.
		this.fadeOutStartTime = this.displayTime + this.fadeDuration;
		this.maxTime          = this.displayTime + (this.fadeDuration * 2.0f);
		this.currentTime      = this.maxTime;
	}
	
	private void Update()
	{
		if (this.currentTime < this.maxTime) {
			this.currentTime += Time.deltaTime;
		}
		
		this.updateMonitorAlpha();
	}

	private void Awake()
	{
		this.objectPanel.SetActive(false);
	}
	
	// 地図表示：現在値のアルファ値を更新する
	private void	updateMonitorAlpha()
	{
		float alpha = 0.0f;
		if (this.currentTime < this.fadeDuration) {
			alpha = this.currentTime / this.fadeDuration;
			
		} else if (this.currentTime < this.fadeOutStartTime) {
			alpha = 1.0f;
			
		} else if (this.currentTime < this.maxTime) {
			// Linear fade-out: with the defaults, a time of 2.75 gives 1 − 0.25/0.5 = 0.5.
			alpha = 1.0f - ((this.currentTime - this.fadeOutStartTime) / this.fadeDuration);
		
		} else {
			alpha = 0.0f;
		}
		
		if (alpha > 0) {
			var panel	= this.objectMonitor.GetComponent<UIPanel>();
			panel.alpha	= alpha;
			
		} else {
			// Zero alpha deactivates the monitor instead of leaving it transparent.
			this.objectMonitor.SetActive(false);
		}
	}
}
