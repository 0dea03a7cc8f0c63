using System;

using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.Logger;

namespace BestHTTP.SignalR.Hubs
{
    /// <summary>
    /// Arguments arrive as a params array.
    /// </summary>
    public delegate void OnMethodCallDelegate(Hub hub, string method, params object[] args);
    public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);

    public interface IHub
    {
        /// <summary>
        /// Reference to the managing SignalR connection.
        /// </summary>
        Connection Connection { get; set; }

        /// <summary>
        /// Sends a message to the server.
        /// </summary>
        bool Call(ClientMessage msg);

        /// <summary>
        /// Returns wheter the hub has already sent a message with the given id.
        /// </summary>
        bool HasSentMessageId(UInt64 id);

        /// <summary>
        /// Closes the hub.
        /// </summary>
        void Close();

        void OnMethod(MethodCallMessage msg);
        void OnMessage(IServerMessage msg);
    }
}
