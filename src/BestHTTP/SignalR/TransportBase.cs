/*
 * Declares the transport lifecycle states and the three transport kinds. It also declares the
 * state-change callback, which receives the transport with its old and new states.
 */
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.JsonEncoders;

using BestHTTP.Logger;

namespace BestHTTP.SignalR
{
    public enum TransportStates
    {
        Initial,
        Connecting,
        Reconnecting,
        Starting,
        Started,
        Closing,
        Closed
    }

    public enum TransportTypes
    {
        WebSocket,
        ServerSentEvents,
        LongPoll
    }
}

namespace BestHTTP.SignalR.Transports
{
    public delegate void OnTransportStateChangedDelegate(TransportBase transport, TransportStates oldState, TransportStates newState);
}
