namespace SocketCommon
{
    /// <summary>
    /// A multiplayer room as the room server sends it: owner, channel, password, key, stage, state,
    /// the server's address and the player slots (slot 0 is the owner).
    /// </summary>
    [System.Serializable]
    public class MultiGameRoomStruct
    {
        public long RoomOwner_oid;
        public string RoomOwner_Nickname;
        public int RoomOwner_UnittableIndex;
        public int RoomOwner_TeamEmblem;
        public string Channel_ID;
        public int Roompasswd_Num;
        public string RoomKey;
        public int GameStageId;
        public int RoomState;
        public string ServerIPaddr;
        public int ServerPort;
        public MultiGameRoomPlayerStruct[] PlayerList;
    }
}
