// Stand-in for the J# runtime (vjslib): java.util.Random, Java's 48-bit linear congruential generator (the same
// sequence as Java for the same seed).
namespace java.util
{
    using System.Threading;

    /// <summary>
    /// Unlike java.util.Random, only nextInt() is offered here: there is no nextLong, nextFloat,
    /// nextDouble, nextBoolean, nextGaussian or nextBytes.
    /// </summary>
    public class Random
    {
        private const long Multiplier = 0x5DEECE66DL;
        private const long Addend = 0xBL;
        private const long Mask = (1L << 48) - 1;
        private static long seedUniquifier = 8682522807148012L;
        private long seed;

        public Random() : this(Interlocked.Increment(ref seedUniquifier) + System.Diagnostics.Stopwatch.GetTimestamp())
        {
        }

        public Random(long seed)
        {
            setSeed(seed);
        }

        public virtual void setSeed(long seed)
        {
            lock (this)
            {
                this.seed = (seed ^ Multiplier) & Mask;
            }
        }

        protected virtual int next(int bits)
        {
            lock (this)
            {
                seed = unchecked(seed * Multiplier + Addend) & Mask;
                return (int)((ulong)seed >> (48 - bits));
            }
        }

        public virtual int nextInt()
        {
            return next(32);
        }
    }
}
