/*
 * Holds app-wide client state in a singleton. Init sets the frame rate, sleep timeout and cache
 * limit, then loads bundled configs, default data and system text, and reads encrypted local files
 * for user options and the Google achievement record. Server data is stored through properties,
 * and many of their setters raise ApiChangeEventType notifications to delegates registered with
 * AddChangeDataEvent. Local persistence goes through GetPublicPrefsCrypt and SetPublicPrefsCrypt.
 * The class also routes URL schemes, banner actions and UI button events to navigation, popups and
 * web views, and schedules a local energy alarm while the app is paused. Defining USE_FPS_COUNTER
 * here keeps the FPSCounter call compiled in.
 */
#define USE_FPS_COUNTER

using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AdvancedFPSCounter;
using UObject = UnityEngine.Object;

public class AppManager : Singleton<AppManager>
{
	#region System Value Constants

	public const string AppBuildVersion 	= "1.0.4";
	public const string ResourceBuildVersion= "1.0.0";
	public const string SaveVersion 		= "1.0.0";

	/// <summary>
	/// Init passes this to Caching.maximumAvailableDiskSpace, so it is a byte count: about 728 MB
	/// of downloaded asset bundles.
	/// </summary>
	public const long MaxAssetCacheSize = 728000000;

	public const string LineInviteMessage = "http://line.me/R/msg/text/?";

	// 3D배경용용
	public const int UI2DGUILayerID = 8;

	// iOS 디비전 640x1136
	// Android Galaxy Tab 2 640x1024
	public const int DevWidth = 640;
	public const int DevHeight = 1136;

	public const int MaxMaterialUnitSlot = 4;
	public const int MaxUpgradeMaterialUnitSlot = 10;

	/// <summary>
	/// Nicknames must be 2 to 8 characters and may not contain quotes, semicolons, colons,
	/// parentheses, slashes, hyphens, plus signs, at signs, angle brackets or whitespace. The
	/// comment pattern below bans the same characters except whitespace and allows 2 to 25
	/// characters.
	/// </summary>
	public const string NickNamePatternLimite 	= "^[^'\";:()/\\-+@<>\\s]{2,8}$";
	public const string CommantPatternLimite 	= "^[^'\";:()/\\-+@<>]{2,25}$";

	public const string PrefsKeyNameResource = "ResourceInfo";
	/// <summary>
	/// Every AES call in GetPublicPrefsCrypt and SetPublicPrefsCrypt uses this key, so files
	/// written under one value will not decrypt correctly under another.
	/// </summary>
	public const string CryptDataKey = "PLACEHOLDER_CRYPT_KEY_24"; // 키는 24자리 이상

	/// <summary>
	/// Both WebViewSettting overloads share this field, so at most one web view exists at a time;
	/// each call destroys the previous one first.
	/// </summary>
	static WebViewObject webViewObject;

	public bool eventTime;

	#endregion

	#region Asset Load Method
	public static bool ResourceLoadEditor
	{
		get { return false; }
	}
	
	public static string ResSystemDataPath
	{
		get
		{
			return "SystemData/";
		}
	}
	
	public static string DownloadDataPath
	{
		get
		{
			return Application.persistentDataPath;
		}
	}
	#endregion

	#region System Event & Handle

	/// <summary>
	/// Calls each registered delegate in registration order with the event type and skips null
	/// entries. A delegate added twice runs twice.
	/// </summary>
	public static void OnChangeExecute(ApiChangeEventType eventType)
	{
		for(int i=0; i < eventDataChange.Count; ++i)
		{
			ApiDataEventDelegate eventDelegate = eventDataChange[i];
			if(eventDelegate != null)
				eventDelegate(eventType);
		}
	}

	/// <summary>
	/// The list is static, so registrations outlive any single screen and are dropped only through
	/// RemoveChangeDataEvent.
	/// </summary>
	private static List<ApiDataEventDelegate> eventDataChange = new List<ApiDataEventDelegate>();

	public static void AddChangeDataEvent(ApiDataEventDelegate eventDelegate)
	{
		eventDataChange.Add(eventDelegate);
	}

	/// <summary>
	/// List.Remove drops only the first matching entry, so a delegate added twice needs two
	/// removals.
	/// </summary>
	public static void RemoveChangeDataEvent(ApiDataEventDelegate eventDelegate)
	{
		eventDataChange.Remove(eventDelegate);
	}
	#endregion


	#region Configs

	public AppConfig appConfig
	{
		// This throws if appConfigsData is null. LoadAppConfigsData, run from Init, creates one
		// when none is assigned.
		get { return appConfigsData.appConfig; }
	}

	[SerializeField]
	private AppConfigs appConfigsData;

	#endregion

	#region App 기본 데이터 Load
	[SerializeField]
	private AppDefaultData appDefaultDataList;
	public AppDefaultData appDefaultData
	{
		get { return appDefaultDataList; }
	}

	public List<AchieveConfig> achieveConfigList
	{
		get
		{
			return appDefaultDataList.achieveConfigList;
		}
	}

	public AudioClip defaultStartSound
	{
		get
		{
			return appDefaultDataList.defaultStartSound;
		}
	}

	public List<ExportSoundData> defaultSoundList
	{
		get
		{
			return appDefaultDataList.defaultSoundList;
		}
	}

	#endregion

	#region User Info of Login 

	[SerializeField]
	ApiSession userSessionData;
	public ApiSession userSession
	{
		get { return userSessionData; }
		set { userSessionData = value;}
	}

	public long currentUserID
	{
		// Returns 0 when there is no session, which isUserLogin treats as logged out.
		get { return userSession == null ? 0 : userSession.user_oid; }
	}

	public bool isUserLogin
	{
		// The session check runs first. After UserLogout nulls the session and user info, this
		// returns false without reading the null userInfoData.
		get { return (currentUserID > 0 && userInfoData.user_oid > 0); }
	}

	public long saveUserID
	{
		get
		{
			long userID = 0;
			// Read from an encrypted file rather than from the session. Returns 0 when no file
			// exists or the text does not parse as a long.
			string userValue = GetPublicPrefsCrypt("GameUserID");
			if(!string.IsNullOrEmpty(userValue))
				long.TryParse(userValue, out userID);
			return userID;
		}
		set
		{
			SetPublicPrefsCrypt("GameUserID", value.ToString());
		}
	}
	#endregion

	#region Client Data

	[SerializeField]
	ApiAccountDevice accountDeviceData = new ApiAccountDevice();
	public ApiAccountDevice accountDevice
	{
		get { return accountDeviceData; }
	}

	[SerializeField]
	ApiGameVersion gameVersionData;
	public ApiGameVersion gameVersion
	{
		get { return gameVersionData; }
		set { gameVersionData = value; }
	}

	[SerializeField]
	ApiUserInfo userInfoData = new ApiUserInfo();
	public ApiUserInfo userInfo
	{
		get { return userInfoData; }
		set
		{
			// Assigning the same reference returns early and raises no event.
			if(userInfoData == value) return;
			userInfoData = value;

			if(userInfoData != null)
			{
				// Server time is synced before ApplyData runs. The UserInfo event after this block
				// fires even when the new value is null, as happens in UserLogout.
				TimeManager.Instance.SetServerTimeNow(userInfoData.server_time);
				userInfoData.ApplyData();
			}

			OnChangeExecute(ApiChangeEventType.UserInfo);
		}
	}

	[SerializeField]
	PrefsGoogleUserData googleUserData;

	[SerializeField]
	PrefsUserOption saveUserOptionData;
	// 유저 환경 옵션
	public PrefsUserOption saveUserOption
	{
		get { return saveUserOptionData;}
	}
	// 업그레이드 스킵
	public bool UpgradeSkip
	{
		// These skip flags change only the in-memory options. SaveUserOption must be called to
		// write them to the encrypted UserOption file.
		get {return saveUserOptionData.upgrade_skip;}
		set {saveUserOptionData.upgrade_skip = value;}
	}
	// 오버리밋 스킵
	public bool OverLevelSkip
	{
		get {return saveUserOptionData.overLevel_skip;}
		set {saveUserOptionData.overLevel_skip = value;}
	}
	// 진화 스킵
	public bool EvolutionSkip
	{
		get {return saveUserOptionData.evolution_skip;}
		set {saveUserOptionData.evolution_skip = value;}
	}
	// 각성 스킵
	public bool MutationSkip
	{
		get {return saveUserOptionData.mutation_skip;}
		set {saveUserOptionData.mutation_skip = value;}
	}
	// 옵션 서버 업로드 여부(BGM/Effect Sound)
	public bool GameOption
	{
		get {return saveUserOptionData.game_option;}
		set {saveUserOptionData.game_option = value;}
	}


	[SerializeField]
	ApiUserSearchInfo userSearchInfoData;
	public ApiUserSearchInfo userSearchInfo
	{
		get { return userSearchInfoData; }
		set { userSearchInfoData = value; }
	}

	[SerializeField]
	ApiCrystalProduct crystalProductData;
	public ApiCrystalProduct crystalProduct
	{
		get { return crystalProductData; }
		set { crystalProductData = value; }
	}
	// 월정액 한도 액수
	[SerializeField]
	int purchaseMonthlyAmount;
	public int PurchaseMonthlyAmount
	{
		get { return purchaseMonthlyAmount; }
		set { purchaseMonthlyAmount = value; }
	}

	ApiEquipEmblem userEmblemData;
	public ApiEquipEmblem userEmblem
	{
		get { return userEmblemData; }
		set { userEmblemData = value; }
	}

	List<ApiNoticeData> noticeData;
	public List<ApiNoticeData> noticeDataList
	{
		get { return noticeData; }
		set { noticeData = value; }
	}

	[SerializeField]
	List<ApiBannerData> bannerMainData;
	public List<ApiBannerData> bannerMainList
	{
		get { return bannerMainData; }
		set { bannerMainData = value; }
	}

	[SerializeField]
	List<ApiBannerData> bannerShopData;
	public List<ApiBannerData> bannerShopList
	{
		get { return bannerShopData; }
		set { bannerShopData = value; }
	}

	[SerializeField]
	List<ApiBannerData> bannerFriendData;
	public List<ApiBannerData> bannerFriendList
	{
		get { return bannerFriendData; }
		set { bannerFriendData = value; }
	}

	[SerializeField]
	List<ApiPostBoxData> postBoxData;
	public List<ApiPostBoxData> postBoxDataList
	{
		get { return postBoxData; }
		// Assigning a new list raises PostDataList. Editing the list in place through
		// RemovePostBoxData or RemovePostBoxDataById raises no event.
		set {postBoxData = value; OnChangeExecute(ApiChangeEventType.PostDataList);}
	}

	List<ApiAchieveData> achieveData;
	public List<ApiAchieveData> achieveDataList
	{
		get {return achieveData;}
		// All four achievement list setters raise the same AchievementList event, so a listener
		// cannot tell which list changed.
		set {achieveData = value; OnChangeExecute(ApiChangeEventType.AchievementList);}
	}

	List<ApiAchieveData> achieveCompleteData;
	public List<ApiAchieveData> achieveCompleteDataList
	{
		get {return achieveCompleteData;}
		set {achieveCompleteData = value; OnChangeExecute(ApiChangeEventType.AchievementList);}
	}

	DateTime achieveBeginTime;
	public DateTime AchieveBeginTime
	{
		get {return achieveBeginTime;}
		// The value can only advance. Assigning a time earlier than the stored one is ignored, and
		// the field starts at DateTime.MinValue, so the first assignment is always taken.
		set {if(achieveBeginTime == value)return; if(value > achieveBeginTime) achieveBeginTime = value;}
	}

	DateTime achieveEndTime;
	public DateTime AchieveEndTime
	{
		get {return achieveEndTime;}
		set {if(achieveEndTime == value)return; if(value > achieveEndTime) achieveEndTime = value;}
	}

	List<ApiAchieveWeeklyData> achieveWeeklyData;
	public List<ApiAchieveWeeklyData> achieveWeeklyDataList
	{
		get {return achieveWeeklyData;}
		set {achieveWeeklyData = value; OnChangeExecute(ApiChangeEventType.AchievementList);}
	}

	List<ApiAchieveWeeklyData> achieveWeeklyCompleteData;
	public List<ApiAchieveWeeklyData> achieveWeeklyCompleteDataList
	{
		get {return achieveWeeklyCompleteData;}
		set {achieveWeeklyCompleteData = value; OnChangeExecute(ApiChangeEventType.AchievementList);}
	}

	/// <summary>
	/// Matches the button type against each achievement's location_value case-insensitively and
	/// reports a matching unachieved entry to the server. Only the HELP and MINI_NOVEL types then
	/// open the help web view or the mini novel layer, and they do so whatever the report's
	/// outcome.
	/// </summary>
	public static void OnEventButtonUI(string ButtonType)
	{
		List<ApiAchieveData> TypeButtonList = AppManager.Instance.achieveDataList;

		// Precondition: achieveDataList must be loaded. SingleOrDefault throws if more than one
		// achievement shares the location value.
		ApiAchieveData achieveData = TypeButtonList.Where(a => a.location_value.ToUpper() == ButtonType.ToUpper()).SingleOrDefault();
		if (achieveData != null && !achieveData.is_achieve)
		{
			ApiManager apiManager = ApiManager.Instance;
			apiManager.StartCoroutine(apiManager.ApiAchievementEtc(achieveData.achievement_oid, result =>
				{
					if (result.isApiError)
						apiManager.ShowApiErrorPopup(result, null);

					if (result.isSuccess)
					{
						achieveData.is_achieve = true;
						// Reassigning through the property, sorted with achieved entries first,
						// raises AchievementList. Changing is_achieve in place alone raises no
						// event.
						AppManager.Instance.achieveDataList = TypeButtonList.OrderByDescending(a => a.is_achieve).ToList();
					}
				}));
		}

		if (ButtonType.ToUpper() == ButtonEvent.HELP.ToString())
		{
			WebViewSettting(ApiManager.UrlHelpPage, DataManager.Instance.GetGameText("text_help"), "00CCFF", 25);
		}
		else if (ButtonType.ToUpper() == ButtonEvent.MINI_NOVEL.ToString())
		{
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MiniNovel);
		}
	}

	#endregion

	#region Event

	[SerializeField]
	List<ApiGachaEvent> gachaEvent;

	public List<ApiGachaEvent> GachaEvent
	{
		get { return gachaEvent; }
		set { gachaEvent = value; }
	}
	[SerializeField]
	ApiEnchantEvent enchantEvent;
	public ApiEnchantEvent EnchantEvent
	{
		get { return enchantEvent; }
		set { enchantEvent = value; }
	}
	[SerializeField]
	ApiAttendanceEvent attendanceEvent;
	public ApiAttendanceEvent AttendanceEvent
	{
		get { return attendanceEvent; }
		set { attendanceEvent = value; }
	}

	#endregion

	public bool allowResume = true;
	public override void Init()
	{
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Caching.maximumAvailableDiskSpace = MaxAssetCacheSize;

		LogMode();

		// Load order: configs and default data first, then system text, which GetSystemText needs
		// for alarm messages, then the encrypted option and Google achievement files.
		LoadAppConfigsData();
		LoadAppDefaultData();
		LoadSystemTextData();
		LoadUserOption();
		LoadGoogleUserData();

		accountDeviceData.Init();

		// Clears any alarms scheduled during an earlier pause, matching the cancel done on resume.
		AlarmCancelAll();

		FPSCounter();
	}

	/// <summary>
	/// Does nothing while allowResume is false. On pause it schedules the energy-full alarm. On
	/// resume it cancels alarms, and only in the MainGNB scene does it re-notify UserInfo
	/// listeners, refresh user info from the server and handle any pending URL scheme.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if(!allowResume)
			return;

		if(pause)
		{
			AlarmRegisterHandle();
		}
		else
		{
			AlarmCancelAll();

			if(string.Equals(Application.loadedLevelName, SceneMode.MainGNB.ToString()))
			{
				if(isUserLogin)
				{
					OnChangeExecute(ApiChangeEventType.UserInfo);

					UIPopupBase popup = UIPopupBase.CurrentPopup();
					// The refresh is skipped when the top popup carries the API error tag, and
					// use_error_popup is switched off only while the request is started.
					if (popup == null || popup.PopupTag != "ApiErrorPopupTag")
					{
						ApiManager.Instance.use_error_popup = false;
						StartCoroutine(ApiManager.Instance.ApiGetUserInfo(result => { }));
						ApiManager.Instance.use_error_popup = true;
					}
				}

				if(UrlSchemeHandle(NativeManager.Instance.GetUrlScheme()))
				{
					Debug.LogWarning("OnApplicationPause GetUrlScheme - URL Scheme Handle Process");
				}
			}
		}
	}

	public void LogMode()
	{
	}

	#region Utilitys
	/// <summary>
	/// The Conditional attribute removes calls to this method unless USE_FPS_COUNTER is defined,
	/// which the top of the file does.
	/// </summary>
	[System.Diagnostics.Conditional("USE_FPS_COUNTER")]
	void FPSCounter()
	{
		var counter = AFPSCounter.AddToScene();

		var count = counter.transform.childCount;
		var guiLayerIndex = LayerMask.NameToLayer("GUI");
		counter.gameObject.layer = guiLayerIndex;
		// Only direct children are moved to the GUI layer; deeper descendants keep their own
		// layer.
		for (int i=0; i < count; ++i)
		{
			var child = counter.transform.GetChild(i);
			child.gameObject.layer = guiLayerIndex;
		}
		counter.deviceInfoCounter.Color = Color.white;
		
		AFPSCounter.Instance.keepAlive = true;
		AFPSCounter.Instance.OperationMode = OperationMode.Disabled;

		// This camera renders only the GUI layer. Clearing just depth lets the counter draw over
		// the scene already rendered, and depth 20 orders it after cameras with a lower depth.
		GameObject subGUICamera = new GameObject("GUICamera", new Type[]{ typeof(Camera), typeof(GUILayer)});
		subGUICamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
		subGUICamera.GetComponent<Camera>().cullingMask = 1 << guiLayerIndex;
		subGUICamera.GetComponent<Camera>().orthographic = true;
		subGUICamera.GetComponent<Camera>().nearClipPlane = -10;
		subGUICamera.GetComponent<Camera>().farClipPlane = 10;
		subGUICamera.GetComponent<Camera>().depth = 20;
		UObject.DontDestroyOnLoad(subGUICamera);

	}
	#endregion

	public void UserLogout()
	{
		// The session is cleared before userInfo, so the UserInfo event raised by that setter
		// already sees no logged-in user.
		userSession = null;
		userInfo = null;
		gameVersion = null;

		AssetBundleManager.Instance.FreeAllAssets();
	}

	#region Saves & Loads

	public void SaveGameVersionData(ApiGameVersion game_version)
	{
		// Written encrypted under the key GameVersion. LoadGameVersionData reads it back and
		// returns null when nothing was saved.
		string jsonString = JsonHelper.SerializeObject<ApiGameVersion>(game_version);
		SetPublicPrefsCrypt("GameVersion", jsonString);
	}
	
	public ApiGameVersion LoadGameVersionData()
	{
		ApiGameVersion game_version = null;
		string jsonString = GetPublicPrefsCrypt("GameVersion");
		if(!string.IsNullOrEmpty(jsonString))
			game_version = JsonHelper.DeserializeObject<ApiGameVersion>(jsonString);
		return game_version;
	}

	/// <summary>
	/// _Configs 폴더 ScriptableObject 에셋 데이터 로드
	/// </summary>
	public void LoadAppConfigsData()
	{
		// Creates an empty config only when none was assigned in the inspector, so serialized data
		// is never overwritten here.
		if(appConfigsData == null)
		{
			appConfigsData = ScriptableObject.CreateInstance<AppConfigs>();
			appConfigsData.appConfig = new AppConfig();
		}
	}

	public void UpdateAppConfigsData()
	{
		string configJson = ResourceHelper.LoadJsonData("ExportAppConfigs");
		if(!string.IsNullOrEmpty(configJson))
		{
			var deserializeAssetObj = JsonHelper.DeserializeObject<AppConfigs>(configJson);
			if(deserializeAssetObj != null)
			{
				// The loaded configs are replaced only when the exported acv is higher. With 3 in
				// memory and 5 in ExportAppConfigs they are replaced; with 5 and 5 the current
				// configs stay.
				if(appConfigsData.acv < deserializeAssetObj.acv)
					appConfigsData = deserializeAssetObj;
			}
		}
	}
	
	/// <summary>
	/// _Configs 폴더 ScriptableObject 에셋 데이터 로드
	/// </summary>
	public void LoadAppDefaultData()
	{
		if(appDefaultDataList == null)
			appDefaultDataList = ScriptableObject.CreateInstance<AppDefaultData>();

		// Copies three fields from the AppDefaultData resource into the held instance. If the
		// resource is missing, defaultData is null and the next line throws.
		AppDefaultData defaultData = Resources.Load<AppDefaultData>("AppDefaultData") as AppDefaultData;
		appDefaultDataList.achieveConfigList = defaultData.achieveConfigList;
		appDefaultDataList.defaultStartSound = defaultData.defaultStartSound;
		appDefaultDataList.defaultSoundList = defaultData.defaultSoundList;
	}

	public void LoadStartSoundUpdate(bool unload_asset)
	{
		// Uses the locally saved game version, not the gameVersion property.
		ApiGameVersion gv = LoadGameVersionData();
		if(gv != null)
		{
			string start_bundle_name = "AssetDirSndStart";
			AssetBundleManager assetManager = AssetBundleManager.Instance;
			for(int i=0; i < gv.resourceList.Count; ++i)
			{
				ApiResourceVersion rv = gv.resourceList[i];
				string assetName = AssetBundleManager.GetBundleName(rv.url);
				// Stops at the first resource entry whose bundle is AssetDirSndStart. The clip is
				// swapped only when that bundle is already cached at its version; otherwise
				// nothing happens.
				if(!string.Equals(start_bundle_name, assetName))
					continue;

				if(Caching.IsVersionCached(rv.url, rv.VersionInt))
				{
					StartCoroutine(assetManager.Download(assetName, rv.url, rv.VersionInt, (bool success, string error_msg) =>
				    {
						if(success)
						{
							AssetBundle currentBundle = assetManager.GetAssetBundle(assetName);
							string[] assetNames = currentBundle.GetAllAssetNames();
							
							// The int overload of Random.Range excludes the upper bound, so with 4
							// assets the index is 0 to 3.
							int randomIndex = UnityEngine.Random.Range(0, assetNames.Length);
							AudioClip defaultSound = currentBundle.LoadAsset<AudioClip>(assetNames[randomIndex]);
							if(defaultSound != null)
							{
								appDefaultData.defaultStartSound = defaultSound;
							}
						}
						
						// Runs whether or not the load succeeded.
						if(unload_asset) assetManager.FreeAsset(assetName);
				    }, null));
				}
				break;
			}
		}
	}

	public void LoadGoogleUserData()
	{
		// A missing file yields a new empty record rather than null, so GoogleAchieveHandle can
		// read googleUserData directly.
		string saveJson = GetPublicPrefsCrypt("GoogleAchieve");
		if(!string.IsNullOrEmpty(saveJson))
			googleUserData = JsonHelper.DeserializeObject<PrefsGoogleUserData>(saveJson);
		else
			googleUserData = new PrefsGoogleUserData();
	}
	
	public void SaveGoogleUserData()
	{
		string saveJson = JsonHelper.SerializeObject<PrefsGoogleUserData>(googleUserData);
		SetPublicPrefsCrypt("GoogleAchieve", saveJson);
	}

	/// <summary>
	/// Unlocks native achievements for the current account based on local progress. It gives up
	/// when no user is logged in, the native Google API is not connected, or reading the account id
	/// throws.
	/// </summary>
	public bool GoogleAchieveHandle()
	{
		NativeManager nativeManager = NativeManager.Instance;
		if(currentUserID <= 0 || !nativeManager.CallGoogleApiConnected())
		{
			return false;
		}
		
		string googleUID = null;
		try{ googleUID = nativeManager.CallGoogleAccountID(); }
		catch(System.Exception)
		{
			return false;
		}

		// A different account id wipes the recorded achievements and forces a sync, so unlocks
		// recorded for one account are not sent for another.
		if(!string.Equals(googleUserData.uid, googleUID))
		{
			googleUserData.ClearAchieve();
			
			googleUserData.uid = googleUID;
			googleUserData.achieve_modify = true;
		}
		
		List<AchieveConfig> achievesList = achieveConfigList;
		for(int i=0; i < achievesList.Count; ++i)
		{
			AchieveConfig itemConfig = achievesList[i];
			
			// 이미 해금된 업적은 패스
			if(googleUserData.HasAchieveItem(itemConfig.achieve_id))
				continue;
			
			if(itemConfig.atype == AchieveConfig.AchieveType.Tutorial)
			{
				// A Tutorial achievement counts once tutorial_level equals MainSceneMode. A
				// StageClear achievement counts once the stage whose id is atype_value is cleared.
				if(userInfo.tutorial_level == (int)TutorialManager.TutorialMode.MainSceneMode)
					googleUserData.SetAchieveItem(itemConfig.achieve_id);
			}
			else if(itemConfig.atype == AchieveConfig.AchieveType.StageClear)
			{
				ExStageData stage = DataManager.Instance.GetStageDataById(itemConfig.atype_value);
				if(stage != null && stage.IsClear)
					googleUserData.SetAchieveItem(itemConfig.achieve_id);
			}
		}
		
		if(googleUserData.achieve_modify)
		{
			googleUserData.achieve_modify = false;

			// Keys with a false value are pending. Each one is sent to the native unlock call and
			// flipped to true, then the record is saved so it is not sent again. Copying the keys
			// into a list first lets the loop assign dictionary values without iterating the
			// dictionary itself.
			var achieveDict = googleUserData.achieve_dic;
			var achieveKeyValue = new List<string>(achieveDict.Keys);
			for(int i=0; i < achieveKeyValue.Count; ++i)
			{
				if(!achieveDict[achieveKeyValue[i]])
				{
					achieveDict[achieveKeyValue[i]] = true;
					nativeManager.CallGoogleAchevieUnlock(achieveKeyValue[i]);
				}
			}
			
			SaveGoogleUserData();
		}
		
		// Returns false on every path, including after unlocking.
		return false;
	}

	/// <summary>
	/// 앱 푸쉬 알람 등록과 취소
	/// </summary>
	public bool AlarmRegisterHandle()
	{
		// Schedules only when the user is logged in, the session has push enabled and energy is
		// below bc_max.
		if(!isUserLogin)
			return false;
		
		if(!userSession.pushonoff)
			return false;
		
		if(userInfoData.last_energy < userInfoData.bc_max)
		{
			DateTime maxApServerTime = userInfoData.GetApMaxServerTime();
			// The delay is measured on the server clock and added to the device clock. If energy
			// fills 600 seconds after TimeManager.Now, the alarm fires 600 seconds after
			// DateTime.Now even when the device clock differs from the server's. Delays of 10
			// seconds or less schedule nothing.
			TimeSpan timeSpan = maxApServerTime - TimeManager.Instance.Now;
			if(timeSpan.TotalSeconds > 10f)
			{
				DateTime maxApLocalTime = System.DateTime.Now + timeSpan;
				NativeManager.Instance.CallAlarmRegister(maxApLocalTime, GetSystemText("app_name"), GetSystemText("push_app_charged"));
				return true;
			}
		}
		
		return false;
	}

	public void AlarmCancelAll()
	{
		NativeManager.Instance.CallAlarmCancelAll();
	}

	#endregion

	#region System Text
	// ExportSystemTextSheet
	public List<ExportGameTip> GetSystemGameTipList()
	{
		// Loads and deserializes the tip list on every call, then unloads the text asset. Returns
		// null if the resource is missing.
		TextAsset systemJson = Resources.Load<TextAsset>(AppManager.ResSystemDataPath+"ExportGameTip");
		if(systemJson == null) return null;

		List<ExportGameTip> list = JsonHelper.DeserializeObject<List<ExportGameTip>>(systemJson.text);
		Resources.UnloadAsset(systemJson);

		return list;
	}

	Dictionary<string, ExportGameText> exportSystemTextDic;
	
	/// <summary>
	/// Rebuilds the name-to-text map. ToDictionary throws if two entries share a name, and a
	/// missing ExportSystemText resource throws when systemJson.text is read.
	/// </summary>
	public void LoadSystemTextData()
	{
		if(exportSystemTextDic != null)
			exportSystemTextDic.Clear();

		TextAsset systemJson = Resources.Load<TextAsset>(ResSystemDataPath+"ExportSystemText");
		List<ExportGameText> list = JsonHelper.DeserializeObject<List<ExportGameText>>(systemJson.text);
		exportSystemTextDic = list.ToDictionary<ExportGameText, string>(i => i.name);

		Resources.UnloadAsset(systemJson);
		systemJson = null;
	}

	/// <summary>
	/// Must run after LoadSystemTextData. Unknown keys return null, and AlarmRegisterHandle passes
	/// that result straight to the native alarm.
	/// </summary>
	public string GetSystemText(string key)
	{
		if(exportSystemTextDic.ContainsKey(key))
		{
			return exportSystemTextDic[key].text;
		}
		
		return null;
	}

	#endregion

	/// <summary>
	/// Returns true and shows the overflow popup when the user owns more units than
	/// unit_inventory_max. For example, 105 owned with a limit of 100 fills the message with 5.
	/// </summary>
	public bool UserInventoryMaxCheck()
	{
		if(isUserLogin)
		{
			DataManager dataManager = DataManager.Instance;
			int ownedUnitCount = dataManager.GetUserCharacterList().Count;
			int inventoryMax = (int)userInfo.unit_inventory_max;
			if(ownedUnitCount > inventoryMax)
			{
				string text = dataManager.GetGameText("unit_overflow_msg");
				if(text != null)
					text = string.Format("[i]"+text, (ownedUnitCount - inventoryMax));
				
				UIPopupBase popup = UIPopupBase.Push("ui_popup_unit_overflow");
				popup.PopupText = text;
				popup.onPopupMessage = (UIPopupBase popupBase) =>
				{
					UIPopupBase.Pop(popupBase);
					// Popup param 1 opens the upgrade list, 2 opens the sell screen, and any other
					// value opens the shop.
					switch(popupBase.popupParam.param)
					{
						// 유닛 합성으로 가기
						case 1:
							UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UpgradeList);
							break;
						// 유닛 판매로 가기
						case 2:
							UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Sell);
							break;
						default:
							UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Shop);
							break;
					}
				};
				return true;
			}
		}
		
		return false;
	}

	#region Utility

	/// <summary>
	/// A linear scan that returns the first post with that id, or null.
	/// </summary>
	public ApiPostBoxData GetPostBoxDataById(long postbox_oid)
	{
		if(postBoxDataList != null)
		{
			for(int i=0; i < postBoxDataList.Count; ++i)
			{
				if(postBoxDataList[i].postbox_oid == postbox_oid)
					return postBoxDataList[i];
			}
		}
		
		return null;
	}

	public int AmountNewPostCount()
	{
		if(postBoxDataList != null)
		{
			return postBoxDataList.Where(a => a.is_read == false).Count();
		}
		
		return 0;
	}

	public void RemovePostBoxData(ApiPostBoxData postData)
	{
		if(postBoxDataList != null)
			postBoxDataList.Remove(postData);
	}
	
	/// <summary>
	/// Removes only the first post with the id and raises no PostDataList event.
	/// </summary>
	public void RemovePostBoxDataById(long postbox_oid)
	{
		if(postBoxDataList != null)
		{
			for(int i=0; i < postBoxDataList.Count; ++i)
			{
				if(postBoxDataList[i].postbox_oid == postbox_oid)
				{
					postBoxDataList.RemoveAt(i);
					break;
				}
			}
		}
	}

	public int AmountAchieveSuccess()
	{
		if(achieveDataList != null)
		{
			return achieveDataList.Where(a => a.is_achieve == true).Count();
		}
		return 0;
	}

	public int AmountAchieveWeeklySuccess()
	{
		if(achieveWeeklyDataList != null)
		{
			return achieveWeeklyDataList.Where(a => a.is_achieve == true).Count();
		}
		
		return 0;
	}

	#endregion

	#region WWW load & Caching System

	/// <summary>
	/// Returns the WWW at once. A cached URL is read from its hashed file under the temporary cache
	/// path; otherwise the URL is downloaded and that file is written. onComplete runs after the
	/// request finishes on either path.
	/// </summary>
	public WWW LoadFromCacheOrDownload(string url, Action<WWW> onComplete = null)
	{
		string cache_path = GetCacheFullPath(url);
		WWW www = null;
		if(IsCached(url))
		{
			www = new WWW("file:///" + cache_path);
			StartCoroutine(DownloadCacheWrite(www, false, null, onComplete));
		}
		else
		{
			www = new WWW(url);
			StartCoroutine(DownloadCacheWrite(www, true, cache_path, onComplete));
		}
		
		return www;
	}

	/// <summary>
	/// Precondition: the cache file must exist, which IsCached checks, because FileMode.Open throws
	/// otherwise. The whole file is read with a single Read call.
	/// </summary>
	public byte[] LoadFromCacheFile(string url)
	{
		byte[] readBytes = null;
		using (FileStream fs = new FileStream(GetCacheFullPath(url), FileMode.Open, FileAccess.Read))
		{
			if (fs.CanRead)
			{
				int length = (int)(fs.Length);
				readBytes = new byte[length];
				fs.Read(readBytes, 0, readBytes.Length);
			}
			fs.Close();
		}
		return readBytes;
	}

	IEnumerator DownloadCacheWrite(WWW www, bool writeCache, string writePath, Action<WWW> onComplete)
	{
		yield return www;
		// Only downloads without an error are written, so a failed request never creates a file
		// that IsCached would later report as cached.
		if(writeCache && string.IsNullOrEmpty(www.error))
		{
			byte[] data = www.bytes;
			int dataSize = data.Length;
			using(FileStream fs = new FileStream(writePath, FileMode.Create, FileAccess.Write))
			{
				fs.Write(data, 0, dataSize);
				fs.Flush();
				
				fs.Close();
			}
			data = null;
		}
		
		if(onComplete != null)
			onComplete(www);
	}
	#endregion

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	#region App Url Scheme

	/// <summary>
	/// Handles the playgame host. The u and f parameters set the platform uid and type. If both are
	/// valid and u is the current user, the selected stage must be unlocked and the user goes to
	/// the multiplayer waiting room in MultiMode; any other uid leads to team selection in
	/// MultiJoinMode. Returns true only when a layer change was requested.
	/// </summary>
	public static bool UrlSchemeHandle(string url)
	{
		if(string.IsNullOrEmpty(url))
			return false;
		
		// /playgame?u=1&f=1&k=1
		UriParam uriParam = new UriParam(url);
		// playgame
		if(string.Equals(uriParam.Host, "playgame"))
		{
			string platformUID = uriParam.GetQueryParam("u");
			string platformType = uriParam.GetQueryParam("f");
			
			DataManager dataManager = DataManager.Instance;
			dataManager.multiRoomSetting.SetFlatformUid(platformUID);
			dataManager.multiRoomSetting.SetFlatformType(platformType);
			
			if(dataManager.multiRoomSetting.platform_type != GamePlatform.None 
			   && dataManager.multiRoomSetting.platform_uid > 0)
			{
				UIGlobalNavigation navigation = UIGlobalNavigation.Instance;
				
				if(AppManager.Instance.currentUserID == dataManager.multiRoomSetting.platform_uid)
				{
					ExStageData stageData = dataManager.GetStageDataById(dataManager.SelectedStageId);
					if (stageData != null && stageData.IsUnlock)
					{
						navigation.currentLayer.OnGNBLayerChange(is_complete =>
						{
							if(is_complete)
							{
								dataManager.SelectedPlayMode = GamePlayMode.MultiMode;
								
								// When the current layer already has the target mode, its mode is
								// first set to GNB_None, so the load below starts from a different
								// mode.
								if(navigation.currentLayer.gnbLayerMode == GNBLayerMode.Multi_RoomWaiting)
									navigation.currentLayer.gnbLayerMode = GNBLayerMode.GNB_None;
								navigation.GNBLayerLoad(GNBLayerMode.Multi_RoomWaiting);
							}
						});
						return true;
					}
				}
				else
				{
					navigation.currentLayer.OnGNBLayerChange(is_complete =>
					{
						if(is_complete)
						{
							dataManager.SelectedPlayMode = GamePlayMode.MultiJoinMode;
							
							if(navigation.currentLayer.gnbLayerMode == GNBLayerMode.Multi_SelectTeam)
								navigation.currentLayer.gnbLayerMode = GNBLayerMode.GNB_None;
							navigation.GNBLayerLoad(GNBLayerMode.Multi_SelectTeam);
						}
					});
					return true;
				}
			}
		}
		
		return false;
	}

	public static bool BannerActionHandle(BannerAction action, string uri)
	{
		// Every action except Notice uses the trimmed uri; Notice receives it untrimmed.
		string clearUri = uri.Trim();

		switch(action)
		{
		case BannerAction.Notice: 
			WebViewNotice(uri, null);
			return true;
		case BannerAction.Scene:
			// A Scene uri is either a bare GNBLayerMode name or a path. For Quest_Stage the path
			// must be Quest_Stage/PlayMode/StageId, for example Quest_Stage/MultiMode/12, and
			// stage 12 must exist and be unlocked. Enum.Parse and int.Parse throw on values that
			// do not match.
			string[] sceneKeys = clearUri.Split('/');
			if(sceneKeys.Length > 1)
			{
				GNBLayerMode changeScene = (GNBLayerMode)System.Enum.Parse(typeof(GNBLayerMode), sceneKeys[0]);
				// 스테이지는 접근 조건이 되는지 체크
				if (changeScene == GNBLayerMode.Quest_Stage)
				{
					DataManager dataManager = DataManager.Instance;
					GamePlayMode gameMode = (GamePlayMode)System.Enum.Parse(typeof(GamePlayMode), sceneKeys[1]);
					int stageID = int.Parse(sceneKeys[2]);
					ExStageData stageData = dataManager.GetStageDataById(stageID);
					if(stageData == null)
						return false;
					if (!stageData.IsUnlock)
						return false;
					dataManager.SelectedPlayMode = gameMode;
					dataManager.SelectedAreaId = stageData.AreaID;
					dataManager.SelectedChapterId = stageData.chapterId;
				}
				UIGlobalNavigation.Instance.GNBLayerLoad(changeScene); 
			}
			else
			{
				GNBLayerMode changeScene = (GNBLayerMode)System.Enum.Parse(typeof(GNBLayerMode), clearUri);
				UIGlobalNavigation.Instance.GNBLayerLoad(changeScene); 
			}
			return true;
		case BannerAction.Popup: 
			// Pushes the popup by name. If nothing is returned, no close handler is set but true
			// is still returned.
			UIPopupBase showPopup = UIPopupBase.Push(clearUri);
			if (showPopup != null)
			{
				showPopup.onPopupMessage = (UIPopupBase popupBase) =>
				{
					UIPopupBase.Pop(popupBase); 
				};
			}
			return true;
		case BannerAction.Http: 
			OpenURL(clearUri);
			return true;
		case BannerAction.UIButton:
			OnEventButtonUI(clearUri); 
			return true;
		}
		
		return false;
	}
	#endregion

	#region File Handling

	public static bool IsCached(string url)
	{
		string full_path = GetCacheFullPath(url);
		return System.IO.File.Exists(full_path);
	}

	/// <summary>
	/// Cache files are named by the MD5 hash of the whole URL plus .tmp, so URLs that differ only
	/// in their query string get separate files.
	/// </summary>
	public static string GetCacheFullPath(string name)
	{
		return Application.temporaryCachePath + "/" + FGCrypt.GetMD5HashString(name) + ".tmp";
	}

	/// <summary>
	/// Returns null when no file exists for the hashed key. Otherwise it decrypts the whole file
	/// with CryptDataKey and decodes the result as UTF-8.
	/// </summary>
	public static string GetPublicPrefsCrypt(string keyName)
	{
		string hashValue = FGCrypt.GetMD5HashString(keyName);
		string filePath = string.Format("{0}/{1}", Application.persistentDataPath, hashValue);
		string resultString = null;
		if(File.Exists(filePath))
		{
			using(FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			{
				if(fs.CanRead)
				{
					byte[] readBytes = new byte[fs.Length];
					fs.Read(readBytes, 0, readBytes.Length);
					resultString = Encoding.UTF8.GetString(FGCrypt.AesDecrypt(readBytes, CryptDataKey, 256));
				}
				fs.Close();
			}
		}
		return resultString;
	}

	/// <summary>
	/// FileMode.Create overwrites any earlier value stored under the same key.
	/// </summary>
	public static void SetPublicPrefsCrypt(string keyName, string data)
	{
		string hashValue = FGCrypt.GetMD5HashString(keyName);
		string filePath = string.Format("{0}/{1}", Application.persistentDataPath, hashValue);
		
		byte[] writeBytes = Encoding.UTF8.GetBytes(data);
		byte[] cryptBytes = FGCrypt.AesEncrypt(writeBytes, CryptDataKey, 256);
		using(FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
		{
			fs.Write(cryptBytes, 0, cryptBytes.Length);
			fs.Flush();
			fs.Close();
		}
	}

	/// <summary>
	/// Prefixes the current user id to the key, so user 42 with key Deck reads the file for 42Deck.
	/// With no session the prefix is 0.
	/// </summary>
	public static string GetPlayerPrefsCrypt(string keyName)
	{
		return GetPublicPrefsCrypt(AppManager.Instance.currentUserID + keyName);
	}
	
	public static void SetPlayerPrefsCrypt(string keyName, string data)
	{
		SetPublicPrefsCrypt(AppManager.Instance.currentUserID + keyName, data);
	}

	// 기본 설정 파일
	public void LoadUserOption()
	{
		// Falls back to default options when no file exists. Nothing is written until
		// SaveUserOption runs.
		string saveJson = GetPublicPrefsCrypt("UserOption");
		if(!string.IsNullOrEmpty(saveJson))
			saveUserOptionData = JsonHelper.DeserializeObject<PrefsUserOption>(saveJson);
		else
			saveUserOptionData = new PrefsUserOption();
	}
	
	public void SaveUserOption()
	{
		string saveJson = JsonHelper.SerializeObject<PrefsUserOption>(saveUserOptionData);
		SetPublicPrefsCrypt("UserOption", saveJson);
	}
	#endregion

	/// <summary>
	/// On close, pops the notice popup and then calls onWebViewClose if one was given.
	/// </summary>
	public static void WebViewNotice(string notice_id = null, Action onWebViewClose = null)
	{
		UIPopupNotice popup = UIPopupNotice.Push() as UIPopupNotice;
		popup.notice_id = notice_id;
		popup.onPopupMessage = (UIPopupBase popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
			if(onWebViewClose != null)
				onWebViewClose();
		};
	}

	/// <summary>
	/// A close or back message from the page destroys the view and clears the shared field.
	/// onWebViewDestroy is stored on the view's onDestroy.
	/// </summary>
	public static void WebViewSettting(string  url, Action onWebViewDestroy = null)
	{
		if(webViewObject != null)
		{
			UObject.Destroy(webViewObject.gameObject);
			webViewObject = null;
		}
		
		webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		webViewObject.onDestroy = onWebViewDestroy;
		webViewObject.Init(msg =>
		{
			if(msg.Equals("close") || msg.Equals("back"))
			{
				UObject.Destroy(webViewObject.gameObject);
				webViewObject = null;
			}
		});
		
		webViewObject.LoadURL(url);
		webViewObject.ShowCloseButton("btn_close");
		webViewObject.SetVisibility(true);
		UIPopupBase.Push(webViewObject.gameObject);
	}

	/// <summary>
	/// Same flow as the overload above, plus a title bar whose text, background color and font size
	/// are passed to Init.
	/// </summary>
	public static void WebViewSettting(string url, string titleName, string bgColor = "00CCFF", int fontSize = 25, Action onWebViewDestroy = null)
	{
		if(webViewObject != null)
		{
			UObject.Destroy(webViewObject.gameObject);
			webViewObject = null;
		}
		
		webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		webViewObject.onDestroy = onWebViewDestroy;
		webViewObject.Init(titleName, bgColor, fontSize, msg =>
		{
			if(msg.Equals("close") || msg.Equals("back"))
			{
				UObject.Destroy(webViewObject.gameObject);
				webViewObject = null;
			}
		});
		
		webViewObject.LoadURL(url);
		webViewObject.ShowCloseButton("btn_close");
		webViewObject.SetVisibility(true);
		UIPopupBase.Push(webViewObject.gameObject);
	}
}
