// Stand-ins for the BestHTTP classes that src/BestHTTP only names in delegate and interface
// signatures (connections, SignalR hubs and messages, server-sent events); nothing calls their members.
namespace BestHTTP
{
    public abstract class ConnectionBase { }
}

namespace BestHTTP.ServerSentEvents
{
    public sealed class EventSource { }
    public sealed class Message { }
}

namespace BestHTTP.SignalR
{
    public sealed class Connection { }
}

namespace BestHTTP.SignalR.Transports
{
    public abstract class TransportBase { }
}

namespace BestHTTP.SignalR.Hubs
{
    public class Hub { }
}

namespace BestHTTP.SignalR.Messages
{
    public struct ClientMessage { }
    public sealed class MethodCallMessage { }
    public sealed class ResultMessage { }
    public sealed class FailureMessage { }
    public sealed class ProgressMessage { }
}
