using UnityEngine;
using System.Collections.Generic;
using SocketCommon;

/// <summary>
/// 스킬 효과 관련 데이터
/// </summary>
public class SkillData
{
    public int nId;
    
    //FX ID
    public int nCasterFxId = -1;
    /// <summary>
    /// Each FX id starts at -1 rather than 0 to mark it as unset.
    /// </summary>
    public int nProjFxId = -1;
    public int nHitFxId = -1;
    public int nRegionFxId = -1;
    public int nFixedFxId = -1;  

    // 스킬 위력 보정값
    public Dictionary<int, int> MyAdditionalAttackType;
    /// <summary>
    /// Neither dictionary is created here, so both stay null until assigned.
    /// </summary>
    public Dictionary<int, int> TargetAdditionalAttackType;
   
	// 스킬 위력 속성타입(0  None, 1 HP 회복, 2 SP 회복, 3 활동 포인트 회복, 4 기력 소모)
	public SkillSecondaryEffect effectType;

    // 스킬 속성정보
    public SkillScopeType scopeArea;

    // 스킬 적용 타겟 타입
    public SkillTargetType targetType;

	// 스킬 장판 적용 위치
	public SkillFXpositionType effectFxPositiontype;

	// 타겟별 넉백 방향
	public Dictionary<int,List<float>> tgtKnockbackDir;

    /// <summary>
    /// Both types default to their 0 member, None or NONE, when unset.
    /// </summary>
    public MobAbilitySkillType mobAbilitySkillType;

	public MobActiveSkillType mobActiveSkillType;
}
