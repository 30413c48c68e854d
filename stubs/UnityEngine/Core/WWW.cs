// Stand-in for UnityEngine.WWW: there is no network; a request finishes at once with an error,
// unless a test serves the URL through WWW.Served.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        // url -> response text; cleared at Engine.Reset.
        internal static readonly Dictionary<string, string> Served = new Dictionary<string, string>();

        readonly string m_Url;
        readonly string m_Text;
        readonly string m_Error;

        public WWW(string url)
        {
            m_Url = url;
            string served;
            if (url != null && Served.TryGetValue(url, out served)) { m_Text = served; m_Error = null; }
            else { m_Text = ""; m_Error = "Cannot resolve destination host"; }
        }

        public string url { get { return m_Url; } }
        public string text { get { return m_Text; } }
        public string error { get { return m_Error; } }
        public bool isDone { get { return true; } }

        public static string EscapeURL(string s)
        {
            return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public void Dispose() { }
    }
}
