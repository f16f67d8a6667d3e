using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GameServerStandIn;

/// <summary>
/// Another player's client as the server stand-in sees it: login (keyed by its own device id), set_start_data,
/// commands and polls. Tests drive the second side of a duel or a friendship with it.
/// </summary>
public class ProtocolClient
{
	readonly HttpClient http = new HttpClient();
	readonly string url;
	readonly string device;
	public readonly string Uid;

	/// <summary>startData: more set_start_data fields, e.g. "fb_id", id.</summary>
	public ProtocolClient(GameServer server, string deviceName, string name, params string[] startData)
	{
		url = server.Url;
		device = "device-of-" + deviceName;
		Uid = Post("/login/", "name", "token_seed1", "pass", "pass", "udid", device).Split(':')[1];
		Command("set_start_data", new[] { "nickName", name }.Concat(startData).ToArray());
	}

	public string Command(string com, params string[] fields)
	{
		return Post("/command/", fields.Concat(new[] { "com", com, "uid", Uid }).ToArray());
	}

	/// <summary>One poll of /listen/: the message, or "" when none came while it was held.</summary>
	public string Listen()
	{
		return Post("/listen/", "uid", Uid);
	}

	string Post(string path, params string[] pairs)
	{
		var form = new List<KeyValuePair<string, string>>();
		for (int i = 0; i + 1 < pairs.Length; i += 2) form.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
		var request = new HttpRequestMessage(HttpMethod.Post, url + path) { Content = new FormUrlEncodedContent(form) };
		request.Headers.Add("uid", device);
		return http.Send(request).Content.ReadAsStringAsync().Result;
	}
}
