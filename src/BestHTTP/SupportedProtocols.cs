/*
 * Lists protocol kinds; Unknown is zero and so the default.
 */
namespace BestHTTP
{
    public enum SupportedProtocols
    {
        Unknown,
        HTTP,
        WebSocket,
        ServerSentEvents
    }
}
