// Stand-in of Unity's WWW, WWWForm and UnityWebRequest for running the game's scripts outside Unity: real HTTP through one shared HttpClient, finished on a later frame.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Form fields are URL-encoded into a body. WWW and UnityWebRequest each hand a method, URL,
    /// body and headers to an HttpJob, which sends them through the shared client on the thread
    /// pool and is marked done by a poll run before each frame, where UnityWebRequest then fills
    /// its download handler and completes its operation.
    /// </summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        /// <summary>The fields URL-encoded as "name=value&amp;..." in UTF-8.</summary>
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in _fields)
                {
                    if (sb.Length > 0)
                        sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        /// <summary>A new dictionary each time, holding the form's Content-Type, as Unity returns it.</summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.HttpJob _job;

        /// <summary>A GET without post data, else a POST; the request starts at once.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            _job = Networking.HttpJob.Start(postData == null ? "GET" : "POST", url, postData, headers, 0);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _job.done; }
        }

        public override bool keepWaiting
        {
            get { return !_job.done; }
        }

        public byte[] bytes
        {
            get { return _job.done && _job.body != null ? _job.body : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>Null when the request succeeded; the transport error, or "code reason" for an HTTP error status.</summary>
        public string error
        {
            get
            {
                if (!_job.done)
                    return null;
                if (_job.error != null)
                    return _job.error;
                return _job.code >= 400 ? _job.code + " " + _job.reason : null;
            }
        }

        public void Dispose()
        {
            _job.Abort();
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>One HTTP request on the thread pool; it counts as done from the start of the first frame after it finished.</summary>
    internal sealed class HttpJob
    {
        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<HttpJob> _running = new List<HttpJob>();
        static bool _hooked;

        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        volatile bool _finished;

        public bool done;
        public long code;
        public string reason;
        public byte[] body;
        public string error;
        public bool networkError;
        public Action onDone;

        public static HttpJob Start(string method, string url, byte[] content, IDictionary<string, string> headers, int timeoutSeconds)
        {
            var job = new HttpJob();
            lock (_running)
            {
                _running.Add(job);
                if (!_hooked)
                {
                    _hooked = true;
                    StandIn.Player.PreFrame += Poll;
                }
            }
            if (timeoutSeconds > 0)
                job._cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            HttpRequestMessage request;
            try
            {
                request = Request(method, url, content, headers);
            }
            catch (Exception e)
            {
                job.Fail(e.Message);
                return job;
            }
            Task.Run(() => job.Run(request));
            return job;
        }

        static HttpRequestMessage Request(string method, string url, byte[] content, IDictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (content != null)
                request.Content = new ByteArrayContent(content);
            if (headers == null)
                return request;
            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (request.Content != null)
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                }
                else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                {
                    request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return request;
        }

        async Task Run(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await Client.SendAsync(request, _cancel.Token))
                {
                    code = (long)response.StatusCode;
                    reason = response.ReasonPhrase;
                    body = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                }
            }
            catch (OperationCanceledException)
            {
                Fail("Request timeout");
            }
            catch (HttpRequestException e)
            {
                Fail(e.InnerException != null ? "Cannot connect to destination host" : e.Message);
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                request.Dispose();
                _finished = true;
            }
        }

        void Fail(string message)
        {
            error = message;
            networkError = true;
            _finished = true;
        }

        /// <summary>Stops the request; it then counts as failed.</summary>
        public void Abort()
        {
            if (_finished)
                return;
            _cancel.Cancel();
            Fail("Request aborted");
        }

        static void Poll()
        {
            HttpJob[] jobs;
            lock (_running)
                jobs = _running.ToArray();
            foreach (HttpJob job in jobs)
            {
                if (!job._finished)
                    continue;
                lock (_running)
                    _running.Remove(job);
                job.done = true;
                job.onDone?.Invoke();
            }
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] _data;

        public string text
        {
            get { return _data != null ? Encoding.UTF8.GetString(_data) : null; }
        }

        public bool isDone { get; internal set; }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbPUT = "PUT";

        /// <summary>
        /// Unity's Result also has DataProcessingError, which this stub lacks.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
        }

        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        HttpJob _job;
        UnityWebRequestAsyncOperation _operation;

        public string url;
        public string method;
        /// <summary>Seconds; 0 waits without limit.</summary>
        public int timeout;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public void SetRequestHeader(string name, string value)
        {
            // Headers are copied when the request is sent, so a call made after SendWebRequest
            // changes nothing here, whereas Unity throws InvalidOperationException for it.
            _headers[name] = value;
        }

        /// <summary>Starts the request on the thread pool; it is done at the start of a later frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation and sends nothing, whereas Unity throws
            // InvalidOperationException when a request is sent twice.
            if (_operation != null)
                return _operation;
            _operation = new UnityWebRequestAsyncOperation(this);
            var headers = new Dictionary<string, string>(_headers);
            byte[] body = uploadHandler != null ? uploadHandler.data ?? new byte[0] : null;
            if (body != null && !headers.ContainsKey("Content-Type"))
                headers["Content-Type"] = uploadHandler.contentType ?? "application/octet-stream";
            _job = HttpJob.Start(method, url, body, headers, timeout);
            _job.onDone = Finish;
            return _operation;
        }

        void Finish()
        {
            if (downloadHandler != null)
            {
                downloadHandler._data = _job.body;
                downloadHandler.isDone = true;
            }
            _operation.Complete();
        }

        public bool isDone
        {
            get { return _job != null && _job.done; }
        }

        public Result result
        {
            get
            {
                if (!isDone)
                    return Result.InProgress;
                if (_job.networkError)
                    return Result.ConnectionError;
                return _job.code >= 400 ? Result.ProtocolError : Result.Success;
            }
        }

        public bool isNetworkError
        {
            get { return result == Result.ConnectionError; }
        }

        public bool isHttpError
        {
            get { return result == Result.ProtocolError; }
        }

        /// <summary>Null on success; the transport error, or "HTTP/1.1 code reason" for an HTTP error status.</summary>
        public string error
        {
            get
            {
                switch (result)
                {
                    case Result.ConnectionError: return _job.error;
                    case Result.ProtocolError: return "HTTP/1.1 " + _job.code + " " + _job.reason;
                    default: return null;
                }
            }
        }

        public void Abort()
        {
            _job?.Abort();
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
    }
}
