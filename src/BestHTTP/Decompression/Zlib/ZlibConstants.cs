/*
 * Groups zlib settings: limits on window bits, the numeric status codes zlib routines return (zero
 * for success, negatives for errors), and a default and minimum working buffer size.
 */
namespace BestHTTP.Decompression.Zlib
{
    public static class ZlibConstants
    {
        public const int WindowBitsMax = 15; // 32K LZ77 window
        public const int WindowBitsDefault = 15;

        public const int Z_OK = 0;
        public const int Z_STREAM_END = 1;
        public const int Z_NEED_DICT = 2;
        public const int Z_STREAM_ERROR = -2;
        public const int Z_DATA_ERROR = -3;
        public const int Z_BUF_ERROR = -5;

        public const int WorkingBufferSizeDefault = 16384;
        public const int WorkingBufferSizeMin = 1024;
    }
}
