/*
 * Checks whether a URL exists by sending a HEAD request without blocking. IsExistUrlAsync starts
 * the request, and a coroutine polls it each frame until it completes or the timeout passes.
 * recieveResponse then turns the response or exception into an ExistResult for the callback. A
 * Context object carries the request, callback and timeout through the async state. Polling uses
 * StartCoroutine, so this component must be on an active object.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;
using System.Collections;

/// <summary>
/// Web上に存在するファイルなのかを確認する
/// </summary>
public class WebCheckURL : MonoBehaviour
{
	public enum ExistResult
	{
		Error = -1,
		NotFound = 0,
		Exist = 1,
	}

	/// <summary>
	/// ハングアップしてるファイルをアクセスしたい時にタイムアウトする時間
	/// </summary>
	const int timeoutSeconds = 10;

	/// <summary>
	/// 非同期でURLにアクセスして存在の　判定を行う
	/// </summary>
	/// <param name="url">指定先</param>
	/// <param name="callback">照合後の処理</param>
	public void IsExistUrlAsync( string url, System.Action<bool> callback )
	{
		// Collapses the three-way result to a bool, so NotFound and Error both report false. Uses
		// the 10-second timeout.
		IsExistUrlAsync(url,(ExistResult result) =>
			{
				callback.Invoke(result == ExistResult.Exist);
				return;
			}, timeoutSeconds );
	}

	/// <summary>
	/// 非同期でURLにアクセスして存在の　判定を行う
	/// </summary>
	/// <param name="url">指定先</param>
	/// <param name="callback">照合後の処理</param>
	/// <param name="timeout">タイムアウトする時間</param>
	public void IsExistUrlAsync( string url, System.Action<ExistResult> callback, int timeout )
	{
		// エラーが起きる可能性のある処理の付近はCatchしておく
		try {
			// Exceptions thrown while creating or starting the request reach the callback at once,
			// not through the coroutine.
			var request = createRequest( url );

			Context context = new Context();
			context.request  = request;
			context.callback = callback;
			context.timeout  = timeout;

			// No async callback is passed; completion is detected by polling IsCompleted in
			// handleResponse.
			var asyncResult = request.BeginGetResponse( null, context );

			StartCoroutine( handleResponse( asyncResult ) );
		}
		catch( System.Net.WebException e ) {
			// ネットワークエラーがあった場合
			callback.Invoke( GetWebExceptionResult( e ) );
		}
		catch( System.Exception )
		{
			// 他のExceptionが起きた場合
			callback.Invoke( ExistResult.Error );
		}

	}

	/// <summary>
	/// リクエストを作成する
	/// </summary>
	/// <param name="url"></param>
	/// <returns></returns>
	private System.Net.WebRequest createRequest( string url )
	{
		System.Net.WebRequest request = System.Net.WebRequest.Create(url);
		// HEAD fetches only headers, so no body is downloaded. Revalidate makes any cached copy be
		// checked with the server.
		request.Method = "HEAD";
		request.CachePolicy
		= new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Revalidate);
		return request;
	}

	/// <summary>
	/// レスポンスが返ってくるまでの処理を行う
	/// </summary>
	/// <param name="result"></param>
	/// <returns></returns>
	private IEnumerator handleResponse( System.IAsyncResult result )
	{
        float elapsed = 0.0f;
        Context context = (Context)result.AsyncState;
        while (!result.IsCompleted)
        {
            // elapsed grows by Time.deltaTime, so the timeout counts scaled game-time seconds.
            if (elapsed >= context.timeout)
            {
                // Abort ends the pending operation, so recieveResponse still runs. Its
                // EndGetResponse then throws a WebException that maps to Error.
                context.request.Abort();
                break;
            }

            yield return null;

            elapsed += Time.deltaTime;
        }
        recieveResponse(result);
	}

	/// <summary>
	/// レスポンスの処理を行なう
	/// </summary>
	/// <param name="result"></param>
	private void recieveResponse( System.IAsyncResult result )
	{
		Context context = (Context)result.AsyncState;

		System.Net.WebResponse response = null;
		try
		{
			response = context.request.EndGetResponse(result);
			// A non-HTTP response, such as from a file URL, counts as Exist.
			if (response is System.Net.HttpWebResponse)
			{
				var httpResponse = response as System.Net.HttpWebResponse;
				context.callback.Invoke(GetHttpStatusResult(httpResponse.StatusCode));
			}
			else
			{
				context.callback.Invoke(ExistResult.Exist);
			}
		}
		catch( System.Net.WebException e )
		{
			// ネットワークエラーがあった場合
			context.callback.Invoke( GetWebExceptionResult( e ) );
		}
		catch( System.Exception )
		{
			// 他のExceptionが起きた場合(Finallyの処理が呼ばれて終わる)
			context.callback.Invoke( ExistResult.Error );
		}
		finally
		{
			// Closes the response on every path that obtained one.
			if (response != null)
				response.Close();
		}
	}

	/// <summary>
	/// WebException時に、その原因となるレスポンスが返ってくるかを確認する
	/// </summary>
	/// <param name="ex"></param>
	/// <returns></returns>
	private ExistResult GetWebExceptionResult( System.Net.WebException ex )
	{
		var status = ex.Status;
		// 4xx and 5xx replies arrive as a WebException with ProtocolError, and their status code
		// is mapped like a normal reply, so 404 gives NotFound. Other statuses, such as timeouts
		// or name resolution failures, give Error.
		if (status == System.Net.WebExceptionStatus.ProtocolError)
		{
			var response = ex.Response;
			if (response is System.Net.HttpWebResponse)
			{
				System.Net.HttpWebResponse httpResponse = response as System.Net.HttpWebResponse;
				return GetHttpStatusResult(httpResponse.StatusCode);
			}
		}
		else if (status == System.Net.WebExceptionStatus.Success)
		{
			return ExistResult.Exist;
		}
		return ExistResult.Error;
	}

	/// <summary>
	/// Web上のファイルの存在の可否の判定を行う
	/// </summary>
	private ExistResult GetHttpStatusResult(System.Net.HttpStatusCode status)
	{
		// 403 is treated like 404 as not found. Any other code below 400 (e.g. 200 or 304) is
		// Exist, and the rest, such as 500, are Error.
		if ((status == System.Net.HttpStatusCode.Forbidden)
		    || (status == System.Net.HttpStatusCode.NotFound))
		{
			return ExistResult.NotFound;
		}
		else if (status < System.Net.HttpStatusCode.BadRequest)
		{
			return ExistResult.Exist;
		}
		return ExistResult.Error;
	}

	/// <summary>
	/// 非同期でレスポンスが返ってくるまで保持しておく情報
	/// </summary>
	private class Context
	{
		public System.Net.WebRequest request;
		public System.Action<ExistResult> callback;
		/// <summary>
		/// Seconds, compared against accumulated frame time in handleResponse.
		/// </summary>
		public float timeout;
	}
}
