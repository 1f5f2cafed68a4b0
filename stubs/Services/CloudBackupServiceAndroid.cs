// Stand-in for the Google saved-games backup service CloudBackupServiceAndroid (not the real SDK): never authenticated, so
// every call reports its "not authenticated" error (Authenticate: CloudBackupServiceAuthenticateFailed); nothing is stored.
using System;
using UnityEngine;
using CloudBackupService.Protocol;

/// <summary>
/// Each call answers at once, inside the call, with an empty response and its error code; Answer
/// skips a null callback, so callers may leave out the optional ones.
/// </summary>
public class CloudBackupServiceAndroid : MonoBehaviour, ICloudBackupService
{
	public bool authenticated { get { return false; } }
	public DateTime lastUploadTime { get { return DateTime.MinValue; } }

	public void Authenticate(Authenticate.Request req, AsyncCallback<Authenticate.Response> callback = null)
	{
		Answer(callback, new Authenticate.Response(), AsyncRequestError.CloudBackupServiceAuthenticateFailed);
	}

	public void Upload(Upload.Request req, AsyncCallback<Upload.Response> callback = null)
	{
		Answer(callback, new Upload.Response(), AsyncRequestError.CloudBackupServiceUploadNotAuthenticate);
	}

	public void Download(Download.Request req, AsyncCallback<Download.Response> callback)
	{
		Answer(callback, new Download.Response(), AsyncRequestError.CloudBackupServiceDownloadNotAuthenticate);
	}

	public void CheckUploaded(CheckUploaded.Request req, AsyncCallback<CheckUploaded.Response> callback)
	{
		Answer(callback, new CheckUploaded.Response(), AsyncRequestError.CloudBackupServiceCheckUploadedNotAuthenticate);
	}

	public void Delete(Delete.Request req, AsyncCallback<Delete.Response> callback = null)
	{
		Answer(callback, new Delete.Response(), AsyncRequestError.CloudBackupServiceDeleteNotAuthenticate);
	}

	static void Answer<T>(AsyncCallback<T> callback, T res, AsyncRequestError err)
	{
		if (callback != null) callback(res, err);
	}
}
