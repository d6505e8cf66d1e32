// Stand-in for UnityEngine.Networking: real HTTP, done at once inside SendWebRequest; file:// is
// read from disk. With WEB_STANDIN_URL=http://127.0.0.1:PORT set, every http(s) request goes there
// with the original host as the first path segment; unset, requests go where the script says.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        internal byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
            fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        internal AudioClip clip;
        /// <summary>The clip's length is not known without decoding: it streams until stopped. A
        /// request that did not succeed has no clip.</summary>
        public static AudioClip GetContent(UnityWebRequest www) => www.result == UnityWebRequest.Result.Success
            ? ((DownloadHandlerAudioClip)www.downloadHandler).clip
            : throw new InvalidOperationException("no content: the request did not succeed");
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip() };
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// The 10-second limit ends a slow request as a connection error; Unity's UnityWebRequest
        /// has no timeout unless its timeout property is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly byte[] body;

        readonly string url, method;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone => result != Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest(string url, string method, byte[] body = null)
        {
            this.url = url; this.method = method; this.body = body;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST", form.data);
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        /// <summary>Where a request goes: the web stand-in when WEB_STANDIN_URL is set.</summary>
        static string Route(string uri)
        {
            string standin = Environment.GetEnvironmentVariable("WEB_STANDIN_URL");
            if (string.IsNullOrEmpty(standin) || !uri.StartsWith("http")) return uri;
            var u = new Uri(uri);
            return standin.TrimEnd('/') + "/" + u.Host + u.PathAndQuery;
        }

        /// <summary>
        /// The whole request runs before this returns, so isDone and result are already final; in
        /// Unity, SendWebRequest returns while the request is still in progress, and yielding the
        /// operation waits for it.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                if (url.StartsWith("file://")) downloadHandler.data = File.ReadAllBytes(url.Substring(7));
                else Send();
                if (result == Result.InProgress) result = Result.Success;
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is System.Threading.Tasks.TaskCanceledException || e is UriFormatException)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            if (downloadHandler is DownloadHandlerAudioClip a) a.clip = new AudioClip(Path.GetFileName(url), 0f);
            return new UnityWebRequestAsyncOperation();
        }

        void Send()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), Route(url));
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
                request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            using HttpResponseMessage response = client.Send(request);
            long responseCode = (long)response.StatusCode;
            using var stream = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(stream);
            downloadHandler.data = stream.ToArray();
            if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode; }
        }

        public void Dispose() { }
    }
}
