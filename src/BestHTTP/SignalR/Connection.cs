/*
 * Declares the callback signatures a SignalR connection raises: connected, closed, error, non-hub
 * data, request preparation and state change. It also declares the connection states, the request
 * kinds and the protocol versions.
 */
using BestHTTP.SignalR.Authentication;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Transports;

using BestHTTP.Logger;

namespace BestHTTP.SignalR
{
    public delegate void OnConnectedDelegate(Connection connection);
    public delegate void OnClosedDelegate(Connection connection);
    public delegate void OnErrorDelegate(Connection connection, string error);
    public delegate void OnNonHubMessageDelegate(Connection connection, object data);
    public delegate void OnPrepareRequestDelegate(Connection connection, HTTPRequest req, RequestTypes type);
    public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);

    public enum ConnectionStates
    {
        Initial,
        Authenticating,
        Negotiating,
        Connecting,
        Connected,
        Reconnecting,
        Closed
    }

    /// <summary>
    /// Given to the prepare-request callback and to IAuthenticationProvider.PrepareRequest, so they
    /// can tell which kind of request they are changing.
    /// </summary>
    public enum RequestTypes
    {
        Negotiate,
        Connect,
        Start,
        Poll,
        Send,
        Reconnect,
        Abort,
        Ping
    }

    /// <summary>
    /// The explicit byte values 0 to 2 let a stored number be cast straight to a version.
    /// </summary>
    public enum ProtocolVersions : byte
    {
        Protocol_2_0 = 0,
        Protocol_2_1 = 1,
        Protocol_2_2 = 2
    };
}
