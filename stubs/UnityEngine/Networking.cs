// Stands in for UnityEngine.Networking (UnityWebRequest and its handlers) and the legacy WWW / WWWForm: real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity's UnityWebRequest, this class does not implement IDisposable, so there is no
    /// Dispose to call and no using block to wrap it in.
    /// </summary>
    public class UnityWebRequest
    {
        private readonly string _url;
        private readonly string _method;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private volatile bool _isDone;
        private bool _isNetworkError;
        private bool _isHttpError;
        private string _error;

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool isNetworkError
        {
            get { return _isNetworkError; }
        }

        public bool isHttpError
        {
            get { return _isHttpError; }
        }

        public string error
        {
            get { return _error; }
        }

        /// <summary>
        /// This is internal here, while Unity's UnityWebRequest.isDone is public, so code outside
        /// the stub can only poll completion through the operation that SendWebRequest returns.
        /// </summary>
        internal bool isDone
        {
            get { return _isDone; }
        }

        /// <summary>
        /// A POST of the fields as application/x-www-form-urlencoded, with a buffer for the answer.
        /// </summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            string body = HttpTransport.EncodeForm(formFields);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
            request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        /// <summary>
        /// Unity throws when the name is null or empty or when the request was already sent. This
        /// stub checks neither and only queues the pair, which HttpTransport.Send reads once at
        /// send time, so a header added after SendWebRequest is never sent.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            HttpContent content = null;
            if (uploadHandler != null)
            {
                content = new ByteArrayContent(uploadHandler.data);
                content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
            }

            Task task = HttpTransport.Send(_method, _url, content, _headers, Complete);
            UnityEngine.StandIn.Engine.TrackExternal(task);
            return new UnityWebRequestAsyncOperation(this);
        }

        private void Complete(HttpTransport.Result result)
        {
            _isNetworkError = result.IsNetworkError;
            _isHttpError = result.IsHttpError;
            _error = result.Error;
            if (downloadHandler != null)
            {
                downloadHandler.data = result.Body;
            }
            _isDone = true;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            _request = request;
        }

        public override bool isDone
        {
            get { return _request.isDone; }
        }
    }

    public class UploadHandler
    {
        internal byte[] data;
        internal string contentType = "application/octet-stream";
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data ?? new byte[0];
        }
    }

    public class DownloadHandler
    {
        internal byte[] data;

        public string text
        {
            get { return data == null ? string.Empty : Encoding.UTF8.GetString(data); }
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>
    /// The HTTP exchange shared by UnityWebRequest and WWW: sends on HttpClient and reports the outcome
    /// with Unity's error texts.
    /// </summary>
    internal static class HttpTransport
    {
        internal class Result
        {
            public bool IsNetworkError;
            public bool IsHttpError;
            public string Error;
            public byte[] Body = new byte[0];
        }

        /// <summary>
        /// HttpClient keeps its default 100-second timeout, so a slow request ends here as a
        /// network error with "Request timeout". Unity's UnityWebRequest waits without limit unless
        /// its timeout is set.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();
        private static readonly object _queueLock = new object();
        private static Task _last = Task.CompletedTask;

        internal static Task Send(string method, string url, HttpContent content,
            List<KeyValuePair<string, string>> headers, Action<Result> onComplete)
        {
            HttpRequestMessage message;
            try
            {
                message = new HttpRequestMessage(new HttpMethod(method), url);
            }
            catch (Exception)
            {
                onComplete(new Result { IsNetworkError = true, Error = "Malformed URL" });
                return Task.CompletedTask;
            }

            message.Content = content;
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content != null)
                    {
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    }
                }
                else if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            // Requests go out one after another in the order they were made, so the server sees a repeatable order.
            Task previous;
            TaskCompletionSource finished = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_queueLock)
            {
                previous = _last;
                _last = finished.Task;
            }

            return Task.Run(async () =>
            {
                // Unity runs requests side by side. Here a request does not leave until the one
                // before it has finished, so one hanging request holds back every later one for as
                // long as the client timeout allows.
                await previous;
                Result result = new Result();
                try
                {
                    using (HttpResponseMessage response = await _client.SendAsync(message))
                    {
                        result.Body = await response.Content.ReadAsByteArrayAsync();
                        int status = (int)response.StatusCode;
                        if (status >= 400)
                        {
                            result.IsHttpError = true;
                            result.Error = "HTTP/" + response.Version.ToString(2) + " " + status + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    result.IsNetworkError = true;
                    SocketException socketError = e.InnerException as SocketException;
                    if (socketError != null && socketError.SocketErrorCode == SocketError.HostNotFound)
                    {
                        result.Error = "Cannot resolve destination host";
                    }
                    else
                    {
                        result.Error = "Cannot connect to destination host";
                    }
                }
                catch (TaskCanceledException)
                {
                    result.IsNetworkError = true;
                    result.Error = "Request timeout";
                }
                catch (InvalidOperationException)
                {
                    result.IsNetworkError = true;
                    result.Error = "Malformed URL";
                }
                catch (Exception)
                {
                    result.IsNetworkError = true;
                    result.Error = "Cannot connect to destination host";
                }
                finally
                {
                    message.Dispose();
                    finished.SetResult();
                }
                onComplete(result);
            });
        }

        internal static string EncodeForm(IEnumerable<KeyValuePair<string, string>> fields)
        {
            StringBuilder body = new StringBuilder();
            if (fields != null)
            {
                foreach (KeyValuePair<string, string> field in fields)
                {
                    if (body.Length > 0)
                    {
                        body.Append('&');
                    }
                    body.Append(Uri.EscapeDataString(field.Key ?? string.Empty));
                    body.Append('=');
                    body.Append(Uri.EscapeDataString(field.Value ?? string.Empty));
                }
            }
            return body.ToString();
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, byte[]>> _files = new List<KeyValuePair<string, byte[]>>();
        private readonly List<string> _fileNames = new List<string>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            _files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
            _fileNames.Add(fileName);
        }

        /// <summary>
        /// The body as Unity sends it: url-encoded fields, or multipart/form-data once binary data is added.
        /// </summary>
        internal HttpContent BuildContent()
        {
            if (_files.Count == 0)
            {
                ByteArrayContent content = new ByteArrayContent(Encoding.UTF8.GetBytes(HttpTransport.EncodeForm(_fields)));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                return content;
            }

            MultipartFormDataContent multipart = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in _fields)
            {
                multipart.Add(new StringContent(field.Value ?? string.Empty, Encoding.UTF8), field.Key);
            }
            for (int i = 0; i < _files.Count; i++)
            {
                ByteArrayContent file = new ByteArrayContent(_files[i].Value ?? new byte[0]);
                file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                multipart.Add(file, _files[i].Key, _fileNames[i] ?? "file.dat");
            }
            return multipart;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private volatile bool _isDone;
        private string _error;
        private byte[] _bytes = new byte[0];

        /// <summary>
        /// A GET of the url; the request starts at once.
        /// </summary>
        public WWW(string url)
        {
            Start("GET", url, null);
        }

        /// <summary>
        /// A POST of the form to the url; the request starts at once.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            Start("POST", url, form.BuildContent());
        }

        public override bool keepWaiting
        {
            get { return !_isDone; }
        }

        /// <summary>
        /// Null when the request succeeded.
        /// </summary>
        public string error
        {
            get { return _error; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.LoadImage(_bytes);
        }

        private void Start(string method, string url, System.Net.Http.HttpContent content)
        {
            Task task = HttpTransport.Send(method, url, content, new List<KeyValuePair<string, string>>(), Complete);
            UnityEngine.StandIn.Engine.TrackExternal(task);
        }

        private void Complete(HttpTransport.Result result)
        {
            _error = result.Error;
            _bytes = result.Body;
            _isDone = true;
        }
    }
}
