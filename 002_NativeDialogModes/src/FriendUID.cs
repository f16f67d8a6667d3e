using System;
using System.Collections.Generic;

/// <summary>
/// One game account of a friend. A friend (FriendEntry) may own several accounts; each account
/// has one record here, shared by every entry that lists it.
/// </summary>
public class FriendUID
{
	public static List<FriendUID> list = new List<FriendUID>();

	public string uid;
	/// <summary>
	/// Map level reached, from 1.
	/// </summary>
	public int plevel;
	public int checkers_cnt;
	public DateTime lastLogin;
	/// <summary>
	/// 0 offline, 1 online, 2 or more busy (in a game).
	/// </summary>
	public int status;

	/// <summary>
	/// Returns the record of the account, making it on first use.
	/// </summary>
	public static FriendUID assign(string _uid)
	{
		foreach (FriendUID fuid in list)
		{
			if (fuid.uid == _uid)
			{
				return fuid;
			}
		}

		FriendUID rec = new FriendUID();
		rec.uid = _uid;
		list.Add(rec);
		return rec;
	}

	/// <summary>
	/// A status for an account with no record is dropped: no friend shows it.
	/// </summary>
	public static void ApplyStatus(string _uid, int _status)
	{
		foreach (FriendUID fuid in list)
		{
			if (fuid.uid == _uid)
			{
				fuid.status = _status;
			}
		}
	}
}
