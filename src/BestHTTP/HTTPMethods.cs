/*
 * Lists supported HTTP verbs in a byte-sized enum, with Get as zero.
 */
namespace BestHTTP
{
    public enum HTTPMethods : byte
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}
