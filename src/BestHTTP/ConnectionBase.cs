/*
 * Declares a callback type that receives a connection, the causes that can trigger a retry, and
 * the lifecycle states a connection passes through, from Initial to Closed.
 */
using System.Net.Security;

using BestHTTP.Authentication;
using BestHTTP.Extensions;
using BestHTTP.Logger;

namespace BestHTTP
{
    delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);

    enum RetryCauses
    {
        None,
        Reconnect,
        Authenticate,
        ProxyAuthenticate
    }

    enum HTTPConnectionStates
    {
        Initial,
        Processing,
        Redirected,
        Upgraded,
        WaitForProtocolShutdown,
        WaitForRecycle,

        Free,
        AbortRequested,
        TimedOut,
        Closed
    }
}
