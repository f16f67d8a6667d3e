/*
 * Classifies the device into a quality level on the first read of currentQuality and caches the
 * result in __current. Check assigns a level other than Unknown on every path, so it runs only
 * once.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour 
{
	public enum QualityLevels
	{ 	Unknown = 0,
		Low = 1,
		Middle = 2,
		High = 3,
	}

	private static QualityLevels __current = 0;
	public static QualityLevels currentQuality
	{ get { if (__current == QualityLevels.Unknown) Check();
		    return __current;
	}}

	private static void	Check()
	{
        string model = SystemInfo.deviceModel;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The listed iOS models map to Low or Middle; any other iOS model gets High.
            if (model == "iPod1,1" || model == "iPod2,1"
                || model == "iPhone1,1" || model == "iPhone1,2" || model == "iPhone2,1"
                || model == "iPad1,1")
                __current = QualityLevels.Low;
            else if (model == "iPod4,1" || model == "iPad2,1" || model == "iPad2,5"
                || model == "iPhone3,1")
                __current = QualityLevels.Middle;
            else __current = QualityLevels.High;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // On Android, devices reporting more than 512 MB of memory get Middle without shadow
            // support and High with it. All others get Low.
            if (model == "Amazon KFJWI")
                __current = QualityLevels.Low;
            else if (SystemInfo.supportsShadows == false)
            {
                if (SystemInfo.systemMemorySize > 512)
                    __current = QualityLevels.Middle;
                else __current = QualityLevels.Low;
            }
            else if (SystemInfo.systemMemorySize > 512)
                __current = QualityLevels.High;
            else __current = QualityLevels.Low;
        }
		else if (Application.platform == RuntimePlatform.MetroPlayerX64
            || Application.platform == RuntimePlatform.MetroPlayerX86
            || Application.platform == RuntimePlatform.WP8Player)
		{	if (SystemInfo.supportsShadows)
                __current = QualityLevels.High;
            else if (SystemInfo.systemMemorySize > 512)
                __current = QualityLevels.Middle;
            else __current = QualityLevels.Low;
		}
        else if (Application.platform == RuntimePlatform.MetroPlayerARM)
            __current = QualityLevels.Low;
		else __current = QualityLevels.High;

	}
}
