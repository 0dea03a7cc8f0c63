/*
 * Declares the callback signatures a request exposes: before headers are sent, before following a
 * redirect (returning a bool), download and upload progress, per header, and on finish. Download
 * progress is counted in int and upload progress in long.
 */
using System;
using System.Collections.Generic;

namespace BestHTTP
{
    public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);
    public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}
