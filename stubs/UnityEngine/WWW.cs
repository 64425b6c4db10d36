// Part of the Unity engine stand-in: WWW hands the request to HttpClient on a background task at once; file:// urls read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's WWW, the stub has no progress, responseHeaders or texture members.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();

        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private volatile bool m_done;
        private byte[] m_bytes = new byte[0];
        private string m_error;

        public WWW(string url) : this(url, null, null, false) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, true) { }

        public WWW(string url, byte[] postData) : this(url, postData, null, postData != null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, postData != null) { }

        private WWW(string url, byte[] postData, Dictionary<string, string> headers, bool post)
        {
            this.url = url;
            byte[] body = post ? (postData ?? new byte[0]) : null;
            Dictionary<string, string> sent = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            EngineHost.TrackIO(Task.Run(() => Fetch(body, sent)));
        }

        public string url { get; }

        public bool isDone => m_done;

        public override bool keepWaiting => !m_done;

        // Null on success; otherwise the HTTP status line ("404 Not Found") or what went wrong.
        public string error => m_done ? m_error : null;

        public byte[] bytes
        {
            get
            {
                if (!m_done) throw new InvalidOperationException("WWW is not ready downloading yet");
                return m_bytes;
            }
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public void Dispose() => m_cancel.Cancel();

        private async Task Fetch(byte[] body, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    m_bytes = await File.ReadAllBytesAsync(uri.LocalPath, m_cancel.Token);
                    return;
                }
                using HttpRequestMessage request = new HttpRequestMessage(body != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token);
                m_bytes = await response.Content.ReadAsByteArrayAsync(m_cancel.Token);
                if ((int)response.StatusCode >= 400) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                m_error = e is OperationCanceledException ? "aborted" : e.Message;
            }
            finally
            {
                m_done = true;
            }
        }
    }
}
