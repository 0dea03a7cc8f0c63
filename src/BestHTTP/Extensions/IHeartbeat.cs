/*
 * Defines one callback, OnHeartbeatUpdate, which receives a TimeSpan difference.
 */
using System;

namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}
