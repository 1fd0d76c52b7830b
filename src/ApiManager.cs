/*
 * Builds, encrypts and sends every game-server command the client issues, then applies each reply
 * to client state. Each public Api* coroutine fills a parameter object with a command name, plus
 * the stored session fields when there is a session. It hands that text to HttpRequestEncrypt,
 * which encrypts it and runs the HttpRequest coroutine against the game server URL.
 * ApiResultDecrypt then decrypts and parses the reply, pulling out API-level error fields and sync
 * data, and only after that does the method's own callback copy tables into AppManager or
 * DataManager and notify the caller. Init must run first, because it caches both managers and sets
 * the hosts that every request and link property reads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Signature of the observer kept in OnApiResultDelegate. It receives the request text as it was
/// before encryption, together with the result, once per encrypted request, on both the error and
/// the success path.
/// </summary>
public delegate void ApiResultDelegate(string postData, ApiHttpResult httpResult);

public class ApiManager : Singleton<ApiManager> {
    /// <summary>
    /// Limit handed, together with the current download progress, to FGTimeOut.isTimeout on every
    /// frame of HttpRequest. When that check reports true, the request is abandoned and reported as
    /// status 408.
    /// </summary>
    public const float ApiRequestTimeout = 15;

    /// <summary>
    /// Set to ServerType.RealServer by InitType.
    /// </summary>
    public static ServerType serverType;

    /// <summary>
    /// Game server endpoint that every Api* command posts to. It is null until InitType runs, so no
    /// request may start before Init.
    /// </summary>
    private static System.String FGSERVERURL;
    /// <summary>
    /// Base of every help-site link built below. Until InitType sets it, string.Format renders the
    /// null as an empty string, so the links would begin with a bare path such as /Help.
    /// </summary>
    private static System.String HELPSERVERHOST;
    public static System.String CustomerCenterURL
    {
        get
        {
            return string.Format("{0}/Inquiry/?u={1}&a=ver.{2}&o={3}&d={4}"
                                                , HELPSERVERHOST
                                                , AppManager.Instance.userInfo.user_oid
                                                , "1.0.4"
                                                , WWW.EscapeURL(NativeManager.Instance.GetOSVersion())
                                                , WWW.EscapeURL(NativeManager.Instance.GetDeviceModel()));
        }
    }

    /// <summary>
    /// Coupon page for the current user; like the inquiry link, it reads userInfo.user_oid each
    /// time the property is read.
    /// </summary>
    public static System.String CouponURL
    {
        get
        {
            return string.Format("{0}/Coupon/?u={1}"
                                                , HELPSERVERHOST
                                                , AppManager.Instance.userInfo.user_oid);
        }
    }

    /// <summary>
    /// This and the following page properties only append a fixed path to HELPSERVERHOST. None of
    /// them depends on the user, so they can be read before login once Init has run.
    /// </summary>
    public static System.String UrlHelpPage
    {
        get
        {
            return string.Format("{0}/Help"
                                                , HELPSERVERHOST);
        }
    }

    public static System.String UrlCopyright
    {
        get
        {
            return string.Format("{0}/Help/Copyright"
                                                , HELPSERVERHOST);
        }
    }

    public static System.String UrlAgreement
    {
        get
        {
            return string.Format("{0}/Help/Agreement"
                                                , HELPSERVERHOST);
        }
    }

    public static System.String UrlPrivacy
    {
        get
        {
            return string.Format("{0}/Help/Privacy"
                                                , HELPSERVERHOST);
        }
    }

    public static System.String UrlCommercial
    {
        get
        {
            // The p=3 query argument is sent exactly as written; GetNoticePageURL carries the same
            // value.
            return string.Format("{0}/Help/Commercial/?p=3"
                                                , HELPSERVERHOST);
        }
    }

    public static System.String UrlSettlement
    {
        get
        {
            return string.Format("{0}/Help/Settlement"
                                                , HELPSERVERHOST);
        }
    }
    
    public static System.String UrlDatabackup
    {
        get
        {
            return string.Format("{0}/Help/Databackup"
                                                , HELPSERVERHOST);
        }
    }

    /// <summary>
    /// Cached in Init. Every request builder and response handler dereferences these, so Init must
    /// come before any Api* call.
    /// </summary>
    private AppManager appManager;
    private DataManager dataManager;

    /// <summary>
    /// Accumulates the sync_result blocks merged from every decrypted reply. Each list-fetch method
    /// clears its matching is_sync_* flag after it reloads that data. SerializeField exposes the
    /// object in the inspector.
    /// </summary>
    [SerializeField]
    private ApiSyncResult syncResult = new ApiSyncResult();
    
    /// <summary>
    /// Progress popup owned by ShowProgress; it is non-null exactly while this manager has one
    /// pushed.
    /// </summary>
    private UIPopupBase popupProgress;
    private bool show_progress = false;

    /// <summary>
    /// Observer called from HttpRequestEncrypt for each request result, before the caller's own
    /// callback runs.
    /// </summary>
    private ApiResultDelegate onApiResultDelegate = null;

    /// <summary>
    /// Counts consecutive transport failures. HttpRequest adds one on a timeout or a WWW error and
    /// resets the count to 0 after any reply that arrives without a WWW error. API-level failures
    /// found later in the decrypted body do not change it.
    /// </summary>
    public int error_count { get; set; }
    /// <summary>
    /// Decides, in HttpRequestEncrypt, whether a transport failure shows the connection popup
    /// before the caller's callback runs. Init sets it to true.
    /// </summary>
    public bool use_error_popup { get; set; }

    /// <summary>
    /// Setting true pushes the progress popup only when none is held, so repeated true assignments
    /// still leave one popup. Setting false pops whatever is held and forgets it. Example: true,
    /// true, false pushes once and pops once.
    /// </summary>
    public bool ShowProgress
    {
        get { return show_progress; }
        set
        {
            show_progress = value;
            if(show_progress) {
                if (popupProgress == null) {
                    popupProgress = UIPopupBase.Push("ui_popup_progress");
                    popupProgress.popupTween = UIPopupTween.None;
                }
            }
            else {
                UIPopupBase.Pop(popupProgress);
                popupProgress = null;
            }
        }
    }

    public ApiSyncResult SyncResult
    {
        get { return syncResult; }
    }

    public ApiResultDelegate OnApiResultDelegate
    {
        get
        {
            return onApiResultDelegate;
        }
        set
        {
            onApiResultDelegate = value;
        }
    }

    /// <summary>
    /// Must run before any request. It caches the two managers, fixes the server type and hosts,
    /// and turns the transport-error popup on.
    /// </summary>
    public override void Init() {
        appManager = AppManager.Instance;
        dataManager = Singleton<DataManager>.Instance;

        InitType();
        use_error_popup = true;
    }

    private void InitType()
    {
        ApiManager.serverType = ServerType.RealServer;
        
        // The game server URL comes from the GAME_SERVER_URL environment variable when it is set.
        // The ?? operator falls back to the built-in address only when the variable is absent
        // (null), so a variable set to an empty string is used as it is.
        FGSERVERURL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://game-api.example/json_protocol.aspx";
        HELPSERVERHOST = "https://support.example";
    }

    #region Command
    #region Api Server 통신
    /// <summary>
    /// Forwards the result's code and message, although the popup text below uses only the
    /// localized connect_fail string.
    /// </summary>
    private void ShowNetworkErrorPopup(FGHttpResult httpResult, DelegateVoid onComplete) {
        ShowNetworkErrorPopup(httpResult.errorCode, httpResult.errorMsg, onComplete);
    }

    /// <summary>
    /// Shows a one-button popup for a transport failure. onComplete runs only after the user
    /// dismisses it, which is how HttpRequestEncrypt holds back the caller's callback until then.
    /// err_code and err_msg do not reach the popup text.
    /// </summary>
    private void ShowNetworkErrorPopup(int err_code, string err_msg, DelegateVoid onComplete) {
        StringBuilder sb = new StringBuilder();
        sb.Append(appManager.GetSystemText("connect_fail"));

        // OK
        UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
        // Same tag as the API error popup below, so both kinds of error popup carry one tag.
        popup.PopupTag = "ApiErrorPopupTag";
        popup.popupTween = UIPopupTween.Tween;
        popup.PopupText = sb.ToString();
        popup.onPopupMessage = delegate(UIPopupBase popupBase) {
            UIPopupBase.Pop(popupBase);
            if(onComplete != null) {
                onComplete();
            }
        };
    }

    /// <summary>
    /// Overload for callers that already hold a result; the int overload shows how code 9000 is
    /// handled.
    /// </summary>
    public void ShowApiErrorPopup(FGHttpResult httpResult, PopupMessage onPopupMessage) {
        ShowApiErrorPopup(httpResult.errorCode, httpResult.errorMsg, onPopupMessage);
    }

    /// <summary>
    /// Shows the server's err_msg unchanged in a one-button popup. After dismissal, code 9000 is
    /// handled apart: in the Intro scene the caller's handler still runs, elsewhere the user is
    /// logged out and the Logo scene is loaded, and onPopupMessage is skipped. Any other code runs
    /// onPopupMessage when one is given.
    /// </summary>
    public void ShowApiErrorPopup(int err_code, string err_msg, PopupMessage onPopupMessage) {
        StringBuilder sb = new StringBuilder();
        sb.Append(err_msg);

        // OK
        UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
        popup.PopupTag = "ApiErrorPopupTag";
        popup.popupTween = UIPopupTween.Tween;
        popup.PopupText = sb.ToString();
        popup.onPopupMessage = delegate(UIPopupBase popupBase) {
            UIPopupBase.Pop(popupBase);
            if(err_code == 9000) {
                // Compares scene names as strings through the enum's ToString, so the loaded
                // scene's name must match SceneMode.Intro exactly.
                if(string.Equals(Application.loadedLevelName, SceneMode.Intro.ToString())) {
                    if(onPopupMessage != null) {
                        onPopupMessage(popupBase);
                    }
                }
                else {
                    AppManager.Instance.UserLogout();
                    Application.LoadLevel(SceneMode.Logo.ToString());
                }
            }
            else {
                if(onPopupMessage != null) {
                    onPopupMessage(popupBase);
                }
            }
        };
    }

    /// <summary>
    /// Core transport coroutine. It polls the WWW each frame until it is done. Every exit path
    /// calls httpResult once and disposes the WWW: a timeout reports status 408, a WWW error
    /// reports code 9 with the WWW message, and otherwise the raw bytes are handed on with code 0.
    /// </summary>
    private IEnumerator HttpRequest(System.String url, byte[] postData, VoidHttpResult httpResult) {
        WWW www = new WWW(url, postData);

        // The timer is initialised right after the request is created, so the limit is measured
        // from the start of the exchange.
        FGTimeOut time_out = new FGTimeOut();
        time_out.init();

        while(!www.isDone) {
            // Gets the current progress and the limit on every frame. Once it reports true, the
            // coroutine stops without waiting for the WWW to finish.
            if(time_out.isTimeout(www.progress, ApiRequestTimeout)) {
                error_count++;
                // 408 is the HTTP Request Timeout status. The null data means the callback gets no
                // body.
                httpResult(new ApiHttpResult(null, "Request Timeout", 408));
                www.Dispose();
                yield break;
            }

            // Yields one frame between checks, so the game keeps running while the request is in
            // flight.
            yield return null;
        }

        // The WWW message is passed on unchanged, with the fixed code 9.
        if(www.error != null) {
            error_count++;
            int err_code = 9;
            System.String err_msg = www.error;
            httpResult(new ApiHttpResult(null, err_msg, err_code));

            www.Dispose();
            yield break;
        }

        // Reaching this point means the transfer ended without a WWW error, so the
        // consecutive-failure count starts over.
        error_count = 0;
        byte[] data = www.bytes;

        httpResult(new ApiHttpResult(data, www.error, 0));
        www.Dispose();
    }

    /// <summary>
    /// Unencrypted variant. It sends postData as UTF-8, or no body at all when postData is null or
    /// empty, and it does not wait for the coroutine it starts.
    /// </summary>
    private void HttpRequestPost(System.String url, System.String postData, VoidHttpResult httpResult) {
        byte[] bytes = null;
        if(!string.IsNullOrEmpty(postData)) {
            bytes = System.Text.Encoding.UTF8.GetBytes(postData);
        }

        StartCoroutine(HttpRequest(url, bytes, httpResult));
    }

    /// <summary>
    /// Every Api* command goes through here. The JSON text is encrypted with the request key and
    /// sent as the UTF-8 bytes of the resulting string, and the yield makes the calling coroutine
    /// wait for the transfer. OnApiResultDelegate sees the plaintext postData, not the encrypted
    /// bytes.
    /// </summary>
    private IEnumerator HttpRequestEncrypt(System.String url, System.String postData, VoidHttpResult httpResult) {
        byte[] bytes = null;
        if(!string.IsNullOrEmpty(postData)) {
            System.String encrypt = FGCrypt.AesEncryptBase64(postData, "REQUEST_KEY_PLACEHOLDER");
            bytes = System.Text.Encoding.UTF8.GetBytes(encrypt);
        }

        // On failure the observer hears first. With the popup enabled, httpResult then runs only
        // from the popup's dismiss handler, which fires after this coroutine has ended. So a
        // caller that yields on an Api* method cannot rely on its callback having run when the
        // yield returns.
        yield return StartCoroutine(HttpRequest(url, bytes, delegate(ApiHttpResult result) {
            if(result.isError) {
                if(OnApiResultDelegate != null) {
                    OnApiResultDelegate(postData, result);
                }

                if(use_error_popup)  {
                    ShowNetworkErrorPopup(result, delegate()
                    {
                        httpResult(result);
                    });
                }
                else {
                    httpResult(result);
                }
            }
            else {
                // Decrypting before notifying means both the observer and the callback see the
                // plain text, the parsed json and any API-level error code. A reply with an API
                // error still takes this branch.
                ApiResultDecrypt(result);
                if(OnApiResultDelegate != null) {
                    OnApiResultDelegate(postData, result);
                }
                httpResult(result);
            }
        }));
    }

    /// <summary>
    /// Turns the encrypted body into text and JSON in place. A res_result block whose result is
    /// false copies the server's err_code and err_msg into the result, and a sync_result block is
    /// merged into SyncResult. Any exception on the way, such as a body that fails to decrypt or
    /// parse, or a res_result without its result field, becomes error code -1 with the localized
    /// network_data_error text.
    /// </summary>
    private void ApiResultDecrypt(ApiHttpResult httpResult) {
        // Transport failures carry no body to decode.
        if(httpResult.isError) { return; }

        // An empty body is left as it came: no JSON is parsed and no error code is set.
        if(!System.String.IsNullOrEmpty(httpResult.text)) {
            try {
                System.String key = "RESPONSE_KEY_PLACEHOLDER";
                httpResult.text = FGCrypt.AesDecryptBase64(httpResult.text, key);
                httpResult.json = JObject.Parse(httpResult.text);

                // When res_result is absent, the error fields are left untouched, so such a reply
                // keeps the code 0 set by HttpRequest.
                JToken jsonResResult = httpResult.json["res_result"];
                if(jsonResResult != null) {
                    bool result = (bool)jsonResResult["result"];
                    if(result == false) {
                        httpResult.errorCode = (int)jsonResResult["err_code"];
                        httpResult.errorMsg = (string)jsonResResult["err_msg"];
                    }
                }

                JToken jsonSyncResult = httpResult.json["sync_result"];
                if(jsonSyncResult != null) {
                    // Runs after the res_result check whatever its outcome, so sync data is merged
                    // even from a reply that reported failure.
                    SyncResult.Additive(jsonSyncResult.ToObject<ApiSyncResult>());
                }
            }
            catch(Exception) {
                httpResult.errorCode = -1;
                httpResult.errorMsg = appManager.GetSystemText("network_data_error");
            }
        }
    }

    /// <summary>
    /// Parameters for commands that act on the logged-in user: CMD plus user_oid, sessionkey and
    /// device_id from the stored session. Until a create or login call has stored a session, only
    /// CMD is sent.
    /// </summary>
    private FGJsonObject CreateDefaultParam(System.String command) {
        FGJsonObject default_param = new FGJsonObject();
        default_param.Add("CMD", command);
        if(appManager.userSession != null) {
            default_param.Add("user_oid", appManager.userSession.user_oid);
            default_param.Add("sessionkey", appManager.userSession.sessionkey);
            default_param.Add("device_id", appManager.userSession.device_id);
        }
        return default_param;
    }
    
    /// <summary>
    /// Parameters for commands sent without session fields, such as server time, version, banners,
    /// crystal products and the backup user search.
    /// </summary>
    private FGJsonObject CreateCommandParam(System.String command) {
        FGJsonObject default_param = new FGJsonObject();
        default_param.Add("CMD", command);
        return default_param;
    }

    /// <summary>
    /// Parameters for account commands that identify the device. SetPushID is called first, so the
    /// push id is current when accountDevice is serialized into the same object by
    /// AppendAndSerialize.
    /// </summary>
    private FGJsonObject CreateDeviceParam(System.String command) {
        FGJsonObject api_param = new FGJsonObject();
        api_param.Add("CMD", command);
        appManager.accountDevice.SetPushID();
        api_param.AppendAndSerialize(appManager.accountDevice);

        return api_param;
    }

    #endregion

    #region base
    // server time
    public IEnumerator ApiServerTime(System.Action<ApiHttpResult> callback) {
        // Asks for the server clock. The time field is converted to DateTime and passed to
        // TimeManager.SetServerTimeNow. The callback runs on both success and failure.
        FGJsonObject api_param = CreateCommandParam("CLOSERS_EX_SERVER_TIME");
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                System.DateTime serverTime = result.json["time"].ToObject<System.DateTime>();
                Singleton<TimeManager>.Instance.SetServerTimeNow(serverTime);
            }
            if(callback != null) { callback(result); }
        }));
    }

    // game version
    public IEnumerator ApiGameVersion(System.Action<ApiHttpResult> callback) {
        // Sends the app and resource version literals, the push platform and a hash code. On
        // success it stores the version_tbl reply in appManager.gameVersion.
        FGJsonObject api_param = CreateCommandParam("CLOSERS_EX_GET_VERSION");
        api_param.Add("version", "1.0.4");
        api_param.Add("resource_version", "1.0.0");
        api_param.Add("push_platform_type", appManager.accountDevice.push_platform_type.ToString());
        api_param.Add("hcode", NativeManager.Instance.GetHashCode());
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.gameVersion = result.json["version_tbl"].ToObject<ApiGameVersion>();
            }
            if(callback != null) { callback(result); }
        }));
    }

    // event banner
    public IEnumerator ApiEventBannerList(System.Action<ApiHttpResult> callback) {
        // Loads the three banner lists. When banner_tbl is missing, the callback still runs and
        // the previous lists stay. Once banner_tbl exists, all three area keys must be present,
        // because ToObject is called directly on each indexed token.
        FGJsonObject api_param = CreateCommandParam("CLOSERS_EX_GET_BANNER_LIST");
        api_param.Add("push_platform_type", appManager.accountDevice.push_platform_type.ToString());
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                JToken jsonBanner = result.json["banner_tbl"];
                if(jsonBanner != null) {
                    appManager.bannerMainList = jsonBanner["main_area"].ToObject<List<ApiBannerData>>();
                    appManager.bannerShopList = jsonBanner["shop_area"].ToObject<List<ApiBannerData>>();
                    appManager.bannerFriendList = jsonBanner["friend_area"].ToObject<List<ApiBannerData>>();
                }
            }
            if(callback != null) { callback(result); }
        }));
    }
    #endregion

		#region UserGameRecord
		/// <summary>
		/// Passes the raw result through without storing anything; the caller reads result.json
		/// itself.
		/// </summary>
		public IEnumerator ApiGetGameRecord(VoidHttpResult callback) {
				FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_GAMERECORD");
				yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
						if(callback != null) { callback(result); }
				}));
		}
		#endregion

		#region Crystal Log
		/// <summary>
		/// Same pass-through pattern as ApiGetGameRecord, for the crystal log command.
		/// </summary>
		public IEnumerator ApiGetCrystalLog(VoidHttpResult callback) {
				FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_CRYSTAL");
				yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
						if(callback != null) { callback(result); }
				}));
		}
		#endregion
    #region Account
    public IEnumerator ApiAccountCreate(System.String nickName, System.Action<ApiHttpResult> callback) {
        // Account creation is one of the two places shown that store appManager.userSession. From
        // then on, CreateDefaultParam adds its user_oid, sessionkey and device_id to every session
        // command.
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_CREATE");
        api_param.Add("nickname", nickName);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userSession = result.json["account_tbl"].ToObject<ApiSession>();
            }
            if(callback != null) { callback(result); }
        }));
    }

    public IEnumerator ApiAccountLogin(long user_oid, System.Action<ApiHttpResult> callback) {
        // Sends the device block plus the given user id. On success, the returned account_tbl
        // replaces the session used by later requests. The callback is invoked without a null
        // check, so one must be supplied.
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_LOGIN");
        api_param.Add("user_oid", user_oid);
        api_param.Add("hcode", NativeManager.Instance.GetHashCode());

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userSession = result.json["account_tbl"].ToObject<ApiSession>();
            }
            callback(result);
        }));
    }
    
    public IEnumerator ApiSetNickName(System.String nickname, System.Action<ApiHttpResult> callback) {
        // The local nickname is set from the argument, not from the reply, and only after the
        // server has accepted it. The callback must be non-null.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UPDATE_NICKNAME");
        api_param.Add("nickname", nickname);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo.nickname = nickname;
            }
            callback.Invoke(result);
        }));
    }
    
    public IEnumerator ApiSetTodayComment(System.String comment, System.Action<ApiHttpResult> callback) {
        // Same pattern as the nickname: the local comment takes the argument's value only on
        // success.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UPDATE_COMMENT");
        api_param.Add("today_comment", comment);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo.todaycomment = comment;
            }
            callback.Invoke(result);
        }));
    }
    
    public IEnumerator ApiGetUserInfo(System.Action<ApiHttpResult> callback) {
        // Replaces the whole userInfo object, so references taken from the old object do not see
        // the new values.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_USER_INFO");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }
            callback.Invoke(result);
        }));
    }
    
    public IEnumerator ApiGetUserSearchInfo(long friend_oid, System.Action<ApiHttpResult> callback) {
        // Stores the looked-up user in appManager.userSearchInfo, overwriting any earlier search.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SEARCH_USER_INFO");
        api_param.Add("search_user_oid", friend_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userSearchInfo = result.json["user_search_tbl"].ToObject<ApiUserSearchInfo>();
            }
            callback.Invoke(result);
        }));
    }

    // backup
    public IEnumerator ApiAccountBackup(System.String account_restore_id, System.Action<ApiHttpResult> callback) {
        // Registers a restore id for the current account; nothing is stored locally.
        FGJsonObject api_param = CreateDefaultParam("ACCOUNT_BACKUP");
        api_param.Add("account_restore_id", account_restore_id);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            callback(result);
        }));
    }

    // Push 저장
    public IEnumerator ApiSavePushState(bool saveState, System.Action<ApiHttpResult> callback) {
        // Stores the pushonoff value echoed by the server rather than the requested saveState, so
        // the local flag follows what the server recorded. It writes into userSession, so a
        // session must exist.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_USER_PUSH_ONOFF");
        api_param.Add("pushonoff", saveState);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userSession.pushonoff = result.json["pushonoff"].ToObject<bool>();
            }
            callback(result);
        }));
    }
    
    // restore
    public IEnumerator ApiAccountRestore(long user_oid, System.String account_restore_id, System.Action<ApiHttpResult> callback) {
        // Sends the device data, the account id and the restore id. This method stores no session
        // from the reply.
        FGJsonObject api_param = CreateDeviceParam("ACCOUNT_RESTORE");
        api_param.Add("user_oid", user_oid);
        api_param.Add("account_restore_id", account_restore_id);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            callback(result);
        }));
    }
    
    // API - 유저 조회 (백업 ID 전용)
    public IEnumerator ApiBackupUserSearch(long search_user_oid, System.String account_restore_id, System.Action<ApiUserSearchInfo, ApiHttpResult> callback) {
        // Sent without session fields, so it can run before any login. The callback gets the found
        // user, or null whenever the request failed.
        FGJsonObject api_param = CreateCommandParam("LANNOVIA_TESTSEARCHUSER");
        api_param.Add("search_user_oid", search_user_oid);
        api_param.Add("account_restore_id", account_restore_id);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserSearchInfo user_search = null;
            if(result.isSuccess) {
                user_search = result.json["user_search_tbl"].ToObject<ApiUserSearchInfo>();
            }
            callback(user_search, result);
        }));
    }

    // 튜토리얼 레벨 저장
    public IEnumerator ApiTutorialLevel(int tutorial_level, System.Action<ApiHttpResult> callback) {
        // Records tutorial progress on the server only; nothing changes locally.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UPDATE_TUTORIAL_LEVEL");
        api_param.Add("tutorial_level", tutorial_level);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(callback != null) { callback(result); }
        }));
    }
    #endregion
    #region Friend
    public IEnumerator ApiGetUserFriendList(System.Action<ApiHttpResult> action) {
        // One fetch fills both friend lists by status: Complete entries become the friend list and
        // Request entries the pending-request list. Entries with any other status are dropped.
        // is_sync_friend is cleared because the data has just been reloaded.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_FRIEND_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                SyncResult.is_sync_friend = false;
                List<ApiUserFriend> friendList = result.json["friend_tbl"].ToObject<List<ApiUserFriend>>();
                dataManager.SetUserFriendList(friendList.Where(a => a.status == FriendStatus.Complete).ToList());
                dataManager.SetUserFriendRequestList(friendList.Where(a => a.status == FriendStatus.Request).ToList());
            }
            if(action != null) { action(result); }
        }));
    }

    public IEnumerator ApiGetUserHelperList(VoidHttpResult callback) {
        // OrderByDescending on a bool puts Complete entries (true) before all the others. LINQ
        // ordering is stable, so the server's order is kept inside each group.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_ASSISTANT_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                List<ApiUserFriend> friendList = result.json["assistant_tbl"].ToObject<List<ApiUserFriend>>()
                                                    .OrderByDescending(a => a.status == FriendStatus.Complete).ToList();
                dataManager.SetUserHelperList(friendList);
            }
            if(callback != null) { callback(result); }
        }));
    }

    public IEnumerator ApiSetFriendRequest(long friendOid, VoidHttpResult callback) {
        // Sends the request only; the friend lists are not touched locally.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FRIEND_REQUEST");
        api_param.Add("friend_oid", friendOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                // nothing
            }
            if(callback != null) { callback(result); }
        }));
    }

    public IEnumerator ApiSetFriendAgree(long friendOid, VoidHttpResult callback) {
        // On success, DataManager.SetFriendRequestAgree is told about this id; the lists are not
        // fetched again.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FRIEND_AGREE");
        api_param.Add("friend_oid", friendOid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                dataManager.SetFriendRequestAgree(friendOid);
            }
            if(callback != null) { callback(result); }
        }));
    }

    public IEnumerator ApiSetFriendCancel(long friendOid, VoidHttpResult callback) {
        // First clears the new-friend and new-request markers for this id, then rebuilds both
        // lists from the reply's friend_tbl with the same status split as ApiGetUserFriendList.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FRIEND_CANCEL");
        api_param.Add("friend_oid", friendOid);


        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                dataManager.DeleteNewFriendData(friendOid);
                dataManager.DeleteNewFriendRequestData(friendOid);
                List<ApiUserFriend> friendList = result.json["friend_tbl"].ToObject<List<ApiUserFriend>>();
                dataManager.SetUserFriendList(friendList.Where(a => a.status == FriendStatus.Complete).ToList());
                dataManager.SetUserFriendRequestList(friendList.Where(a => a.status == FriendStatus.Request).ToList());
            }
            if(callback != null) { callback(result); }
        }));
    }

    public IEnumerator ApiSetALLFriendCancel(VoidHttpResult callback) {
        // Batch variant: it does no per-id marker cleanup, only the list rebuild from the reply.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FRIEND_BATCH_CANCEL");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                List<ApiUserFriend> friendList = result.json["friend_tbl"].ToObject<List<ApiUserFriend>>();
                dataManager.SetUserFriendList(friendList.Where(a => a.status == FriendStatus.Complete).ToList());
                dataManager.SetUserFriendRequestList(friendList.Where(a => a.status == FriendStatus.Request).ToList());
            }
            if(callback != null) { callback(result); }
        }));
    }

    #region FriendCode
    /// <summary>
    /// Invite text: the localized title on its own line, followed by the invite link for the given
    /// platform.
    /// </summary>
    public static System.String GetFriendInviteMessage(System.String platform) {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_game_invite_title"));
        sb.Append(GetFriendInviteURL(platform));
        return sb.ToString();
    }

    /// <summary>
    /// Built from the current user's id, so userInfo must be loaded. platform is inserted without
    /// escaping.
    /// </summary>
    public static System.String GetFriendInviteURL(System.String platform) {
        return string.Format("{0}/Invitation/?i={1}&f={2}"
                                        , HELPSERVERHOST
                                        , AppManager.Instance.userInfo.user_oid
                                        , platform);
    }

    public static System.String GetMultiPlayURL(System.String platform) {
        return string.Format("{0}/PlayGame/?u={1}&f={2}"
                                        , HELPSERVERHOST
                                        , AppManager.Instance.userInfo.user_oid
                                        , platform);
    }

    /// <summary>
    /// With the default null id, string.Format writes nothing after n=, so the link ends with an
    /// empty n value.
    /// </summary>
    public static System.String GetNoticePageURL(System.String notice_id = null) {
        return string.Format("{0}/Notice/?p=3&n={1}"
                                        , HELPSERVERHOST
                                        , notice_id);
    }
    #endregion
    #endregion
    #region Game
    /// <summary>
    /// Starts a single-player stage. The deck and helper fields are optional: with no team only the
    /// stage is sent, and a team without a friend character sends no assistant fields.
    /// </summary>
    public IEnumerator ApiGameStart(int stageid, BattleTeam battleTeam, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_START");
        api_param.Add("stage_id", stageid);

        // 팀 데이터
        if(battleTeam != null) {
            api_param.Add("deck_oid", battleTeam.DeckOid);

            UserCharacter friendUnit = battleTeam.GetFriendCharacter();
            if(friendUnit != null) {
                api_param.Add("assistant_oid", friendUnit.UserUnit.user_oid);
                api_param.Add("assistunit_table_index", friendUnit.UserUnit.unit_id);
            }
        }

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            // Every table read here must be present on success, because ToObject is called on each
            // indexed token. The loot table is a list of lists, while clear loot and bonus loot
            // are single objects.
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                dataManager.GameDataIndex = result.json["gamedata_index"].Value<long>();
                dataManager.GameDataList = result.json["gamedata_tbl"].ToObject<List<ApiGameData>>();
                dataManager.LootDataList = result.json["gameloot_tbl"].ToObject<List<List<ApiLootData>>>();
                dataManager.ClearLootData = result.json["clear_gameloot_tbl"].ToObject<ApiClearGameLootData>();
                dataManager.BonusGameLootData = result.json["bonus_gameloot_tbl"].ToObject<ApiBonusGameLootData>();

            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// Ends a single-player game. feedBack is serialized to a JSON string first, so the server
    /// receives it as a string value nested inside the request JSON rather than as an object.
    /// </summary>
    public IEnumerator ApiGameEnd(long mvp_unit_oid, int clear_turn_count, ApiFeedback feedBack, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_END");
        api_param.Add("mvp_unitoid", mvp_unit_oid);
        api_param.Add("clear_turn_count", clear_turn_count);
        api_param.Add("feedback", JsonHelper.SerializeObject(feedBack));

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                dataManager.LastClearResult = result.json["clear_result_tbl"].ToObject<ApiGameClearResult>();
                dataManager.ChapterReward = result.json["chapt_reward_tbl"].ToObject<ApiChapterReward>();

                // Units returned by the end call update the owned-character list. Unlike the
                // multiplayer end, reward units are not merged in here.
                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                dataManager.UpdateUserCharacterList(unitList);
            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// Reports a failure code under quest_judge; nothing changes locally.
    /// </summary>
    public IEnumerator ApiFailedStage(int failCode, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FAILED_STAGE");
        api_param.Add("quest_judge", failCode);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                // nothing
            }
            if(action != null) { action(result); }
        }));
    }

    public IEnumerator ApiClearStageList(System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_CLEAR_STAGE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                List<ApiClearStage> clearStageList = result.json["clearstage_tbl"].ToObject<List<ApiClearStage>>();
                dataManager.SetClearStageList(clearStageList);
            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// Loads several event tables from one reply: gacha events, the special and standard dungeon
    /// lists, and the enchant event. Special-dungeon image downloads are started but not waited
    /// for, so the action can run before they finish. OnChangeExecute with EventData is raised only
    /// after all the tables are stored, so listeners see the new values.
    /// </summary>
    public IEnumerator ApiEventInfomation(System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_EVENT_INFORMATION");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.GachaEvent = result.json["gacha_event_new_tbl"].ToObject<List<ApiGachaEvent>>();

                // 스페셜 던전 정보
                List<ApiSpecialDungeon> specialList = result.json["special_dungeon_tbl"].ToObject<List<ApiSpecialDungeon>>();
                Singleton<DataManager>.Instance.SetSpecialDungeonList(specialList);
                StartCoroutine(SetSpecialDungeonTexture(specialList));

                // 일반 던전 정보
                List<ApiSpecialDungeon> standardDungeonList = result.json["event_standard_dungeon_tbl"].ToObject<List<ApiSpecialDungeon>>();
                Singleton<DataManager>.Instance.SetStandardDungeonList(standardDungeonList);

                // 이벤트 강화 정보
                appManager.EnchantEvent = result.json["enchant_event_tbl"].ToObject<ApiEnchantEvent>();

                AppManager.OnChangeExecute(ApiChangeEventType.EventData);
            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// After parsing, regdate is stamped with TimeManager's current time, replacing whatever the
    /// reply held in that field. is_sync_attendance is cleared for the reloaded data.
    /// </summary>
    public IEnumerator ApiAttendance(System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_EVENT_ATTENDANCE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                SyncResult.is_sync_attendance = false;
                appManager.AttendanceEvent = result.json["attendance_event_tbl"].ToObject<ApiAttendanceEvent>();
                appManager.AttendanceEvent.regdate = Singleton<TimeManager>.Instance.Now;
            }
            if(action != null) { action(result); }
        }));
    }

    // 스페셜 던전 이미지
    private IEnumerator SetSpecialDungeonTexture(List<ApiSpecialDungeon> specialList)
    {
        // Downloads the special-dungeon images one after another through
        // appManager.LoadFromCacheOrDownload, skipping entries whose resource_url is null or
        // empty. Each WWW is disposed as soon as it completes.
        for(int i = 0; i < specialList.Count; ++i) {
            if(specialList[i].resource_url != null && specialList[i].resource_url != string.Empty)
            {
                WWW www = appManager.LoadFromCacheOrDownload(specialList[i].resource_url);
                yield return www;

                // dispose
                www.Dispose();
            }
        }
    }

    /// <summary>
    /// Fetches the same game, loot, clear-loot and bonus-loot tables as ApiGameStart for an
    /// existing game index and stage, without touching userInfo or GameDataIndex.
    /// </summary>
    public IEnumerator ApiGetGameStartData(long gameIndex, int stageid, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_GAME_START_DATA");
        api_param.Add("gamedata_index", gameIndex);
        api_param.Add("stage_id", stageid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                dataManager.GameDataList = result.json["gamedata_tbl"].ToObject<List<ApiGameData>>();
                dataManager.LootDataList = result.json["gameloot_tbl"].ToObject<List<List<ApiLootData>>>();
                dataManager.ClearLootData = result.json["clear_gameloot_tbl"].ToObject<ApiClearGameLootData>();
                dataManager.BonusGameLootData = result.json["bonus_gameloot_tbl"].ToObject<ApiBonusGameLootData>();
            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// Keeps trying until the server gives a usable answer. An HTTP status error starts a new
    /// request right away. An API error shows the server message and tries again once the popup is
    /// dismissed. Both branches return before the action, so the action runs only for a result that
    /// is neither.
    /// </summary>
    public IEnumerator ApiSubScenarioGameEnd(int stage_id, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SUBSCENARIO_GAME_END");
        api_param.Add("stage_id", stage_id);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isHttpStatusError) {
                StartCoroutine(ApiSubScenarioGameEnd(stage_id, action));
                return;
            }
            else if(result.isApiError) {
                ShowApiErrorPopup(result, delegate(UIPopupBase popupBase) {
                    StartCoroutine(ApiSubScenarioGameEnd(stage_id, action));
                });
                return;
            }
            else if(result.isSuccess) {
                ApiUserInfo updateUserInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                // cash is copied into the old userInfo object before the reference is replaced, so
                // anything still holding the previous object sees the new cash too.
                appManager.userInfo.cash = updateUserInfo.cash;
                appManager.userInfo = updateUserInfo;
                dataManager.ChapterReward = result.json["chapt_reward_tbl"].ToObject<ApiChapterReward>();
                dataManager.LastClearResult = result.json["clear_result_tbl"].ToObject<ApiGameClearResult>();
            }
            if(action != null) { action(result); }
        }));
    }
    #endregion
    #region Multi Game
    /// <summary>
    /// Creates a room from the current battle team, the selected stage and the channel. The whole
    /// reply, not a sub-table, is mapped to ApiMultiRoomKey and kept in dataManager.multiRoomKey.
    /// </summary>
    public IEnumerator ApiMultiRoomCreate(int password, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_ROOM_CREATE");
        BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("stage_id", dataManager.SelectedStageId);
        api_param.Add("channel_id", dataManager.multiChannelID);
        api_param.Add("roompasswd", password);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                dataManager.multiRoomKey = result.json.ToObject<ApiMultiRoomKey>();
            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// room_tbl is read only when room_count is above 0. The action therefore gets null both on
    /// failure and when the channel has no rooms, so callers must treat null as an empty list.
    /// </summary>
    public IEnumerator ApiMultiRoomList(int password, System.Action<ApiHttpResult, List<ApiMultiRoomListInfo>> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_ROOMLIST");
        api_param.Add("channel_id", dataManager.multiChannelID);
        api_param.Add("roompasswd", password);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            List<ApiMultiRoomListInfo> room_list = null;
            if(result.isSuccess) {
                int room_count = result.json["room_count"].Value<int>();
                if(room_count > 0) {
                    room_list = result.json["room_tbl"].ToObject<List<ApiMultiRoomListInfo>>();
                }
            }
            if(action != null) { action(result, room_list); }
        }));
    }

    /// <summary>
    /// Joins by room key with the current deck and channel. Like room creation, it stores the whole
    /// reply as the room key.
    /// </summary>
    public IEnumerator ApiMultiRoomJoin(string join_room_key, int password, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_ROOMJOIN");
        BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("channel_id", dataManager.multiChannelID);
        api_param.Add("roompasswd", password);
        api_param.Add("roomkey", join_room_key);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                dataManager.multiRoomKey = result.json.ToObject<ApiMultiRoomKey>();
            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// Sends the room key and stage from the socket-side room info, and the leader and first unit
    /// of the current team as unit_oid1 and unit_oid2. Bonus loot arrives as a list here and goes
    /// to BonusGameLootDataList, whereas the single-player start stores one object.
    /// </summary>
    public IEnumerator ApiMultiGameStart(System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_MULTI_GAME_START");
        SocketCommon.MultiGameRoomStruct multiGameRoomInfo = dataManager.GetMultiGameRoomInfo();
        BattleTeam battleTeam = dataManager.GetCurrentBattleTeam();
        api_param.Add("roomkey", multiGameRoomInfo.RoomKey);
        api_param.Add("unit_oid1", battleTeam.DeckLeaderOid);
        api_param.Add("unit_oid2", battleTeam.DeckUnitOid1);

        api_param.Add("stage_id", multiGameRoomInfo.GameStageId);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                dataManager.GameDataList = result.json["gamedata_tbl"].ToObject<List<ApiGameData>>();
                dataManager.LootDataList = result.json["gameloot_tbl"].ToObject<List<List<ApiLootData>>>();
                dataManager.ClearLootData = result.json["clear_gameloot_tbl"].ToObject<ApiClearGameLootData>();
                dataManager.BonusGameLootDataList = result.json["bonus_gameloot_tbl"].ToObject<List<ApiBonusGameLootData>>();

            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// The multiplayer end adds chapter-reward and relationship-reward units to the returned unit
    /// list before updating owned characters. It then refreshes the four slots of the multi battle
    /// team from that merged list.
    /// </summary>
    public IEnumerator ApiMultiGameEnd(long mvp_unit_oid, int clear_turn_count, long[] users, ApiFeedback feedBack, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_MULTI_GAME_END");
        api_param.Add("mvp_unitoid", mvp_unit_oid);
        api_param.Add("clear_turn_count", clear_turn_count);
        api_param.Add("multi_players", users);
        api_param.Add("feedback", JsonHelper.SerializeObject(feedBack));

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                dataManager.LastClearResult = result.json["clear_result_tbl"].ToObject<ApiGameClearResult>();
                dataManager.ChapterReward = result.json["chapt_reward_tbl"].ToObject<ApiChapterReward>();
                dataManager.RelationshipReward = result.json["relationship_tbl"].ToObject<ApiRelationshipReward>();

                List<ApiUserUnit> unitList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();

                // 챕터 보상, 캐릭터 해금 보상 보유 캐릭터 추가
                List<ApiUserUnit> rewardUnitList = new List<ApiUserUnit>();
                // Chapter units are taken only when the chapter reward was achieved and lists at
                // least one unit.
                if(dataManager.ChapterReward.is_achieve && dataManager.ChapterReward.li_unit.Length > 0) {
                    rewardUnitList.AddRange(dataManager.ChapterReward.li_unit);
                }
                // Relationship units are taken whenever the list exists, even when it is empty.
                if(dataManager.RelationshipReward.li_unit != null) {
                    rewardUnitList.AddRange(dataManager.RelationshipReward.li_unit);
                }
                if(rewardUnitList.Count > 0) {
                    unitList.AddRange(rewardUnitList);
                }

                // update unit list
                dataManager.UpdateUserCharacterList(unitList);

                // update teamData
                BattleTeam battleTeam = dataManager.GetMultiBattleTeam();
                // Matches on both user_oid and unit_oid because the multi team can hold other
                // players' units. Example: a slot whose unit has user_oid 7 and unit_oid 42 is
                // refreshed only by an entry with both values. The lambda reads uc.UserUnit, so
                // all four slots must hold a character. Slots with no match keep their old data.
                for(int i = 0; i < 4; ++i) {
                    UserCharacter uc = battleTeam.GetUserCharacter(i);
                    ApiUserUnit updateUserUnit = unitList.Find(delegate(ApiUserUnit u) {
                                                        return u.user_oid == uc.UserUnit.user_oid && u.unit_oid == uc.UserUnit.unit_oid;
                                                    });
                    if(updateUserUnit != null) {
                        uc.SetApiUserUnit(updateUserUnit);
                    }
                }

            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// Multiplayer counterpart of ApiFailedStage; only the command differs.
    /// </summary>
    public IEnumerator ApiMultiFailedStage(int failCode, System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_FAILED_STAGE_MULTI");
        api_param.Add("quest_judge", failCode);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                // nothing
            }
            if(action != null) { action(result); }
        }));
    }
    #endregion
    #region PostBox
    /// <summary>
    /// API - 메시지 리스트 요청
    /// </summary>
    /// <returns></returns>
    public IEnumerator ApiPostBoxList(System.Action<ApiHttpResult> action) {
        // Replaces the whole postbox list and clears is_sync_postbox, because the box has just
        // been reloaded.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                SyncResult.is_sync_postbox = false;
                appManager.postBoxDataList = result.json["postbox_tbl"].ToObject<List<ApiPostBoxData>>();
            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// API - 우편 보상 수령
    /// </summary>
    /// <param name="postbox_oid"></param>
    /// <returns></returns>
    public IEnumerator ApiPostBoxReward(long postbox_oid, System.Action<ApiHttpResult> action) {
        // The local message is changed only when it is still in the loaded list. Units granted by
        // the reply are added to owned characters one by one, and userInfo is replaced from the
        // reply.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_REWARD");
        api_param.Add("postbox_oid", postbox_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                ApiPostBoxData apiPostBoxData = appManager.GetPostBoxDataById(postbox_oid);
                if(apiPostBoxData != null) {
                    apiPostBoxData.is_read = true;    // api는 리워드 보상 받았을 때 메시지 확인으로 간주
                }
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                List<ApiUserUnit> newCharacterList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if(newCharacterList != null)
                {
                    for(int i=0; i<newCharacterList.Count; ++i)
                        dataManager.AddUserCharacter(newCharacterList[i]);
                }
            }
            if(action != null) { action(result); }
        }));
    }
    
    /// <summary>
    /// API - 메시지 보존 상태 변환
    /// </summary>
    /// <param name="postbox_oid"></param>
    /// <param name="is_hold"></param>
    /// <returns></returns>
    public IEnumerator ApiPostBoxHold(long postbox_oid, bool is_hold, System.Action<ApiHttpResult> action) {
        // Once the server accepts, the local message's hold flag is set from the argument. A
        // message that is not in the list is ignored.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_HOLD");
        api_param.Add("postbox_oid", postbox_oid);
        api_param.Add("ishold", is_hold);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                ApiPostBoxData apiPostBoxData = appManager.GetPostBoxDataById(postbox_oid);
                if(apiPostBoxData != null) {
                    apiPostBoxData.is_hold = is_hold;
                }
            }
            if(action != null) { action(result); }
        }));
    }
    
    /// <summary>
    /// API - 메시지 보존 상태 변환 - 묶음 버전
    /// </summary>
    /// <param name="hold_postbox_oid"></param>
    /// <param name="open_postbox_oid"></param>
    /// <returns></returns>
    public IEnumerator ApiPostBoxHoldList(long[] hold_postbox_oid, long[] open_postbox_oid, List<ApiPostBoxData> postBoxList, System.Action<ApiHttpResult> action) {
        // Sends the ids to hold and the ids to open in one call, then replaces the whole local
        // postbox list from the reply instead of editing single entries.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_HOLD_BUNDLE");
        api_param.Add("hold_arr_postbox_oid", hold_postbox_oid);
        api_param.Add("open_arr_postbox_oid", open_postbox_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
				appManager.postBoxDataList = result.json["postbox_tbl"].ToObject<List<ApiPostBoxData>>();
			}
            if(action != null) { action(result); }
        }));
    }
    
    /// <summary>
    /// API - 메시지 보류 해제
    /// </summary>
    /// <param name="postbox_oid"></param>
    /// <returns></returns>
    public IEnumerator ApiPostBoxRemove(long postbox_oid, System.Action<ApiHttpResult> action) {
        // Removes the single message from the local list by id after success.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_REMOVE");
        api_param.Add("postbox_oid", postbox_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.RemovePostBoxDataById(postbox_oid);
            }
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// API - 메시지 보류 해제 - 묶음 버전
    /// </summary>
    /// <param name="arr_postbox_oid"></param>
    /// <returns></returns>
    public IEnumerator ApiPostBoxRemoveList(long[] arr_postbox_oid, System.Action<ApiHttpResult> action) {
        // Bundle removal replaces the whole list from the reply rather than deleting the sent ids
        // locally.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_REMOVE_BUNDLE");
        api_param.Add("arr_postbox_oid", arr_postbox_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
				appManager.postBoxDataList = result.json["postbox_tbl"].ToObject<List<ApiPostBoxData>>();
			}
            if(action != null) { action(result); }
        }));
    }

    /// <summary>
    /// API - 전체 메시지 일괄 삭제
    /// </summary>
    /// <returns></returns>
    public IEnumerator ApiPostBoxRemoveAll(System.Action<ApiHttpResult> action) {
        // Replaces the list from the reply in the same way after removing everything on the
        // server.
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_POSTBOX_BATCH_REMOVE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
				appManager.postBoxDataList = result.json["postbox_tbl"].ToObject<List<ApiPostBoxData>>();
			}
            if(action != null) { action(result); }
        }));
    }
    #endregion
    #region Purchase
    /// <summary>
    /// purchase_system is 1 when the push platform is push_apple and 2 for every other platform;
    /// ApiPurchaseOrderCreate makes the same choice. This request carries no session fields.
    /// </summary>
    public IEnumerator ApiPurchaseCrystalInfo(System.Action<ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateCommandParam("CLOSERS_EX_GAME_CRYSTAL_INFO");
        PushPlatformType platformType = NativeManager.Instance.GetPushPlatform();
        if(platformType == PushPlatformType.push_apple) {
            api_param.Add("purchase_system", 1);
        }
        else {
            api_param.Add("purchase_system", 2);
        }

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.crystalProduct = result.json["crystal_tbl"].ToObject<ApiCrystalProduct>();
            }
            if(callBack != null) { callBack(result); }
        }));
    }

    /// <summary>
    /// Creates a purchase order for product number crystal_no. The callback gets the server's
    /// order_no, or null when the request failed; that value is what ApiPurchaseOrderComplete and
    /// ApiPurchaseOrderCancel take.
    /// </summary>
    public IEnumerator ApiPurchaseOrderCreate(int crystal_no, System.Action<System.String, ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateDefaultParam("CLOSER_EX_PURCHASE_CRYSTAL_PREORDER");
        PushPlatformType platformType = NativeManager.Instance.GetPushPlatform();
        if(platformType == PushPlatformType.push_apple) {
            api_param.Add("purchase_system", 1);
        }
        else {
            api_param.Add("purchase_system", 2);
        }
        api_param.Add("no", crystal_no);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            System.String order_no = null;
            if(result.isSuccess) {
                order_no = result.json["order_no"].ToObject<System.String>();
            }
            if(callBack != null) { callBack(order_no, result); }
        }));
    }

    public IEnumerator ApiPurchaseOrderComplete(System.String order_no, System.String receipt_data, System.Action<ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateDefaultParam("CLOSER_EX_PURCHASE_CRYSTAL_ORDER");
        api_param.Add("order_no", order_no);
        // The receipt is passed through FGCrypt.Base64Encrypt before it goes into the JSON, and
        // the whole request is then encrypted again by HttpRequestEncrypt.
        api_param.Add("receipt_data", FGCrypt.Base64Encrypt(receipt_data));

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }
            if(callBack != null) { callBack(result); }
        }));
    }

    public IEnumerator ApiPurchaseOrderCancel(System.String order_no, System.Action<ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateDefaultParam("CLOSER_EX_PURCHASE_CRYSTAL_CANCEL");
        api_param.Add("order_no", order_no);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(callBack != null) { callBack(result); }
        }));
    }

    /// <summary>
    /// Stores the server's purchase_amount as an int in AppManager.
    /// </summary>
    public IEnumerator ApiPurchaseMonthlyAmount(System.Action<ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateDefaultParam("CLOSER_EX_PURCHASE_MONTHLY_AMOUNT");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.PurchaseMonthlyAmount = result.json["purchase_amount"].ToObject<int>();
            }
            if(callBack != null) { callBack(result); }
        }));
    }

    /// <summary>
    /// Stamina and inventory purchases, like resurrection below, only replace userInfo with the
    /// reply's user table.
    /// </summary>
    public IEnumerator ApiStaminaPurchase(System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_BATTLECOST_PURCHASE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }
            if(action != null) { action(result); }
        }));
    }

    public IEnumerator ApiInventoryPurchase(System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_UNITSLOT_PURCHASE");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }
            if(action != null) { action(result); }
        }));
    }

    public IEnumerator ApiGameResurrection(bool singlePlay, System.Action<ApiHttpResult> action) {
        // singlePlay picks the single-player command; false selects the multiplayer one.
        System.String cmd = singlePlay ? "CLOSERS_EX_GAME_RESURRECTION" : "CLOSERS_EX_MULTI_GAME_RESURRECTION";
        FGJsonObject api_param = CreateDefaultParam(cmd);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }
            if(action != null) { action(result); }
        }));
    }
    #endregion
    #region Deck
    /// <summary>
    /// Loads the decks into DataManager's battle teams. Like the other deck methods, it calls
    /// callback without a null check, so one must be supplied.
    /// </summary>
    public IEnumerator ApiTeamListLoad(VoidHttpResult callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_DECK_LIST");
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                List<ApiUnitTeam> unitTeamList = result.json["deck_tbl"].ToObject<List<ApiUnitTeam>>();
                dataManager.LoadBattleTeam(unitTeamList);
            }
            callback(result);
        }));
    }

    /// <summary>
    /// Saves one team by index: deck id, leader, two units and slot number. Nothing changes locally
    /// on success, because the values were read from the local team.
    /// </summary>
    public IEnumerator ApiTeamSetting(int teamIndex, VoidHttpResult callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_DECK");
        BattleTeam battleTeam = dataManager.GetBattleTeamIndex(teamIndex);
        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("leader", battleTeam.DeckLeaderOid);
        api_param.Add("unit1", battleTeam.DeckUnitOid1);
        api_param.Add("unit2", battleTeam.DeckUnitOid2);
        api_param.Add("slotnum", battleTeam.DeckSlotNumber);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                // nothing
            }
            callback(result);
        }));
    }

    /// <summary>
    /// Tells the server which deck and slot are in use.
    /// </summary>
    public IEnumerator ApiTeamUseSetting(int teamIndex, VoidHttpResult callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_USE_DECK");
        BattleTeam battleTeam = dataManager.GetBattleTeamIndex(teamIndex);
        api_param.Add("deck_oid", battleTeam.DeckOid);
        api_param.Add("slotnum", battleTeam.DeckSlotNumber);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                // nothing
            }
            callback(result);
        }));
    }

    /// <summary>
    /// Saves every team at once. Each BattleTeam's UnitTeamInfo is collected and serialized under
    /// deck_tbl, and the current team's deck id and slot go into a nested deck_use_tbl object.
    /// </summary>
    public IEnumerator ApiTeamSettingAll(VoidHttpResult callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_MAKE_TEAM");

        // api 정보 변환 후 리스트 추가
        BattleTeam[] teamList = dataManager.GetBattleTeamList();
        ApiUnitTeam[] apiAllTeam = Array.ConvertAll<BattleTeam, ApiUnitTeam>(teamList, delegate(BattleTeam a) {
                                            return a.UnitTeamInfo;
                                        });
        api_param.AddAndSerialize("deck_tbl", apiAllTeam);

        // 현재 선택 덱 정보
        BattleTeam curBattleTeam = dataManager.GetCurrentBattleTeam();
        FGJsonObject useDeck = new FGJsonObject();
        useDeck.Add("deck_oid", curBattleTeam.DeckOid);
        useDeck.Add("slotnum", curBattleTeam.DeckSlotNumber);
        api_param.Add("deck_use_tbl", useDeck);

        // 요청
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                // nothing
            }
            callback(result);
        }));
    }
    #endregion
    #region Collection
    /// <summary>
    /// Replaces the collection list and clears is_sync_collection. action is invoked without a null
    /// check.
    /// </summary>
    public IEnumerator ApiCollection(System.Action<ApiHttpResult> action) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_COLLECTION");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                SyncResult.is_sync_collection = false;
                dataManager.collectionList = result.json["collection_tbl"].ToObject<List<ApiCollectionData>>();
            }
            action(result);
        }));
    }
    #endregion
    #region Gacha
    /// <summary>
    /// Tutorial gacha: each returned unit is added through AddUserCharacter and the created
    /// characters are collected. On failure the callback gets an empty list rather than null.
    /// </summary>
    public IEnumerator ApiGachaPrimiumTutorial(int gacha_count, int tutorial_level, FGApiGachaUnit callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GACHA_PRIMIUMGACHA_FOR_TUTORIAL");
        api_param.Add("gacha_count", gacha_count);
        api_param.Add("tutorial_level", tutorial_level);
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            List<UserCharacter> list = new  List<UserCharacter>();
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> gachaResult = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if(gachaResult != null) {
                    for(int i = 0; i < gachaResult.Count; ++i) {
                        list.Add(dataManager.AddUserCharacter(gachaResult[i]));
                    }
                }
            }
            if(callback != null) { callback(list, result); }
        }));
    }

    /// <summary>
    /// Tutorial enhancement. Units marked Material in result_unit_tbl are deleted from local data,
    /// and the unit from unit_tbl, or null on failure, is passed to the callback. The guard tests
    /// result, not callback, so callback must be supplied.
    /// </summary>
    public IEnumerator ApiUnitEnchantTutorial(long baseUnitOid, long[] foodUnitOids, int tutorial_level, System.Action<ApiHttpResult, ApiUserUnit> callback) {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_STRENGTHEN_FOR_TUTORIAL");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("foodunit_oid", foodUnitOids);
        api_param.Add("tutorial_level", tutorial_level);
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserUnit updateUserUnit = null;
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                updateUserUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();

                List<ApiUnitResult> resultUnitList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                for(int i = 0; i < resultUnitList.Count; ++i) {
                    if(resultUnitList[i].unit_status == ApiUnitResult.UnitResultStatus.Material) {
                        Singleton<DataManager>.Instance.DeleteUserCharacter(resultUnitList[i].unit_oid);
                    }
                }
            }
            if(result != null) { callback(result, updateUserUnit); }
        }));
    }

    /// <summary>
    /// Same flow as the enhancement tutorial, without food units.
    /// </summary>
    public IEnumerator ApiUnitOverLevelTutorial(long baseUnitOid, int tutorial_level, System.Action<ApiHttpResult, ApiUserUnit> callback) {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_OVER_LEVEL_FOR_TUTORIAL");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("tutorial_level", tutorial_level);
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserUnit updateUserUnit = null;
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                updateUserUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();

                List<ApiUnitResult> resultUnitList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                for(int i = 0; i < resultUnitList.Count; ++i) {
                    if(resultUnitList[i].unit_status == ApiUnitResult.UnitResultStatus.Material) {
                        Singleton<DataManager>.Instance.DeleteUserCharacter(resultUnitList[i].unit_oid);
                    }
                }
            }
            if(result != null) { callback(result, updateUserUnit); }
        }));
    }

    /// <summary>
    /// For tutorial evolution, UpdateUserCharacterUnit is applied to the character found by
    /// baseUnitOid before any material unit is deleted.
    /// </summary>
    public IEnumerator ApiUnitEvolutionTutorial(long baseUnitOid, int tutorial_level, System.Action<ApiHttpResult, ApiUserUnit> callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UNIT_EVOLUTION_FOR_TUTORIAL");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("tutorial_level", tutorial_level);
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserUnit updateUserUnit = null;
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                updateUserUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                List<ApiUnitResult> resultUnitList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                UserCharacter updateUserCharacter = dataManager.GetUserCharacter(baseUnitOid);
                // 포트레이트를 위한 데이터 정보는 변화가 있도록 업데이트
                dataManager.UpdateUserCharacterUnit(updateUserCharacter, updateUserUnit);

                for(int i = 0; i < resultUnitList.Count; ++i) {
                    if(resultUnitList[i].unit_status == ApiUnitResult.UnitResultStatus.Material) {
                        dataManager.DeleteUserCharacter(resultUnitList[i].unit_oid);
                    }
                }
            }
            if(result != null) { callback(result, updateUserUnit); }
        }));
    }
    #endregion
    #region Unit
    /// <summary>
    /// gacha_count is sent as a string here and in the friend and custom gacha, while the tutorial
    /// gacha sends an int.
    /// </summary>
    public IEnumerator ApiGachaPrimium(int gacha_count, FGApiGachaUnit callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GACHA_PRIMIUMGACHA");
        api_param.Add("gacha_count", gacha_count.ToString());
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            List<UserCharacter> list = new  List<UserCharacter>();
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> gachaResult = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if(gachaResult != null) {
                    for(int i = 0; i < gachaResult.Count; ++i) {
                        list.Add(dataManager.AddUserCharacter(gachaResult[i]));
                    }
                }
            }
            if(callback != null) { callback(list, result); }
        }));
    }

    /// <summary>
    /// Friend gacha follows the premium flow but calls callback without a null check.
    /// </summary>
    public IEnumerator ApiGachaFriend(int gacha_count, FGApiGachaUnit callback) {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_GACHA_FRIEND");
        api_param.Add("gacha_count", gacha_count.ToString());
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            List<UserCharacter> list = new  List<UserCharacter>();
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> gachaResult = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if(gachaResult != null) {
                    for(int i = 0; i < gachaResult.Count; ++i) {
                        list.Add(dataManager.AddUserCharacter(gachaResult[i]));
                    }
                }
            }
            callback(list, result);
        }));
    }

    /// <summary>
    /// gacha_kind is sent as given, and the reply is handled like the premium gacha.
    /// </summary>
    public IEnumerator ApiGachaCustum(string gacha_kind, int gacha_count, FGApiGachaUnit callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GACHA_CUSTUMGACHA");
        api_param.Add("gacha_kind", gacha_kind);
        api_param.Add("gacha_count", gacha_count.ToString());
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            List<UserCharacter> list = new  List<UserCharacter>();
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                List<ApiUserUnit> gachaResult = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if(gachaResult != null) {
                    for(int i = 0; i < gachaResult.Count; ++i) {
                        list.Add(dataManager.AddUserCharacter(gachaResult[i]));
                    }
                }
            }
            callback(list, result);
        }));
    }

    /// <summary>
    /// On success, ishold is set on the local character when it is loaded; an unknown oid changes
    /// nothing locally.
    /// </summary>
    public IEnumerator ApiUnitHold(bool is_hold, long unit_oid, VoidHttpResult callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_SET_UNIT_HOLD");
        api_param.Add("unit_oid", unit_oid);
        api_param.Add("ishold", is_hold);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                UserCharacter uc = dataManager.GetUserCharacter(unit_oid);
                if(uc != null) {
                    uc.UserUnit.ishold = is_hold;
                }
            }
            if(result != null) { callback(result); }
        }));
    }

    /// <summary>
    /// Reloads the entire owned-character list from unit_tbl.
    /// </summary>
    public IEnumerator ApiGetUnitList(VoidHttpResult callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GET_UNIT_LIST");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                List<ApiUserUnit> userCharacetrList = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                dataManager.LoadUserCharacterList(userCharacetrList);
            }
            if(result != null) { callback(result); }
        }));
    }

    /// <summary>
    /// After the server accepts, the sold units are deleted using the ids that were sent, not ids
    /// from the reply.
    /// </summary>
    public IEnumerator ApiSellUnitList(long[] unit_oids, VoidHttpResult callback) {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_SELL");
        api_param.Add("foodunit_oid", unit_oids);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                dataManager.DeleteUserCharacterList(unit_oids);
            }
            if(result != null) { callback(result); }
        }));
    }

    /// <summary>
    /// Same reply handling as the enhancement tutorial, without the tutorial level.
    /// </summary>
    public IEnumerator ApiUnitEnchant(long baseUnitOid, long[] foodUnitOids, System.Action<ApiHttpResult, ApiUserUnit> callback) {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_STRENGTHEN");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("foodunit_oid", foodUnitOids);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserUnit updateUserUnit = null;
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                updateUserUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                List<ApiUnitResult> resultUnitList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                for(int i = 0; i < resultUnitList.Count; ++i) {
                    if(resultUnitList[i].unit_status == ApiUnitResult.UnitResultStatus.Material) {
                        Singleton<DataManager>.Instance.DeleteUserCharacter(resultUnitList[i].unit_oid);
                    }
                }
            }
            if(result != null) { callback(result, updateUserUnit); }
        }));
    }

    /// <summary>
    /// Awakening returns the updated unit and replaces the user table. Unlike enhancement, it
    /// deletes no material units locally, even though food unit ids are sent.
    /// </summary>
    public IEnumerator ApiUnitAwake(long baseUnitOid, long[] foodUnitOids, System.Action<ApiHttpResult, ApiUserUnit> callback) {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_AWAKE");
        api_param.Add("unit_oid", baseUnitOid);
        api_param.Add("foodunit_oid", foodUnitOids);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserUnit updateUserUnit = null;
            if(result.isSuccess) {
                updateUserUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
            }
            if(result != null) { callback(result, updateUserUnit); }
        }));
    }
    
    /// <summary>
    /// Over-level: units marked Material in result_unit_tbl are deleted locally, and the updated
    /// unit is returned.
    /// </summary>
    public IEnumerator ApiUnitOverLevel(long baseUnitOid, System.Action<ApiHttpResult, ApiUserUnit> callback) {
        FGJsonObject api_param = CreateDefaultParam("COLSERS_EX_UNIT_OVER_LEVEL");
        api_param.Add("unit_oid", baseUnitOid);
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserUnit updateUserUnit = null;
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                updateUserUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                List<ApiUnitResult> resultUnitList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                for(int i = 0; i < resultUnitList.Count; ++i) {
                    if(resultUnitList[i].unit_status == ApiUnitResult.UnitResultStatus.Material) {
                        Singleton<DataManager>.Instance.DeleteUserCharacter(resultUnitList[i].unit_oid);
                    }
                }
            }
            if(result != null) { callback(result, updateUserUnit); }
        }));
    }

    /// <summary>
    /// The character for baseUnitOid gets the new unit data before materials are deleted, in the
    /// same order as the evolution tutorial.
    /// </summary>
    public IEnumerator ApiUnitEvolution(long baseUnitOid, System.Action<ApiHttpResult, ApiUserUnit> callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UNIT_EVOLUTION");
        api_param.Add("unit_oid", baseUnitOid);
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserUnit updateUserUnit = null;
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                updateUserUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                List<ApiUnitResult> resultUnitList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                UserCharacter updateUserCharacter = dataManager.GetUserCharacter(baseUnitOid);
                // 포트레이트를 위한 데이터 정보는 변화가 있도록 업데이트
                dataManager.UpdateUserCharacterUnit(updateUserCharacter, updateUserUnit);

                for(int i = 0; i < resultUnitList.Count; ++i) {
                    if(resultUnitList[i].unit_status == ApiUnitResult.UnitResultStatus.Material) {
                        dataManager.DeleteUserCharacter(resultUnitList[i].unit_oid);
                    }
                }
            }
            if(result != null) { callback(result, updateUserUnit); }
        }));
    }

    /// <summary>
    /// Mutation sends tbl_no as no and handles the reply exactly like evolution.
    /// </summary>
    public IEnumerator ApiUnitMutation(int tbl_no, long baseUnitOid, System.Action<ApiHttpResult, ApiUserUnit> callback) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_UNIT_MUTATION");
        api_param.Add("no", tbl_no);
        api_param.Add("unit_oid", baseUnitOid);
        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            ApiUserUnit updateUserUnit = null;
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();

                updateUserUnit = result.json["unit_tbl"].ToObject<ApiUserUnit>();
                List<ApiUnitResult> resultUnitList = result.json["result_unit_tbl"].ToObject<List<ApiUnitResult>>();
                UserCharacter updateUserCharacter = dataManager.GetUserCharacter(baseUnitOid);
                // 포트레이트를 위한 데이터 정보는 변화가 있도록 업데이트
                dataManager.UpdateUserCharacterUnit(updateUserCharacter, updateUserUnit);

                for(int i = 0; i < resultUnitList.Count; ++i) {
                    if(resultUnitList[i].unit_status == ApiUnitResult.UnitResultStatus.Material) {
                        dataManager.DeleteUserCharacter(resultUnitList[i].unit_oid);
                    }
                }
            }
            if(result != null) { callback(result, updateUserUnit); }
        }));
    }
    #endregion
    #region Achievement
    /// <summary>
    /// LoadAchievementList runs before the two save helpers, which read DataManager's stored flag
    /// dictionaries. is_sync_achieve is cleared after the refresh.
    /// </summary>
    public IEnumerator ApiAchievementList(System.Action<ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_GET_ACHIEVEMENT");

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                SyncResult.is_sync_achieve = false;
                dataManager.LoadAchievementList();
                AchievementListSave(result);
                AchievementWeeklyListSave(result);
            }
            if(callBack != null) { callBack(result); }
        }));
    }

    /// <summary>
    /// A reward claim adds the granted units, reloads the achievement data and refreshes only the
    /// regular lists; the weekly lists stay as they were.
    /// </summary>
    public IEnumerator ApiAchievementReward(int achieve_oid, System.Action<ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_ACHIEVEMENT_REWARD");
        api_param.Add("achieve_oid", achieve_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                List<ApiUserUnit> unit_list = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if(unit_list != null) {
                    for(int i = 0; i < unit_list.Count; ++i) {
                        dataManager.AddUserCharacter(unit_list[i]);
                    }
                }
                dataManager.LoadAchievementList();
                AchievementListSave(result);
            }
            if(callBack != null) { callBack(result); }
        }));
    }

    /// <summary>
    /// A weekly reward claim refreshes only the weekly lists, after adding granted units.
    /// </summary>
    public IEnumerator ApiAchievementWeeklyReward(int achieve_oid, int achieve_weekly_idx, System.Action<ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_ACHIEVEMENT_WEEKLY_REWARD");
        api_param.Add("achieve_oid", achieve_oid);
        api_param.Add("achieve_weekly_idx", achieve_weekly_idx);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
                appManager.userInfo = result.json["user_tbl"].ToObject<ApiUserInfo>();
                List<ApiUserUnit> unit_list = result.json["unit_tbl"].ToObject<List<ApiUserUnit>>();
                if(unit_list != null) {
                    for(int i = 0; i < unit_list.Count; ++i) {
                        dataManager.AddUserCharacter(unit_list[i]);
                    }
                }
                dataManager.LoadAchievementList();
                AchievementWeeklyListSave(result);
            }
            if(callBack != null) { callBack(result); }
        }));
    }

    /// <summary>
    /// Sorts achievements with is_achieve true first, then rebuilds the id-to-flag dictionary. Ids
    /// not stored before get true, ids already stored keep their saved flag, and ids missing from
    /// the new list are dropped. The result is saved through SaveAchievementDic. A duplicate
    /// achievement_oid in achieve_tbl would make Add throw.
    /// </summary>
    private void AchievementListSave(ApiHttpResult result) {
        appManager.achieveDataList = result.json["achieve_tbl"].ToObject<List<ApiAchieveData>>().OrderByDescending(a => a.is_achieve).ToList();
        appManager.achieveCompleteDataList = result.json["achieve_complete_tbl"].ToObject<List<ApiAchieveData>>();

        Dictionary<int, bool> achieveDic = new Dictionary<int, bool>();
        for(int i = 0; i < appManager.achieveDataList.Count; ++i) {
            if(dataManager.AchievementDicList == null || !dataManager.AchievementDicList.ContainsKey(appManager.achieveDataList[i].achievement_oid)) {
                achieveDic.Add(appManager.achieveDataList[i].achievement_oid, true);
            }
            else {
                achieveDic.Add(appManager.achieveDataList[i].achievement_oid, dataManager.AchievementDicList[appManager.achieveDataList[i].achievement_oid]);
            }
        }
        dataManager.AchievementDicList = achieveDic;
        dataManager.SaveAchievementDic();
    }

    private void AchievementWeeklyListSave(ApiHttpResult result) {
        appManager.achieveWeeklyDataList = result.json["achieve_weekly_tbl"].ToObject<List<ApiAchieveWeeklyData>>().OrderByDescending(a => a.is_achieve).ToList();
        appManager.achieveWeeklyCompleteDataList = result.json["achieve_weekly_complete_tbl"].ToObject<List<ApiAchieveWeeklyData>>();
        
        List<ApiAchieveWeeklyData> weeklyList = new List<ApiAchieveWeeklyData>();
        weeklyList.AddRange(appManager.achieveWeeklyDataList);
        weeklyList.AddRange(appManager.achieveWeeklyCompleteDataList);
        for(int i = 0; i < weeklyList.Count; ++i) {
            // The begin and end times are overwritten for every entry, so the values left are
            // those of the last entry in the combined list. That is the last completed entry when
            // that list is non-empty, and otherwise the last open one.
            appManager.AchieveBeginTime = Convert.ToDateTime(weeklyList[i].begin_date);
            appManager.AchieveEndTime = Convert.ToDateTime(weeklyList[i].end_date);
        }

        Dictionary<System.String, bool> weeklyDic = new Dictionary<System.String, bool>();
        for(int i = 0; i < appManager.achieveWeeklyDataList.Count; ++i) {
            // The key is the oid and the weekly index joined with no separator; oid 12 with index
            // 3 gives "123". New keys default to true and known keys keep their saved flag, as in
            // AchievementListSave. Only open weekly entries get keys.
            System.String weeklyKey = string.Format("{0}{1}", appManager.achieveWeeklyDataList[i].achievement_oid, appManager.achieveWeeklyDataList[i].achv_weekly_idx);
            if(dataManager.AchievementWeeklyDicList == null || !dataManager.AchievementWeeklyDicList.ContainsKey(weeklyKey)) {
                weeklyDic.Add(weeklyKey, true);
            }
            else {
                weeklyDic.Add(weeklyKey, dataManager.AchievementWeeklyDicList[weeklyKey]);
            }
        }
        dataManager.AchievementWeeklyDicList = weeklyDic;
        dataManager.SaveAchievementDic();
    }

    /// <summary>
    /// Reports an achievement event by id; nothing is stored locally.
    /// </summary>
    public IEnumerator ApiAchievementEtc(int achieve_oid, System.Action<ApiHttpResult> callBack) {
        FGJsonObject api_param = CreateDefaultParam("CLOSERS_EX_GAME_ACHIEVEMENT_ETC");
        api_param.Add("achieve_oid", achieve_oid);

        yield return StartCoroutine(HttpRequestEncrypt(FGSERVERURL, api_param.ToString(), delegate(ApiHttpResult result) {
            if(result.isSuccess) {
            }
            if(callBack != null) { callBack(result); }
        }));
    }
    #endregion
    #endregion
}
