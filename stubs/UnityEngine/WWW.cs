// Stand-in for Unity's WWW: a GET over HttpClient whose result is handed to the loop (EngineLoop.AddPending); yieldable.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        byte[] data = new byte[0];
        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get { return data; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url)
        {
            this.url = url;
            if (!EngineLoop.NetworkOn)
            {
                EngineLoop.AddPending(Task.CompletedTask, () => Finish(null, "Cannot resolve destination host"));
                return;
            }
            Task<HttpResponseMessage> get = client.GetAsync(url);
            Task<byte[]> body = get.ContinueWith(t => t.Result.Content.ReadAsByteArrayAsync().Result);
            EngineLoop.AddPending(body, () =>
            {
                if (body.IsFaulted || body.IsCanceled || !body.IsCompleted)
                {
                    Exception ex = body.Exception?.GetBaseException();
                    Finish(null, ex != null ? ex.Message : "Request timeout");
                    return;
                }
                HttpResponseMessage r = get.Result;
                Finish(body.Result, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
            });
        }

        void Finish(byte[] result, string err)
        {
            data = result ?? new byte[0];
            error = err;
            isDone = true;
        }

        /// <summary>
        /// Dispose does nothing in this stub, so a request keeps running and still finishes;
        /// disposing Unity's WWW aborts a request in flight and frees it.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
