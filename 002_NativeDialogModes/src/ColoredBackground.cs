/*
 * Cycles the main camera's background through a ring of colours, blending each entry into the next
 * over 1.6 seconds; static Next and GetCurrentColor act on the last started instance.
 */
using UnityEngine;

public class ColoredBackground : MonoBehaviour
{
	static ColoredBackground instance;
	Color[] colorQueue;
	int currentColor;
	Color curColor;
	/// <summary>
	/// Negative at start, so the first Update calls NextColor and the first blend runs from entry 1
	/// to entry 2.
	/// </summary>
	float colorAnimation = -1;
	readonly float COLOR_ANIMATION_TIME = 1.6f;

	Color FromColor32(int r, int g, int b)
	{
		return new Color(r/255.0f, g/255.0f, b/255.0f);
	}

	void Start()
	{
		instance = this;
		colorQueue = new Color[18];
		colorQueue[0] = FromColor32(0x87,0x72,0x8e);
		colorQueue[1] = FromColor32(0xff,0x38,0x31);
		colorQueue[2] = FromColor32(0xbd,0x55,0x63);
		colorQueue[3] = FromColor32(0xff,0x61,0x42);
		colorQueue[4] = FromColor32(0xff,0x8e,0x4a);
		colorQueue[5] = FromColor32(0xff,0xae,0x4a);
		colorQueue[6] = FromColor32(0xff,0xcb,0x52);
		colorQueue[7] = FromColor32(0xde,0xd7,0x63);
		colorQueue[8] = FromColor32(0xb5,0xdb,0x73);
		colorQueue[9] = FromColor32(0x5a,0xe3,0x9c);
		colorQueue[10] = FromColor32(0x0a,0xe7,0xbd);
		colorQueue[11] = FromColor32(0x00,0xd7,0xd6);
		colorQueue[12] = FromColor32(0x00,0xcb,0xe7);
		colorQueue[13] = FromColor32(0x00,0xba,0xff);
		colorQueue[14] = FromColor32(0x31,0xa2,0xd6);
		colorQueue[15] = FromColor32(0x5a,0x8a,0xb5);
		colorQueue[16] = FromColor32(0x9c,0x65,0x7b);
		// Repeats entry 0, so wrapping back to 0 after blending into entry 17 causes no jump.
		colorQueue[17] = FromColor32(0x87,0x72,0x8e);
	}

	public static void Next()
	{
		if (instance != null) instance.NextColor();
	}
	
	public static Color GetCurrentColor()
	{
		if (instance == null) return Color.white;
		return instance.curColor;
	}

	void NextColor()
	{
		currentColor++;
		// Keeps currentColor in 0..16, so currentColor+1 in Update stays in range.
		if (currentColor>=(colorQueue.Length-1)) currentColor = 0;
		colorAnimation = COLOR_ANIMATION_TIME;
	}

	void Update()
	{
		if (colorAnimation>0)
		{
			colorAnimation-=Time.deltaTime;
			if (colorAnimation<0) colorAnimation = 0;
			// The weight falls from 1 to 0: each blend starts on colorQueue[currentColor] and ends
			// on the next entry.
			curColor = Color.Lerp(colorQueue[currentColor+1], colorQueue[currentColor], colorAnimation/COLOR_ANIMATION_TIME);
			MainCamera.mainCamera.backgroundColor = curColor;
		}
		else
		{
			NextColor();
		}
	}
}
