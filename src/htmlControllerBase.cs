/*
 * Base for web-view page controllers. It passes common UI event keys (scene changes, sound
 * effects, BGM pause) to one static WebController, reads typed values out of event argument
 * dictionaries, and runs one network request at a time with retry. The strict Parse methods report
 * a fatal web-view error using a code the caller supplies and then rethrow; the TryParse methods
 * fall back to a default and return false. openSendPacket stores the send as retrySendPacket,
 * which marks the request open until closeSendPacket runs, and handleRequestError either resends
 * through it or closes it after the error dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JalvoDex;
using UnityEngine;

public abstract class htmlControllerBase : MonoBehaviour
{
	#region Static Fields

	/// <summary>
	/// Static, so every controller shares it; it must be assigned before any handler or parse
	/// failure uses it.
	/// </summary>
	public static WebController webController { protected get; set; }

	// UIEvent の対象端末
	protected const int SMART_PHONE = 1, TABLET = 2;

	#endregion

	#region Instance Methods

	/// <summary>
	/// Null args does nothing. transition false skips only the scene keys; SE and BGM are still
	/// handled.
	/// </summary>
	protected void OnUIEventHandlerBase(IDictionary<string, object> args, bool transition = true)
	{
		if (args != null)
		{
			object param;

			// ページ遷移
			if (transition)
			{
				// 予約遷移
				if (args.TryGetValue("reserveScene", out param)) webController.ReserveNextScene(param as string);
				// 直接遷移
				if (args.TryGetValue("nextScene", out param)) webController.NextScene(param as string);				

			}

			// SE
			WebController.SE se;
			// The sound is played only when the value is a string naming a WebController.SE
			// member; otherwise the Cancel default is not played.
			if (TryParseEnum(args, "SE", WebController.SE.Cancel, out se)) webController.PlaySE(se);

			// BGMの一時停止
			bool pause;
			// BGM must hold a boxed bool, which is passed to PauseBGM as is.
			if (TryParseBasicType(args, "BGM", false, out pause)) webController.PauseBGM(pause);
		}
	}

	/// <summary>
	/// Each of these structs maps a kind of failure to the WebViewErrorCode reported for it.
	/// </summary>
	protected struct ParseIntErrorCodes
	{
		public WebViewErrorCode KeyNotFound;
		public WebViewErrorCode InvalidCast;
		public WebViewErrorCode Overflow;
	}
	protected struct ParseBoolErrorCodes
	{
		public WebViewErrorCode KeyNotFound;
		public WebViewErrorCode InvalidCast;
	}
	protected struct ParseStringErrCodes
	{
		public WebViewErrorCode KeyNotFound;
		public WebViewErrorCode InvalidCast;
	}

	protected struct ParseArrayErrorCodes
	{
		public WebViewErrorCode KeyNotFound;
		public WebViewErrorCode InvalidCast;
	}

	protected struct ParseEnumErrorCodes
	{
		public WebViewErrorCode KeyNotFound;
		public WebViewErrorCode InvalidCast;
		public WebViewErrorCode Argument;
	}

	/// <summary>
	/// Gets the value associated with the specified key.
	/// </summary>
	/// <exception cref="KeyNotFoundException"></exception>
	/// <exception cref="InvalidCastException"></exception>
	protected string ParseString(IDictionary<string, object> args, string key, ParseStringErrCodes errcodes, bool title = true)
	{
		try
		{
			// A value that is not a string throws InvalidCastException; a stored null returns
			// null.
			return (string)args[key];
		}
		catch (KeyNotFoundException)
		{
			webController.WebViewFatalError(errcodes.KeyNotFound, title);
			throw;
		}
		catch (InvalidCastException)
		{
			webController.WebViewFatalError(errcodes.InvalidCast, title);
			throw;
		}
		catch (Exception) { throw; }
	}

	/// <summary>
	/// Gets the value associated with the specified key.
	/// </summary>
	/// <exception cref="KeyNotFoundException"></exception>
	/// <exception cref="InvalidCastException"></exception>
	protected bool ParseBool(IDictionary<string, object> args, string key, ParseBoolErrorCodes errcodes, bool title = true)
	{
		try
		{
			// A missing key and a wrong type are reported with different codes. The exception
			// still propagates, so the caller must catch it or stop.
			return (bool)args[key];
		}
		catch (KeyNotFoundException)
		{
			webController.WebViewFatalError(errcodes.KeyNotFound, title);
			throw;
		}
		catch (InvalidCastException)
		{
			webController.WebViewFatalError(errcodes.InvalidCast, title);
			throw;
		}
		catch (Exception) { throw; }
	}


	/// <summary>
	/// Gets the value associated with the specified key.
	/// </summary>
	/// <exception cref="KeyNotFoundException"></exception>
	/// <exception cref="InvalidCastException"></exception>
	/// <exception cref="OverflowException"></exception>
	protected int ParseInt(IDictionary<string, object> args, string key, ParseIntErrorCodes errcodes, bool title = true)
	{
		try
		{
			// Unboxing requires an exact int; a boxed long or double throws InvalidCastException.
			return (int)args[key];
		}
		catch (KeyNotFoundException)
		{
			webController.WebViewFatalError(errcodes.KeyNotFound, title);
			throw;
		}
		catch (InvalidCastException)
		{
			webController.WebViewFatalError(errcodes.InvalidCast, title);
			throw;
		}
		catch (OverflowException)
		{
			webController.WebViewFatalError(errcodes.Overflow, title);
			throw;
		}
		catch (Exception) { throw; }
	}

	/// <summary>
	/// Gets the value associated with the specified key.
	/// </summary>
	/// <exception cref="KeyNotFoundException"></exception>
	/// <exception cref="InvalidCastException"></exception>
	/// <exception cref="ArgumentException"></exception>
	/// <exception cref="OverflowException"></exception>
	protected Type ParseEnum<Type>(IDictionary<string, object> args, string key, ParseEnumErrorCodes errcodes, bool title = true) where Type : struct
	{
		try
		{
			string param = (string)args[key];
			// A name that Enum.Parse does not accept throws ArgumentException, which is reported
			// with the Argument code.
			return (Type)Enum.Parse(typeof(Type), param);
		}
		catch (KeyNotFoundException)
		{
			webController.WebViewFatalError(errcodes.KeyNotFound, title);
			throw;
		}
		catch (InvalidCastException)
		{
			webController.WebViewFatalError(errcodes.InvalidCast, title);
			throw;
		}
		catch (ArgumentException)
		{
			webController.WebViewFatalError(errcodes.Argument, title);
			throw;
		}
		catch (Exception) { throw; }
	}

	/// <exception cref="KeyNotFoundException"></exception>
	/// <exception cref="InvalidCastException"></exception>
	protected Type[] ParseArray<Type>(IDictionary<string, object> args, string key, ParseArrayErrorCodes errcodes, bool title = true)
	{
		try
		{
			object paramObj = args[key];

			// An empty object[] becomes an empty Type[]; a non-empty object[] is reported as an
			// InvalidCast.
			if (paramObj.GetType() == typeof(object[]))
			{
				object[] obj = (object[])paramObj;

				// 空配列であれば変換してやる
				if (obj.Length == 0)
				{
					return new Type[0];
				}
				throw new InvalidCastException ();
			}

			// Any other value must already be a Type[], for example int[] for ParseArray<int>.
			return (Type[])paramObj;
		}
		catch (KeyNotFoundException)
		{
			webController.WebViewFatalError(errcodes.KeyNotFound, title);
			throw;
		}
		catch (InvalidCastException)
		{
			webController.WebViewFatalError(errcodes.InvalidCast, title);
			throw;
		}
		catch (Exception) { throw; }
	}

	/// <summary>
	/// Null args, a missing key or a wrong type all give defaultValue and false; no exception
	/// leaves this method.
	/// </summary>
	bool TryParseBasicType<Type>(IDictionary<string, object> args, string key, Type defaultValue, out Type value)
	{
		object param;
		if (args != null && args.TryGetValue(key, out param))
		{
			try
			{
				value = (Type)param;
				return true;
			}
			catch (Exception) { }
		}
		value = defaultValue;
		return false;
	}

	bool TryParseNullableBasicType<Type>(IDictionary<string, object> args, string key, out Type? value) where Type : struct
	{
		// The default is null, so a missing key gives a null value and false.
		return TryParseBasicType(args, key, (Type?)null, out value);
	}

	protected bool TryParseInt(IDictionary<string, object> args, string key, int defaultValue, out int value)
	{
		return TryParseBasicType(args, key, defaultValue, out value);
	}

	protected bool TryParseIntArray(IDictionary<string, object> args, string key, int[] defaultValue, out int[] value)
	{
		return TryParseBasicType(args, key, defaultValue, out value);
	}

	protected bool TryParseIntNullable(IDictionary<string, object> args, string key, out int? value)
	{
		return TryParseNullableBasicType(args, key, out value);
	}

	protected bool TryParseString(IDictionary<string, object> args, string key, string defaultValue, out string value)
	{
		return TryParseBasicType(args, key, defaultValue, out value);
	}

	protected bool TryParseBool(IDictionary<string, object> args, string key, bool defaultValue, out bool value)
	{
		return TryParseBasicType(args, key, defaultValue, out value);
	}

	protected bool TryParseBoolNullable(IDictionary<string, object> args, string key, out bool? value)
	{
		return TryParseNullableBasicType(args, key, out value);
	}

    protected bool TryParseEnum<Type>(IDictionary<string, object> args, string key, Type defaultValue, out Type value) where Type : struct
    {
        object param;
        // A value that is not a string, or an unknown name, gives defaultValue and false.
        if (args.TryGetValue(key, out param))
        {
            try
            {
                string s = (string)param;
                value = (Type)Enum.Parse(typeof(Type), s);
                return true;
            }
            catch (Exception) { }
        }
        value = defaultValue;
        return false;
    }

	public virtual void AddEventHandler()
	{
	}

	public virtual void RemoveEventHandler()
	{
	}

	protected void AddAllEventHandlersInChildren()
	{
		// Passing true includes inactive children, and the result also includes this component
		// itself.
		htmlControllerBase[] controllers = GetComponentsInChildren<htmlControllerBase>(true);
		foreach (htmlControllerBase ctl in controllers)
		{
			ctl.AddEventHandler();
		}
	}

	protected void RemoveAllEventHandlersInChildren()
	{
		htmlControllerBase[] controllers = GetComponentsInChildren<htmlControllerBase>(true);
		foreach (htmlControllerBase ctl in controllers)
		{
			ctl.RemoveEventHandler();
		}
	}

	/// <summary>
	/// SendRaceResult resends at once through the stored action, without a dialog.
	/// </summary>
	public void handleRequestError(AsyncRequestError err, Action closeCallback = null)
	{
		// 通信中の再度の通信指示は、リトライを行う
		if (err == AsyncRequestError.SendRaceResult)
		{
			retrySendPacket();
			return;
		}

		// エラーダイアログでリトライになった場合
		webController.ShowAsyncRequestErrorDialog(err, (ErrorDialogService.ButtonResult btn) =>
		{
			// Retry resends through the same stored action and leaves the packet open.
			switch (btn)
			{
			case ErrorDialogService.ButtonResult.Retry:
				retrySendPacket();
				break;
			default:
				// Closing first makes any late response be ignored; the callback then runs,
				// followed by the maintenance page or the title page.
				closeSendPacket();

				// エラーダイアログが閉じられてからページ遷移させるためのコールバック
				if(closeCallback != null) closeCallback();

				// メンテナンスなら、メンテナンスページに遷移する
				if(!CheckMaintenancePage(err)) webController.TitlePage();
				break;
			}
		});
	}

	public static bool isMaintenance(AsyncRequestError err)
	{
		return err == AsyncRequestError.Maintenance;
	}

	protected bool CheckMaintenancePage(AsyncRequestError err)
	{
		if(isMaintenance(err))
		{
			webController.MaintenancePage();
			return true;
		}
		return false;
	}

	protected Action retrySendPacket { get; private set; }

	public void openSendPacket<RequestType>( RequestType request, Action<RequestType> sendFunc ) where RequestType : class {
		// すでに通信再試行中なら何もしない
		if ( retrySendPacket != null ) {
			return;
		}

		// The closure captures request, so every retry sends the same object.
		retrySendPacket = () => {
			sendFunc( request );
		};
		sendFunc( request );
	}

	public void closeSendPacket() {
		// After this, isOpenSendPacket returns false and callbackResultCommon drops responses.
		retrySendPacket = null;
	}

	public bool isOpenSendPacket() {
		return retrySendPacket != null;
	}

	// 指定秒遅延
	protected void startDelayExec( float sec, Action action ) {
		StartCoroutine( waitSeconds( sec, action ) );
	}

	IEnumerator waitSeconds( float sec, Action action )
	{
	    // WaitForSeconds counts scaled game time.
	    yield return new WaitForSeconds(sec);
	    action();
	}

	long ticksRecord;

	// 経過時間計測開始 (startRecordDelayExecで使用)
	protected void recordCurrentTime() {
		// Wall-clock ticks of 100 nanoseconds.
		ticksRecord = DateTime.Now.Ticks;
	}
	// recordCurrentTimeから指定秒過ぎていなかったら、残り秒数を待ってからactionを実行
	protected void startRecordDelayExec( float sec, Action action ) {
		// Example: 0.3 s after recordCurrentTime with sec 1.0 waits 0.7 s; after 1.2 s it runs at
		// once. If recordCurrentTime never ran, ticksRecord is 0, the elapsed time is huge, and
		// the action runs immediately.
		TimeSpan delay = new TimeSpan( DateTime.Now.Ticks - ticksRecord );
		float waitSec = sec - (float)delay.TotalSeconds;
		if ( waitSec <= 0 ) {
			// 経過時間超過なら何もせず実行する
			action();
		}
		else {
			startDelayExec( waitSec, action );
		}
	}

    #endregion
}
