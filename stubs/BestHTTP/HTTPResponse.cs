// Stand-in for BestHTTP's HTTPResponse: status and the whole body of a finished request.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        string text;
        Texture2D texture;

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }

        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data ?? new byte[0];
        }

        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }

        public string DataAsText { get { return text ?? (text = Encoding.UTF8.GetString(Data)); } }

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (texture == null)
                {
                    texture = new Texture2D(2, 2);
                    texture.LoadImage(Data);
                }
                return texture;
            }
        }
    }
}
