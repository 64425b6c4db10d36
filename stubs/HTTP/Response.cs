// Replaces UnityHTTP's HTTP.Response: the status and body of a finished HTTP.Request.
namespace HTTP
{
    public class Response
    {
        public int status;
        private readonly byte[] m_bytes;

        public Response(int status, byte[] bytes)
        {
            this.status = status;
            m_bytes = bytes ?? new byte[0];
        }

        public byte[] Bytes { get { return m_bytes; } }
    }
}
