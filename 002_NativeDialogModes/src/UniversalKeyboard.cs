/*
 * Wraps Unity's TouchScreenKeyboard in one component added to the plugin system object on first
 * Open. Each Open replaces the keyboard, text reads it through the static instance, and done
 * destroys the component once the keyboard reports finished.
 */
using UnityEngine;

public class UniversalKeyboard : MonoBehaviour
{
	private TouchScreenKeyboard screenKeyboard;

	public static UniversalKeyboard instance;


	public string text
	{
		set { }
		get { return instance.screenKeyboard.text; }
	}
	
	public static UniversalKeyboard Open(string startText)
	{
		if (instance == null)
		{
			instance = BaseComponentClass.pluginSystemObject.AddComponent<UniversalKeyboard>();
		}
		instance.screenKeyboard = TouchScreenKeyboard.Open (startText);
		return instance;
	}

	public bool done
	{
		set { }
		get 
		{
			bool result = screenKeyboard.done;
			if (result)
			{
				Destroy(instance);
			}
			return result;
		}
	}

	public bool active
	{
		set { screenKeyboard.active = value; }
	}

	void Update ()
	{
	
	}
}
