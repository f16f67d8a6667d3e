/*
 * Reasons a connection ends: Logout is zero, and each later reason counts up by one, ending with
 * SoftReset at six.
 */
using UnityEngine;

public enum DisconnectReason
{
	Logout = 0,
	WrongPassword,
	ServerError,
	NeedReconnect,
	NetworkError,
	VersionMismatch,
	SoftReset,
}
