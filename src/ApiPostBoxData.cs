using System;
using Newtonsoft.Json;

// 우편함 데이터
[Serializable]
public class ApiPostBoxData
{
    // 우편 oid
    [JsonProperty("postbox_oid")]
    public long postbox_oid;

    // 우편 제목
    [JsonProperty("subject")]
    public string subject;

    // 우편 내용
    [JsonProperty("body")]
    public string body;
    
    // 발송일자
    [JsonProperty("receive_date")]
    public DateTime receive_date;
    
    // 읽은 메일 여부
    [JsonProperty("is_read")]
    public bool is_read;
    
    // 첨부 아이템 유형
    [JsonProperty("attach_type")]
    public PostAttachType attach_type;  
    
    // 첨부 아이템 고유번호
    [JsonProperty("attach_oid")]
    public long attach_oid;
    
    // 첨부 아이템 수량
    [JsonProperty("attach_value")]
    public int attach_value;

    // 보류중인 우편 유무
    [JsonProperty("is_hold")]
    public bool is_hold;

    // 첨부 아이템 종류
    public enum PostAttachType
    {
        None = 0,   // 첨부 없음
        Goods = 1,     // 재화
        Unit = 2,      // 유닛
    }
    
    // 사용자에게 보여지는 첨부 아이템 종류
    public enum AttachItem
    {
        None = 0,       // 첨부 없음
        Crystal = 1,    // 크리스탈
        Gold = 2,       // 골드
        FriendPoint = 3,// 우정 포인트
        Unit = 4,       // 유닛
    }

    /// <summary>
    /// Maps attach_oid, not attach_type: values below 4 are used as an AttachItem directly and
    /// anything 4 or above counts as a unit.
    /// </summary>
    public AttachItem AttachItemType()
    {
        // E.g. 2 gives Gold, 1500 gives Unit; a negative oid casts to an unnamed value.
        if (attach_oid < (long)AttachItem.Unit)
            return (AttachItem)attach_oid;
        
        return AttachItem.Unit;
    }
}
