/*
 * Runs queued WWW requests one at a time, in arrival order. Request only appends to the list.
 * Update starts the head of requestList whenever no work is current. Coroutine issues the WWW and
 * waits under a stall timeout. It then reports through the callback, removes the work and clears
 * currentWork so the next request can start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WwwRequestService : MonoBehaviour, IAsyncRequest<WwwRequestService.RequestContext, WwwRequestService.ResultContext>
{
	public class RequestContext
	{
		public string	url;
		public WWWForm	form;
	}

	public class ResultContext
	{
		public WWW www;
	}

	protected class WorkContext
	{
		public RequestContext	request;
		public WWW	www;
		public AsyncCallback<ResultContext>	callback;
		/// <summary>
		/// Set by the timeout watcher when the transfer stalls; Success means no stall was
		/// detected.
		/// </summary>
		public AsyncRequestError	timeOutCheckError = AsyncRequestError.Success;
		
		public WorkContext(RequestContext request, AsyncCallback<ResultContext> callback)
		{
			this.request	= request;
			this.callback	= callback;
		}
	}

	const int timeoutSeconds = 60;

	protected WorkContext	currentWork	= null;
	protected List<WorkContext>	requestList = new List<WorkContext>();
	
	public void Request(RequestContext req, AsyncCallback<ResultContext> callback)
	{
		requestList.Add(new WorkContext(req, callback));
	}

	IEnumerator Coroutine(WorkContext context)
	{
		var	err		= AsyncRequestError.Success;
		var	result	= new ResultContext();
		
		// A form selects the POST constructor; without one the request is a GET.
		if(context.request.form == null)
			result.www	= new WWW(context.request.url);
		else
			result.www	= new WWW(context.request.url, context.request.form);

		//タイムアウトのために保持
		context.www	= result.www;

		yield return StartCoroutine( CheckTimeoutAndPauseCotoutine(context) );

		if(result.www.isDone)
		{
			if(!string.IsNullOrEmpty(result.www.error))
			{
				err		= AsyncRequestError.WebRequestError;
			}
		}
		else
		{
			result.www.Dispose();
			result.www	= null;
			if (context.timeOutCheckError != AsyncRequestError.Success) 
			{
				err = context.timeOutCheckError;
			} 
			else 
			{
				err = AsyncRequestError.WebRequestTimeout;
			}
		}

		if(context.callback != null)
		{
			context.callback(result, err);
		}
		requestList.Remove(context);
		currentWork	= null;
	}

	private IEnumerator CheckTimeoutAndPauseCotoutine(WorkContext work)
	{
		float t = Time.time;
		float lastProgress = work.www.progress;
		float lastUploadProgress = work.www.uploadProgress;
		while (!work.www.isDone)
		{
			// Download と Upload のどちらかが進んだら、待機時間リセット
			if(lastProgress < work.www.progress)
			{
				t = Time.time;
				lastProgress = work.www.progress;
			}
			if(lastUploadProgress < work.www.uploadProgress)
			{
				t = Time.time;
				lastUploadProgress = work.www.uploadProgress;
			}

			// The 60-second limit counts from the last progress in either download or upload, so a
			// transfer that keeps moving never times out. For example, progress at 30 s pushes the
			// deadline to 90 s.
			if (Time.time - t < timeoutSeconds)
			{
				yield return null;
			}
			else
			{
				work.timeOutCheckError = AsyncRequestError.AssetBundleLoadTimeout;
				break;
			}
		}
		yield return null;
	}

	// Update is called once per frame
	void Update ()
	{
		if(requestList.Count != 0 && currentWork == null)
		{
			// Only the first entry runs, and it stays listed until its coroutine finishes;
			// currentWork blocks further starts meanwhile.
			currentWork	= requestList[0];
			StartCoroutine(Coroutine(currentWork));
		}
	}
}
