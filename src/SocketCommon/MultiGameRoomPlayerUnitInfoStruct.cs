namespace SocketCommon
{
    /// <summary>
    /// One unit a room player brings, with the values its UserCharacter is built from.
    /// </summary>
    [System.Serializable]
    public class MultiGameRoomPlayerUnitInfoStruct
    {
        public long unit_oid;
        public int unit_table_index;
        public long unit_total_exp;
        public int unit_level;
        public int unit_awake_level;
        public int unit_level_upgrade;
        public int unit_luck_point;
        public int boost_attack;
        public int boost_distance;
        public int boost_hp;
        public long ultimateskill;
        public int ultimateskill_exp;
    }
}
