using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Plugin 연동 메세지
/// </summary>
public struct NativeMessage
{
    public NativeMessageType type;

    public int param1;

    public int param2;

    public string data;

    /// <summary>
    /// Plugin에서 내려오는 메세지를 Parsing후 NativeMessage형식으로 만들어 반환한다.
    /// </summary>
    public NativeMessage(string strParam)
    {
        // Host messages are "type#param1#param2#data"; the split stops at four parts, so any
        // '#' inside data stays part of data.
        string[] splitparam = strParam.Split(new char[] { '#' }, 4);

        // Only an exact four-part split is parsed; Int32.Parse still throws on a non-numeric
        // field, so a malformed number is not caught here.
        if (splitparam.Length == 4)
        {
            this.type = (NativeMessageType)Int32.Parse(splitparam[0]);
            this.param1 = Int32.Parse(splitparam[1]);
            this.param2 = Int32.Parse(splitparam[2]);
            this.data = splitparam[3];
        }
        else
        {
            // Any other shape becomes a connect message with zero params and null data, so
            // listeners must not treat connect as proof of a real connection.
            type = NativeMessageType.connect;
            this.param1 = 0;
            this.param2 = 0;
            this.data = null;
        }

    }

    public NativeMessage(NativeMessageType type, int param1, int param2, string data)
    {
        this.type = type;
        this.param1 = param1;
        this.param2 = param2;
        this.data = data;
    }

    public NativeMessage(NativeMessageType type, bool is_success, int param2, string data)
    {
        this.type = type;
        // Success is carried in param1 as 1 or 0 so it round-trips through IsSuccess.
        this.param1 = is_success == true ? 1 : 0;
        this.param2 = param2;
        this.data = data;
    }

    public bool IsSuccess
    {
        // Any non-zero param1 reads as success, not just 1.
        get { return param1 == 0 ? false : true; }
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("{");
        // Output uses '=' and unescaped data, so it is for logging only and is not valid JSON.
        sb.Append("\"type\"=\"" + type + "\"");
        sb.Append(",\"param1\"=" + param1);
        sb.Append(",\"param2\"=" + param2);
        sb.Append(",\"data\"=\"" + data + "\"");
        sb.Append("}");
        return sb.ToString();
    }
}

/// <summary>
/// Plugin 메세지를 Parse하여 Event를 발생 시킴.
/// 
/// </summary>
public class NativeManager : Singleton<NativeManager>
{
    private AndroidJavaObject mainActivity;

    private List<NativeMessageDelegate> messageList = new List<NativeMessageDelegate>();

    #region - Custom Game Specific API Methods
    public string GetUrlScheme()
    {
        return mainActivity.Call<string>("GetUrlScheme");
    }

    /// <summary>
    /// 구매했다고 로깅한다.
    /// </summary>
    public void CallSendLogPurchaseData(string productId, string price, string result_data = null)
    {
        double d_price = 0;
        // A price that fails to parse is tracked as 0 rather than skipped; the currency is always
        // reported as JPY whatever the store returned.
        double.TryParse(price, out d_price);
        MetapsAnalyticsScript.TrackPurchase(productId, d_price, "JPY");
    }

    /// <summary>
    /// 이벤트 로그를 남긴다
    /// </summary>
    public void CallSendLogEventData(string category, string name, int value = 1)
    {
        MetapsAnalyticsScript.TrackEvent (category, name, value);
    }



    /// <summary>
    /// Google Play 구글 연결 여부
    /// </summary>
    /// <returns></returns>
    public bool CallGoogleApiConnected()
    {
        // MainActivity is null until Init runs, so every host call here throws if made before
        // Init.
        return MainActivity.Call<bool>("GoogleApiConnected");
    }

    /// <summary>
    /// Google Play 플러스 게임서비스 로그인
    /// </summary>
    public void CallGoogleAutoLogin()
    {
        // Sign-in, achievements and purchases show host UI, so they are posted to the Android UI
        // thread and return before the host acts.
        this.RunOnUiThread(() =>
        {
            MainActivity.Call("GoogleAutoLogin");
        });
    }
    /// <summary>
    /// Google Play 플러스 계정 로그인
    /// </summary>
    public void CallGoogleAcountLogin()
    {
        this.RunOnUiThread(() =>
        {
            MainActivity.Call("GoogleAcountLogin");
        });
    }

    /// <summary>
    /// Google Play 플러스 계정 로그아웃
    /// </summary>
    public void CallGoogleAcountLogout()
    {
        MainActivity.Call("GoogleAcountLogout");
    }

    /// <summary>
    /// Google Play 플러스 계정 ID(이메일) 가져오기
    /// </summary>
    public string CallGoogleAccountID()
    {
        return MainActivity.Call<string>("GoogleAccountName");
    }

    /// <summary>
    /// Google Play 플러스 업적 보기
    /// </summary>
    public void CallGoogleAchevieShow()
    {
        this.RunOnUiThread(() =>
        {
            MainActivity.Call("GoogleAchievementsShow");
        });
    }

    /// <summary>
    /// Google Play 플러스 업적 획득
    /// </summary>
    public void CallGoogleAchevieUnlock(string achieve_id)
    {
        this.RunOnUiThread(() =>
        {
            MainActivity.Call("GoogleAchievementsUnlock", achieve_id);
        });
    }

    /// <summary>
    /// 사용자에 전화번호 요청
    /// </summary>
    public void CallPhoneNumber()
    {
        MainActivity.Call("GetPhoneNumber");
    }

    /// <summary>
    /// 사용자에 이메일 요청
    /// </summary>
    public void CallContactEmail()
    {
        MainActivity.Call("GetContactEmail");
    }

    /// <summary>
    /// SMS 보내기
    /// </summary>
    public void CallSendSMS(string phone_number, string send_text)
    {
        MainActivity.Call("SendSMS", phone_number, send_text);
    }

    /// <summary>
    /// Email 보내기
    /// </summary>
    public void CallSendEmail(string email_address, string send_text)
    {
        MainActivity.Call("SendEmail", email_address, send_text);
    }

    /// <summary>
    /// 한번만 보내는 로컬 알림을 등록한다.
    /// </summary>
    public void CallAlarmRegister(System.DateTime date, string title, string message)
    {
        // The alarm time is sent as a UTC unix timestamp, so a local DateTime is converted first.
        long unixTimestamp = TimeManager.GetUnixTimestamp(date.ToUniversalTime());
        AndroidJavaClass cls = new AndroidJavaClass("com.lannovia.common.AlarmReceive");
        // Registration and cancel both use id 0, so a new alarm and the cancel-all address the
        // same slot.
        cls.CallStatic("setAlarmRegister", mainActivity, 0, unixTimestamp, title, message);
    }

    /// <summary>
    /// 모든 로컬 알림을 취소한다.
    /// </summary>
    public void CallAlarmCancelAll()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.lannovia.common.AlarmReceive");
        cls.CallStatic("alarmCancel", mainActivity, 0);
    }
    #endregion

    #region - IAP----------
    /// <summary>
    /// 테스트 결재 구매 완료
    /// </summary>
    public void IAPBuyTestPurchased()
    {
        IAPBuyItem("android.test.purchased", string.Empty);
    }

    /// <summary>
    /// 테스트 결재 취소
    /// </summary>
    public void IAPBuyTestCanceled()
    {
        IAPBuyItem ("android.test.canceled", string.Empty);
    }

    /// <summary>
    /// 테스트 결재 환불
    /// </summary>
    public void IAPBuyTestRefunded()
    {
        IAPBuyItem ("android.test.refunded", string.Empty);
    }

    /// <summary>
    /// 테스트 결재 unavailable
    /// </summary>
    public void IAPBuyTestUnavailable()
    {
        IAPBuyItem ("android.test.item_unavailable", string.Empty);
    }

    public void IAPInit()
    {

    }

    public void IAPBuyItem(string strProductId, string dev_payload)
    {
        this.RunOnUiThread(() =>
        {
            MainActivity.Call("AndroidBuyItem", strProductId, dev_payload);
        });
    }
    #endregion

    #region - publish 메서드-------------------------------
    /// <summary>
    /// Null until Init has fetched the current Unity activity.
    /// </summary>
    public AndroidJavaObject MainActivity
    {
        get { return mainActivity; }
    }

    //Plugin연동 초기화
    public override void Init()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        mainActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Init must run before any other member that calls into the host.
        this.IAPInit();
    }

    // 메세지 델리게이트 추가
    public void AddEventListener(NativeMessageDelegate massageDelegate)
    {
        // The same delegate is added once, so repeated Add calls do not make it fire twice.
        if (!messageList.Contains(massageDelegate))
        {
            messageList.Add(massageDelegate);
        }
    }

    // 메세지 델리게이트 제거
    public void RemoveEventListener(NativeMessageDelegate massageDelegate)
    {
        messageList.Remove(massageDelegate);
    }

    //Plugin연동 메서드
    void RunOnUiThread(DelegateVoid runnable)
    {
        MainActivity.Call("runOnUiThread", new AndroidJavaRunnable(runnable));
    }

    public void OnEventMessage(string param)
    {
        NativeMessage msg = new NativeMessage(param);
        OnEventMessage(msg);
    }

    public void OnEventMessage(NativeMessage eventParam)
    {
        // Indexed loop over a copy of the list, so a listener that removes itself during dispatch
        // does not shift the remaining listeners.
        NativeMessageDelegate[] listeners = messageList.ToArray();
        for (int i=0;i< listeners.Length; i++)
        {
            // Null entries are skipped rather than removed.
            if (listeners[i] != null)
            {
                listeners[i](eventParam);
            }
        }
    }
    #endregion

    #region - 기타 메서드------------
    public PlatformType GetPlatformType()
    {
        return PlatformType.account_none;
    }

    public string GetPlatformID()
    {
        // Platform ID and device ID return the same value.
        return SystemInfo.deviceUniqueIdentifier;
    }

    public string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public PushPlatformType GetPushPlatform()
    {
        return PushPlatformType.push_google;
    }

    public string GetOSVersion()
    {
        return SystemInfo.operatingSystem;
    }

    /// <summary>
    /// 푸쉬 토큰값
    /// </summary>
    public string GetPushToken()
    {
        return this.mainActivity.Call<string>("GetToken");
    }

    public string GetDeviceModel()
    {
        return SystemInfo.deviceModel;
    }

    /// <summary>
    /// 기기 디스플레이 해상도로 가로x세로 임 > 400 x 240
    /// </summary>
    public string GetDisplaySize()
    {
        // Width comes first, e.g. a 400 by 240 screen gives "400x240".
        return string.Format("{0}x{1}", Screen.width, Screen.height);
    }

    public string GetHashCode()
    {
        string hashstr = string.Empty;
        string path = Application.dataPath;
        // When dataPath is not a single file the result is an empty string.
        if (File.Exists(path))
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                if (stream.CanRead)
                {
                    // The whole file is read into memory at once, sized from its length.
                    byte[] hash = new byte[stream.Length];
                    int offset = 0;
                    int read;
                    // Read may return fewer bytes than asked, so it loops until the buffer is full
                    // or the stream ends.
                    while (offset < hash.Length && (read = stream.Read(hash, offset, hash.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                    hashstr = FGCrypt.GetMD5HashString(hash);
                }
                stream.Close();
            }
        }
        return hashstr;
    }
    #endregion
}
