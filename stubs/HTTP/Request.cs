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

        public Request(string method, string uri) { this.method = method; this.uri = new Uri(uri); }

        public Request(string method, string uri, byte[] bytes) : this(method, uri) { this.bytes = bytes; }

        public Request(string uri, WWWForm form) : this("POST", uri, form) { }

        public Request(string method, string uri, WWWForm form) : this(method, uri, form.data)
        {
            foreach (KeyValuePair<string, string> h in form.headers) headers[h.Key] = h.Value;
        }

        // Runs the request off the main thread; the callback is handed to the main thread when it ends
        // (response set, or response null and exception set on failure or timeout).
        public void Send(Action<Request> callback)
        {
            RequestDispatcher.Ensure();
            response = null;
            exception = null;
            m_cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            EngineHost.TrackIO(Task.Run(async () =>
            {
                try { response = uri.IsFile ? ReadFile() : await SendHttp(m_cancel.Token); }
                catch (Exception e) { exception = e; response = null; }
                RequestDispatcher.Post(() =>
                {
                    callback?.Invoke(this);
                });
            }));
        }

        private Response ReadFile()
        {
            string path = Uri.UnescapeDataString(uri.OriginalString.Substring("file://".Length));
            while (path.StartsWith("//")) path = path.Substring(1);
            if (!File.Exists(path)) return new Response(404, new byte[0]);
            return new Response(200, File.ReadAllBytes(path));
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
            return new Response((int)rsp.StatusCode, await rsp.Content.ReadAsByteArrayAsync(token));
        }
    }
}
