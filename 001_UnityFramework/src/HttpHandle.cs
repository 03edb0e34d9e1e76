/*
 * Represents one HTTP job: reading a response as a string, posting form data, or downloading a
 * file with optional resume. The work runs synchronously on whichever thread calls it. Results and
 * progress are stored in public fields (Result, TotalLength, ReadLength, State). Completion goes
 * through Finish: when OnFinish is set, it is invoked once and cleared; otherwise the handle
 * closes itself and fires OnReceive. File downloads continue asynchronously through BeginRead
 * callbacks that write into a LoadFileRequestState. A lock object serializes LoadFile, Abort and
 * the read callback, and Close releases the response, streams and request and may be called
 * repeatedly.
 */
namespace UnityFramework
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Cache;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// 网络任务Handle
    /// </summary>
    public class HttpHandle
    {
        /// <summary>
        /// Shared by LoadFile, Abort and ReadCallBack so the async read chain and an abort from
        /// another thread do not interleave; C# locks are reentrant, so calling Abort inside those
        /// methods does not deadlock.
        /// </summary>
        private object locked = new object();

        /// <summary>
        /// 任务状态
        /// </summary>
        public EHTTPHANDLESTATE State;
        /// <summary>
        /// 连接URL
        /// </summary>
        private string _url;
        /// <summary>
        /// 文件路劲
        /// </summary>
        public string Path;
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName;
        /// <summary>
        /// 任务类型
        /// </summary>
        public EHTTPACTIONHANDLETYPE HandleType;
        /// <summary>
        /// 完成回调
        /// </summary>
        public Callback<HttpHandle> OnReceive = null;
        /// <summary>
        /// OnFinish and OnReceive each fire at most once, because Finish and Received clear the
        /// field before invoking it; OnAbort is never cleared and runs on every Abort.
        /// </summary>
        public Callback<HttpHandle> OnFinish = null;
        public Callback<HttpHandle> OnAbort = null;
        /// <summary>
        /// 下载加载状态
        /// </summary>
        private LoadFileRequestState _myRequestState;

        /// <summary>
        /// 断点续传
        /// </summary>
        public bool isContinue = false;

        /// <summary>
        /// Http连接请求
        /// </summary>
        private HttpWebRequest _webRequest;

        /// <summary>
        /// 请求消息头
        /// </summary>
        private Dictionary<string, string> _headerMessage = null;

        /// <summary>
        /// post 请求参数
        /// </summary>
        private Dictionary<string, string> _postValue = null;
        /// <summary>
        /// 读取的结果
        /// </summary>
        public string Result;
        /// <summary>
        /// 回调参数
        /// </summary>
        public object CustomParameter;
        /// <summary>
        /// 总长度
        /// </summary>
        public long TotalLength = 0;
        /// <summary>
        /// 已读取长度
        /// </summary>
        public long ReadLength = 0;
        /// <summary>
        /// 超时时间
        /// </summary>
        public float HandleTime;

        /// <summary>
        /// HTTP连接
        /// </summary>
        public HttpHandle(string url, Callback<HttpHandle> onReceive, EHTTPACTIONHANDLETYPE handleType = EHTTPACTIONHANDLETYPE.GetStringValue)
        {
            // Both dictionaries start empty rather than null, so CreateWebRequest always replaces
            // the request headers with a collection built from _headerMessage, even when it is
            // empty.
            _headerMessage = new Dictionary<string, string>();
            _postValue = new Dictionary<string, string>();
            State = EHTTPHANDLESTATE.wait;
            _url = url;
            // Adding with += onto null means a null onReceive leaves OnReceive null, and Received
            // then does nothing.
            OnReceive += onReceive;
            HandleType = handleType;
        }

        /// <summary>
        /// 添加消息Header
        /// </summary>
        /// <param name="msg"></param>
        public void SetHeader(Dictionary<string, string> msg)
        {
            // Merges into the existing headers: keys already present are overwritten, new keys are
            // added, and a null argument changes nothing.
            if (_headerMessage == null)
            {
                _headerMessage = new Dictionary<string, string>();
            }

            if (msg != null)
            {
                List<string> keys = new List<string>(msg.Keys);
                for (int i = 0; i < keys.Count; i++)
                {
                    if (_headerMessage.ContainsKey(keys[i]))
                    {
                        _headerMessage[keys[i]] = msg[keys[i]];
                    }
                    else 
                    {
                        _headerMessage.Add(keys[i], msg[keys[i]]);
                    }
                }
            }
        }

        /// <summary>
        /// 设置post数据
        /// </summary>
        /// <param name="value"></param>
        public void SetPostValue(Dictionary<string, string> value)
        {
            // Uses the same merge rules as SetHeader, for the form fields that Post encodes into
            // the body.
            if (_postValue == null)
            {
                _postValue = new Dictionary<string, string>();
            }

            if (value != null)
            {
                List<string> keys = new List<string>(value.Keys);
                for (int i = 0; i < keys.Count; i++)
                {
                    if (_postValue.ContainsKey(keys[i]))
                    {
                        _postValue[keys[i]] = value[keys[i]];
                    }
                    else
                    {
                        _postValue.Add(keys[i], value[keys[i]]);
                    }
                }
            }
        }

        /// <summary>
        /// 读取返回值
        /// </summary>
        /// <returns></returns>
        public string LoadStringValue()
        {
            // Performs a blocking GET on the caller's thread; on any failure the error is logged,
            // State becomes fail and the returned string stays empty.
            string result = "";

            try
            {
                _webRequest = CreateWebRequest(_url);
                WebResponse response = _webRequest.GetResponse();
                Stream stream = response.GetResponseStream();

                // State moves to loading once the response headers arrive, and to success after
                // the body has been read.
                State = EHTTPHANDLESTATE.loading;

                using (StreamReader reader = new StreamReader(stream))
                {
                    // A read failure is logged but not rethrown, so Result is set to an empty
                    // string and State still ends as success.
                    try
                    {
                        result = reader.ReadToEnd();
                        reader.Close();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("StreamReader.ReadToEnd Fail = " + e);
                        reader.Close();
                    }
                }

                Result = result;

                response.Close();
                stream.Close();

                State = EHTTPHANDLESTATE.success;
            }
            catch (Exception ex)
            {
                Debug.LogError("LoadStringValue Fail URL = " + _url);
                Debug.LogError("HttpHandle error = " + ex);
                State = EHTTPHANDLESTATE.fail;
            }
            // Finish runs on both the success and failure paths, so OnFinish, or OnReceive when
            // OnFinish is absent, fires after this method.
            Finish();
            return result ;
        }

        /// <summary>
        /// Post功能
        /// </summary>
        /// <returns></returns>
        public string Post()
        {
            // The body is made of key=value pairs joined with '&' in dictionary order, written as
            // given without URL encoding: {a:1, b:2} becomes the UTF-8 bytes of "a=1&b=2".
            string result = "";
            try
            {
                _webRequest = CreateWebRequest(_url);
                _webRequest.Method = "POST";
                _webRequest.ContentType = "application/x-www-form-urlencoded";

                State = EHTTPHANDLESTATE.loading;

                if (_postValue != null)
                {
                    StringBuilder postDataBuilder = new StringBuilder();
                    List<string> keys = new List<string>(_postValue.Keys);

                    for (int i = 0; i < keys.Count; i++)
                    {
                        if (i > 0) postDataBuilder.Append("&");
                        postDataBuilder.AppendFormat("{0}={1}", keys[i], _postValue[keys[i]]);
                    }

                    byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(postDataBuilder.ToString());

                    // ContentLength is the UTF-8 byte count, not the character count, so a
                    // multi-byte character counts as each of its bytes.
                    _webRequest.ContentLength = byteArray.Length;

                    using (Stream dataStream = _webRequest.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                        dataStream.Close();
                    }
                }

                WebResponse response = _webRequest.GetResponse();
                Stream stream = response.GetResponseStream();

                State = EHTTPHANDLESTATE.loading;

                using (StreamReader reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                    reader.Close();
                }

                Result = result;

                response.Close();
                stream.Close();

                State = EHTTPHANDLESTATE.success;
            }
            catch (Exception ex)
            {
                Debug.LogError("Post Fail URL = " + _url);
                Debug.LogError("HttpHandle error = " + ex);
                State = EHTTPHANDLESTATE.fail;
                // Unlike LoadStringValue, the failure path closes the request before Finish; when
                // OnFinish is null, Finish calls Close again, which finds the fields already null.
                Close();
            }
            Finish();
            return result;
        }


        /// <summary>
        /// HTTP连接
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private HttpWebRequest CreateWebRequest(string url)
        {
            // The request is built from the _url field; the url argument only decides whether the
            // https branch runs.
            HttpWebRequest httpWebRequest = null;
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // ServerCertificateValidationCallback is process-wide on ServicePointManager, so
                // setting it here affects every later HTTPS request in the app, which then accepts
                // only certificates that have no policy errors.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                // The as cast yields null when the URL does not produce an HttpWebRequest, and the
                // settings block below is then skipped.
                httpWebRequest = WebRequest.Create(_url) as HttpWebRequest;
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
            }
            else
            {
                httpWebRequest = WebRequest.Create(_url) as HttpWebRequest;
            }

            if (httpWebRequest != null)
            {
                httpWebRequest.KeepAlive = false;
                // Both timeouts are in milliseconds: 10000 gives 10 seconds for getting a response
                // and for each stream read or write.
                httpWebRequest.ReadWriteTimeout = 10000;
                httpWebRequest.Timeout = 10000;

                httpWebRequest.ServicePoint.ConnectionLimit = 30;

                // NoCacheNoStore sends each request to the server and keeps the response out of
                // any cache.
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                httpWebRequest.CachePolicy = noCachePolicy;

                if (_headerMessage != null)
                {
                    // Assigning a new collection to Headers replaces the request's whole header
                    // set with the entries from _headerMessage.
                    WebHeaderCollection header = new WebHeaderCollection();
                    List<string> keys = new List<string>(_headerMessage.Keys);
                    for (int i = 0; i < keys.Count; i++)
                    {
                        header.Add(keys[i], _headerMessage[keys[i]]);
                    }

                    httpWebRequest.Headers = header;
                }
            }

            return httpWebRequest;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        public void LoadFile()
        {
            // Chooses one of three paths for the target file: download it fresh, resume from the
            // local size, or treat it as already complete.
            lock (locked)
            {
                try
                {
                    long continuePos = 0;
                    _webRequest = CreateWebRequest(_url);

                    string filePath = Path + "/" + FileName;
                    //判断目录是否存在
                    bool IsFileDownload = false;
                     // When the file is absent, only its directory is created here;
                     // LoadFileRequestState creates the file later.
                     if(!File.Exists(filePath))
                    {
                        FileTool.CreateDirectory(filePath.Substring(0, filePath.LastIndexOf("/")));
                    }
                    else
                    {
                        // An existing file's length becomes the resume offset.
                        FileStream fs = File.OpenRead(filePath);
                        continuePos = fs.Length;
                        fs.Close();

                        //判断本地缓存的文件大小是否和服务器上面的文件同等大小
                         HttpWebResponse response1 = (HttpWebResponse)_webRequest.GetResponse();
                         long total = response1.ContentLength;
                         response1.Close();
                         response1 = null;
                        // A first full GET is used only to read ContentLength. Worked case with a
                        // 500-byte local file: if the server reports 500, the file is treated as
                        // done; if it reports 800 and isContinue is set, the download resumes from
                        // byte 500; otherwise the file is deleted and downloaded from 0.
                        if (total > 0 && total == continuePos)
                        {
                            IsFileDownload = true;
                        }
                        else
                        {
                            //关闭刚刚下载到一半的数据流
                            _webRequest.Abort();
                            // A fresh request is needed because the first one has already returned
                            // its response.
                            _webRequest = CreateWebRequest(_url);
                            if (isContinue && total > 0 && total > continuePos)
                            {
                                // AddRange(continuePos) asks for the bytes from that offset to the
                                // end, so the next ContentLength covers only the remaining part.
                                _webRequest.AddRange(continuePos);
                            }
                            else
                            {
                                // This branch runs when resume is off, the server size is unknown
                                // (not above 0), or the local file is larger; the partial file is
                                // discarded.
                                FileTool.DeleteFile(filePath);
                                continuePos = 0;
                            }
                        }
                    }
                    // For a complete file no stream is opened, and Finish runs synchronously with
                    // both lengths equal to the file size.
                    if (IsFileDownload)
                    {
                        TotalLength = continuePos;
                        ReadLength = continuePos;
                        State = EHTTPHANDLESTATE.success;
                        Finish();
                    }
                    else
                    {
                        HttpWebResponse response = (HttpWebResponse)_webRequest.GetResponse();

                        State = EHTTPHANDLESTATE.loading;

                        // TotalLength adds the offset back: 300 remaining bytes after a 500-byte
                        // prefix gives 800, with ReadLength starting at 500.
                        TotalLength = response.ContentLength + continuePos;
                        ReadLength = continuePos;

                        _myRequestState = new LoadFileRequestState(Path, FileName, continuePos);
                        _myRequestState.response = response;
                        Stream stream = response.GetResponseStream();
                        _myRequestState.m_streamResponse = stream;

                        // The first read is asynchronous, so LoadFile returns at once and releases
                        // the lock; ReadCallBack continues the download on a pool thread until
                        // Finish or Abort.
                        stream.BeginRead(_myRequestState.m_bufferRead, 0, LoadFileRequestState.buffetSize, new AsyncCallback(ReadCallBack), _myRequestState);
                    }
                }
                catch (WebException ex)
                {
                    Debug.Log(ex.ToString());
                    GC.Collect();
                    // Abort marks the handle as failed, runs OnAbort, closes everything and then
                    // calls Finish.
                    Abort();
                    return;
                }
            }
        }

        /// <summary>
        /// 回调完成
        /// </summary>
        public void Received()
        {
            // OnReceive is cleared before it is invoked, so a callback that leads to Received
            // again does not run twice.
            if (OnReceive != null)
            {
                Callback<HttpHandle> receive = OnReceive;
                OnReceive = null;
                receive(this);
            }
        }

        /// <summary>
        /// 完成
        /// </summary>
        private void Finish()
        {
            // When OnFinish is set, as NetworkManager does, closing and OnReceive are left to that
            // handler; without it, the handle closes itself and fires OnReceive on the current
            // thread.
            if (OnFinish != null)
            {
                Callback<HttpHandle> receive = OnFinish;
                OnFinish = null;
                receive(this);
            }
            else
            {
                Close();
                Received();
            }
        }

        /// <summary>
        /// 断开 关闭流
        /// </summary>
        public void Close()
        {
            // Releases the download pieces in the order response stream, file, response, then
            // drops the state; every field is nulled, so a second call finds nothing to close.
            if (_myRequestState != null)
            {
                if (_myRequestState.m_streamResponse != null)
                {
                    _myRequestState.m_streamResponse.Close();
                    _myRequestState.m_streamResponse.Dispose();
                    _myRequestState.m_streamResponse = null;
                }
                if (_myRequestState.fileStream != null)
                {
                    _myRequestState.fileStream.Close();
                    _myRequestState.fileStream.Dispose();
                    _myRequestState.fileStream = null;
                }
                if (_myRequestState.response != null)
                {
                    _myRequestState.response.Close();
                    _myRequestState.response = null;
                }
                _myRequestState = null;
            }
            if (_webRequest != null)
            {
                // If a response was received, it is fetched again and closed, and any error from
                // that is only logged.
                if (_webRequest.HaveResponse)
                {
                    try
                    {
                        _webRequest.GetResponse().Close();
                    }
                    catch (Exception e)
                    {
                        Debug.Log("_webRequest.GetResponse().Close Error " + e.Message);
                    }
                }
                // Abort cancels any pending operation, and the request is then dropped so Close
                // can be repeated.
                _webRequest.Abort();
                _webRequest = null;
            }
        }

        /// <summary>
        /// 断开 关闭流
        /// </summary>
        public void Abort()
        {
            lock (locked)
            {
            // Order: State becomes fail, OnAbort is notified, resources are released, and Finish
            // then lets the owner's finish handler or OnReceive see the failed handle.
            State = EHTTPHANDLESTATE.fail;
            if (OnAbort != null)
            {
                OnAbort(this);
            }
            Close();
            Finish();
            }
        }

         /// <summary>
        /// 读取回调
        /// </summary>
        /// <param name="IAresult"></param>
        private void ReadCallBack(IAsyncResult IAresult)
        {
            lock (locked)
            {
                try
                {
                    // Each completion writes its chunk, flushes, and starts the next BeginRead
                    // with a fresh 16 KiB buffer; a read of 0 bytes marks the end of the stream.
                    LoadFileRequestState state = (LoadFileRequestState)IAresult.AsyncState;
                    Stream responseStream = state.m_streamResponse;

                    int bytesRead = responseStream.EndRead(IAresult);
                    ReadLength += bytesRead;
                    if (bytesRead > 0)
                    {
                        state.fileStream.Write(state.m_bufferRead, 0, bytesRead);
                        state.fileStream.Flush();
                        state.m_bufferRead = new byte[LoadFileRequestState.buffetSize];
                        responseStream.BeginRead(state.m_bufferRead, 0, LoadFileRequestState.buffetSize, new AsyncCallback(ReadCallBack), state);
                    }
                    else
                    {
                        // Only the file stream is closed here; the response and its stream are
                        // closed by Close, through Finish or the finish handler.
                        state.fileStream.Close();
                        State = EHTTPHANDLESTATE.success;
                        Finish();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed disk write, ends the download through
                    // Abort, which calls Finish with State set to fail; the partial file stays on
                    // disk for a later resume.
                    Abort();
                    Debug.Log(ex.ToString());
                }
            }
            
        }

        public void Log()
        {
            Debug.Log("/****************HttpHandle begin ****************/");
            Debug.Log("URl = " + _url);

            List<string> keys = new List<string>(_headerMessage.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                Debug.Log("heard  " + keys[i] + "  " +  _headerMessage[keys[i]]);
            }
            Debug.Log("PATH = " + Path);
            Debug.Log("FILENAME = " + FileName);
            Debug.Log("STATE = " + State.ToString());
            // The percentage is ReadLength/TotalLength×100 with two decimals, so 500 of 800 prints
            // 62.50%; with TotalLength 0 the float division prints NaN or Infinity.
            Debug.Log("READ/TOTAL = " + ((float)ReadLength / (float)TotalLength*100f).ToString("f2") + "% " + ReadLength.ToString() + "/" + TotalLength.ToString());
            Debug.Log("HandleType = " + HandleType.ToString());
            Debug.Log("/****************HttpHandle end ****************/");
        }

        /// <summary>
        /// 验证SSL证书
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Accepts a server certificate only when the platform reported no SSL policy errors.
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// 添加版本后缀
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string AddVersionSuffix(string url)
        {
            // Appends "&v=" and ConfigManager's Version, so the URL is expected to already carry a
            // query: one ending in "?a=1" ends in "?a=1&v=" followed by the version.
            return new StringBuilder(url).Append("&v=").Append(ConfigManager.Instance.Version).ToString();
        }

        /// <summary>
        /// 拼接 URL
        /// </summary>
        /// <param name="head"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string SpliceUrl(string head, IDictionary<string,string> values)
        {
            // One trailing '&' on head is dropped and every pair is prefixed with '&', so "x?a=1&"
            // with {b:2} gives "x?a=1&b=2"; a null head returns null.
            if (head != null)
            {
                if (head.EndsWith("&"))
                {
                    head = head.Substring(0, head.Length - 1);
                }
                StringBuilder sb = new StringBuilder(head);

                List<string> keys = new List<string>(values.Keys);
                for (int i = 0; i < keys.Count; i++ )
                {
                    sb.Append("&");
                    sb.Append(keys[i]);
                    sb.Append("=");
                    sb.Append(values[keys[i]]);
                }

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
    }
}
