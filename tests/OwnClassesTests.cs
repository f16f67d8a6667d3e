/*
 * Checks two helpers. Turning an object about z by the negated Utils.GetAngle of a pull must line
 * its up axis with that pull. TextureCache must download a face once, answer the same URL again
 * from its cache, and fall back to the anonimus texture for "default" and for a 404. The cache
 * tests create a MaxNickPluginSystem object before loading. They run a local FaceServer whose
 * request counter shows how many downloads really happened, and wait for the first callback with
 * StepUntil.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the game's own helper classes that a job rests on: the sling is aimed with
/// Utils.GetAngle, and face pictures are downloaded once by TextureCache.
/// </summary>
public class OwnClassesTests
{
	[Fact]
	public void GetAngleTurnsTheSlingAlongThePull()
	{
		Host.Reset();
		// As TouchController.FindSpringPosition does: the sling's long axis is its +y.
		GameObject sling = Utils.CreateGameObject(null, "sling");
		// The pulls cover all four quadrants and uneven lengths, so a swapped sign or axis in
		// GetAngle would fail at least one case.
		foreach (Vector2 pull in new[] { new Vector2(1f, 0f), new Vector2(0.9f, 1.2f), new Vector2(-1f, -1f), new Vector2(1.5f, -0.2f) })
		{
			// The tolerance of 1e-4 below only allows for float rounding in the rotation.
			sling.transform.eulerAngles = new Vector3(0, 0, -Utils.GetAngle(pull));
			Vector3 axis = sling.transform.up;
			// The up axis is unit length, so the pull is normalised before comparing; for example,
			// (0.9, 1.2) has length 1.5 and becomes (0.6, 0.8).
			Vector2 dir = pull / pull.magnitude;
			Assert.InRange(axis.x - dir.x, -1e-4f, 1e-4f);
			Assert.InRange(axis.y - dir.y, -1e-4f, 1e-4f);
		}
	}

	[Fact]
	public void TextureCacheServesTheSecondCallFromItsCache()
	{
		Host.Reset();
		Utils.Create<BaseComponentClass>(null, "MaxNickPluginSystem");
		using (FaceServer server = new FaceServer())
		{
			string url = server.Url + "face.png";
			Texture2D first = null;
			bool firstFromCache = true;
			int firstNum = -1;
			// The 7 passed here must come back as the callback's num, and this first load must not
			// be reported as from the cache.
			TextureCache.AsyncLoad(url, delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int num) {
				first = _tex; firstFromCache = _is_from_cache; firstNum = num;
			}, true, 7);
			StepUntil(() => first != null);

			Assert.NotNull(first);
			Assert.False(firstFromCache);
			Assert.Equal(7, firstNum);
			Assert.Equal(3, first.width);
			Assert.Equal(5, first.height);
			Assert.Equal(1, server.Requests);

			// The second call is answered at once, before AsyncLoad returns, with the same texture.
			Texture2D second = null;
			bool secondFromCache = false;
			TextureCache.AsyncLoad(url, delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int num) {
				second = _tex; secondFromCache = _is_from_cache;
			});
			Assert.Same(first, second);
			Assert.True(secondFromCache);
			// The counter still at 1 shows the second call made no download.
			Assert.Equal(1, server.Requests);
		}
	}

	[Fact]
	public void TextureCacheGivesThePlaceholderFaceForDefaultAndFailedUrls()
	{
		string root = Path.Combine(Path.GetTempPath(), "ownclasses_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "Textures"));
		// A throwaway resources root holds only the placeholder texture. The finally block
		// restores the old root and deletes the folder even when an assertion fails.
		File.WriteAllText(Path.Combine(root, "Textures", "anonimus.tex"), "8 8");
		string oldRoot = Host.ResourcesRoot;
		try
		{
			Host.Reset();
			Host.ResourcesRoot = root;
			Utils.Create<BaseComponentClass>(null, "MaxNickPluginSystem");
			using (FaceServer server = new FaceServer())
			{
				Texture2D def = null;
				// def is checked right after the call, so "default" is answered before AsyncLoad
				// returns.
				TextureCache.AsyncLoad("default", delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int num) { def = _tex; });
				Assert.NotNull(def);
				Assert.Equal("anonimus", def.name);

				// The server answers 404 for this path.
				string url = server.Url + "missing.png";
				Texture2D failed = null;
				TextureCache.AsyncLoad(url, delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int num) { failed = _tex; });
				StepUntil(() => failed != null);
				Assert.NotNull(failed);
				Assert.Equal("anonimus", failed.name);
				// Only one request in total, the 404 for missing.png, so "default" never reached
				// the server. The failed URL still gets the placeholder rather than no texture.
				Assert.Equal(1, server.Requests);
			}
		}
		finally
		{
			Host.ResourcesRoot = oldRoot;
			Directory.Delete(root, true);
		}
	}

	/// <summary>
	/// Steps the host 0.02 s at a time, with 5 ms sleeps, until done holds or 10 s of real time
	/// pass. On timeout it returns without failing, so callers assert afterwards.
	/// </summary>
	static void StepUntil(Func<bool> done)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while (!done() && sw.Elapsed < TimeSpan.FromSeconds(10))
		{
			Host.Step(0.02f);
			Thread.Sleep(5);
		}
	}

	/// <summary>
	/// A loopback HTTP server that answers /face.png with the header of a 3 by 5 PNG (enough for the
	/// engine stand-in to read the size) and anything else with 404, counting the requests.
	/// </summary>
	sealed class FaceServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		int requests;

		public string Url { get; }
		public int Requests => Volatile.Read(ref requests);

		public FaceServer()
		{
			// Binding port 0 lets the OS pick a free loopback port, which is released and then
			// given to HttpListener.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			// HttpListener prefixes must end in "/", and the tests append file names straight
			// after it.
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			// The thread is a background thread, so it does not keep the process alive.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				// GetContext throws once Dispose stops the listener, which ends this loop.
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				// Every request is counted, 404s included.
				Interlocked.Increment(ref requests);
				if (ctx.Request.Url.AbsolutePath == "/face.png")
				{
					byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A,
						0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
						0, 0, 0, 3, 0, 0, 0, 5 };
					ctx.Response.ContentType = "image/png";
					ctx.Response.OutputStream.Write(png, 0, png.Length);
				}
				else
				{
					ctx.Response.StatusCode = 404;
				}
				// Closing the response sends it to the client.
				ctx.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Stop();
			listener.Close();
		}
	}
}
