// Part of the Unity engine stand-in: a form of fields sent as an application/x-www-form-urlencoded body.
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's WWWForm, the stub has no AddBinaryData, so its body is always urlencoded and
    /// never multipart.
    /// </summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public WWWForm() { }

        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data
        {
            get
            {
                StringBuilder b = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_fields)
                {
                    if (b.Length > 0) b.Append('&');
                    b.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                }
                return Encoding.UTF8.GetBytes(b.ToString());
            }
        }
    }
}
