/*
 * Keeps a user ID and passphrase in an AES-CBC encrypted JSON file under persistentDataPath.
 * Request runs Load, Save or Delete synchronously and reports the result through the callback, and
 * the data property loads lazily on first read. The file holds a random 16-byte IV followed by the
 * ciphertext. The key is a SHA-256 hash of a fixed string, so every install derives the same key.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

// ユーザーIDとパスフレーズを暗号化して persistentDataPath のファイルに保存する
public class LocalSaveDataService : MonoBehaviour, IAsyncRequest<LocalSaveDataService.RequestContext, LocalSaveDataService.ResultContext>
{
	public enum RequestType { Load, Save, Delete }

	public class RequestContext
	{
		public RequestType type;
		public RequestContext(RequestType type) { this.type = type; }
	}

	public class ResultContext {}

	public class Data
	{
		public string userID;
		public string passPhrase;
	}

	/// <summary>
	/// SHA-256 yields 32 bytes, which selects AES-256.
	/// </summary>
	private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("GARRIREXRacing.LocalSaveData"));
	private Data _data;

	// 未読込(null)なら読み込む。ファイルが無ければ空のデータ(userID == null)
	public Data data {
		// A failed load still leaves an empty Data, so the getter returns non-null.
		get { if (_data == null) Load(); return _data; }
		set { _data = value; }
	}

	private static string path {
		get { return Path.Combine(Application.persistentDataPath, "localsave.dat"); }
	}

	public void Request(RequestContext request, AsyncCallback<ResultContext> callback)
	{
		AsyncRequestError err;
		switch (request.type) {
		case RequestType.Load:		err = Load(); break;
		case RequestType.Save:		err = Save(); break;
		case RequestType.Delete:	err = Delete(); break;
		default:					err = AsyncRequestError.LocalSaveDataServiceInternalUnknownRequestType; break;
		}
		if (callback != null) {
			callback(new ResultContext(), err);
		}
	}

	private AsyncRequestError Load()
	{
		// Reset before any check, so every failure path leaves empty data rather than stale data.
		_data = new Data();
		if (!File.Exists(path)) {
			return AsyncRequestError.LocalSaveDataServiceLoadFileNotFound;
		}
		byte[] bytes;
		try { bytes = File.ReadAllBytes(path); } catch (Exception) { return AsyncRequestError.LocalSaveDataServiceInternalFileOpenFail; }
		string json;
		try {
			using (Aes aes = Aes.Create()) {
				aes.Key = key;
				// The first 16 bytes are the IV written by Save and the rest is ciphertext; a file
				// shorter than 16 bytes throws here and is reported as a decrypt failure.
				json = Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16)));
			}
		} catch (Exception) { return AsyncRequestError.LocalSaveDataServiceInternalDecryptFail; }
		try { _data = JsonHelper.Deserialize<Data>(json) ?? new Data(); } catch (Exception) { return AsyncRequestError.LocalSaveDataServiceInternalJsonDeserializeFail; }
		return AsyncRequestError.Success;
	}

	private AsyncRequestError Save()
	{
		if (_data == null) {
			return AsyncRequestError.LocalSaveDataServiceInternalNullData;
		}
		byte[] bytes;
		try {
			using (Aes aes = Aes.Create()) {
				aes.Key = key;
				// A new IV on every save means identical data encrypts differently each time.
				byte[] iv = RandomNumberGenerator.GetBytes(16);
				byte[] body = aes.EncryptCbc(Encoding.UTF8.GetBytes(JsonHelper.Serialize(_data)), iv);
				bytes = new byte[iv.Length + body.Length];
				iv.CopyTo(bytes, 0);
				body.CopyTo(bytes, iv.Length);
			}
		} catch (Exception) { return AsyncRequestError.LocalSaveDataServiceInternalCryptFail; }
		try { File.WriteAllBytes(path, bytes); } catch (Exception) { return AsyncRequestError.LocalSaveDataServiceSaveFaild; }
		return AsyncRequestError.Success;
	}

	private AsyncRequestError Delete()
	{
		// Memory is cleared even when no file exists.
		_data = new Data();
		if (!File.Exists(path)) {
			return AsyncRequestError.LocalSaveDataServiceDeleteFileNotFound;
		}
		try { File.Delete(path); } catch (Exception) { return AsyncRequestError.LocalSaveDataServiceDeleteFaild; }
		return AsyncRequestError.Success;
	}
}
