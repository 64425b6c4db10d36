// The game server stand-in: an HTTP listener on 127.0.0.1 that answers the game's server calls from its own
// in-memory state (ServerState), computed from what the clients send. Requests are form POSTs (identifier,
// the CmdUp pairs, checksum, optional data JSON); replies are the JSON {"code","msg","data"} that the client
// maps to CmdDown<T>. Unknown paths get HTTP 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static partial class GameServer
{
    /// <summary>
    /// Listens on localhost and answers each request on a pool thread, never from the real game
    /// server: a background loop accepts requests. Paths under /resources/ get a generated 1x1 PNG.
    /// The two v1 score paths parse the body as JSON. Every other path is looked up in the handler
    /// table, after the query and the form body are merged into a Form, where a body field
    /// overwrites a query field of the same name. Any exception becomes a 500 carrying its message.
    /// Stop closes the listener, which ends the loop's blocked GetContext, and waits up to two
    /// seconds for the thread.
    /// </summary>
    private static HttpListener s_listener;
    private static Thread s_thread;
    private static ServerState s_state;

    /// <summary>The state of the running server (a new one at each Start).</summary>
    public static ServerState State { get { return s_state; } }

    public static int Port { get; private set; }

    /// <summary>Listens on http://127.0.0.1:{port}/ and serves each request on a pool thread.</summary>
    public static void Start(int port)
    {
        if (s_listener != null) throw new InvalidOperationException("GameServer already started");
        s_state = new ServerState();
        s_state.LoadSeed(Path.Combine(AppContext.BaseDirectory, "Seed"));
        Port = port;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        s_listener = listener;
        s_thread = new Thread(() => Accept(listener)) { IsBackground = true, Name = "GameServer" };
        s_thread.Start();
        StartPk();
    }

    public static void Stop()
    {
        HttpListener listener = s_listener;
        s_listener = null;
        if (listener == null) return;
        StopPk();
        listener.Close();
        s_thread.Join(2000);
        s_thread = null;
    }

    private static void Accept(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
        }
    }

    private static void Serve(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath;
        try
        {
            string body;
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

            if (path.StartsWith("/resources/"))
            {
                Write(ctx, 200, "image/png", BlankPng);
                return;
            }
            if (path == "/v1/getScore" || path == "/v1/setScore")
            {
                JObject reply = path == "/v1/getScore" ? GetScore(JObject.Parse(body)) : SetScore(JObject.Parse(body));
                WriteJson(ctx, reply);
                return;
            }

            Func<Form, JObject> handler;
            if (!s_handlers.TryGetValue(path, out handler))
            {
                Console.WriteLine("[GameServer] 404 " + path);
                Write(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
                return;
            }
            Form form = new Form(ctx.Request.Url.Query.TrimStart('?'));
            form.Parse(body);
            WriteJson(ctx, handler(form));
        }
        catch (Exception e)
        {
            Console.WriteLine("[GameServer] 500 " + path + ": " + e.Message);
            try { Write(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
        }
    }

    private static void WriteJson(HttpListenerContext ctx, JObject reply)
    {
        Write(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
    }

    private static void Write(HttpListenerContext ctx, int status, string contentType, byte[] bytes)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = contentType;
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    /// <summary>A CmdDown reply: code 0 is success.</summary>
    private static JObject Reply(int code, string msg, JToken data)
    {
        return new JObject { { "code", code }, { "msg", msg }, { "data", data ?? JValue.CreateNull() } };
    }

    private static JObject Ok(JToken data) { return Reply(0, "", data); }

    /// <summary>
    /// The fields of a request: the url-encoded form (and query), and the properties of its "data" field
    /// when that holds a JSON object. The checksum is read as sent, not verified.
    /// </summary>
    public class Form
    {
        public readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public JObject data;

        public Form(string query) { Parse(query); }

        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                fields[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            string json;
            if (fields.TryGetValue("data", out json) && json.TrimStart().StartsWith("{"))
                data = JObject.Parse(json);
        }

        /// <summary>A form field, else a property of the data JSON, else null.</summary>
        public string this[string key]
        {
            get
            {
                string value;
                if (fields.TryGetValue(key, out value)) return value;
                JToken token = data != null ? data[key] : null;
                if (token == null || token.Type == JTokenType.Null) return null;
                return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            }
        }

        public int Int(string key, int fallback)
        {
            int value;
            return int.TryParse(this[key], out value) ? value : fallback;
        }
    }

    private static readonly byte[] BlankPng = MakeBlankPng();

    /// <summary>A 1x1 transparent RGBA PNG.</summary>
    private static byte[] MakeBlankPng()
    {
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
        WriteChunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 });
        MemoryStream idat = new MemoryStream();
        using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionLevel.Optimal, true))
            z.Write(new byte[] { 0, 0, 0, 0, 0 }, 0, 5);   // filter byte, then one pixel
        WriteChunk(png, "IDAT", idat.ToArray());
        WriteChunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    private static void WriteChunk(Stream s, string type, byte[] data)
    {
        byte[] typeBytes = Encoding.ASCII.GetBytes(type);
        WriteBE(s, (uint)data.Length);
        s.Write(typeBytes, 0, 4);
        s.Write(data, 0, data.Length);
        uint crc = 0xFFFFFFFF;
        foreach (byte[] part in new[] { typeBytes, data })
            foreach (byte b in part)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
        WriteBE(s, crc ^ 0xFFFFFFFF);
    }

    private static void WriteBE(Stream s, uint v)
    {
        s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
    }
}
