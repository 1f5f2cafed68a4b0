/*
 * Holds the localized key-to-text table for the current language. SetLanguage calls LoadText only
 * when the language actually changes. The table arrives asynchronously from the text asset-bundle
 * factory, and lastLoadError reports the outcome.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextListService : MonoBehaviour
{
	private GameLanguage.Language	Language = GameLanguage.Language.English;
	private Dictionary<string, string> textDictionary = null;
	
	public AsyncRequestError lastLoadError
	{
		get;
		protected set;
	}

	void Awake ()
	{
		this.lastLoadError	= AsyncRequestError.Uninitialized;
	}

	// Use this for initialization
	void Start ()
	{
		// Replaces the English default with the game's configured language but loads nothing;
		// GetText stays empty until LoadText runs.
		Language	= BNGRacing.instance.gameLanguage.language;
	}
	
	public string GetText(string key)
	{
		if(textDictionary != null)
		{
			if(textDictionary.ContainsKey(key))
				return textDictionary[key];
		}

		// Unknown keys, and any key before a successful load, yield an empty string rather than
		// null.
		return string.Empty;
	}
	
	public void	SetLanguage(GameLanguage.Language lang)
	{
		if(this.Language == lang)
			return;

		Language = lang;
		LoadText();
	}
	
	public void LoadText()
	{
		// Reset so callers can see that a load is pending until loadTextCallback stores the real
		// result.
		lastLoadError	= AsyncRequestError.Uninitialized;

		AssetBundleTextFactoryService.RequestContext	context	= new AssetBundleTextFactoryService.RequestContext();
		context.language	= Language;
		BNGRacing.service.assetBundleTextFactory.Request( context, loadTextCallback );
	}

	private void loadTextCallback( AssetBundleTextFactoryService.ResultContext result, AsyncRequestError err )
	{
		lastLoadError	= err;
		
		// On failure the previous dictionary is kept, so earlier text stays readable.
		if( err != AsyncRequestError.Success )
			return;

		textDictionary	= result.textDic;
	}
}
