/*
 * Collects device and account details for the server, with the two platform enums written as their
 * names in JSON. Init fills each field from the NativeManager singleton and from Unity's system
 * language, and finishes by calling SetPushID. SetPushID is public, so the push token can be read
 * again without redoing the rest of Init.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

[Serializable]
public class ApiAccountDevice
{
	///계정 플랫폼 종류 
	[JsonProperty("account_platform"), JsonConverter(typeof(StringEnumConverter))]
	public PlatformType account_platform;
	///각 계정플랫폼에 따른 ID
	[JsonProperty("account_platform_Id")]
	public string account_platform_Id;
	///푸시메시지 수신을 위한 Device ID
	[JsonProperty("push_id")]
	public string push_id;
	///푸시 플랫폼 타입
	[JsonProperty("push_platform_type"), JsonConverter(typeof(StringEnumConverter))]
	public PushPlatformType push_platform_type;
	///단말기 모델명
	[JsonProperty("device_model")]
	public string device_model;
	///화면 사이즈
	[JsonProperty("display_size")]
	public string display_size;
	///폰 OS별 언어
	[JsonProperty("lang_code")]
	public LanguageType lang_code;
	///단말기 유니크 ID
	[JsonProperty("device_id")]
	public string device_id;

	public void Init()
	{
		NativeManager native = Singleton<NativeManager>.Instance;
		account_platform = native.GetPlatformType();
		account_platform_Id = native.GetPlatformID();
		push_platform_type = native.GetPushPlatform();
		device_model = native.GetDeviceModel();
		display_size = native.GetDisplaySize();

		device_id = native.GetDeviceID();
		// Only Korean, Japanese and the three Chinese variants get their own code. Every other
		// system language, including Unknown, falls back to English.
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Korean:
				lang_code = LanguageType.lang_kr;
				break;
			case SystemLanguage.Japanese:
				lang_code = LanguageType.lang_jp;
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				lang_code = LanguageType.lang_cn;
				break;
			default:
				lang_code = LanguageType.lang_en;
				break;
		}
		// Runs last, after every other field has been filled from NativeManager.
		SetPushID();
	}

	public void SetPushID()
	{
		push_id = Singleton<NativeManager>.Instance.GetPushToken();
	}
}
