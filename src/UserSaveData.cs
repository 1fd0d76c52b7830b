/*
 * Saves a friend's id, level, nickname and friend status, copied from an ApiUserFriend.
 */
using System;

[Serializable]
public class UserSaveData
{
    public long userOid;
    public int level;
    public string nickname;
    public FriendStatus status;

    public UserSaveData() { }
    /// <summary>
    /// friend_oid becomes userOid and user_level becomes level; a null userFriend throws here.
    /// </summary>
    public UserSaveData(ApiUserFriend userFriend) {
        this.userOid = userFriend.friend_oid;
        this.nickname = userFriend.nickname;
        this.level = userFriend.user_level;
        this.status = userFriend.status;
    }
}
