/*
 * Contract for storing and retrieving transfer data in a cloud backup. Every call is asynchronous
 * and reports through a callback, which is optional for Authenticate, Upload and Delete.
 */
using System;
using CloudBackupService.Protocol;

// クラウドバックアップサービス (引き継ぎ情報の保存)
public interface ICloudBackupService
{
	bool authenticated { get; }
	DateTime lastUploadTime { get; }
	void Authenticate(Authenticate.Request req, AsyncCallback<Authenticate.Response> callback = null);
	void Upload(Upload.Request req, AsyncCallback<Upload.Response> callback = null);
	void Download(Download.Request req, AsyncCallback<Download.Response> callback);
	void CheckUploaded(CheckUploaded.Request req, AsyncCallback<CheckUploaded.Response> callback);
	void Delete(Delete.Request req, AsyncCallback<Delete.Response> callback = null);
}
