// Part of the Unity engine stand-in: WWW and WWWForm over real HTTP (HttpClient; POST when a form or bytes are given).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A request that runs in the background; a coroutine that yields it goes on once isDone.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static CancellationTokenSource cancel = new CancellationTokenSource();

        sealed class Result
        {
            public byte[] bytes = new byte[0];
            public string error;
        }

        readonly Task<Result> task;
        readonly string requestUrl;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Hashtable headers)
        {
            requestUrl = url;
            CancellationToken token = cancel.Token;
            task = Task.Run(() => Send(url, postData, headers, token));
        }

        static async Task<Result> Send(string url, byte[] postData, Hashtable headers, CancellationToken token)
        {
            var r = new Result();
            try
            {
                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string k = h.Key.ToString(), v = h.Value?.ToString() ?? "";
                        if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(v);
                        }
                        else if (!req.Headers.TryAddWithoutValidation(k, v)) req.Content?.Headers.TryAddWithoutValidation(k, v);
                    }
                using (HttpResponseMessage resp = await client.SendAsync(req, token).ConfigureAwait(false))
                {
                    r.bytes = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) r.error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) { r.error = "Request aborted"; }
            catch (Exception e) { r.error = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message; }
            return r;
        }

        Result Done => task.IsCompleted ? task.Result : null;

        public string url => requestUrl;
        public bool isDone => task.IsCompleted;
        /// <summary>
        /// Jumps from 0 to 1 when the task completes, unlike Unity's WWW, which reports download
        /// progress in between.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>Null on success; the failure or "code reason" for an HTTP error status.</summary>
        public string error => Done?.error;
        public byte[] bytes => Done?.bytes ?? new byte[0];
        public string text => Done == null ? string.Empty : Encoding.UTF8.GetString(Done.bytes);
        /// <summary>A blank texture with the size read from the PNG or JPEG answer (64 by 64 if unknown).</summary>
        public Texture2D texture
        {
            get
            {
                // Unity decodes the downloaded image into the texture's pixels; here no pixels are
                // decoded, and only the size is taken from the answer.
                var t = new Texture2D(64, 64);
                if (Done != null) t.ReadSize(Done.bytes);
                return t;
            }
        }

        /// <summary>Host.Reset: requests in flight end with an error.</summary>
        internal static void CancelAll()
        {
            cancel.Cancel();
            cancel = new CancellationTokenSource();
        }
    }

    /// <summary>Fields sent as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        /// <summary>A new table each time, holding the Content-Type.</summary>
        public Hashtable headers => new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } };
    }
}
