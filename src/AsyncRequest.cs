/*
 * Defines the callback delegate, the error codes and the service interfaces that the program's
 * asynchronous requests share. A request method takes a request object and an AsyncCallback<T>. It
 * reports completion by passing a result together with an AsyncRequestError, so the error value is
 * the signal a caller branches on. Error codes sit in numeric bands per subsystem, and codes from
 * 10000 up are grouped as errors returned by the server. GPGSIds holds fixed achievement
 * identifier strings. ICarMoveAI sits outside the callback pattern and exposes input flags, a
 * rocket start state and scheduled drift values, after being bound to a CarScript through Setup.
 */
using System;

/// <summary>
/// The delegate is generic and declared outside any namespace, so it coexists with the non-generic
/// System.AsyncCallback brought in by the using directive, and a reference written with a type
/// argument, such as AsyncCallback&lt;Response&gt;, binds to this one. Result and error arrive in
/// the same call, so a callee reports failure by passing a code alongside whatever result it holds,
/// and a caller checks err before trusting result.
/// </summary>
public delegate void AsyncCallback<T>(T result, AsyncRequestError err);

/// <summary>
/// The enum uses the default int underlying type. Code that compares or stores these numbers
/// depends on each member keeping its value, so a new member belongs in an unused number of its
/// band rather than shifting existing ones. Most bands are one hundred wide, as their headings
/// show.
/// </summary>
public enum AsyncRequestError
{
    /// <summary>
    /// Uninitialized is -1 rather than 0, so default(AsyncRequestError), a new field or an unset
    /// array element reads as Success, not Uninitialized. Code that needs a not-yet-set marker must
    /// assign Uninitialized explicitly.
    /// </summary>
    Uninitialized = -1,  // for uninitialized value

    // 0~999: common
    Success = 0,
    /// <summary>
    /// All four aliases share the value 0 with Success, so a comparison against any of them is the
    /// same test. Because several names share one value, Enum.ToString on 0 may return any of them,
    /// and logs should not rely on which name appears.
    /// </summary>
    None = Success, NoError = Success, OK = Success, SUCCESS = Success,
    
    // 100~199: AssetBundleLoadService
    AssetBundleLoadServiceNotFound = 100,
    /// <summary>
    /// From here the band's codes describe load outcomes, 101 to 105, kept apart from 100, which
    /// names the service itself being absent. Several bands open this way (100, 200, 300, 500,
    /// 1000), so a caller can tell a missing service from a failed operation by value alone.
    /// </summary>
    AssetBundleLoadFaild = 101,
    AssetBundleLoadDownloadNotAssetBundle = 102,
    AssetBundleLoadTimeout = 103,
    AssetBundleLoadFaildFromCache = 104,
    AssetBundleLoadFaildPause = 105,

    // 200~299: AssetBundlePathService
    AssetBundlePathServiceNotFound = 200,
    AssetBundlePathServiceNotValid = 201,

    // 300~399: AssetBundleVersionCheckService
    AssetBundleVersionCheckServiceNotFound = 300,
    /// <summary>
    /// The version check band gives separate codes to a missing key (304), a download version
    /// mismatch (305) and a bundle version mismatch (306), so a handler can react to each mismatch
    /// differently.
    /// </summary>
    AssetBundleVersionCheckFaild = 301,
    AssetBundleVersionCheckNotFound = 302,
    AssetBundleVersionCheckDownloadNotFound = 303,
    AssetBundleVersionCheckDownloadNotFoundKey = 304,
    AssetBundleVersionCheckDownloadVersionMissmatch = 305,
    AssetBundleVersionCheckBundleVersionMissmatch = 306,

    // 400~499: CarFactory
    CarFactoryRequestNull = 400,
    /// <summary>
    /// A null request (400) and a null car parameter inside a request (401) get distinct codes, so
    /// the value shows which level was missing.
    /// </summary>
    CarFactoryRequestCarParameterNull = 401,
    CarFactoryWheelFactoryServiceNotFound = 402,

    // 500~599: StageFactory
    StageFactoryStageModelFactoryNotFound = 500,
    StageFactoryModelNameTextAssetNotFound = 501,

    // 600~699: LocalSaveDataService
    // internal
    LocalSaveDataServiceInternalUnknownRequestType = 600,
    /// <summary>
    /// The internal run 600 to 609 and the external run 610 to 613 share one band, so a range test
    /// such as value &gt;= 600 &amp;&amp; value &lt;= 609 separates them without listing members.
    /// </summary>
    LocalSaveDataServiceInternalFileOpenFail = 601,
    LocalSaveDataServiceInternalAsyncContinue = 602,
    LocalSaveDataServiceInternalNullAsyncResult = 603,
    LocalSaveDataServiceInternalFileSizeNotEqual = 604,
    LocalSaveDataServiceInternalNullData = 605,
    LocalSaveDataServiceInternalJsonSerializeFail = 606,
    LocalSaveDataServiceInternalJsonDeserializeFail = 607,
    /// <summary>
    /// Encryption (608) and decryption (609) failures have separate codes, so the direction of the
    /// failed step can be read from the value.
    /// </summary>
    LocalSaveDataServiceInternalCryptFail = 608,
    LocalSaveDataServiceInternalDecryptFail = 609,
    // external
    LocalSaveDataServiceLoadFileNotFound = 610,
    LocalSaveDataServiceDeleteFileNotFound = 611,
    LocalSaveDataServiceSaveFaild = 612,
    LocalSaveDataServiceDeleteFaild = 613,

    // 700~799: web request
    WebRequestError = 700, // web request error
    /// <summary>
    /// Timeouts appear under several distinct values: 701 here, 1100, 1131 and 1165 further down. A
    /// check for any timeout must list each of them, because no single range covers them all.
    /// </summary>
    WebRequestTimeout = 701, // web request timeout

    // 800~899: BsConnectionService
    BsPacketDecodeFaild = 800,
    /// <summary>
    /// Packet decoding failures (800, 801) come before per-message serialize or deserialize
    /// failures (802 to 809). Each message type has its own code, so the value names the message
    /// that failed.
    /// </summary>
    BsPacketHeaderDecodeFaild = 801,
    UserItemsGetGasolinesInfoResponseSerializeFailed = 802,
    UserItemsUseGasolineResponseSerializeFailed = 803,
    UserItemsUseGasolineHalfResponseSerializeFailed = 804,
    ShopsGetItemsInfoSerializeFailed = 805,
    GetStoryMissionStagesInfoResponseSerializeFailed = 806,
    GetStoryMissionMissionsInfoSerializeFailed = 807,
    ViewApiCallSerializeFailed = 808,
    ViewApiCallDeserializeFailed = 809,

    // 900~999: InGameStoreService
    InGameStoreRequestProductDataFaild = 900,
    /// <summary>
    /// The in-game store band runs from 900 to 904. Its members are explicitly numbered, so their
    /// spelling can change without changing their values.
    /// </summary>
    InGameStoreRequestPurchaseFailed = 901,
    InGameSrorePendingTransactionTransactionIdentifierNotFound = 902,
    InGameStoreRestoreComplatedTransactionsFailed = 903,
    InGameStoreRestoreBillingNotSupported = 904,

    // 1000~1099: PendingTransactionService
    PendingTransactionInGameStoreServiceNotFound = 1000,
    /// <summary>
    /// Codes 1000 and 1001 name two different services being absent, while 1002 to 1004 cover the
    /// pending transaction work itself.
    /// </summary>
    PendingTransactionBsConnectionServiceNotFound = 1001,
    PendingTransactionFaildTransactions = 1002,
    PendingTransactionCurrentTransactionIsNull = 1003,
    PendingTransactionBirthdayNotFound = 1004,

    // 1100~1199: HttpWebRequestService
    HttpWebRequestServiceRequestTimeout     = 1100,   // タイムアウト
    /// <summary>
    /// The HttpProtocol members are numbered from 1101 in status order, so the enum value is not
    /// the HTTP status: 200 OK is 1103 and 404 Not Found is 1127. The names match
    /// System.Net.HttpStatusCode members, including its alias pairs.
    /// </summary>
    HttpProtocolContinue                    = 1101,   // Http/1.1 100 Continue
    HttpProtocolSwitchingProtocols          = 1102,   // Http/1.1 101 Switching Protocols
    HttpProtocolOK                          = 1103,   // Http/1.1 200 OK
    HttpProtocolCreated                     = 1104,   // Http/1.1 201 Created
    HttpProtocolAccepted                    = 1105,   // Http/1.1 202 Accepted
    HttpProtocolNonAuthoritativeInformation = 1106,   // Http/1.1 203 Non-Authoritative Information
    HttpProtocolNoContent                   = 1107,   // Http/1.1 204 No Content
    HttpProtocolResetContent                = 1108,   // Http/1.1 205 Reset Content
    HttpProtocolPartialContent              = 1109,   // Http/1.1 206 Partial Content
    HttpProtocolMultipleChoices             = 1110,   // Http/1.1 300 Multiple Choices
    /// <summary>
    /// HttpStatusCode gives MultipleChoices and Ambiguous the same status 300, but here they get
    /// separate values, 1110 and 1111. The same holds for the pairs at 301, 302, 303 and 307, so
    /// code that maps a status to this enum must settle on one member of each pair.
    /// </summary>
    HttpProtocolAmbiguous                   = 1111,   // Http/1.1 300 Ambiguous
    HttpProtocolMovedPermanently            = 1112,   // Http/1.1 301 Moved Permanently
    HttpProtocolMoved                       = 1113,   // Http/1.1 301 Moved
    HttpProtocolFound                       = 1114,   // Http/1.1 302 Found
    HttpProtocolRedirect                    = 1115,   // Http/1.1 302 Redirect
    HttpProtocolSeeOther                    = 1116,   // Http/1.1 303 See Other
    HttpProtocolRedirectMethod              = 1117,   // Http/1.1 303 Redirect Method
    HttpProtocolNotModified                 = 1118,   // Http/1.1 304 Not Modified
    HttpProtocolUseProxy                    = 1119,   // Http/1.1 305 UseProxy
    HttpProtocolUnused                      = 1120,   // Http/1.1 306 Unused
    HttpProtocolTemporaryRedirect           = 1121,   // Http/1.1 307 Temporary Redirect
    HttpProtocolRedirectKeepVerb            = 1122,   // Http/1.1 307 Redirect Keep Verb
    HttpProtocolBadRequest                  = 1123,   // Http/1.1 400 Bad Request
    HttpProtocolUnauthorized                = 1124,   // Http/1.1 401 Unauthorized
    HttpProtocolPaymentRequired             = 1125,   // Http/1.1 402 Payment Required
    HttpProtocolForbidden                   = 1126,   // Http/1.1 403 Forbidden
    HttpProtocolNotFound                    = 1127,   // Http/1.1 404 Not Found
    HttpProtocolMethodNotAllowed            = 1128,   // Http/1.1 405 Method Not Allowed
    HttpProtocolNotAcceptable               = 1129,   // Http/1.1 406 Not Acceptable
    HttpProtocolProxyAuthenticationRequired = 1130,   // Http/1.1 407 Proxy Authentication Required
    HttpProtocolRequestTimeout              = 1131,   // Http/1.1 408 Request Timeout
    HttpProtocolConflict                    = 1132,   // Http/1.1 409 Conflict
    HttpProtocolGone                        = 1133,   // Http/1.1 410 Gone
    HttpProtocolLengthRequired              = 1134,   // Http/1.1 411 Length Required
    HttpProtocolPreconditionFailed          = 1135,   // Http/1.1 	412 Precondition Failed
    HttpProtocolRequestEntityTooLarge       = 1136,   // Http/1.1 413 Request Entity Too Large
    HttpProtocolRequestUriTooLong           = 1137,   // Http/1.1 414 Request Uri Too Long
    HttpProtocolUnsupportedMediaType        = 1138,   // Http/1.1 415 Unsupported Media Type
    HttpProtocolRequestedRangeNotSatisfiable= 1139,   // Http/1.1 416 Requested Range Not Satisfiable
    HttpProtocolExpectationFailed           = 1140,   // Http/1.1 417 Expectation Failed
    HttpProtocolInternalServerError         = 1141,   // Http/1.1 500 Internal Server Error
    HttpProtocolNotImplemented              = 1142,   // Http/1.1 501 Not Implemented
    HttpProtocolBadGateway                  = 1143,   // Http/1.1 502 Bad Gateway
    HttpProtocolServiceUnavailable          = 1144,   // Http/1.1 503 Service Unavailable
    HttpProtocolGatewayTimeout              = 1145,   // Http/1.1 504 Gateway Timeout
    HttpProtocolHttpVersionNotSupported     = 1146,   // Http/1.1 505 Http Version Not Supported		
    /// <summary>
    /// The run from 1147 to 1167 uses suffixes that echo System.Net.WebExceptionStatus names. Their
    /// values are consecutive from 1147 and do not follow that library's own numbering.
    /// </summary>
    HttpWebRequestServiceWebExceptionStatusCacheEntryNotFound   =1147,  // 要求されたキャッシュ エントリが見つかりませんでした。
    HttpWebRequestServiceWebExceptionStatusConnectFailure   =1148,      // サービス ポイントでの接続の確立に失敗しました。
    HttpWebRequestServiceWebExceptionStatusConnectionClosed =1149,      // 予期せずに接続が閉じられました。
    HttpWebRequestServiceWebExceptionStatusMessageLengthLimitExceeded   =1150,  // メッセージ長の上限以上のメッセージをサーバーが受け取りました。 
    HttpWebRequestServiceWebExceptionStatusNameResolutionFailure    =1151,  // 名前解決サービスは、要求の名前を解決できませんでした。 
    HttpWebRequestServiceWebExceptionStatusPending  = 1152,             // 内部の非同期要求が保留中です。 
    HttpWebRequestServiceWebExceptionStatusPipelineFailure  =1153,     // 要求が、応答を受信する前にパイプライン設定中の接続で失敗しました。 
    HttpWebRequestServiceWebExceptionStatusProtocolError = 1154,        // 受信された応答が完了しませんでした。 
    HttpWebRequestServiceWebExceptionStatusProxyNameResolutionFailure = 1155, // 名前解決サービスがプロキシ ホストの名前を解決できませんでした。 
    HttpWebRequestServiceWebExceptionStatusReceiveFailure   = 1156,          // サーバーから完全な応答を受信することはできませんでした。
    HttpWebRequestServiceWebExceptionStatusRequestCanceled  = 1157,
    HttpWebRequestServiceWebExceptionStatusRequestProhibitedByCachePolicy   = 1158,   // 指定された HttpWebRequest.CachePolicy は、現在実行中の要求により使用されたキャッシュ情報の使用を禁止したため、WebRequest.GetResponse().GetResponse は失敗しました。 
    HttpWebRequestServiceWebExceptionStatusRequestRequestProhibitedByProxy  = 1159,  // サーバーへの直接の接続は、HttpWebRequest.Proxy プロパティによって禁止されています。
    HttpWebRequestServiceWebExceptionStatusSecureChannelFailure             = 1160,  // 安全トンネル エラー。
    HttpWebRequestServiceWebExceptionStatusSendFailure                      = 1161, // サーバーへの完全な要求を送信できませんでした。
    HttpWebRequestServiceWebExceptionStatusServerProtocolViolation          = 1162, // サーバー応答が正しい HTTP プロトコル シーケンスではありませんでした。
    HttpWebRequestServiceWebExceptionStatusServerKeepAliveFailure           = 1163, // 保持が失敗しました。保持失敗は、再試行が必要であることを表します。
    /// <summary>
    /// WebExceptionStatusSuccess has the nonzero value 1164, so err == AsyncRequestError.Success is
    /// false for it, and a caller that treats only 0 as success will not take this code as success.
    /// </summary>
    HttpWebRequestServiceWebExceptionStatusSuccess                          = 1164, // エラーがありませんでした。
    HttpWebRequestServiceWebExceptionStatusTimeout                          = 1165, // 要求のタイムアウトの期限が切れました。
    HttpWebRequestServiceWebExceptionStatusTrustFailure                     = 1166, // 信頼関係を確立できませんでした。
    HttpWebRequestServiceWebExceptionStatusUnknownError                     = 1167, // 不明なネットワーク エラー。
    /// <summary>
    /// Code 1168 is the highest in the band, so the numbers 1169 to 1199 are free for new members.
    /// </summary>
    HttpWebRequestServiceRequestStreamWriteError = 1168,              // 要求ストリームの書き込みに失敗しました

    // 1300~1399:RaceStartService
    RaceStartStart                                  = 1300,    // レース開始エラー
    RaceStartUnknownRaceType                        = 1300,    // スタート失敗:未知のレース種別

    // 1400~1499:SNSAvatar
    SNSAvatarNotSupported                           =1400, // platformがUnityEditor
    SNSAvatarLoginFailed                            =1401, //login失敗
    SNSAvatarSessionOpenedButInvalid                =1402, //FacebookのSessionがopenだけれどinvalid
    SNSAvatarGraphRequestError                      =1403, // GraphRequest失敗
    SNSAvatarGraphRequestNullObj                    =1404, // GraphRequestでのgetProfileで null オブジェクト返された
    SNSAvatarGraphRequestNoUserid                   =1405, // GraphRequestでIdがない
    SNSAvatarGraphRequestNoFirstName                =1406, // GraphRequestでFirstNameがない
    // 1500~1599:TapjoyConnect
    TapjoyConnectFailed                             = 1500, //TapjoyのConnectに失敗
    TapjoyRequestFailed                             = 1501, //Tapjoyのactionステートへの移行が失敗
    TapjoyContentsNotAvailable                      = 1502, //Tapjoyのactionコンテンツがありません
    // 1600~1699:CloudBackupService
    CloudBackupServiceAuthenticateFailed                                = 1600, // CloudBackupService:CheckUploadedChanged() 未ログインエラー:　認証失敗
    CloudBackupServiceCheckUploadedNotCloudBackup                       = 1601, // CloudBackupService:CheckUploaded() クラウドバックアップが有効でない
    CloudBackupServiceCheckUploadedNotAuthenticate                      = 1602, // CloudBackupService:CheckUploaded() 未ログインエラー:　認証失敗
    CloudBackupServiceCheckUploadedGetInfoFailed                        = 1603, // CloudBackupService:CheckUploaded() 未ログインエラー:　GetInfo()失敗
    CloudBackupServiceCheckUploadedWaitGetInfoFailed                    = 1604, // CloudBackupService:CheckUploaded() 未ログインエラー:　WaitGetInfo失敗
    CloudBackupServiceCheckUploadedCloudFileOpenFiled                   = 1605, // CloudBackupService:CheckUploaded() OpenWithMetadata() 失敗
    CloudBackupServiceCheckUploadedCloudFileReadFiled                   = 1606, // CloudBackupService:CheckUploaded() CloudFile未作成
    CloudBackupServiceCheckUploadedCloudFileDecryptFiled                = 1607, // CloudBackupService:CheckUploaded() 復号処理に失敗した
    CloudBackupServiceCheckUploadedNotUploaded                          = 1608, // CloudBackupService:CheckUploaded() CloudFileに未ログインで保存されたキャラは存在しない
    CloudBackupServiceUploadNotCloudBackup                              = 1609, // CloudBackupService:Upload() クラウドバックアップが有効でない
    CloudBackupServiceUploadNotAuthenticate                             = 1610, // CloudBackupService:Upload() 未ログインエラー:　認証失敗
    CloudBackupServiceUploadGetInfoFailed                               = 1611, // CloudBackupService:Upload()  未ログインエラー:　GetInfo()失敗
    CloudBackupServiceUploadWaitGetInfoFailed                           = 1612, // CloudBackupService:Upload()  未ログインエラー:　WaitGetInfo失敗
    CloudBackupServiceUploadCloudFileOpenFiled                          = 1613, // CloudBackupService:Upload() OpenWithMetadata() 失敗
    CloudBackupServiceUploadCloudFileWriteFiled                         = 1614, // CloudBackupService:Upload() CloudFile未作成
    CloudBackupServiceUploadCloudFileCryptFiled                         = 1615, // CloudBackupService:Upload() 暗号化処理に失敗した
    CloudBackupServiceUploadCloudFileReadFiled                          = 1616, // CloudBackupService:Upload() CloudFileの作成、書き込みに失敗
    CloudBackupServiceDeleteNotCloudBackup                              = 1617, // CloudBackupService:Delete() クラウドバックアップが有効でない
    CloudBackupServiceDeleteNotAuthenticate                             = 1618, // CloudBackupService:Delete() 未ログインエラー:　認証失敗
    CloudBackupServiceDeleteGetInfoFailed                               = 1619, // CloudBackupService:Delete() 未ログインエラー:　GetInfo()失敗
    CloudBackupServiceDeleteWaitGetInfoFailed                           = 1620, // CloudBackupService:Delete() 未ログインエラー:　WaitGetInfo失敗
    CloudBackupServiceDeleteCloudFileOpenFiled                          = 1621, // CloudBackupService:Delete() OpenWithMetadata() 失敗
    CloudBackupServiceDeleteCloudFileReadFiled                          = 1622, // CloudBackupService:Delete() CloudFile未作成
    CloudBackupServiceDeleteCloudFileDecryptFiled                       = 1623, // CloudBackupService:Delete() 復号処理に失敗した
    CloudBackupServiceDeleteNotUploaded                                 = 1624, // CloudBackupService:Delete() クラウドにバックアップデータが存在しない
    CloudBackupServiceDeleteCloudFileDeleteFiled                        = 1625,
    /// <summary>
    /// The Download run starts at an authentication code and has no code for backup being disabled,
    /// unlike the CheckUploaded, Upload and Delete runs.
    /// </summary>
    CloudBackupServiceDownloadNotAuthenticate                           = 1626, // GoogleクラウドからDownloadする場合は、Googleアカウントにログイン済みであること
    CloudBackupServiceDownloadCloudFileOpenFiled                        = 1627, // CloudFileのOpenに失敗
    CloudBackupServiceDownloadCloudFileReadFiled                        = 1628, // CloudFileの読み込みに失敗
    CloudBackupServiceDownloadNotUploaded                               = 1629, // CloudにアクセスしたがSPCloudBackupSaveDataなファイルが存在しない -> 復帰ボタン押していないのでおかしい
    CloudBackupServiceDownloadCloudFileDecryptFiled                     = 1630, // クラウドファイルの復号処理に失敗
    CloudBackupServiceDownloadNotDownloaded                             = 1631,

    // 999x
    NotSupportPlatform                              = 9998, // 対応してないプラットフォーム
    Unknown                                         = 9999, // 不明( web通信エラー )

    // 10000～: サーバから返ってくるエラー
    BsPacketServerError                             = 10000, // BsPacketの中のError
    // 呼び出し側が使う名前 (サーバからの値は不明: 既存の後に振る)
    SendRaceResult, Maintenance, RetryTransfer, TransferInputError, TransferShortPeriod,
    /// <summary>
    /// The members here and on the line above have no initializer, so each takes the previous value
    /// plus one, counting from BsPacketServerError at 10000. SendRaceResult is 10001,
    /// TransferShortPeriod is 10005, the first name on this line is 10006 and
    /// APP_USER_DUPLICATION_TEXT_ERROR is 10015. Inserting or reordering a name anywhere in this
    /// run renumbers every later one.
    /// </summary>
    EXTERNAL_PAYMENT_EXECUTE_FAILED, GarrirexIdLoginUserNotFound, GarrirexIdLoginRetryOverLimit,
    Game_Execute_Failed, SendPacket_InAppPurchase_ExecuteFailed, Result_IdTransfer_CurrentDataInvalid,
    Result_IdTransfer_IossGameToken_InvalidLANDALINAccount, Result_IdTransfer_IossGameToken_NoneMatchPackageName,
    APP_USER_NAME_ERROR, APP_USER_DUPLICATION_TEXT_ERROR,
    /// <summary>
    /// The explicit 12033 and 12035 end the implicit count, which leaves 10016 to 12032 and 12034
    /// unassigned. A member without an initializer added after 12035 would take 12036.
    /// </summary>
    REQ_ERR_SERVER_ERR_SERIAL_CODE_TERM_OUT         = 12033, // HCSerialCodeScript.cs のコメント
    REQ_ERR_SERVER_ERR_SERIAL_CODE_ERROR            = 12035, // 同上

    // ~20000 予備
};

/// <summary>
/// The identifiers are const strings, so the compiler copies each value into every place that uses
/// it, and code in another assembly keeps the old value until it is rebuilt. The members differ
/// only by suffix, and achievement_ with an empty suffix is still a separate identifier.
/// </summary>
public static class GPGSIds
{
    public const string achievement_4 = "CgkI6vqUj6AREAIQIQ";
    public const string achievement_5 = "CgkI6vqUj6AREAIQIg";
    public const string achievement_6 = "CgkI6vqUj6AREAIQIw";
    public const string achievement_7 = "CgkI6vqUj6AREAIQQw";
    public const string achievement_frmrrr = "CgkI6vqUj6AREAIQNg";
    public const string achievement_honda = "CgkI6vqUj6AREAIQMg";
    public const string achievement_lv20 = "CgkI6vqUj6AREAIQEA";
    public const string achievement_lv10 = "CgkI6vqUj6AREAIQDw";
    public const string achievement_lv100 = "CgkI6vqUj6AREAIQEg";
    public const string achievement_awd = "CgkI6vqUj6AREAIQNw";
    public const string achievement_ = "CgkI6vqUj6AREAIQPg";
    public const string achievement_ff = "CgkI6vqUj6AREAIQNQ";
    /// <summary>
    /// Each constant is referenced by name, so the order of declaration here has no effect on any
    /// value.
    /// </summary>
    public const string achievement_lv50 = "CgkI6vqUj6AREAIQEQ";
}

/// <summary>
/// Each operation pairs a Request and a Response type nested under AchievementService.Protocol by
/// operation name. Completion arrives through AsyncCallback, so a failure comes back as an
/// AsyncRequestError rather than a thrown exception.
/// </summary>
public interface IAchievementService
{
    /// <summary>
    /// The property has only a getter, so callers cannot set the sign-in state through this
    /// interface.
    /// </summary>
    bool authenticated { get; }
    void Authenticate(AchievementService.Protocol.Authenticate.Request req, AsyncCallback<AchievementService.Protocol.Authenticate.Response> callback);
    void SignOut(AchievementService.Protocol.SignOut.Request req, AsyncCallback<AchievementService.Protocol.SignOut.Response> callback);
    void ReportProgress(AchievementService.Protocol.ReportProgress.Request req, AsyncCallback<AchievementService.Protocol.ReportProgress.Response> callback);
    void ShowAchievementsUI(AchievementService.Protocol.ShowAchievementsUI.Request req, AsyncCallback<AchievementService.Protocol.ShowAchievementsUI.Response> callback);
    void LoadAchievementDescriptions(AchievementService.Protocol.LoadAchievementDescriptions.Request req, AsyncCallback<AchievementService.Protocol.LoadAchievementDescriptions.Response> callback);
}

/// <summary>
/// Unlike the other services here, these methods take no callback and return void, so a caller gets
/// no completion or error signal from them.
/// </summary>
public interface IAdvertiseService
{
    void Initialize();
    void SendFinishTutorial();
    /// <summary>
    /// The price is passed twice: item_price as a double with its currency string, and buy_jpy as
    /// an int, so the caller must supply both values.
    /// </summary>
    void SentPayment(string item_name, int item_num, string item_price_currency, double item_price, int buy_jpy);
    void SendLogin();
    void SendShareSocialNetwork();
}

/// <summary>
/// This is the generic form of the request-and-callback shape. Any service method written as void
/// X(Req, AsyncCallback&lt;Res&gt;) fits it, with RequestContext and ResultContext acting as
/// ordinary type parameters despite their names.
/// </summary>
public interface IAsyncRequest<RequestContext, ResultContext>
{
    void Request(RequestContext request, AsyncCallback<ResultContext> callback);
}

/// <summary>
/// Each server endpoint gets one method, whose Request and Response types live in the protocol
/// namespace under a type named for that endpoint. Every method reports through AsyncCallback with
/// an AsyncRequestError.
/// </summary>
public interface IBsConnectionService
{
    string lastLoginDateUtc { get; } // Utcの日付まで(時刻抜き)
    /// <summary>
    /// The property's type is the SucceedInfo nested in the TransferWaitGetInfo response, so it has
    /// the same shape as that call's success data.
    /// </summary>
    JalvoDex.Protocol.TransferWaitGetInfo.Response.SucceedInfo lastTransferGetInfo { get; }

    void TopGetApiUrl(JalvoDex.Protocol.TopGetApiUrl.Request req, AsyncCallback<JalvoDex.Protocol.TopGetApiUrl.Response> callback);
    /// <summary>
    /// ObsoleteAttribute with only a message makes each call to Registeruser a compiler warning,
    /// not an error, so existing callers still build.
    /// </summary>
    [System.ObsoleteAttribute("UsersRegisterを使用してください")]
    void Registeruser(JalvoDex.Protocol.RegisterUser.Request req, AsyncCallback<JalvoDex.Protocol.RegisterUser.Response> callback);
    /// <summary>
    /// UsersRegister and UsersVerify are one of several Register and Verify pairs, along with
    /// profile greeting comments, friend chat, team and team string. The interface itself does not
    /// enforce any order between the two calls.
    /// </summary>
    void UsersRegister(JalvoDex.Protocol.UsersRegister.Request req, AsyncCallback<JalvoDex.Protocol.UsersRegister.Response> callback);
    void UsersVerify(JalvoDex.Protocol.UsersVerify.Request req, AsyncCallback<JalvoDex.Protocol.UsersVerify.Response> callback);
    void Login(JalvoDex.Protocol.Login.Request req, AsyncCallback<JalvoDex.Protocol.Login.Response> callback);
    void GetBase(JalvoDex.Protocol.GetBase.Request req, AsyncCallback<JalvoDex.Protocol.GetBase.Response> callback);
    void UserItemsGetGasolinesInfo(JalvoDex.Protocol.UserItemsGetGasolinesInfo.Request req, AsyncCallback<JalvoDex.Protocol.UserItemsGetGasolinesInfo.Response> callback);
    void UserItemsUseGasoline(JalvoDex.Protocol.UserItemsUseGasoline.Request req, AsyncCallback<JalvoDex.Protocol.UserItemsUseGasoline.Response> callback);
    void UserItemsUseGasolineHalf(JalvoDex.Protocol.UserItemsUseGasolineHalf.Request req, AsyncCallback<JalvoDex.Protocol.UserItemsUseGasolineHalf.Response> callback);
    void UserItemsSnsContribution(JalvoDex.Protocol.UserItemsSnsContribution.Request req, AsyncCallback<JalvoDex.Protocol.UserItemsSnsContribution.Response> callback);
    void UserItemsGetPartsActivateTicketNum(JalvoDex.Protocol.UserItemsGetPartsActivateTicketNum.Request req, AsyncCallback<JalvoDex.Protocol.UserItemsGetPartsActivateTicketNum.Response> callback);
    /// <summary>
    /// The method name and its protocol type names differ (UserItems versus UserParts), so a search
    /// by the type name UserPartsUsePartsActivateTicket finds the types, not this method.
    /// </summary>
    void UserItemsPartsActivateTicket(JalvoDex.Protocol.UserPartsUsePartsActivateTicket.Request req, AsyncCallback<JalvoDex.Protocol.UserPartsUsePartsActivateTicket.Response> callback);
    void UsersInputInvitationCode(JalvoDex.Protocol.UsersInputInvitationCode.Request req, AsyncCallback<JalvoDex.Protocol.UsersInputInvitationCode.Response> callback);
    void TopInputSerialCode(JalvoDex.Protocol.TopInputSerialCode.Request req, AsyncCallback<JalvoDex.Protocol.TopInputSerialCode.Response> callback);
    void UserCarsGetGarageCars(JalvoDex.Protocol.UserCarsGetGarageCars.Request req, AsyncCallback<JalvoDex.Protocol.UserCarsGetGarageCars.Response> callback);
    void UserCarsSetMyCar(JalvoDex.Protocol.UserCarsSetMyCar.Request req, AsyncCallback<JalvoDex.Protocol.UserCarsSetMyCar.Response> callback);
    void UserCarsGetGradeUpCarInfo(JalvoDex.Protocol.UserCarsGetGradeUpCarInfo.Request req, AsyncCallback<JalvoDex.Protocol.UserCarsGetGradeUpCarInfo.Response> callback);
    void UserCarsGradeUpCar(JalvoDex.Protocol.UserCarsGradeUpCar.Request req, AsyncCallback<JalvoDex.Protocol.UserCarsGradeUpCar.Response> callback);
    void UserCarsGetCarBoxCars(JalvoDex.Protocol.UserCarsGetCarBoxCars.Request req, AsyncCallback<JalvoDex.Protocol.UserCarsGetCarBoxCars.Response> callback);
    void UserCarsSwapCars(JalvoDex.Protocol.UserCarsSwapCars.Request req, AsyncCallback<JalvoDex.Protocol.UserCarsSwapCars.Response> callback);
    void CarDressUpsGetDressUpInfo(JalvoDex.Protocol.CarDressUpsGetDressUpInfo.Request req, AsyncCallback<JalvoDex.Protocol.CarDressUpsGetDressUpInfo.Response> callback);
    void CarDressUpsSetDressUp(JalvoDex.Protocol.CarDressUpsSetDressUp.Request req, AsyncCallback<JalvoDex.Protocol.CarDressUpsSetDressUp.Response> callback);
    void CarDressUpsSetColor(JalvoDex.Protocol.CarDressUpsSetColor.Request req, AsyncCallback<JalvoDex.Protocol.CarDressUpsSetColor.Response> callback);
    void CarDressUpsSetWheel(JalvoDex.Protocol.CarDressUpsSetWheel.Request req, AsyncCallback<JalvoDex.Protocol.CarDressUpsSetWheel.Response> callback);
    void CarDressUpsSetNeon(JalvoDex.Protocol.CarDressUpsSetNeon.Request req, AsyncCallback<JalvoDex.Protocol.CarDressUpsSetNeon.Response> callback);
    void CarDressUpsSetSticker(JalvoDex.Protocol.CarDressUpsSetSticker.Request req, AsyncCallback<JalvoDex.Protocol.CarDressUpsSetSticker.Response> callback);
    void UserPartsGetSlotParts(JalvoDex.Protocol.UserPartsGetSlotParts.Request req, AsyncCallback<JalvoDex.Protocol.UserPartsGetSlotParts.Response> callback);
    void UserPartsGetAllParts(JalvoDex.Protocol.UserPartsGetAllParts.Request req, AsyncCallback<JalvoDex.Protocol.UserPartsGetAllParts.Response> callback);
    void UserPartsAttachParts(JalvoDex.Protocol.UserPartsAttachParts.Request req, AsyncCallback<JalvoDex.Protocol.UserPartsAttachParts.Response> callback);
    void UserPartsDetachParts(JalvoDex.Protocol.UserPartsDetachParts.Request req, AsyncCallback<JalvoDex.Protocol.UserPartsDetachParts.Response> callback);
    void UserPartsPowerUp(JalvoDex.Protocol.UserPartsPowerUp.Request req, AsyncCallback<JalvoDex.Protocol.UserPartsPowerUp.Response> callback);
    void UserPartsMaxTuningParts(JalvoDex.Protocol.UserPartsMaxTuningParts.Request req, AsyncCallback<JalvoDex.Protocol.UserPartsMaxTuningParts.Response> callback);
    void UserPartsAllDetachParts(JalvoDex.Protocol.UserPartsAllDetachParts.Request req, AsyncCallback<JalvoDex.Protocol.UserPartsAllDetachParts.Response> callback);
    void SalesGetPartsInfo(JalvoDex.Protocol.SalesGetPartsInfo.Request req, AsyncCallback<JalvoDex.Protocol.SalesGetPartsInfo.Response> callback);
    void SalesGetCarInfo(JalvoDex.Protocol.SalesGetCarInfo.Request req, AsyncCallback<JalvoDex.Protocol.SalesGetCarInfo.Response> callback);
    void SalesSaleParts(JalvoDex.Protocol.SalesSaleParts.Request req, AsyncCallback<JalvoDex.Protocol.SalesSaleParts.Response> callback);
    void SalesSaleCar(JalvoDex.Protocol.SalesSaleCar.Request req, AsyncCallback<JalvoDex.Protocol.SalesSaleCar.Response> callback);
    void SalesSaleMedalCars(JalvoDex.Protocol.SalesSaleMedalCars.Request req, AsyncCallback<JalvoDex.Protocol.SalesSaleMedalCars.Response> callback);
    void SalesGetBuyMedalCarInfo(JalvoDex.Protocol.SalesGetBuyMedalCarInfo.Request req, AsyncCallback<JalvoDex.Protocol.SalesGetBuyMedalCarInfo.Response> callback);
    void SalesBuyMedalCars(JalvoDex.Protocol.SalesBuyMedalCars.Request req, AsyncCallback<JalvoDex.Protocol.SalesBuyMedalCars.Response> callback);
    void LowCarExchangeInfo(JalvoDex.Protocol.LowCarExchangeInfo.Request req, AsyncCallback<JalvoDex.Protocol.LowCarExchangeInfo.Response> callback);
    void LowCarExchangeCarLineup(JalvoDex.Protocol.LowCarExchangeCarLineup.Request req, AsyncCallback<JalvoDex.Protocol.LowCarExchangeCarLineup.Response> callback);
    void LowCarExchangeExecute(JalvoDex.Protocol.LowCarExchangeExecute.Request req, AsyncCallback<JalvoDex.Protocol.LowCarExchangeExecute.Response> callback);
    void GashasGetGashasInfo(JalvoDex.Protocol.GashasGetGashasInfo.Request req, AsyncCallback<JalvoDex.Protocol.GashasGetGashasInfo.Response> callback);
    void GashasGetGashaInfo(JalvoDex.Protocol.GashasGetGashaInfo.Request req, AsyncCallback<JalvoDex.Protocol.GashasGetGashaInfo.Response> callback);
    void GashasTakeGasha(JalvoDex.Protocol.GashasTakeGasha.Request req, AsyncCallback<JalvoDex.Protocol.GashasTakeGasha.Response> callback);
    void GashasGetObjectsRateInfo(JalvoDex.Protocol.GashasGetObjectsRateInfo.Request req, AsyncCallback<JalvoDex.Protocol.GashasGetObjectsRateInfo.Response> callback);
    /// <summary>
    /// The trailing 2 is part of the endpoint type name, and ShopsItemBuy2 below likewise uses
    /// types named ShopsBuyItem2, with the words in a different order.
    /// </summary>
    void GashasTakeGoldGasha2(JalvoDex.Protocol.GashasTakeGoldGasha2.Request req, AsyncCallback<JalvoDex.Protocol.GashasTakeGoldGasha2.Response> callback);
    void ShopsItemsInfo(JalvoDex.Protocol.ShopsItemsInfo.Request req, AsyncCallback<JalvoDex.Protocol.ShopsItemsInfo.Response> callback);
    void ShopsItemBuy2(JalvoDex.Protocol.ShopsBuyItem2.Request req, AsyncCallback<JalvoDex.Protocol.ShopsBuyItem2.Response> callback);
    void ShopsGetGoldsInfo(JalvoDex.Protocol.ShopsGetGoldsInfo.Request req, AsyncCallback<JalvoDex.Protocol.ShopsGetGoldsInfo.Response> callback);
    /// <summary>
    /// The gold purchase is spread over four separate methods, Before, Buy, Verify and AfterVerify.
    /// Each has its own request and callback, so any ordering between them is left to the caller.
    /// </summary>
    void ShopsBeforeBuyGold(JalvoDex.Protocol.ShopsBeforeBuyGold.Request req, AsyncCallback<JalvoDex.Protocol.ShopsBeforeBuyGold.Response> callback);
    void ShopsBuyGold(JalvoDex.Protocol.ShopsBuyGold.Request req, AsyncCallback<JalvoDex.Protocol.ShopsBuyGold.Response> callback);
    void ShopsVerifyBuyGold(JalvoDex.Protocol.ShopsVerifyBuyGold.Request req, AsyncCallback<JalvoDex.Protocol.ShopsVerifyBuyGold.Response> callback);
    void ShopsAfterVerifyBuyGold(JalvoDex.Protocol.ShopsAfterVerifyBuyGold.Request req, AsyncCallback<JalvoDex.Protocol.ShopsAfterVerifyBuyGold.Response> callback);
    void UserPresentsGetPresentsInfo(JalvoDex.Protocol.UserPresentsGetPresentsInfo.Request req, AsyncCallback<JalvoDex.Protocol.UserPresentsGetPresentsInfo.Response> callback);
    void UserPresentsReceive(JalvoDex.Protocol.UserPresentsReceive.Request req, AsyncCallback<JalvoDex.Protocol.UserPresentsReceive.Response> callback);
    void UserPresentsGetReceivedInfo(JalvoDex.Protocol.UserPresentsGetReceivedInfo.Request req, AsyncCallback<JalvoDex.Protocol.UserPresentsGetReceivedInfo.Response> callback);
    /// <summary>
    /// Method names here differ from their type names, for example StoryMissionsGetStagesInfo uses
    /// GetStoryMissionStagesInfo. Error codes 806 and 807 carry the type names.
    /// </summary>
    void StoryMissionsGetStagesInfo(JalvoDex.Protocol.GetStoryMissionStagesInfo.Request req, AsyncCallback<JalvoDex.Protocol.GetStoryMissionStagesInfo.Response> callback);
    void StoryMissionsGetMissionsInfo(JalvoDex.Protocol.GetStoryMissionMissionsInfo.Request req, AsyncCallback<JalvoDex.Protocol.GetStoryMissionMissionsInfo.Response> callback);
    void StoryMissionsReady(JalvoDex.Protocol.StoryMissionReady.Request req, AsyncCallback<JalvoDex.Protocol.StoryMissionReady.Response> callback);
    void StoryMissionsStart(JalvoDex.Protocol.StoryMissionsStart.Request req, AsyncCallback<JalvoDex.Protocol.StoryMissionsStart.Response> callback);
    void StoryMissionsResult(JalvoDex.Protocol.StoryMissionsResult.Request req, AsyncCallback<JalvoDex.Protocol.StoryMissionsResult.Response> callback);
    void VsBattleSelect(JalvoDex.Protocol.VsBattleSelect.Request req, AsyncCallback<JalvoDex.Protocol.VsBattleSelect.Response> callback);
    void ViewApiCall(JalvoDex.Protocol.ViewApiCall.Request req, AsyncCallback<JalvoDex.Protocol.ViewApiCall.Response> callback);
    void TutorialGetInitAvatar(JalvoDex.Protocol.TutorialGetInitAvatar.Request req, AsyncCallback<JalvoDex.Protocol.TutorialGetInitAvatar.Response> callback);
    void TutorialSelectInitAvatar(JalvoDex.Protocol.TutorialSelectInitAvatar.Request req, AsyncCallback<JalvoDex.Protocol.TutorialSelectInitAvatar.Response> callback);
    void TutorialGetInitCar(JalvoDex.Protocol.TutorialGetInitCar.Request req, AsyncCallback<JalvoDex.Protocol.TutorialGetInitCar.Response> callback);
    void TutorialSelectInitCar(JalvoDex.Protocol.TutorialSelectInitCar.Request req, AsyncCallback<JalvoDex.Protocol.TutorialSelectInitCar.Response> callback);
    void TutorialRaceEnd(JalvoDex.Protocol.TutorialRaceEnd.Request req, AsyncCallback<JalvoDex.Protocol.TutorialRaceEnd.Response> callback);
    void TutorialTakeGasha(JalvoDex.Protocol.TutorialTakeGasha.Request req, AsyncCallback<JalvoDex.Protocol.TutorialTakeGasha.Response> callback);
    void TutorialGetGashaObtainInfo(JalvoDex.Protocol.TutorialGetGashaObtainInfo.Request req, AsyncCallback<JalvoDex.Protocol.TutorialGetGashaObtainInfo.Response> callback);
    void TutorialTutorialEnd(JalvoDex.Protocol.TutorialTutorialEnd.Request req, AsyncCallback<JalvoDex.Protocol.TutorialTutorialEnd.Response> callback);
    void TutorialRookieEnd(JalvoDex.Protocol.TutorialRookieEnd.Request req, AsyncCallback<JalvoDex.Protocol.TutorialRookieEnd.Response> callback);
    void AvatarsSelectAvatar(JalvoDex.Protocol.AvatarsSelectAvatar.Request req, AsyncCallback<JalvoDex.Protocol.AvatarsSelectAvatar.Response> callback);
    void RaceReady(JalvoDex.Protocol.RaceReady.Request req, AsyncCallback<JalvoDex.Protocol.RaceReady.Response> callback);
    void RaceStart(JalvoDex.Protocol.RaceStart.Request req, AsyncCallback<JalvoDex.Protocol.RaceStart.Response> callback);
    void RaceResult(JalvoDex.Protocol.RaceResult.Request req, AsyncCallback<JalvoDex.Protocol.RaceResult.Response> callback);
    void ProfileGreetingCommentRegister(JalvoDex.Protocol.ProfileGreetingCommentRegister.Request req, AsyncCallback<JalvoDex.Protocol.ProfileGreetingCommentRegister.Response> callback);
    void ProfileGreetingCommentVerify(JalvoDex.Protocol.ProfileGreetingCommentVerify.Request req, AsyncCallback<JalvoDex.Protocol.ProfileGreetingCommentVerify.Response> callback);
    void FriendChatRegister(JalvoDex.Protocol.FriendChatRegister.Request req, AsyncCallback<JalvoDex.Protocol.FriendChatRegister.Response> callback);
    void FriendChatVerify(JalvoDex.Protocol.FriendChatVerify.Request req, AsyncCallback<JalvoDex.Protocol.FriendChatVerify.Response> callback);
    void TeamRegister(JalvoDex.Protocol.TeamRegister.Request req, AsyncCallback<JalvoDex.Protocol.TeamRegister.Response> callback);
    void TeamVerify(JalvoDex.Protocol.TeamVerify.Request req, AsyncCallback<JalvoDex.Protocol.TeamVerify.Response> callback);
    void TeamStringRegister(JalvoDex.Protocol.TeamStringRegister.Request req, AsyncCallback<JalvoDex.Protocol.TeamStringRegister.Response> callback);
    void TeamStringVerify(JalvoDex.Protocol.TeamStringVerify.Request req, AsyncCallback<JalvoDex.Protocol.TeamStringVerify.Response> callback);
    /// <summary>
    /// The transfer endpoints come in pairs, each plain call alongside a Wait form, for GetInfo,
    /// Verify and Transfer. lastTransferGetInfo above uses the TransferWaitGetInfo response type.
    /// </summary>
    void TransferGetInfo(JalvoDex.Protocol.TransferGetInfo.Request req, AsyncCallback<JalvoDex.Protocol.TransferGetInfo.Response> callback);
    void TransferWaitGetInfo(JalvoDex.Protocol.TransferWaitGetInfo.Request req, AsyncCallback<JalvoDex.Protocol.TransferWaitGetInfo.Response> callback);
    void TransferVerify(JalvoDex.Protocol.TransferVerify.Request req, AsyncCallback<JalvoDex.Protocol.TransferVerify.Response> callback);
    void TransferWaitVerify(JalvoDex.Protocol.TransferWaitVerify.Request req, AsyncCallback<JalvoDex.Protocol.TransferWaitVerify.Response> callback);
    void TransferTransfer(JalvoDex.Protocol.TransferTransfer.Request req, AsyncCallback<JalvoDex.Protocol.TransferTransfer.Response> callback);
    void TransferWaitTransfer(JalvoDex.Protocol.TransferWaitTransfer.Request req, AsyncCallback<JalvoDex.Protocol.TransferWaitTransfer.Response> callback);
    void PushNotificationRegister(JalvoDex.Protocol.PushNotificationRegister.Request req, AsyncCallback<JalvoDex.Protocol.PushNotificationRegister.Response> callback);
    void PushNotificationUnregister(JalvoDex.Protocol.PushNotificationUnregister.Request req, AsyncCallback<JalvoDex.Protocol.PushNotificationUnregister.Response> callback);
    void VideoAdsApplyPartsActivate(JalvoDex.Protocol.VideoAdsApplyPartsActivate.Request req, AsyncCallback<JalvoDex.Protocol.VideoAdsApplyPartsActivate.Response> callback);
}

/// <summary>
/// All the properties are getters only, so a consumer reads the button flags, the rocket start
/// state and the drift schedule, and any change happens inside the implementation. The three
/// methods are its only inputs: a CarScript, a new RaceAiState and the current movement component.
/// </summary>
public interface ICarMoveAI
{
    bool isOnDriftButton { get; }
    bool isOnAccelButton { get; }
    bool isOnNitroButton { get; }
    RaceAiRocketStartState rocketStartState { get; }
    bool isUltimateLottery { get; }
    /// <summary>
    /// The drift schedule comes in On and Off pairs, each a float distance declared next to a bool
    /// force flag, which lets the two kinds of value be read separately.
    /// </summary>
    float scheduledDriftOnDist { get;  }
    bool forceUltimateDriftOn { get; }
    float scheduledDriftOffDist { get; }
    bool forceUltimateDriftOff { get; }

    /// <summary>
    /// Setup receives the CarScript the AI is attached to.
    /// </summary>
    void Setup(CarScript _carScript);
    void ChangeState(RaceAiState newState);
    /// <summary>
    /// The current movement component can be replaced after Setup through this method, separately
    /// from any state change.
    /// </summary>
    void SetCurrentMoveScript(CarMoveComponentScript scr);
}
