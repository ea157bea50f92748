// Stand-in for UnityEngine.WWW and WWWForm: real HTTP (or file://) requests made on a background thread;
// a coroutine that yields the WWW resumes once it is done. A form is POSTed form-urlencoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW
    {
        readonly string m_Url;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        volatile bool m_Done;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            Thread thread = new Thread(() => Fetch(postData, headers));
            thread.IsBackground = true;
            thread.Start();
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                WebRequest request = WebRequest.Create(m_Url);
                if (postData != null)
                {
                    request.Method = "POST";
                    request.ContentType = headers["Content-Type"];
                    request.ContentLength = postData.Length;
                    using (Stream s = request.GetRequestStream())
                    {
                        s.Write(postData, 0, postData.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                {
                    m_Bytes = ReadAll(response);
                }
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                if (response != null)
                {
                    m_Error = (int)response.StatusCode + " " + response.StatusDescription;
                    m_Bytes = ReadAll(response);
                    response.Close();
                }
                else
                {
                    m_Error = e.Message;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_Done = true;
        }

        static byte[] ReadAll(WebResponse response)
        {
            using (Stream s = response.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        public float progress
        {
            // Progress reads 0 until the reply is complete and then 1, while Unity's progress also
            // takes fractional values during the download.
            get { return m_Done ? 1f : 0f; }
        }

        // null when the request succeeded.
        public string error
        {
            get { return m_Done ? m_Error : null; }
        }

        public byte[] bytes
        {
            get { return m_Done ? m_Bytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // Frees the reply (a request still running ends on its own thread).
        public void Dispose()
        {
            m_Bytes = new byte[0];
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (m_Done && m_Bytes.Length > 0)
            {
                tex.LoadImage(m_Bytes);
            }
        }

        // URL-encodes: letters, digits and -_.~ stay, space becomes '+', everything else %XX of its UTF-8 bytes.
        public static string EscapeURL(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                {
                    sb.Append(c);
                }
                else if (c == ' ')
                {
                    sb.Append('+');
                }
                else
                {
                    sb.Append('%').Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '+')
                {
                    bytes.Add((byte)' ');
                }
                else if (s[i] == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.AddRange(Encoding.UTF8.GetBytes(s[i].ToString()));
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }

    public class WWWForm
    {
        readonly StringBuilder m_Data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_Data.Length > 0)
            {
                m_Data.Append('&');
            }
            m_Data.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data
        {
            get { return Encoding.ASCII.GetBytes(m_Data.ToString()); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
