// Replaces UnityHTTP's HTTP.Request: a real request over HttpClient (file:// read from disk); Send's callback runs on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    public class Request
    {
        private static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private CancellationTokenSource m_cancel;

        public string method = "GET";
        public Uri uri;
        public byte[] bytes;
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public float timeout;                      // seconds; 0 or less waits for ever
        public Response response;
        public Exception exception;
        public RequestState state = RequestState.Waiting;
        public bool isDone;

        public Request(string method, string uri) { this.method = method; this.uri = new Uri(uri); }

        public Request(string method, string uri, byte[] bytes) : this(method, uri) { this.bytes = bytes; }

        public Request(string uri, WWWForm form) : this("POST", uri, form) { }

        public Request(string method, string uri, WWWForm form) : this(method, uri, form.data)
        {
            foreach (KeyValuePair<string, string> h in form.headers) headers[h.Key] = h.Value;
        }

        public void AddHeader(string name, string value) { headers[name] = value; }
        public void SetHeader(string name, string value) { headers[name] = value; }
        public string GetHeader(string name) { return headers.TryGetValue(name, out string v) ? v : ""; }

        public void Abort() { m_cancel?.Cancel(); }

        public void Send() { Send(null); }

        // Runs the request off the main thread; the callback is handed to the main thread when it ends
        // (response set, or response null and exception set on failure, timeout or abort).
        public void Send(Action<Request> callback)
        {
            RequestDispatcher.Ensure();
            state = RequestState.Reading;
            isDone = false;
            response = null;
            exception = null;
            m_cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            EngineHost.TrackIO(Task.Run(async () =>
            {
                try { response = uri.IsFile ? ReadFile() : await SendHttp(m_cancel.Token); }
                catch (Exception e) { exception = e; response = null; }
                RequestDispatcher.Post(() =>
                {
                    state = RequestState.Done;
                    isDone = true;
                    callback?.Invoke(this);
                });
            }));
        }

        private Response ReadFile()
        {
            string path = Uri.UnescapeDataString(uri.OriginalString.Substring("file://".Length));
            while (path.StartsWith("//")) path = path.Substring(1);
            if (!File.Exists(path)) return new Response(404, "Not Found", new byte[0], null);
            return new Response(200, "OK", File.ReadAllBytes(path), null);
        }

        private async Task<Response> SendHttp(CancellationToken token)
        {
            using HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri);
            if (bytes != null) msg.Content = new ByteArrayContent(bytes);
            foreach (KeyValuePair<string, string> h in headers)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                {
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            using HttpResponseMessage rsp = await s_client.SendAsync(msg, token);
            byte[] body = await rsp.Content.ReadAsByteArrayAsync(token);
            Dictionary<string, List<string>> rh = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var h in rsp.Headers) rh[h.Key] = new List<string>(h.Value);
            foreach (var h in rsp.Content.Headers) rh[h.Key] = new List<string>(h.Value);
            return new Response((int)rsp.StatusCode, rsp.ReasonPhrase ?? "", body, rh);
        }
    }
}
