/*
 * Lists the kinds a server message reports through its Type property.
 */
using System;

namespace BestHTTP.SignalR
{
    public enum MessageTypes
    {
        KeepAlive,
        Data,
        Multiple,
        Result,
        Failure,
        MethodCall,
        Progress
    }
}
