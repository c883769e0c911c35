// Stand-in for UnityEngine.WWW: a real HTTP GET (or POST with a body) on a background thread.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : YieldInstruction, IDisposable
    {
        private volatile bool m_Done;
        private string m_Error;
        private byte[] m_Bytes = new byte[0];
        private AssetBundle m_Bundle;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            Thread t = new Thread(() => Fetch(url, postData));
            t.IsBackground = true;
            t.Start();
        }

        private void Fetch(string url, byte[] postData)
        {
            try
            {
                WebRequest req = WebRequest.Create(url);
                req.Proxy = null;
                if (null != postData)
                {
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    using (Stream s = req.GetRequestStream()) { s.Write(postData, 0, postData.Length); }
                }
                using (WebResponse resp = req.GetResponse())
                {
                    m_Bytes = ReadAll(resp);
                }
            }
            catch (WebException e)
            {
                HttpWebResponse resp = e.Response as HttpWebResponse;
                m_Error = null == resp ? e.Message : (int)resp.StatusCode + " " + resp.StatusDescription;
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_Done = true;
        }

        private static byte[] ReadAll(WebResponse resp)
        {
            MemoryStream ms = new MemoryStream();
            using (Stream s = resp.GetResponseStream()) { s.CopyTo(ms); }
            return ms.ToArray();
        }

        public bool isDone { get { return m_Done; } }
        public string error { get { return m_Error; } }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }

        /// <summary>The downloaded bytes as a bundle, or null when they are not one.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (null == m_Bundle && m_Done) { m_Bundle = AssetBundle.FromBytes(m_Bytes, "download"); }
                return m_Bundle;
            }
        }

        /// <summary>
        /// Disposing does nothing here, so the background fetch keeps running, while Unity's
        /// Dispose stops the download.
        /// </summary>
        public void Dispose() { }

        internal override bool IsDone { get { return m_Done; } }
    }
}
