/*
 * Five device kinds, numbered implicitly from zero in the order listed.
 */
using UnityEngine;

public enum DeviceType
{
	IPhone2x, IPhone, IPhone5, IPad, IPad2x
}
