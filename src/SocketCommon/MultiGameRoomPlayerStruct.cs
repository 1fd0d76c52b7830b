namespace SocketCommon
{
    /// <summary>
    /// One player in a room: id, nickname, the two units brought and the team emblem.
    /// </summary>
    [System.Serializable]
    public class MultiGameRoomPlayerStruct
    {
        public long RoomPlayer_oid;
        public string RoomPlayer_Nickname;
        public MultiGameRoomPlayerUnitInfoStruct RoomPlayer_Unit1 = new MultiGameRoomPlayerUnitInfoStruct();
        public MultiGameRoomPlayerUnitInfoStruct RoomPlayer_Unit2 = new MultiGameRoomPlayerUnitInfoStruct();
        public int RoomPlayer_TeamEmblem;
    }
}
