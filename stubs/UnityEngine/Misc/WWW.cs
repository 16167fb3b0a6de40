// Stand-in for UnityEngine.WWW and UnityEngine.Networking (Unity engine): local files are read; no outside host is contacted.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url;
        public string error;
        public byte[] bytes = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://")) error = "no network";
            else if (!File.Exists(path)) error = "file not found: " + path;
            else bytes = File.ReadAllBytes(path);
        }

        public bool isDone
        {
            get { return true; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text = "";
    }

    public class UnityWebRequest : IDisposable
    {
        public string url;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public bool isNetworkError;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri };
        }

        // Completes at once with the error "no network".
        public AsyncOperation SendWebRequest()
        {
            error = "no network";
            isNetworkError = true;
            return new AsyncOperation();
        }

        public void Dispose()
        {
        }
    }
}
