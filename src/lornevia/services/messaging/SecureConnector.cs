/*
 * Sends DataSet packets through a subclass's string-based transact, signing the outgoing XML when
 * a private key is given and checking the reply against a stored public key when one is set. The
 * digest and signature algorithm names are static, so every connector shares them.
 */
namespace lornevia.services.messaging
{
    using java.rmi;
    using com.ms.vjsharp.cor;
    using java.net;
    using java.security;
    using lornevia.data.model;

    public abstract class SecureConnector : Connector
    {
        static string digestAlgorithm = DEFAULT_DIGEST;
        static string cryptoAlgorithm = DEFAULT_ENCRYPTION;
        /// <summary>
        /// Set to null in the constructor; while it stays null, replies are parsed without
        /// verification.
        /// </summary>
        PublicKey publicKey;
        [JavaThrownExceptions("1;java/rmi/RemoteException;")]
        [JavaFlags(1028)]
        public abstract string transact(Connection connection, string input);
        /// <summary>
        /// Sends a packet as XML (signed when a private key is given) through transact(string)
        /// and returns the packet the other side answered with.
        /// </summary>
        [JavaThrownExceptions("1;java/rmi/RemoteException;")]
        public virtual DataSet transact(Connection connection, PrivateKey privateKey, DataSet input)
        {
            try
            {
                Signature signature = null;
                if (privateKey != null)
                {
                    // The algorithm name joins the two settings, e.g. SHA1 and RSA would give
                    // SHA1withRSA.
                    signature = Signature.getInstance(digestAlgorithm + "with" + cryptoAlgorithm);
                    signature.initSign(privateKey);
                }
                java.io.StringWriter text = new java.io.StringWriter();
                input.navigator().writeInnerXml(new lornevia.xml.XmlSecureWriter(text, signature));
                string output = transact(connection, text.ToString());
                lornevia.xml.XmlSecureReader reader = new lornevia.xml.XmlSecureReader(new java.io.StringReader(output), MessageDigest.getInstance(digestAlgorithm));
                DataSet result = (DataSet)DataReader.read(reader, lornevia.core.ContextBroker.infospace());
                if (publicKey != null)
                {
                    // verify is called only after DataReader.read has consumed the whole reply
                    // through the digesting reader.
                    reader.verify(publicKey);
                }
                return result;
            }
            catch (java.lang.Exception e)
            {
                // Every failure, whether in signing, sending, parsing or verifying, leaves as a
                // RemoteException through Provider.remote.
                throw Provider.remote(e);
            }
        }

        [JavaFlags(4)]
        public SecureConnector(URI url) : base(url)
        {
            this.publicKey = null;
        }
    }
}
