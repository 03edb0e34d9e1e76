// Stand-in for the Unity engine: UnityWebRequest and its handlers, doing real work through .NET:
// HttpClient for http(s), file reads for file:// URLs and plain paths, on a background task. The
// coroutine scheduler sees the request finish through its operation's isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Each request runs on a pool thread. It sets the volatile done flag last, in finally, after
    /// result, error, code and handler data, so a poller that sees isDone can read them.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
        /// <summary>
        /// Progress jumps from 0 to 1 at completion, unlike Unity, which reports progress during
        /// the transfer.
        /// </summary>
        public override float progress { get { return webRequest.isDone ? 1f : 0f; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";

        private static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation _operation;
        private volatile bool _done;
        private bool _aborted;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return _done; } }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer()); }

        public void SetRequestHeader(string name, string value) { _headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(Run);
            return _operation;
        }

        public void Abort()
        {
            if (_done) return;
            _aborted = true;
            _cancel.Cancel();
        }

        private async Task Run()
        {
            byte[] data = null;
            try
            {
                if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                Uri uri;
                bool isFile = !Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile;
                if (isFile)
                {
                    string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                    if (File.Exists(path))
                    {
                        data = await File.ReadAllBytesAsync(path, _cancel.Token);
                        responseCode = 200;
                        result = Result.Success;
                    }
                    else
                    {
                        error = "Cannot connect to destination host";
                        result = Result.ConnectionError;
                    }
                }
                else
                {
                    using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), uri))
                    {
                        foreach (KeyValuePair<string, string> h in _headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        using (HttpResponseMessage resp = await _client.SendAsync(req, _cancel.Token))
                        {
                            data = await resp.Content.ReadAsByteArrayAsync(_cancel.Token);
                            responseCode = (long)resp.StatusCode;
                            if (responseCode >= 400)
                            {
                                error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                                result = Result.ProtocolError;
                            }
                            else
                            {
                                result = Result.Success;
                            }
                        }
                    }
                }
                if (data != null && downloadHandler != null) downloadHandler.Receive(data, url);
            }
            catch (OperationCanceledException)
            {
                error = _aborted ? "Request aborted" : "Request timeout";
                result = Result.ConnectionError;
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                result = Result.ConnectionError;
            }
            finally
            {
                _done = true;
            }
        }

        /// <summary>
        /// Disposing only aborts. The download handler and its data are left as they are, unlike
        /// Unity, which by default disposes the handler too.
        /// </summary>
        public void Dispose() { Abort(); }
    }

    public abstract class DownloadHandler : IDisposable
    {
        private byte[] _data;

        public byte[] data { get { return _data; } }
        public string text { get { return _data == null ? "" : Encoding.UTF8.GetString(_data); } }

        internal virtual void Receive(byte[] bytes, string url) { _data = bytes; }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Makes a clip named for the downloaded file: a WAV's real samples, else a silent clip.</summary>
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _name;
        private AudioClip _clip;
        private byte[] _bytes;

        /// <summary>
        /// audioType is ignored, and only the bytes decide whether a WAV is read. Unity decodes by
        /// the given type.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { _name = Path.GetFileNameWithoutExtension(url.Split('?')[0]); }

        internal override void Receive(byte[] bytes, string url) { _bytes = bytes; }

        public AudioClip audioClip
        {
            get
            {
                if (_clip == null && _bytes != null) _clip = Wav.Read(_name, _bytes) ?? AudioClip.Silent(_name);
                return _clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType));
        }
    }
}
