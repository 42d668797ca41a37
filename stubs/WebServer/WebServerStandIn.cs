// Plain stand-in for the game's web server: records each request and answers a path only with what the run gives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn.Web
{
    /// <summary>
    /// One request as the server received it.
    /// </summary>
    public class RecordedRequest
    {
        public string Method;
        public string Path;
        /// <summary>The query string without its leading '?', empty when none.</summary>
        public string Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body;
        /// <summary>Fields of an application/x-www-form-urlencoded or multipart/form-data body.</summary>
        public Dictionary<string, string> Form = new Dictionary<string, string>();

        public override string ToString()
        {
            return Method + " " + Path + " " + Body;
        }
    }

    public class WebServer
    {
        #region Fields

        private readonly HttpListener _listener;
        private readonly Thread _thread;
        private readonly List<RecordedRequest> _requests = new List<RecordedRequest>();
        private readonly Dictionary<string, List<Answer>> _answers = new Dictionary<string, List<Answer>>(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new object();

        #endregion

        #region Start and stop

        private WebServer(HttpListener listener, int port)
        {
            _listener = listener;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _thread = new Thread(Serve);
            _thread.IsBackground = true;
            _thread.Name = "StandIn.Web.WebServer";
            _thread.Start();
        }

        /// <summary>
        /// Starts listening on 127.0.0.1 at the port, or at a free port when it is 0.
        /// </summary>
        public static WebServer Start(int port = 0)
        {
            int attempts = 0;
            while (true)
            {
                int chosen = port != 0 ? port : FreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
                try
                {
                    listener.Start();
                    return new WebServer(listener, chosen);
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    attempts++;
                    if (port != 0 || attempts >= 5)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// "http://127.0.0.1:PORT/"
        /// </summary>
        public string BaseUrl { get; private set; }

        public void Stop()
        {
            _listener.Close();
            _thread.Join(2000);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        #endregion

        #region Requests and answers

        /// <summary>
        /// A copy of the requests received so far, oldest first.
        /// </summary>
        public List<RecordedRequest> Requests
        {
            get
            {
                lock (_lock)
                {
                    return new List<RecordedRequest>(_requests);
                }
            }
        }

        /// <summary>
        /// Answers a later request to the path (the URL's absolute path, any case) with the body and status. Answers
        /// given for a path queue: each request takes the next, and the last one stays for later requests until
        /// another is given.
        /// </summary>
        public void SetAnswer(string path, string body, int status = 200)
        {
            lock (_lock)
            {
                if (!_answers.TryGetValue(NormalizePath(path), out List<Answer> queue))
                {
                    queue = _answers[NormalizePath(path)] = new List<Answer>();
                }
                queue.RemoveAll(a => a.Taken);
                queue.Add(new Answer { Body = body ?? string.Empty, Status = status });
            }
        }

        public void ClearAnswers()
        {
            lock (_lock)
            {
                _answers.Clear();
            }
        }

        /// <summary>
        /// Forgets the recorded requests and the answers.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                _requests.Clear();
                _answers.Clear();
            }
        }

        /// <summary>One answer given for a path; Taken once a request got it.</summary>
        private class Answer
        {
            public string Body;
            public int Status;
            public bool Taken;
        }

        private static string NormalizePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "/";
            }
            return path.StartsWith("/") ? path : "/" + path;
        }

        #endregion

        #region Serving

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[WebServer] " + e.Message);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            RecordedRequest record = new RecordedRequest();
            record.Method = request.HttpMethod;
            record.Path = request.Url.AbsolutePath;
            record.Query = request.Url.Query.TrimStart('?');
            record.Body = body;
            foreach (string name in request.Headers.AllKeys)
            {
                record.Headers[name] = request.Headers[name];
            }
            ParseForm(request.ContentType, body, record.Form);

            Answer answer = null;
            lock (_lock)
            {
                _requests.Add(record);
                if (_answers.TryGetValue(Uri.UnescapeDataString(record.Path), out List<Answer> queue))
                {
                    answer = queue[0];
                    answer.Taken = true;
                    if (queue.Count > 1)
                    {
                        queue.RemoveAt(0);
                    }
                }
            }
            if (answer == null)
            {
                // nothing was given for this path: the server does not answer (the connection drops; the client sees a network error)
                context.Response.ContentLength64 = 1;
                context.Response.OutputStream.Flush();
                context.Response.Abort();
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer.Body);
            HttpListenerResponse response = context.Response;
            response.StatusCode = answer.Status;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static void ParseForm(string contentType, string body, Dictionary<string, string> form)
        {
            if (string.IsNullOrEmpty(contentType) || string.IsNullOrEmpty(body))
            {
                return;
            }

            if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string pair in body.Split('&'))
                {
                    if (pair.Length == 0)
                    {
                        continue;
                    }
                    int equals = pair.IndexOf('=');
                    string name = equals < 0 ? pair : pair.Substring(0, equals);
                    string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                    form[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
                }
            }
            else if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                string boundary = null;
                foreach (string parameter in contentType.Split(';'))
                {
                    string trimmed = parameter.Trim();
                    if (trimmed.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                    {
                        boundary = trimmed.Substring("boundary=".Length).Trim('"');
                    }
                }
                if (boundary == null)
                {
                    return;
                }

                // Each part: headers, a blank line, the value, then CRLF before the next "--boundary".
                foreach (string part in body.Split("--" + boundary))
                {
                    int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (headerEnd < 0)
                    {
                        continue;
                    }
                    string name = PartName(part.Substring(0, headerEnd));
                    if (name == null)
                    {
                        continue;
                    }
                    string value = part.Substring(headerEnd + 4);
                    if (value.EndsWith("\r\n"))
                    {
                        value = value.Substring(0, value.Length - 2);
                    }
                    form[name] = value;
                }
            }
        }

        private static string PartName(string partHeaders)
        {
            foreach (string line in partHeaders.Split("\r\n"))
            {
                if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                foreach (string parameter in line.Split(';'))
                {
                    string trimmed = parameter.Trim();
                    if (trimmed.StartsWith("name=", StringComparison.OrdinalIgnoreCase))
                    {
                        return trimmed.Substring("name=".Length).Trim('"');
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
