/*
 * Answers small requests from the web page. It returns the build version and the game language
 * code as quoted strings through NextPage, and opens an http or https link in the external
 * browser. It also accepts a sound-control event that does nothing further here. All four handlers
 * are registered while the component is enabled and removed when it is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class HCControlSoundScript : htmlControllerBase
{
    // call UIManagerScript.sendForm
    private void OnControlSound(IDictionary<string, object> args)
    {
        // Only the shared base handling runs for this event; nothing is sent back.
        OnUIEventHandlerBase(args, false);
    }

    // call UIManagerScript.sendForm
    private void OnGetVersion(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, false);
        var tmp = new StringBuilder(64);
        // The quotes make the page receive a JSON string literal; a version 1.2.3 arrives as
        // "1.2.3" including the quote characters.
        tmp.Append('\"');
        tmp.Append(GARRIREXRacingBuildInfomation.bundleVersion);
        tmp.Append('\"');
        webController.NextPage(tmp.ToString());
    }

    // call UIManagerScript.sendForm
    private void OnGetLanguage(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, false);
        var tmp = new StringBuilder(16);
        // Same quoting as the version: the code from GetISO639alpha2Code is sent wrapped in double
        // quotes.
        tmp.Append('\"');
        tmp.Append(GARRIREXRacing.instance.gameLanguage.GetISO639alpha2Code());
        tmp.Append('\"');
        webController.NextPage(tmp.ToString());
    }

    // call UIManagerScript.sendForm
    private void OnOpenBrowser(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        string url;
        try
        {
            // Both error codes are filled in before ParseString runs. Any exception it throws ends
            // the handler without opening anything.
            ParseStringErrCodes errCodes;
            errCodes.KeyNotFound = WebViewErrorCode.OpenBrowserUrlNotFound;
            errCodes.InvalidCast = WebViewErrorCode.OpenBrowserUrlInvalidCast;
            url = ParseString(args, "url", errCodes, false);
        }
        catch(System.Exception)
        {
            return;
        }
        var uri = new System.Uri(url);
        // http, https スキームのみ許可
        if ((uri.Scheme == System.Uri.UriSchemeHttp) || (uri.Scheme == System.Uri.UriSchemeHttps))
        {
            // AbsoluteUri passes the parsed, normalised form of the address rather than the raw
            // string.
            Application.OpenURL(uri.AbsoluteUri);
        }
    }

    void OnEnable()
    {
        AddEventHandler();
    }

    void OnDisable()
    {
        RemoveEventHandler();
    }

    #region IUIEventReceivable implementation
    /// <summary>
    /// Called from OnEnable, and mirrored by RemoveEventHandler from OnDisable.
    /// </summary>
    public override void AddEventHandler()
    {
        var ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDControlSound, OnControlSound);
        ui.AddEventHandler(eventIDGetVersion, OnGetVersion);
        ui.AddEventHandler(eventIDGetLanguage, OnGetLanguage);
        ui.AddEventHandler(eventIDOpenBrowser, OnOpenBrowser);
    }

    public override void RemoveEventHandler()
    {
        var ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDControlSound, OnControlSound);
        ui.RemoveEventHandler(eventIDGetVersion, OnGetVersion);
        ui.RemoveEventHandler(eventIDGetLanguage, OnGetLanguage);
        ui.RemoveEventHandler(eventIDOpenBrowser, OnOpenBrowser);
    }
    #endregion

    #region private members
    private const string eventIDControlSound = "OnControlSound";
    private const string eventIDGetVersion = "OnGetVersion";
    private const string eventIDGetLanguage = "OnGetLanguage";
    private const string eventIDOpenBrowser = "OnOpenBrowser";
    #endregion
}
