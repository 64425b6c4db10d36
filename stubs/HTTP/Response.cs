// Replaces UnityHTTP's HTTP.Response: status line, headers and body of a finished HTTP.Request.
using System.Collections.Generic;
using System.Text;

namespace HTTP
{
    public class Response
    {
        public int status;
        public string message;
        public Dictionary<string, List<string>> headers;
        private readonly byte[] m_bytes;

        public Response(int status, string message, byte[] bytes, Dictionary<string, List<string>> headers)
        {
            this.status = status;
            this.message = message;
            m_bytes = bytes ?? new byte[0];
            this.headers = headers ?? new Dictionary<string, List<string>>();
        }

        public byte[] Bytes { get { return m_bytes; } }
        public string Text { get { return Encoding.UTF8.GetString(m_bytes); } }

        public string GetHeader(string name) { return headers.TryGetValue(name, out List<string> v) && v.Count > 0 ? v[0] : ""; }
    }
}
