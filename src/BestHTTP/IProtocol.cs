/*
 * Declares a protocol contract: it reports whether it is closed and handles events.
 */
namespace BestHTTP
{
    public interface IProtocol
    {
        bool IsClosed { get; }

        void HandleEvents();
    }
}
