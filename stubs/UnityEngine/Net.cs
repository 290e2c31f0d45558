// Stand-in for the Unity 4 engine: WWW and WWWForm, on the framework's own classes. file:// URLs
// are read at once; http(s):// URLs download on a background thread (isDone turns true later).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Yielded from coroutines: the frame loop resumes the coroutine once isDone.</summary>
    public class WWW : IDisposable
    {
        volatile bool m_bDone;
        volatile string m_Error;
        volatile float m_Progress;
        byte[] m_Bytes;
        HttpWebRequest m_Request;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                ReadFile();
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                new Thread(() => Download(postData, headers)) { IsBackground = true }.Start();
            else
                Finish(null, "<url> malformed");
        }

        public string url { get; private set; }
        public bool isDone { get { return m_bDone; } }
        /// <summary>null while all is well.</summary>
        public string error { get { return m_Error; } }
        public float progress { get { return m_Progress; } }
        /// <summary>The downloaded data once done without error, else null.</summary>
        public byte[] bytes { get { return m_bDone ? m_Bytes : null; } }
        /// <summary>The data as text (UTF-8 unless a byte order mark says otherwise).</summary>
        public string text
        {
            get
            {
                // Before isDone, bytes gives null in this stub and text gives an empty string,
                // unlike Unity, which throws an exception saying the WWW is not ready downloading
                // yet.
                byte[] b = bytes;
                if (b == null) return string.Empty;
                using (StreamReader r = new StreamReader(new MemoryStream(b), Encoding.UTF8, true)) return r.ReadToEnd();
            }
        }

        void Finish(byte[] data, string err)
        {
            m_Bytes = data;
            m_Error = err;
            m_Progress = 1f;
            m_bDone = true;
        }

        void ReadFile()
        {
            string path = url.Substring("file://".Length);
            try
            {
                path = new Uri(url).LocalPath;
            }
            catch (UriFormatException)
            {
                path = Uri.UnescapeDataString(path);
            }
            try { Finish(File.ReadAllBytes(path), null); }
            catch (Exception) { Finish(null, "Couldn't open file " + path); }
        }

        void Download(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                m_Request = req;
                if (postData != null)
                {
                    req.Method = "POST";
                    foreach (KeyValuePair<string, string> h in headers)
                        if (h.Key == "Content-Type") req.ContentType = h.Value;
                        else req.Headers[h.Key] = h.Value;
                    req.ContentLength = postData.Length;
                    using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                using (Stream s = resp.GetResponseStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    long total = resp.ContentLength;
                    byte[] buf = new byte[16384];
                    int n;
                    while ((n = s.Read(buf, 0, buf.Length)) > 0)
                    {
                        ms.Write(buf, 0, n);
                        if (total > 0) m_Progress = Math.Min(0.99f, (float)ms.Length / total);
                    }
                    Finish(ms.ToArray(), null);
                }
            }
            catch (WebException e)
            {
                HttpWebResponse r = e.Response as HttpWebResponse;
                Finish(null, r != null ? (int)r.StatusCode + " " + r.StatusDescription : e.Message);
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
            }
        }

        /// <summary>Aborts a running download.</summary>
        public void Dispose()
        {
            HttpWebRequest req = m_Request;
            if (req != null && !m_bDone) req.Abort();
        }
    }

    /// <summary>Form fields for a POST: url-encoded, or multipart once binary data is added.</summary>
    public class WWWForm
    {
        readonly List<string> m_Names = new List<string>(), m_Files = new List<string>(), m_Types = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly string m_Boundary = "----" + Guid.NewGuid().ToString("N");
        bool m_bMultipart;

        public void AddField(string fieldName, string value)
        {
            Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\"");
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_bMultipart = true;
            Add(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }

        void Add(string name, byte[] value, string file, string type)
        {
            m_Names.Add(name);
            m_Values.Add(value);
            m_Files.Add(file);
            m_Types.Add(type);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_bMultipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                for (int i = 0; i < m_Names.Count; i++)
                {
                    if (!m_bMultipart)
                    {
                        string pair = (i > 0 ? "&" : "") + Uri.EscapeDataString(m_Names[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(m_Values[i]));
                        Write(ms, pair);
                        continue;
                    }
                    Write(ms, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Names[i] + "\""
                        + (m_Files[i] != null ? "; filename=\"" + m_Files[i] + "\"" : "") + "\r\nContent-Type: " + m_Types[i] + "\r\n\r\n");
                    ms.Write(m_Values[i], 0, m_Values[i].Length);
                    Write(ms, "\r\n");
                }
                if (m_bMultipart) Write(ms, "--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }
}
