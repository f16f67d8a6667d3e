/*
 * Loads a table of localized UI strings, each with a display size and a 2D position, from an XML
 * resource or file into four static dictionaries keyed by the string key. Init reduces the system
 * language to a two-letter code. LoadStrings then tries a locale-specific resource and falls back
 * to the default one. Both loaders feed DeserializeReader, which rebuilds all four dictionaries
 * together. The getters read those shared dictionaries and return the key itself, a size of 1 or
 * the origin when a key is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using WinPlugin;

[Serializable]
public class Localization{

	const string RESOURCE_LOCALIZATION_NAME = "localization";

	
	const string KEY = "key";

	
	const string VALUE = "value";


	const string NODE_NAME = "string";

	
	public static string locale = string.Empty;

	
	public static Dictionary<string, string> strings = new Dictionary<string, string>();
	
	public static Dictionary<string, float> sizes = new Dictionary<string, float>();
	
	public static Dictionary<string, float> xPos = new Dictionary<string, float>();
	
	public static Dictionary<string, float> yPos = new Dictionary<string, float>();

	
	public static void Init()
	{
		// LoadStrings always leaves locale non-empty, even on failure, so Init only loads once.
		if (locale.Length > 0) return;
		string systemLanguage = BaseFunctions.GetSystemLanguageInString();
		LoadStrings(systemLanguage);
	}

	
	public static bool LoadStrings(string _loc)// load from resource localization-<LOCALE> but if not exist, loads from resource localization
	{
		
		// Checks run in order and a later match overwrites an earlier one; for example "ja-JP"
		// becomes "ja".
		if (_loc.Contains("en")) _loc = "en"; 
		if (_loc.Contains("ru")) _loc = "ru"; 
		if (_loc.Contains("fr")) _loc = "fr";		
		if (_loc.Contains("it")) _loc = "it"; 
		if (_loc.Contains("de")) _loc = "de"; 
		if (_loc.Contains("es")) _loc = "es"; 
		if (_loc.Contains("ja")) _loc = "ja"; 
		if (_loc.Contains("zh")) _loc = "zh"; 
		if (_loc.Contains("ko")) _loc = "ko"; 
		if (_loc.Contains("pt")) _loc = "pt"; 
		if (_loc.Contains("po")) _loc = "po"; 
		
		
		locale = _loc;
		
		// For "ru" this tries resource "localization-ru"; if that is missing, locale becomes "en"
		// and the plain "localization" resource is used.
		bool result = LoadFromResourceName("localization-" + locale);
		if (!result)// if not exist file localization-<LOCALE>
		{
			locale = "en";
			result = LoadFromResourceName(RESOURCE_LOCALIZATION_NAME); //load from file localization.xml
		}
		if (!result)
		{
			Debug.Log("Can't load localization dictionary");
		}
		return result;
	}

	
	public static bool LoadFromResourceName(string resourceName)
	{
		TextAsset file = Resources.Load(resourceName) as TextAsset;

		if (file != null)
		{
			Stream reader = new MemoryStream(file.bytes);
			DeserializeReader(reader);
			return true;
		}
		return false;
	}

	
	public static void Load(string fileName)
	{
		// Reads a file path on disk instead of a Unity Resources asset.
		Stream reader = new FileStream(fileName, FileMode.Open, FileAccess.Read);
		DeserializeReader(reader);
	}

	static void DeserializeReader(Stream reader)
	{
        
		// Clearing all four dictionaries first makes a reload replace the previous language
		// instead of merging with it.
		strings.Clear();
		sizes.Clear();
		xPos.Clear();
		yPos.Clear();
				
		XmlSerializer serializer = new XmlSerializer(typeof(LocalizationStrings));
		LocalizationStrings localizationStrings = new LocalizationStrings();
		XmlReaderSettings settings = new XmlReaderSettings();
		// DTDs are ignored and no external resources are resolved while parsing.
		settings.DtdProcessing = DtdProcessing.Ignore;
		settings.XmlResolver = null;
		localizationStrings = (LocalizationStrings)serializer.Deserialize(XmlReader.Create(reader, settings));
		
		foreach (LocalizedString localizedString in localizationStrings.localizedString)
		{
			// Turns the two-character sequence backslash-n into a real newline; Add throws if the
			// XML repeats a key.
			strings.Add(localizedString.key, localizedString.value.Replace(@"\n","\n"));
			sizes.Add(localizedString.key, localizedString.size);
			// A null position falls back to the point (0, 0).
			if (localizedString.position==null) localizedString.position = new float[2];
			xPos.Add(localizedString.key, localizedString.position[0]);
			yPos.Add(localizedString.key, localizedString.position[1]);
		}
	}
	
	
	public static string GetString(string key)
	{
		if (strings.ContainsKey(key))
		{
			return strings[key];
		}else
		{
			Debug.Log("key "+key+ " does not exist in dictionary");
			// Returning the key keeps something visible on screen when a translation is missing.
			return key;
		}
	}

	
	public static string GetStringNoBr(string key)
	{
		if (strings.ContainsKey(key))
		{
			// For example, "Hello\nWorld" becomes "Hello World".
			return strings[key].Replace('\n',' ');
		}else
		{
			Debug.Log("key "+key+ " does not exist in dictionary");
			return key;
		}
	}
	
	
	public static float GetSize(string key)
	{
		if (strings.ContainsKey(key))
		{
			// All four dictionaries are filled together, so a key found in strings is also present
			// in sizes.
			return sizes[key];
		}
		Debug.Log("key "+key+ " does not exist in dictionary");
		return 1f;
	}
	
	
	
	public static Vector3 GetPosition(string key, float z=0)
	{
		if (strings.ContainsKey(key))
		{
			return new Vector3(xPos[key],yPos[key], z);
		}
		// A missing key gives the origin at depth z and, unlike the other getters, logs nothing.
		return new Vector3(0,0, z);
	}
	
	

	[Serializable]
	public class LocalizationStrings
	{
		[XmlAttribute("lang")]
		public string language;

		[XmlElement(NODE_NAME)]
		public LocalizedString[] localizedString;

		public LocalizationStrings()
		{
			language = "auto";
			localizedString = new LocalizedString[0];
		}
	}

	[Serializable]
	public class LocalizedString
	{
		[XmlAttribute(KEY)]
		public string key;

		[XmlAttribute(VALUE)]
		public string value;
		
		[XmlAttribute("size")]
		public float size;
		
		/// <summary>
		/// XmlSerializer reads an array attribute as a whitespace-separated list, such as
		/// position="10 20".
		/// </summary>
		[XmlAttribute("position")]
		public float[] position;

		/// <summary>
		/// Attributes missing from an element keep these defaults: size 1 and position (0, 0).
		/// </summary>
		public LocalizedString()
		{
			key = string.Empty;
			value = string.Empty;
			size = 1f;
			position = new float[]{0f,0f};
		}
	}
};
