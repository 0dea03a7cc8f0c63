// Stand-in for BestHTTP's HTTPRequest: runs the request on a shared HttpClient and calls Callback on the game loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Authentication;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPRequest : IDisposable
    {
        /// <summary>
        /// With cookie handling off, cookies a server sets are neither stored nor sent on later
        /// requests in this stub, whereas BestHTTP keeps and resends them by default.
        /// </summary>
        static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            ConnectTimeout = TimeSpan.FromSeconds(20),
            UseCookies = false,
            AllowAutoRedirect = true
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string file)> files = new List<(string, byte[], string)>();
        CancellationTokenSource abort;
        HTTPResponse result;
        HTTPRequestStates finalState;

        public Uri Uri { get; private set; }
        public Uri CurrentUri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public Credentials Credentials { get; set; }
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            Uri = CurrentUri = uri;
            MethodType = method;
            Callback = callback;
        }

        public void SetHeader(string name, string value) { headers[name] = value; }

        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }

        public void AddBinaryData(string fieldName, byte[] content, string fileName) { files.Add((fieldName, content, fileName)); }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            abort = new CancellationTokenSource();
            Task t;
            if (EngineLoop.NetworkOn) t = Run(BuildMessage(), abort.Token);
            else
            {
                // The device is offline (host setting): the request cannot connect.
                Exception = new HttpRequestException("Network is unreachable");
                finalState = HTTPRequestStates.Error;
                t = Task.CompletedTask;
            }
            EngineLoop.AddPending(t, () => Finish(t));
            return this;
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Processing && State != HTTPRequestStates.Queued) return;
            finalState = HTTPRequestStates.Aborted;
            abort?.Cancel();
        }

        public void Dispose()
        {
            abort?.Dispose();
            abort = null;
        }

        static HttpMethod Method(HTTPMethods m)
        {
            switch (m)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                default: return HttpMethod.Get;
            }
        }

        HttpRequestMessage BuildMessage()
        {
            var msg = new HttpRequestMessage(Method(MethodType), Uri);
            headers.TryGetValue("Content-Type", out string contentType);
            if (files.Count > 0)
            {
                // A form with files is multipart/form-data; its own Content-Type (with boundary) wins.
                var form = new MultipartFormDataContent();
                foreach (var f in fields) form.Add(new StringContent(f.Value ?? "", Encoding.UTF8), "\"" + f.Key + "\"");
                foreach (var f in files)
                {
                    var part = new ByteArrayContent(f.data);
                    part.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    form.Add(part, "\"" + f.field + "\"", "\"" + f.file + "\"");
                }
                msg.Content = form;
            }
            else if (fields.Count > 0)
                msg.Content = new FormUrlEncodedContent(fields);
            else if (RawData != null)
            {
                msg.Content = new ByteArrayContent(RawData);
                if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            foreach (var h in headers)
                if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
            // Only Basic credentials take effect here, sent up front as an Authorization header;
            // Digest or Unknown credentials are ignored in this stub, whereas BestHTTP answers the
            // server's digest challenge with them.
            if (Credentials != null && Credentials.Type == AuthenticationTypes.Basic)
                msg.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.UserName + ":" + Credentials.Password)));
            return msg;
        }

        async Task Run(HttpRequestMessage msg, CancellationToken aborted)
        {
            using (msg)
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(aborted))
            {
                // The Timeout clock starts before the connection is opened, so connecting time
                // counts against it here; in BestHTTP, Timeout covers only the wait for the
                // response once the request is sent, and connecting is bounded by ConnectTimeout.
                timeout.CancelAfter(Timeout);
                try
                {
                    using (var resp = await Client.SendAsync(msg, HttpCompletionOption.ResponseContentRead, timeout.Token).ConfigureAwait(false))
                    {
                        byte[] data = await resp.Content.ReadAsByteArrayAsync(timeout.Token).ConfigureAwait(false);
                        CurrentUri = resp.RequestMessage?.RequestUri ?? Uri;
                        result = new HTTPResponse((int)resp.StatusCode, resp.ReasonPhrase, data);
                        finalState = HTTPRequestStates.Finished;
                    }
                }
                catch (Exception e)
                {
                    Exception = e;
                    if (aborted.IsCancellationRequested) finalState = HTTPRequestStates.Aborted;
                    else if (IsConnectTimeout(e)) finalState = HTTPRequestStates.ConnectionTimedOut;
                    else if (timeout.IsCancellationRequested) finalState = HTTPRequestStates.TimedOut;
                    else finalState = HTTPRequestStates.Error;
                }
            }
        }

        static bool IsConnectTimeout(Exception e)
        {
            for (; e != null; e = e.InnerException)
                if (e is TimeoutException) return true;
            return false;
        }

        // Runs on the game loop once the task is done (or the loop stopped waiting for it).
        void Finish(Task t)
        {
            if (!t.IsCompleted)
            {
                abort?.Cancel();
                finalState = HTTPRequestStates.TimedOut;
                result = null;
            }
            State = finalState;
            HTTPResponse response = State == HTTPRequestStates.Finished ? result : null;
            if (State == HTTPRequestStates.Error && Exception != null)
                Debug.Log("HTTPRequest " + MethodType + " " + Uri + " failed: " + Exception.Message);
            Callback?.Invoke(this, response);
        }
    }
}
