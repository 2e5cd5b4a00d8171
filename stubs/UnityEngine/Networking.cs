// Stand-in for Unity's web requests (UnityEngine.Networking.UnityWebRequest and its handlers, UnityEngine.WWW, WWWForm):
// real HTTP with System.Net.Http (one shared HttpClient). A request starts when sent and runs on a background task;
// isDone (and the other results) turn true as soon as the response has been read, so busy-wait loops end, while the
// AsyncOperation a coroutine yields on completes at the start of the next frame (the frame waits for the answer),
// so a coroutine always resumes one frame later. NBPT_SERVER (a base URL) sends every http(s) request to that server
// with the original host as the first path segment; file:// URLs and plain paths read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        sealed class Result { public long code; public byte[] body; public string error; public bool networkError; }

        /// <summary>
        /// Every request here times out after 30 seconds, while UnityWebRequest's own timeout
        /// defaults to none.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

        readonly string url, method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task<Result> task;
        UnityWebRequestAsyncOperation operation;
        bool finished, netError;
        string errorText;
        long code;

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            r.uploadHandler = new UploadHandlerRaw(formData != null ? formData.data : new byte[0]) { contentType = formData?.ContentType };
            return r;
        }

        internal static UnityWebRequest GetWith(string uri, DownloadHandler handler) { return new UnityWebRequest(uri, "GET") { downloadHandler = handler }; }

        public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            operation = new UnityWebRequestAsyncOperation();
            task = Start();
            UnityHost.AtNextFrame(() =>
            {
                try { task.Wait(); } catch (AggregateException) { }
                Poll();
                operation.Complete();
            });
            return operation;
        }

        Task<Result> Start()
        {
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            string prefix = scheme < 0 ? "" : url.Substring(0, scheme).ToLowerInvariant();
            if (scheme < 0 || prefix == "file") return Task.FromResult(ReadFile(scheme < 0 ? url : url.Substring(scheme + 3)));
            if (prefix != "http" && prefix != "https")
                return Task.FromResult(new Result { networkError = true, error = "Cannot connect to destination host" });
            HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), Redirect(url));
            byte[] body = uploadHandler?.data;
            string contentType = uploadHandler?.contentType;
            foreach (KeyValuePair<string, string> h in headers)
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
            if (body != null)
            {
                msg.Content = new ByteArrayContent(body);
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
            }
            foreach (KeyValuePair<string, string> h in headers)
                if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && !msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            return Fetch(msg, cancel.Token);
        }

        /// <summary>The URL a request really goes to: under NBPT_SERVER, that server with the original host as the first path segment.</summary>
        internal static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("NBPT_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            Uri u = new Uri(url);
            return server.TrimEnd('/') + "/" + u.Authority + u.PathAndQuery;
        }

        static Result ReadFile(string path)
        {
            if (path.Contains("%")) path = Uri.UnescapeDataString(path);
            try { return new Result { code = 200, body = File.ReadAllBytes(path) }; }
            catch (Exception) { return new Result { networkError = true, error = "Cannot connect to destination host" }; }
        }

        static async Task<Result> Fetch(HttpRequestMessage msg, CancellationToken token)
        {
            try
            {
                using (HttpResponseMessage resp = await client.SendAsync(msg, token).ConfigureAwait(false))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    int status = (int)resp.StatusCode;
                    return new Result { code = status, body = body, error = status >= 400 ? "HTTP/1.1 " + status + " " + resp.ReasonPhrase : null };
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { return new Result { networkError = true, error = "Request aborted" }; }
            catch (OperationCanceledException) { return new Result { networkError = true, error = "Request timeout" }; }
            catch (HttpRequestException e)
            {
                bool unresolved = e.InnerException is SocketException se && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.TryAgain || se.SocketErrorCode == SocketError.NoData);
                return new Result { networkError = true, error = unresolved ? "Cannot resolve destination host" : "Cannot connect to destination host" };
            }
            catch (Exception e) { return new Result { networkError = true, error = e.Message }; }
        }

        // Takes the answer over once the background task has it (from whichever getter asks first).
        void Poll()
        {
            if (finished || task == null || !task.IsCompleted) return;
            Result r = task.IsFaulted || task.IsCanceled ? new Result { networkError = true, error = "Cannot connect to destination host" } : task.Result;
            code = r.code; errorText = r.error; netError = r.networkError;
            if (downloadHandler != null) downloadHandler.Receive(r.body ?? new byte[0], url);
            finished = true;
        }

        public bool isDone { get { Poll(); return finished; } }
        public bool isNetworkError { get { Poll(); return netError; } }
        public bool isHttpError { get { Poll(); return !netError && code >= 400; } }
        public string error { get { Poll(); return errorText; } }
        public long responseCode { get { Poll(); return code; } }
        /// <summary>
        /// Progress here jumps from 0 to 1 when the answer is in, where Unity reports the fraction
        /// transferred so far. The same holds for uploadProgress below.
        /// </summary>
        public float downloadProgress { get { Poll(); return finished ? 1f : 0f; } }
        public float uploadProgress { get { Poll(); return finished ? 1f : 0f; } }

        public void Abort() { cancel.Cancel(); }
        public void Dispose() { if (!isDone) Abort(); }
    }

    public class UploadHandler
    {
        internal byte[] bytes;
        public byte[] data { get { return bytes; } }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }

    public class DownloadHandler
    {
        byte[] received;
        internal string source;
        public byte[] data { get { return received; } }
        public string text { get { return received == null ? null : Encoding.UTF8.GetString(received); } }
        internal virtual void Receive(byte[] body, string url) { received = body; source = url; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D made;
        public Texture2D texture
        {
            get
            {
                if (made == null && data != null && data.Length > 0)
                {
                    Texture2D t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(source ?? "") };
                    if (t.LoadImage(data)) made = t;
                }
                return made;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerTexture)?.texture; }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        AudioClip made;
        public AudioClip audioClip
        {
            get
            {
                if (made == null && data != null && data.Length > 0) made = AudioClip.FromFile(data, Path.GetFileNameWithoutExtension(source ?? ""));
                return made;
            }
        }
        public static AudioClip GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return UnityWebRequest.GetWith(uri, new DownloadHandlerTexture()); }
        /// <summary>
        /// Here nonReadable is ignored and the request is the same as with GetTexture(uri); in
        /// Unity it keeps the texture's pixels out of CPU-readable memory.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return GetTexture(uri); }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// Here audioType is ignored and the clip is made from the downloaded bytes alone, where
        /// Unity uses it to choose how to decode the data.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) { return UnityWebRequest.GetWith(uri, new DownloadHandlerAudioClip()); }
    }
}

namespace UnityEngine
{
    /// <summary>The old download object: a GET started at once; a coroutine that yields it resumes once the answer is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        readonly UnityWebRequestAsyncOperation operation;
        readonly string url;
        Texture2D tex;

        public WWW(string url)
        {
            this.url = url;
            request = UnityWebRequest.Get(url);
            operation = request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !operation.isDone; } }
        public bool isDone { get { return request.isDone; } }
        public float progress { get { return request.downloadProgress; } }
        public string error { get { return request.isDone ? request.error : null; } }
        public byte[] bytes { get { return request.isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public int size { get { return bytes.Length; } }
        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) };
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }
        public AudioClip GetAudioClip() { return AudioClip.FromFile(bytes, Path.GetFileNameWithoutExtension(url)); }
        public void Dispose() { request.Dispose(); }
    }

    /// <summary>Form fields for a POST: multipart/form-data when binary data is present, else application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        /// <summary>
        /// The multipart boundary is this fixed string for every form, where Unity's WWWForm makes
        /// a random boundary.
        /// </summary>
        const string Boundary = "NBPTFormBoundary5f2c9e71a3d84b06";
        readonly List<string[]> fields = new List<string[]>();
        readonly List<KeyValuePair<string[], byte[]>> files = new List<KeyValuePair<string[], byte[]>>();

        public void AddField(string fieldName, string value) { fields.Add(new[] { fieldName, value ?? "" }); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add(new KeyValuePair<string[], byte[]>(new[] { fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream" }, contents ?? new byte[0]));
        }

        internal string ContentType
        {
            get { return files.Count > 0 ? "multipart/form-data; boundary=\"" + Boundary + "\"" : "application/x-www-form-urlencoded"; }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                {
                    List<string> pairs = new List<string>();
                    foreach (string[] f in fields) pairs.Add(WebUtility.UrlEncode(f[0]) + "=" + WebUtility.UrlEncode(f[1]));
                    return Encoding.UTF8.GetBytes(string.Join("&", pairs));
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                    foreach (string[] f in fields)
                        Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f[0] + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f[1] + "\r\n");
                    foreach (KeyValuePair<string[], byte[]> f in files)
                    {
                        Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key[0] + "\"; filename=\"" + f.Key[1] + "\"\r\nContent-Type: " + f.Key[2] + "\r\n\r\n");
                        ms.Write(f.Value, 0, f.Value.Length);
                        Write("\r\n");
                    }
                    Write("--" + Boundary + "--\r\n");
                    return ms.ToArray();
                }
            }
        }
    }
}
