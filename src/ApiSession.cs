/*
 * Serializable holder for a user's oid, session key, device id and push setting.
 */
using System;

[Serializable]
public class ApiSession
{
	public long user_oid;
	public long sessionkey;
	public string device_id;
	public bool pushonoff;
}
