/*
 * A debug editor popup that shows the current user's values on six step-limited sliders, along
 * with the server type, version, user ID and a live server clock. OnAwake builds one
 * UIEditorBarSlider per real EditorType entry, indexed by the enum's integer value. OnStart sets
 * each slider's maximum and then its current value from userInfo, but only when userInfo exists
 * and a maximum rank is found. The edit button copies the slider values into the result of
 * userInfo.Clone(), and the create button logs out and reloads the logo scene. OnApplicationPause
 * writes a report to a test label comparing how far four clocks moved across a pause.
 */
using System;
using System.Collections;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class UIPopupEditorUserInfo : UIPopupBase {
    public enum EditorType {
        Rank,
        Gold,
        FriendPoint,
        Cash,
        ActionPoint,
        Inventory,
        Max,
    }
  

    /// <summary>
    /// Wraps one slider row: a UISlider, a value label and left/right buttons, all found under the
    /// child named by slider_name. SetDataMax must be called before SetCurrentValue, because both
    /// the clamp and the slider ratio use the stored maximum.
    /// </summary>
    [System.Serializable]
    public class UIEditorBarSlider {
        public UISlider ui_slider;
        UILabel ui_text_value;
        [SerializeField]
        private int dataValueCurrent;
        [SerializeField]
        private int dataValueMax;
        /// <summary>
        /// Values snap down to a multiple of this. It must not be zero, because SetCurrentValue
        /// takes a remainder by it.
        /// </summary>
        public int step_count = 1;
        public int currentValue { get { return dataValueCurrent; } }
        public int maxValue { get { return dataValueMax; } }

        public Action<UIEditorBarSlider> onChange;

        public UIEditorBarSlider(Transform root, string slider_name) {
            this.ui_slider = root.FindChild(slider_name + "/ui_slider").GetComponent<UISlider>();
            this.ui_slider.onDragFinished = OnDragFinishSilder;
            this.ui_text_value = root.FindChild(slider_name + "/value").GetComponent<UILabel>();

            var ui_btn_left = root.FindChild(slider_name + "/btn_left").GetComponent<UIButton>();
            ui_btn_left.onClick.Add(new EventDelegate(OnClickBtnLeft));

            var ui_btn_right = root.FindChild(slider_name + "/btn_right").GetComponent<UIButton>();
            ui_btn_right.onClick.Add(new EventDelegate(OnClickBtnRight));
        }

        public void SetDataMax(int maxValue) {
            this.dataValueMax = maxValue;
        }

        /// <summary>
        /// Clamps to the range 0 to max, then rounds down to the step. For example, with step 100
        /// and max 9999999, 12345 becomes 12300; with step 5 and max 52, 53 clamps to 52 and then
        /// drops to 50. The label and the slider position are then redrawn, and onChange fires even
        /// when the value did not change.
        /// </summary>
        public void SetCurrentValue(int editValue) {
            this.dataValueCurrent = Mathf.Clamp(editValue, 0, this.dataValueMax);
            this.dataValueCurrent -= (this.dataValueCurrent % step_count);

            this.ui_text_value.text = string.Format("{0}/{1}", this.dataValueCurrent, this.dataValueMax);
            this.ui_slider.value = (float)this.dataValueCurrent / this.dataValueMax;

            if (this.onChange != null) {
                this.onChange(this);
            }
        }

        void OnDragFinishSilder()
        {
            // The slider's 0 to 1 position is scaled to the maximum and truncated, then snapped by
            // SetCurrentValue. The handle therefore jumps back to the nearest lower step when
            // dragging ends.
            var editValue = (int)(this.dataValueMax * this.ui_slider.value);
            this.SetCurrentValue(editValue);
        }
        void OnChangeSilderValue() {
            var editValue = (int)(this.dataValueMax * this.ui_slider.value);
            this.SetCurrentValue(editValue);
        }
        void OnClickBtnLeft() {
            // The clamp absorbs any move below 0 or past the maximum, so repeated clicks at an
            // edge leave the value where it is.
            this.SetCurrentValue(this.dataValueCurrent - this.step_count);
        }
        void OnClickBtnRight() {
            this.SetCurrentValue(this.dataValueCurrent + this.step_count);
        }
    }

    [SerializeField]
    UIEditorBarSlider[] arrSlider;

    UILabel ui_server_type;
    UILabel ui_server_time;
    UILabel ui_app_version;
    UILabel ui_user_id;

    UILabel ui_test_desc;

	AppManager appManager;
    ApiUserInfo userInfo;

	protected override void OnAwake()
	{
        appManager = Singleton<AppManager>.Instance;
        this.userInfo = appManager.userInfo;

		Transform trans = transform;
        UIButton ui_btn_cancel = trans.FindChild("btn_pop_cancel").GetComponent<UIButton>();
        ui_btn_cancel.onClick.Add(new EventDelegate(OnClickBtnCancel));

        UIButton ui_btn_edit = trans.FindChild("btn_pop_edit").GetComponent<UIButton>();
        ui_btn_edit.onClick.Add(new EventDelegate(OnClickBtnEdit));

        Transform ui_editor_bar = trans.FindChild("ui_editor_bar");

        // Max is the count sentinel, so the array has one entry per real EditorType, and each
        // entry is addressed by casting the enum.
        this.arrSlider = new UIEditorBarSlider[(int)EditorType.Max];
        this.arrSlider[(int)EditorType.Rank] = new UIEditorBarSlider(ui_editor_bar, "ui_rank");
        this.arrSlider[(int)EditorType.Gold] = new UIEditorBarSlider(ui_editor_bar, "ui_gold_point");
        this.arrSlider[(int)EditorType.FriendPoint] = new UIEditorBarSlider(ui_editor_bar, "ui_friend_point");
        this.arrSlider[(int)EditorType.Cash] = new UIEditorBarSlider(ui_editor_bar, "ui_cash_point");
        this.arrSlider[(int)EditorType.ActionPoint] = new UIEditorBarSlider(ui_editor_bar, "ui_action_point");
        this.arrSlider[(int)EditorType.Inventory] = new UIEditorBarSlider(ui_editor_bar, "ui_inventory");

        this.arrSlider[(int)EditorType.Gold].step_count = 100;//골드는 100단위만 가능하게 
        this.arrSlider[(int)EditorType.Inventory].step_count = 5; //보관함도 5단위만 가능하게 

        UIEventTrigger event_btn_create = trans.FindChild("btn_create").gameObject.AddComponent<UIEventTrigger>();
        event_btn_create.onClick.Add(new EventDelegate(OnClickAcountCreate));

        ui_server_type = trans.FindChild("ui_server_type").GetComponent<UILabel>();
        ui_server_time = trans.FindChild("ui_server_time").GetComponent<UILabel>();
        ui_app_version = trans.FindChild("ui_app_version").GetComponent<UILabel>();
        ui_user_id = trans.FindChild("ui_user_id").GetComponent<UILabel>();

        ui_test_desc = trans.FindChild("ui_test_desc").GetComponent<UILabel>();
	}

	protected override void OnStart()
	{
        this.ui_app_version.text = string.Format("v{0}", "1.0.4");
        this.ui_server_type.text = ApiManager.serverType.ToString();

        // Without user info or a rank table, the sliders get no maximum and no value. The edit
        // button also returns early when userInfo is null.
        if (this.userInfo != null) {
            this.ui_user_id.text = string.Format("ID : {0}", this.userInfo.user_oid);

            var rankMax = Singleton<DataManager>.Instance.GetUserRankLevelMax();
            if (rankMax != null) {
                this.arrSlider[(int)EditorType.Rank].SetDataMax(rankMax.level);
                this.arrSlider[(int)EditorType.Rank].SetCurrentValue((int)this.userInfo.user_level);

                this.arrSlider[(int)EditorType.Gold].SetDataMax(9999999);
                // game_money is converted to long first, then narrowed to int for the slider.
                this.arrSlider[(int)EditorType.Gold].SetCurrentValue((int)(long)this.userInfo.game_money);

                this.arrSlider[(int)EditorType.FriendPoint].SetDataMax(10000);
                this.arrSlider[(int)EditorType.FriendPoint].SetCurrentValue(this.userInfo.friendship_point);

                this.arrSlider[(int)EditorType.Cash].SetDataMax(PopupBaseDepth);
                this.arrSlider[(int)EditorType.Cash].SetCurrentValue(this.userInfo.cash);

                this.arrSlider[(int)EditorType.ActionPoint].SetDataMax(this.userInfo.bc_max);
                this.arrSlider[(int)EditorType.ActionPoint].SetCurrentValue(this.userInfo.last_energy);

                this.arrSlider[(int)EditorType.Inventory].SetDataMax(this.appManager.appConfig.inventory_max);
                this.arrSlider[(int)EditorType.Inventory].SetCurrentValue(this.userInfo.unit_inventory_max);
            }
        }

        // Keeps refreshing until the popup's object is disabled or destroyed, since Unity stops
        // coroutines at that point.
        StartCoroutine(ServerTimeCheckRoutine());
	}

    public void OnTestLabelToggle() {
        this.ui_test_desc.gameObject.SetActive(!this.ui_test_desc.gameObject.activeSelf);
    }

    /// <summary>
    /// Snapshots taken at pause and at resume from four sources: the game's server time, the device
    /// clock, realtimeSinceStartup and unscaledTime. The report shows how far each one advanced
    /// while the app was paused.
    /// </summary>
    DateTime resume_server;
    DateTime pause_server;
    DateTime resume_now;
    DateTime pause_now;
    float resume_startup;
    float pause_startup;
    float resume_unscaled;
    float pause_unscaled;

    /// <summary>
    /// Unity calls this with true when the app pauses and false when it resumes. Only the resume
    /// branch builds the report, so a resume with no earlier pause compares against the fields'
    /// default values.
    /// </summary>
    public void OnApplicationPause(bool pause) {
        if (pause) {//멈춤
            pause_server = Singleton<TimeManager>.Instance.Now;
            pause_now = System.DateTime.Now;
            pause_startup = Time.realtimeSinceStartup;
            pause_unscaled = Time.unscaledTime;
        }else {//시작
            resume_server = Singleton<TimeManager>.Instance.Now;
            resume_now = System.DateTime.Now;
            resume_startup = Time.realtimeSinceStartup;
            resume_unscaled = Time.unscaledTime;

           
            TimeSpan diffServer = resume_server - pause_server;
            
            var messageLog = new StringBuilder();
            messageLog.AppendLine("pause_server : " + pause_server.ToString("yyyy-MM-dd hh:mm:ss"));
            messageLog.AppendLine("resume_server : " + resume_server.ToString("yyyy-MM-dd hh:mm:ss"));
            // Only hours, minutes and seconds are printed, so any whole days in the gap are not
            // shown.
            messageLog.AppendLine("diff: " + string.Format("{0:00}:{1:00}:{2:00}", diffServer.Hours, diffServer.Minutes, diffServer.Seconds));
            messageLog.AppendLine();
            
            TimeSpan diffNow = resume_now - pause_now;
            messageLog.AppendLine("pause_now : " + pause_now.ToString("yyyy-MM-dd hh:mm:ss"));
            messageLog.AppendLine("resume_now : " + resume_now.ToString("yyyy-MM-dd hh:mm:ss"));
            messageLog.AppendLine("diff_now : " + string.Format("{0:00}:{1:00}:{2:00}", diffNow.Hours, diffNow.Minutes, diffNow.Seconds));
            messageLog.AppendLine();
            
            var diffStartup =resume_startup - pause_startup;
            // Float seconds become whole milliseconds for a TimeSpan. For example, 2.5 seconds
            // gives 2500 ms and prints as 00:00:02 500.
            var diffStartupSpan = new TimeSpan(0, 0, 0, 0, (int)(diffStartup * 1000.0f));
            messageLog.AppendLine("pause_startup : " + pause_startup);
            messageLog.AppendLine("resume_startup : " + resume_startup);
            messageLog.AppendLine("diff_startup : " + diffStartup + (string.Format("     {0:00}:{1:00}:{2:00} {3}", diffStartupSpan.Hours, diffStartupSpan.Minutes, diffStartupSpan.Seconds, diffStartupSpan.Milliseconds)));
            messageLog.AppendLine();

            var diffUnscaled = resume_unscaled - pause_unscaled;
            var diffUnscaledSpan = new TimeSpan(0, 0, 0, 0, (int)(diffUnscaled * 1000.0f));
            messageLog.AppendLine("pause_unscaled : " + pause_unscaled);
            messageLog.AppendLine("resume_unscaled : " + resume_unscaled);
            messageLog.AppendLine("diff_unscaled : " + diffUnscaled + (string.Format("     {0:00}:{1:00}:{2:00} {3}", diffUnscaledSpan.Hours, diffUnscaledSpan.Minutes, diffUnscaledSpan.Seconds, diffUnscaledSpan.Milliseconds)));
            messageLog.AppendLine();

            // The report is written whether or not the label is visible; OnTestLabelToggle decides
            // whether it is shown.
            this.ui_test_desc.text = messageLog.ToString();
        }
    }

    IEnumerator ServerTimeCheckRoutine()
    {
        while (true)
        {
            // Refreshed once a second from the TimeManager's time rather than the device clock.
            this.ui_server_time.text = Singleton<TimeManager>.Instance.Now.ToString("yyyy-MM-dd hh:mm:ss");
            yield return new WaitForSeconds(1.0f);
        }
        
    }
    void OnChangeSlider(UIEditorBarSlider slider) {
        
    }

    void OnClickBtnCancel()
    {
        OnPopupCancel();
    }

    void OnClickBtnEdit()
    {
        if (this.userInfo == null) {
            return;
        }

        var modifyEditorData = this.userInfo.Clone();

        // Each slider value is cast to the obscured field type of user info; gold goes through
        // long to match ObscuredLong.
        modifyEditorData.user_level = (ObscuredInt)this.arrSlider[(int)EditorType.Rank].currentValue;
        modifyEditorData.total_exp = (ObscuredInt)modifyEditorData.exp_min;
        modifyEditorData.game_money = (ObscuredLong)(long)this.arrSlider[(int)EditorType.Gold].currentValue;
        modifyEditorData.friendship_point = (ObscuredInt)this.arrSlider[(int)EditorType.FriendPoint].currentValue;
        modifyEditorData.cash = (ObscuredInt)this.arrSlider[(int)EditorType.Cash].currentValue;
        modifyEditorData.last_energy = (ObscuredInt)this.arrSlider[(int)EditorType.ActionPoint].currentValue;
        modifyEditorData.unit_inventory_max = (ObscuredInt)this.arrSlider[(int)EditorType.Inventory].currentValue;
    }

    void OnClickAcountCreate() {
        // The saved user ID is zeroed before logging out, and then the logo scene is loaded to
        // restart the flow.
        this.appManager.saveUserID = 0;
        this.appManager.UserLogout();

        Application.LoadLevel(SceneMode.Logo.ToString());
    }
}
