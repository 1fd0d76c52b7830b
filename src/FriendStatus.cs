/// <summary>
/// Where a friendship stands; the server sends the name. Request is a request not yet answered,
/// Complete a friend, Wait a helper offered before any request.
/// </summary>
public enum FriendStatus
{
	Request,
	Complete,
	Wait,
}
