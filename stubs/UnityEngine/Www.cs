// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm, written from the game's calls (real HTTP through HttpClient).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One finished transfer.
    internal sealed class HttpResult
    {
        public byte[] Data = new byte[0];
        public long Code;
        public string Reason = "";
        public string Error;            // transport failure only (no answer)
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    // Real HTTP on a background task; the result is handed to the frame loop (EngineLoop.Post).
    // file:// addresses are read at once, on the calling thread.
    internal static class HttpTransport
    {
        private static readonly HttpClient s_Client = new HttpClient();
        private static int s_Pending;

        public static int Pending { get { return Volatile.Read(ref s_Pending); } }

        public static bool IsFile(string url)
        {
            return url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase);
        }

        public static void Send(string method, string url, byte[] body, IEnumerable<KeyValuePair<string, string>> headers,
            CancellationToken cancel, Action<HttpResult> done, int timeoutSeconds = 0)
        {
            if (url != null && url.StartsWith("jar:file:", StringComparison.OrdinalIgnoreCase))
            {
                // An Android package entry (jar:file://<package>!/assets/...): the package's folder here; a missing asset reads as a blank picture.
                HttpResult entry = ReadFile(url.Substring("jar:".Length).Replace("!/", "/"));
                done(entry.Error == null ? entry : new HttpResult { Data = StandIn.Services.BlankPng.Make(2, 2) });
                return;
            }
            if (IsFile(url))
            {
                done(ReadFile(url));
                return;
            }
            List<KeyValuePair<string, string>> headerCopy = headers != null ? new List<KeyValuePair<string, string>>(headers) : null;
            Interlocked.Increment(ref s_Pending);
            EngineLoop.BeginWork();
            Task.Run(async () =>
            {
                HttpResult result;
                using (CancellationTokenSource limit = CancellationTokenSource.CreateLinkedTokenSource(cancel))
                {
                    if (timeoutSeconds > 0)
                        limit.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                    try
                    {
                        result = await Transfer(method, url, body, headerCopy, limit.Token).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        result = new HttpResult { Error = Describe(e) };
                    }
                }
                EngineLoop.Post(() =>
                {
                    Interlocked.Decrement(ref s_Pending);
                    if (!cancel.IsCancellationRequested)
                        done(result);
                });
                EngineLoop.EndWork();
            });
        }

        private static async Task<HttpResult> Transfer(string method, string url, byte[] body,
            List<KeyValuePair<string, string>> headers, CancellationToken cancel)
        {
            // Only this machine is reached: the game's fixed outside addresses are not called.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri target) || !target.IsLoopback)
                throw new HttpRequestException("outside address not reached: " + url);
            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method), url))
            {
                if (body != null)
                    request.Content = new ByteArrayContent(body);
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            continue;
                        if (request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(request, cancel).ConfigureAwait(false))
                {
                    HttpResult result = new HttpResult();
                    result.Code = (int)response.StatusCode;
                    result.Reason = response.ReasonPhrase ?? "";
                    result.Data = await response.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                        result.Headers[h.Key] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                        result.Headers[h.Key] = string.Join(", ", h.Value);
                    return result;
                }
            }
        }

        private static HttpResult ReadFile(string url)
        {
            string path = Uri.UnescapeDataString(url.Substring("file:".Length));
            // file:///a/b, file:////a/b and file://a/b all name /a/b here.
            path = "/" + path.TrimStart('/');
            if (Path.DirectorySeparatorChar == '\\' && path.Length > 2 && path[2] == ':')
                path = path.Substring(1);
            if (!File.Exists(path))
                return new HttpResult { Error = "Cannot connect to destination host" };
            return new HttpResult { Data = File.ReadAllBytes(path) };
        }

        private static string Describe(Exception e)
        {
            if (e is OperationCanceledException)
                return "Request timeout";
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                SocketException se = inner as SocketException;
                if (se == null)
                    continue;
                if (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain)
                    return "Cannot resolve destination host";
                return "Cannot connect to destination host";
            }
            if (e is InvalidOperationException || e is UriFormatException)
                return "Malformed URL";
            return "Unknown Error";
        }

        public static string Text(byte[] data)
        {
            if (data == null || data.Length == 0)
                return "";
            int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, start, data.Length - start);
        }

        public static string StatusLine(long code, string reason)
        {
            return "HTTP/1.1 " + code + " " + reason;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private HttpResult m_Result;

        // Hook (not Unity API): transfers (WWW and UnityWebRequest) sent and not yet handed to the frame loop.
        public static int PendingRequests { get { return HttpTransport.Pending; } }

        public WWW(string url) : this(url, "GET", null, null) { }

        public WWW(string url, WWWForm form) : this(url, "POST", form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, "POST", postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, "POST", postData, headers) { }

        private WWW(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            m_Url = url;
            HttpTransport.Send(method, url, body, headers, m_Cancel.Token, r => m_Result = r);
        }

        public string url { get { return m_Url; } }

        public bool isDone { get { return m_Result != null; } }

        /// <summary>
        /// Unity reports fractional progress while a download runs. Here the value only jumps from
        /// 0 to 1 once the result is handed over.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }

        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (m_Result == null)
                    return null;
                // Transfer throws HttpRequestException for an address off this machine, and
                // Describe finds no SocketException cause in it. Such a request therefore reads
                // "Unknown Error" here with no status code, whereas Unity would send it.
                if (m_Result.Error != null)
                    return m_Result.Error;
                if (m_Result.Code >= 400)
                    return m_Result.Code + " " + m_Result.Reason;
                return null;
            }
        }

        public byte[] bytes { get { return Ready() ? m_Result.Data : new byte[0]; } }

        public string text { get { return Ready() ? HttpTransport.Text(m_Result.Data) : ""; } }

        // Received headers, and "STATUS" with the status line.
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                if (m_Result == null || m_Result.Error != null)
                    return headers;
                foreach (KeyValuePair<string, string> h in m_Result.Headers)
                    headers[h.Key] = h.Value;
                if (m_Result.Code != 0)
                    headers["STATUS"] = HttpTransport.StatusLine(m_Result.Code, m_Result.Reason);
                return headers;
            }
        }

        public Texture2D texture { get { return MakeTexture(); } }

        public Texture2D textureNonReadable { get { return MakeTexture(); } }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (texture == null || !Ready())
                return;
            texture.LoadImage(m_Result.Data);
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
        }

        private Texture2D MakeTexture()
        {
            Texture2D tex = new Texture2D(2, 2);
            if (Ready())
                tex.LoadImage(m_Result.Data);
            return tex;
        }

        private bool Ready()
        {
            if (m_Result != null)
                return true;
            Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
            return false;
        }

        private const string UrlForbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        // UTF-8, space as '+', and %xx (lower-case hex) for control, non-ASCII and reserved characters.
        public static string EscapeURL(string s)
        {
            if (s == null)
                return null;
            return Escape(Encoding.UTF8.GetBytes(s));
        }

        internal static string Escape(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                if (b == (byte)' ')
                    sb.Append('+');
                else if (b < 32 || b > 126 || UrlForbidden.IndexOf((char)b) >= 0)
                    sb.Append('%').Append(b.ToString("x2"));
                else
                    sb.Append((char)b);
            }
            return sb.ToString();
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        // name=value&... , both URL-escaped (UTF-8).
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (sb.Length > 0)
                        sb.Append('&');
                    sb.Append(WWW.Escape(Encoding.UTF8.GetBytes(f.Key)));
                    sb.Append('=');
                    sb.Append(WWW.Escape(Encoding.UTF8.GetBytes(f.Value)));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
