// Stand-in for the J# runtime (vjslib): java.security.MessageDigest, a hash of bytes by Java's algorithm names
// ("SHA" or "SHA-1", "MD5", "SHA-256", "SHA-384", "SHA-512") over System.Security.Cryptography.
namespace java.security
{
    using System.Security.Cryptography;

    public class MessageDigest
    {
        private static readonly byte[] none = new byte[0];

        private readonly string algorithm;
        private HashAlgorithm hash;

        private MessageDigest(string algorithm, HashAlgorithm hash)
        {
            this.algorithm = algorithm;
            this.hash = hash;
        }

        public static MessageDigest getInstance(string algorithm)
        {
            HashAlgorithm hash = create(algorithm);
            if (hash == null)
            {
                throw new NoSuchAlgorithmException(algorithm + " MessageDigest not available");
            }
            return new MessageDigest(algorithm, hash);
        }

        private static HashAlgorithm create(string algorithm)
        {
            switch (algorithm == null ? "" : algorithm.ToUpperInvariant())
            {
                case "SHA":
                case "SHA1":
                case "SHA-1":
                    return SHA1.Create();
                case "MD5":
                    return MD5.Create();
                case "SHA-256":
                case "SHA256":
                    return SHA256.Create();
                case "SHA-384":
                case "SHA384":
                    return SHA384.Create();
                case "SHA-512":
                case "SHA512":
                    return SHA512.Create();
            }
            return null;
        }

        public void update(sbyte[] input)
        {
            update(input, 0, input.Length);
        }

        public void update(sbyte[] input, int offset, int len)
        {
            byte[] bytes = (byte[])(object)input;
            hash.TransformBlock(bytes, offset, len, null, 0);
        }

        /// <summary>The hash of everything given since the last digest or reset, which starts it afresh.</summary>
        public sbyte[] digest()
        {
            hash.TransformFinalBlock(none, 0, 0);
            byte[] result = hash.Hash;
            reset();
            sbyte[] copy = new sbyte[result.Length];
            System.Buffer.BlockCopy(result, 0, copy, 0, result.Length);
            return copy;
        }

        public sbyte[] digest(sbyte[] input)
        {
            update(input);
            return digest();
        }

        public void reset()
        {
            hash.Dispose();
            hash = create(algorithm);
        }
    }
}
