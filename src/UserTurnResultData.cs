using SocketCommon;


/// ***** 유저가 한 발사의 턴 결과 정보
/// <summary>
/// 유저가 한 발사의 턴 결과 정보
/// </summary>
public class UserTurnResultData
{
	public int nStageCode;               // 스테이지 코드
	public int nCompleteUserUnitCode;    // 승리 유저 유닛 코드
	public int nGainCrystal;             // 획득 CRYSTAL
    
    /// <summary>
    /// Sets only the stage and unit codes. nGainCrystal stays 0 until the caller assigns it.
    /// </summary>
    public static UserTurnResultData Create(int _nStageCode,
        int _nCompleteUserUnitCode)
    {
        return new UserTurnResultData()
        {
            nStageCode               = _nStageCode,                     // 스테이지 코드
            nCompleteUserUnitCode    = _nCompleteUserUnitCode,          // 승리 유저 유닛 코드
        };
    }
    
}
