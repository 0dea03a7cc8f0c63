/*
 * Declares the enums that configure the zlib code: block progress, compression level, mode,
 * strategy, deflate flavor, flush behaviour and stream format.
 */
namespace BestHTTP.Decompression.Zlib
{
    internal enum BlockState
    {
        NeedMore = 0,
        BlockDone,
        FinishStarted,
        FinishDone
    }

    /// <summary>
    /// Several names share a value, so None equals Level0 and Default equals Level6; ToString on
    /// such a value may return either name.
    /// </summary>
    public enum CompressionLevel
    {
        None = 0,
        Level0 = 0,
        BestSpeed = 1,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Default = 6,
        Level6 = 6,
        Level7 = 7,
        Level8 = 8,
        BestCompression = 9,
        Level9 = 9
    }

    public enum CompressionMode
    {
        Compress = 0,
        Decompress = 1
    }

    public enum CompressionStrategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2
    }

    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }

    public enum FlushType
    {
        None = 0,
        Partial,
        Sync,
        Full,
        Finish
    }

    /// <summary>
    /// The values are distinct but not 0, 1, 2, so compare against the members rather than against
    /// small integers.
    /// </summary>
    internal enum ZlibStreamFlavor
    {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
