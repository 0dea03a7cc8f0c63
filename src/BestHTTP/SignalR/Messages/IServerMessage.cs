namespace BestHTTP.SignalR.Messages
{
    public interface IServerMessage
    {
        /// <summary>
        /// What kind of message this server one is. 
        /// </summary>
        MessageTypes Type { get; }

        /// <summary>
        /// Parse the given data to fill the object and it's event arguments architecture with data.
        /// </summary>
        void Parse(object data);
    }

    /// <summary>
    /// Implemented by messages tied to a hub call through their invocation id.
    /// </summary>
    public interface IHubMessage
    {
        /// <summary>
        /// The type is ulong, which matches the UInt64 taken by IHub.HasSentMessageId.
        /// </summary>
        ulong InvocationId { get; }
    }
}
