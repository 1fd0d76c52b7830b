// Stand-in for UnityEngine.WWW: a real HTTP request (or file:// read) on a background task, done within frames.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        // As over a network, an answer takes frames: it is not there before the second frame after the request.
        readonly int doneFrame = Time.frameCount + 2;
        volatile float progressValue;
        byte[] data;
        string errorValue;

        public WWW(string url) : this(url, null)
        {
        }

        // With post data the request is a form POST, otherwise a GET.
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Task task = Task.Run(() => Fetch(url, postData));
            EngineLoop.PendingRequests.Add(task);
        }

        public string url { get; private set; }
        public bool isDone { get { return done && Time.frameCount >= doneFrame; } }
        public float progress { get { return progressValue; } }
        // Null on success; the transport failure or "<status> <reason>" otherwise.
        public string error { get { return isDone ? errorValue : null; } }
        public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }

        public string text
        {
            get
            {
                string s = System.Text.Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // The image is not decoded: a blank texture named after the URL.
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(0, 0);
                t.name = url;
                return t;
            }
        }

        async Task Fetch(string url, byte[] postData)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    data = File.ReadAllBytes(LocalPath(url));
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    long total = response.Content.Headers.ContentLength ?? 0;
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    using (MemoryStream received = new MemoryStream())
                    {
                        byte[] buffer = new byte[16384];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                        {
                            received.Write(buffer, 0, n);
                            if (total > 0) progressValue = Math.Min(1f, (float)received.Length / total);
                        }
                        data = received.ToArray();
                    }
                    if (!response.IsSuccessStatusCode) errorValue = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorValue = e is OperationCanceledException ? "Request aborted" : e.Message;
            }
            finally
            {
                progressValue = 1f;
                done = true;
            }
        }

        // "file:///C:/x", "file:///tmp/x" and "file:////tmp/x" name local paths, taken as written.
        static string LocalPath(string url)
        {
            string path = url.Substring("file://".Length);
            while (path.StartsWith("//")) path = path.Substring(1);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            return path;
        }

        public void Dispose()
        {
            if (!done) cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            // Unity escapes as a form field: spaces become '+'.
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }
}
