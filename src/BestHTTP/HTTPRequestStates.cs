/*
 * Lists request states, from Initial and Queued through Finished, Error, Aborted and two timeouts.
 */
namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }
}
