// Stand-in for UnityEngine.WWW: there is no network; a request finishes at once with the file
// <data folder>/www/<url's host>/<url's path>, else with an error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly string m_Url;
        readonly string m_Text;
        readonly string m_Error;

        public WWW(string url)
        {
            m_Url = url;
            Uri uri;
            string file = Uri.TryCreate(url, UriKind.Absolute, out uri) ? Path.Combine(Application.persistentDataPath, "www", uri.Host, uri.AbsolutePath.TrimStart('/')) : null;
            if (file != null && File.Exists(file)) { m_Text = File.ReadAllText(file); m_Error = null; }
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
