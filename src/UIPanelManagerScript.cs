/*
 * Shows or hides one of four panels by enum value. Awake looks up each panel by its path under
 * this object, including the nested frontPanel/Result, and SetActivePanel toggles the matching
 * one.
 */
using UnityEngine;

/// <summary>
/// パネル操作スクリプト.
/// </summary>
public class UIPanelManagerScript : MonoBehaviour
{
		/// <summary>
		/// Filled once in Awake, so SetActivePanel depends on Awake having run.
		/// </summary>
		private GameObject	goMain		= null;
		private GameObject	goStart		= null;
		private GameObject	goResult	= null;
		private GameObject	goTutorial	= null;
		
		/// <summary>
		/// パネル.
		/// </summary>
		public enum Panel
		{
			/// <summary> メインパネル </summary>
			Main,
			/// <summary> スタートパネル </summary>
			Start,
			/// <summary> リザルトパネル </summary>
			Result,
			/// <summary> チュートリアルパネル </summary>
			Tutorial,
		};
	
		/// <summary>
		/// パネル表示切替.
		/// </summary>
		/// <value><c>true</c> if display; otherwise, <c>false</c>.</value>
		public void	SetActivePanel(Panel panel, bool active)
		{
			// Each case skips its panel when no reference was found; a value outside the enum does
			// nothing.
			switch (panel) {
			case	Panel.Main:
					if (this.goMain != null) {
						this.goMain.SetActive(active);
					}
					break;
					
			case	Panel.Start:
					if (this.goStart != null) {
						this.goStart.SetActive(active);
					}
					break;
					
			case	Panel.Result:
					if (this.goResult != null) {
						this.goResult.SetActive(active);
					}
					break;
					
			case	Panel.Tutorial:
					if (this.goTutorial != null) {
						this.goTutorial.SetActive(active);
					}
					break;
			}
		}
		
		private void	Awake()
		{
			this.goMain		= this.transform.Find("mainPanel").gameObject;
			this.goStart	= this.transform.Find("startPanel").gameObject;
			this.goResult	= this.transform.Find("frontPanel/Result").gameObject;
			this.goTutorial	= this.transform.Find("tutorialPanel").gameObject;
		}
}
