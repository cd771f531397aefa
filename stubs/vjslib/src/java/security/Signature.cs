// Stand-in for the J# runtime (vjslib): java.security.Signature, looked up by Java's "<digest>with<encryption>" name
// (e.g. "SHA1withRSA"). This runtime has no key classes of its own, so a key it can't read is refused as Java refuses
// one of the wrong kind.
namespace java.security
{
    public class Signature
    {
        private readonly string algorithm;

        private Signature(string algorithm)
        {
            this.algorithm = algorithm;
        }

        public static Signature getInstance(string algorithm)
        {
            string name = algorithm == null ? "" : algorithm.ToUpperInvariant();
            int with = name.IndexOf("WITH");
            if (with <= 0)
            {
                throw new NoSuchAlgorithmException(algorithm + " Signature not available");
            }
            string encryption = name.Substring(with + 4);
            if (encryption != "RSA" && encryption != "DSA")
            {
                throw new NoSuchAlgorithmException(algorithm + " Signature not available");
            }
            MessageDigest.getInstance(name.Substring(0, with));
            return new Signature(algorithm);
        }

        /// <summary>Adds data to sign; only a signature that initSign has readied takes it, and none is.</summary>
        public void update(sbyte[] data)
        {
            throw new SignatureException("object not initialized for signature or verification");
        }

        public void initSign(PrivateKey privateKey)
        {
            throw new InvalidKeyException(privateKey == null
                ? "Key must not be null"
                : "No installed provider supports this key: " + privateKey.GetType().FullName);
        }
    }
}
