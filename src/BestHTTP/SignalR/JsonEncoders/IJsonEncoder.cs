using System.Collections.Generic;

namespace BestHTTP.SignalR.JsonEncoders
{
    /// <summary>
    /// Classes that wants to implement an IJsonEncoder to take care of the Json encoding and decoding, have to implement this interface.
    /// </summary>
    public interface IJsonEncoder
    {
        /// <summary>
        /// JSON conversion used by the SignalR connection.
        /// </summary>
        string Encode(object obj);

        /// <summary>
        /// Decoded messages come back as a string-keyed dictionary.
        /// </summary>
        IDictionary<string, object> DecodeMessage(string json);
    }
}
