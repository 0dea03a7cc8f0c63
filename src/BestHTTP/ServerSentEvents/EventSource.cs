/*
 * Declares the callback signatures for an event source client (general, message, error, retry,
 * event and state change) and the six states it moves between. OnRetryDelegate is the only one
 * that returns a value, a bool.
 */
using BestHTTP.Extensions;

namespace BestHTTP.ServerSentEvents
{
    public delegate void OnGeneralEventDelegate(EventSource eventSource);
    public delegate void OnMessageDelegate(EventSource eventSource, Message message);
    public delegate void OnErrorDelegate(EventSource eventSource, string error);
    public delegate bool OnRetryDelegate(EventSource eventSource);
    public delegate void OnEventDelegate(EventSource eventSource, Message message);

    public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);

    public enum States
    {
        Initial,
        Connecting,
        Open,
        Retrying,
        Closing,
        Closed
    }
}
