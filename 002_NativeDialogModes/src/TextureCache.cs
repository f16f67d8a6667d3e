using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Face pictures by URL. Each URL is downloaded once (through WWW); later requests are answered
/// from the cache at once, with _is_from_cache true. "default", an empty URL and a URL that fails
/// to load give the placeholder face (Resources "Textures/anonimus"); a failed URL is not tried
/// again. Requests for a URL that is still loading wait for that same download.
/// Downloads run as coroutines on the plugin host object (BaseComponentClass), which lives for the
/// whole run.
/// </summary>
public static class TextureCache
{
	/// <summary>
	/// _num is the number the caller passed to AsyncLoad, handed back unchanged so one callback can
	/// serve several requests.
	/// </summary>
	public delegate void LoadDelegate(Texture2D _tex, string _url, bool _is_from_cache, int _num);

	public const string PLACEHOLDER = "Textures/anonimus";

	class Request
	{
		public LoadDelegate callback;
		public int num;
	}

	class Loading
	{
		public MonoBehaviour host;
		public List<Request> requests = new List<Request>();
	}

	static Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();
	static Dictionary<string, Loading> loading = new Dictionary<string, Loading>();

	/// <summary>
	/// _use_cache false downloads the picture again even if it is in the cache.
	/// </summary>
	public static void AsyncLoad(string _url, LoadDelegate _callback, bool _use_cache = true, int _num = 0)
	{
		if (_url == null || _url.Length == 0 || _url.Equals("default"))
		{
			if (_callback != null) _callback(Placeholder(), _url, true, _num);
			return;
		}

		Texture2D tex;
		if (_use_cache && cache.TryGetValue(_url, out tex) && tex != null)
		{
			if (_callback != null) _callback(tex, _url, true, _num);
			return;
		}

		Request rq = new Request();
		rq.callback = _callback;
		rq.num = _num;

		Loading ld;
		// A download whose host object was destroyed will never finish; it is started again.
		if (loading.TryGetValue(_url, out ld) && ld.host != null)
		{
			ld.requests.Add(rq);
			return;
		}

		ld = new Loading();
		ld.host = BaseComponentClass.instanceForCoroutine;
		ld.requests.Add(rq);
		loading[_url] = ld;
		ld.host.StartCoroutine(Download(_url, ld));
	}

	static Texture2D Placeholder()
	{
		return Resources.Load(PLACEHOLDER) as Texture2D;
	}

	static IEnumerator Download(string _url, Loading _ld)
	{
		WWW www = new WWW(_url);
		yield return www;

		Texture2D tex = null;
		if (string.IsNullOrEmpty(www.error))
		{
			tex = www.texture;
		}
		else
		{
			Debug.Log("Face not loaded: " + _url + " (" + www.error + ")");
		}
		if (tex == null)
		{
			tex = Placeholder();
		}

		cache[_url] = tex;
		Loading current;
		if (loading.TryGetValue(_url, out current) && current == _ld)
		{
			loading.Remove(_url);
		}

		// One failing callback (e.g. its sprite was destroyed meanwhile) must not keep the picture
		// from the others.
		foreach (Request rq in _ld.requests)
		{
			if (rq.callback == null) continue;
			try
			{
				rq.callback(tex, _url, false, rq.num);
			}
			catch (Exception e)
			{
				Debug.LogError("TextureCache callback for " + _url + ": " + e);
			}
		}
	}
}
