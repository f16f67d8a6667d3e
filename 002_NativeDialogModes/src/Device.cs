/*
 * Picks a DeviceType from the longer screen side: 480, 960, 1136 and 2048 select fixed types, and
 * 1024 or any other size selects IPad, so the IPhone2x start value is never returned.
 */
using UnityEngine;

public class Device
{	
	public static DeviceType Type()
	{
		DeviceType deviceType = DeviceType.IPhone2x;
		
		int scrMax = Screen.width;
		if(scrMax < Screen.height)
			scrMax = Screen.height;
				
		switch(scrMax) 
		{
			case 1024:
			default:
				deviceType = DeviceType.IPad;
				break;
			case 2048:
				deviceType = DeviceType.IPad2x;
				break;
			case 480:
				deviceType = DeviceType.IPhone;
				break;
			case 960:
				deviceType = DeviceType.IPhone2x;
				break;
			case 1136:
				deviceType = DeviceType.IPhone5;
				break;
				
		}
		
		return deviceType;
	}
}
