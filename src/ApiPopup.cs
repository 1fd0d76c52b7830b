using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The minors16 and minors19 limits are separate per-age purchase caps, and they apply only while
/// is_event marks the product as regulated.
/// </summary>
[Serializable]
public class ApiCrystalProduct
{
	/// <summary>
	/// 규제용 이벤트인가 아닌가 체크
	/// </summary>
	[JsonProperty("is_event")]
	public bool is_event;
	/// <summary>
	/// 이벤트 종료일
	/// </summary>
	[JsonProperty("close_date")]
	public DateTime close_date;
	/// <summary>
	/// 15세 이상 구매수 제한
	/// </summary>
	[JsonProperty("minors16")]
	public int minors16;
	/// <summary>
	/// 19세 이상 구매수 제한
	/// </summary>
	[JsonProperty("minors19")]
	public int minors19;
	/// <summary>
	/// 크리스탈 상품 정보
	/// </summary>
	[JsonProperty("crystal_info")]
	public List<ApiCrystalItem> crystal_info;
}

/// <summary>
/// Uses ApiCrystalItemConverter, so the JsonProperty names here apply only as far as that converter
/// honours them.
/// </summary>
[Serializable, JsonConverter(typeof(ApiCrystalItemConverter))]
public class ApiCrystalItem
{
	#region NH
	[JsonProperty("no")]
	public ObscuredInt no;

	[JsonProperty("item_code")]
	public ObscuredString item_code;

	[JsonProperty("volume")]
	public ObscuredInt volume;

	[JsonProperty("bonus")]
	public ObscuredInt bonus;

	[JsonProperty("price")]
	public ObscuredString price;
	#endregion
}

[Serializable]
public class ApiNoticeData
{
	/// <summary>
	/// 공지사항 번호
	/// </summary>
	[JsonProperty("no")]
	public int no;
	/// <summary>
	/// 이미지 표시 타입 - 1 : Text, 2 : Image, 3 : ImageText
	/// </summary>
	[JsonProperty("show_type")]
	public NoticeType show_type;
	/// <summary>
	/// 공지사항 카테고리 ID - 1 : 긴급, 2 : 중요, 3 : 이벤트, 4 : 캠페인, 5 : 기타
	/// </summary>
	[JsonProperty("category_id")]
	public NoticeCategory category_id;
	/// <summary>
	/// 이미지 URI (show_type이 2 또는 3이면 경로 유효)
	/// </summary>
	[JsonProperty("resource_url")]
	public string resource_url;
	/// <summary>
	/// 공지사항 제목
	/// </summary>
	[JsonProperty("subject")]
	public string subject;
	/// <summary>
	/// 공지사항 내용
	/// </summary>
	[JsonProperty("contents")]
	public string contents;
	/// <summary>
	/// 공지사항 시작일시
	/// </summary>
	[JsonProperty("startdate")]
	public DateTime startdate;
	/// <summary>
	/// 공지사항 종료일시
	/// </summary>	
	[JsonProperty("enddate")]
	public DateTime enddate;
	/// <summary>
	/// 공지사항 등록일
	/// </summary>
	[JsonProperty("regdate")]
	public DateTime regdate;

	/// <summary>
	/// The values 1 to 5 mirror the server's category_id codes; renumbering them would misread
	/// notices.
	/// </summary>
	public enum NoticeCategory
	{
		Urgency = 1,
		Importance = 2,
		Event = 3,
		Campaign = 4,
		Etc = 5
	}

	/// <summary>
	/// resource_url is meaningful only for Image and ImageText.
	/// </summary>
	public enum NoticeType
	{
		Text = 1,
		Image = 2,
		ImageText = 3
	}
}

[Serializable]
public class ApiBannerData
{
	/// <summary>
	/// 배너번호
	/// </summary>
	[JsonProperty("no")]
	public int no;
	/// <summary>
	/// 배너 리소스 이미지 URI
	/// </summary>
	[JsonProperty("resource_url")]
	public string resource_url;
	/// <summary>
	/// 배너 액션 종류 1:라인매치 2:접속경로지정 3:이벤트안내 4:이벤트던전진입 5:팝업(이미지+텍스트) 6:팝업(텍스트)
	/// </summary>
	[JsonProperty("type_id")]
	public BannerAction type_id;
	/// <summary>
	/// 배너 액션 URI 100:라인매치시작 200:특정페이지이동, 일부페이지는 idx탑재(300:이벤트안내-이벤트번호, 302:이벤트던전진입-이벤트번호)
	/// </summary>
	[JsonProperty("value")]
	public string action_uri;
	/// <summary>
	/// 배너노출 시작일시
	/// </summary>
	[JsonProperty("startdate")]
	public DateTime startdate;
	/// <summary>
	/// 배너노출 종료일시
	/// </summary>
	[JsonProperty("enddate")]
	public DateTime enddate;
	/// <summary>
	/// 배너 등록일
	/// </summary>
	[JsonProperty("regdate")]
	public DateTime regdate;
}

[Serializable]
public class ApiAchieveData
{
	/// <summary>
	/// 업적 oid
	/// </summary>
	[JsonProperty("achievement_oid")]
	public int achievement_oid;
	/// <summary>
	/// 보상
	/// </summary>
	[JsonProperty("reward")]
	public RewardData[] reward;
	/// <summary>
	/// 업적 제목
	/// </summary>
	[JsonProperty("subject")]
	public string subject;
	/// <summary>
	/// 업적 내용
	/// </summary>
	[JsonProperty("content")]
	public string content;
	[JsonProperty("location_type")]
	public BannerAction location_type;
	/// <summary>
	/// 전송 경로
	/// </summary>
	[JsonProperty("location_value")]
	public string location_value;
	/// <summary>
	/// 시작일
	/// </summary>
	[JsonProperty("begin_date")]
	public string begin_data;
	/// <summary>
	/// 완료일
	/// </summary>
	[JsonProperty("end_date")]
	public string end_date;
	/// <summary>
	/// 달성값
	/// </summary>
	[JsonProperty("achieve_value")]
	public int achieve_value;
	/// <summary>
	/// 목표값
	/// </summary>
	[JsonProperty("achieve_goal")]
	public int achieve_goal;
	/// <summary>
	/// 수령 여부
	/// </summary>
	[JsonProperty("is_achieve")]
	public bool is_achieve;

	/// <summary>
	/// Has no JsonProperty attributes, so the JSON keys must match these field names.
	/// </summary>
	public class RewardData
	{
		public int Reward_type;
		public int Reward;
		public int Count;
	}
}

[Serializable]
public class ApiAchieveWeeklyData
{
	/// <summary>
	/// 업적 oid
	/// </summary>
	[JsonProperty("achievement_oid")]
	public int achievement_oid;
	/// <summary>
	/// 업적 index
	/// </summary>
	[JsonProperty("achv_weekly_idx")]
	public int achv_weekly_idx;
	/// <summary>
	/// 보상
	/// </summary>
	[JsonProperty("reward")]
	public int reward;
	/// <summary>
	/// 보상값
	/// </summary>
	[JsonProperty("reward_value")]
	public int reward_value;
	/// <summary>
	/// 업적 제목
	/// </summary>
	[JsonProperty("subject")]
	public string subject;
	/// <summary>
	/// 업적 내용
	/// </summary>
	[JsonProperty("content")]
	public string content;
	[JsonProperty("location_type")]
	public BannerAction location_type;
	/// <summary>
	/// 전송 경로
	/// </summary>
	[JsonProperty("location_value")]
	public string location_value;
	/// <summary>
	/// 시작일
	/// </summary>
	[JsonProperty("begin_date")]
	public string begin_date;
	/// <summary>
	/// 완료일
	/// </summary>
	[JsonProperty("end_date")]
	public string end_date;
	/// <summary>
	/// 달성값
	/// </summary>
	[JsonProperty("achieve_value")]
	public int achieve_value;
	/// <summary>
	/// 목표값
	/// </summary>
	[JsonProperty("achieve_goal")]
	public int achieve_goal;
	/// <summary>
	/// 수령 여부
	/// </summary>
	[JsonProperty("is_achieve")]
	public bool is_achieve;
}
