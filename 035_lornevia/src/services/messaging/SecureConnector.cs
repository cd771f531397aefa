namespace lornevia.services.messaging
{
    using java.rmi;
    using com.ms.vjsharp.cor;
    using java.net;
    using java.security;
    using lornevia.data.model;

    /// <summary>
    /// Subclasses carry out the exchange in transact; the public key is null until something
    /// assigns it.
    /// </summary>
    public abstract class SecureConnector : Connector
    {
        static string digestAlgorithm;
        static string cryptoAlgorithm;
        PublicKey publicKey;
        [JavaThrownExceptions("1;java/rmi/RemoteException;")]
        [JavaFlags(1028)]
        public abstract string transact(Connection connection, string input);
        [JavaFlags(4)]
        public SecureConnector(URI url) : base(url)
        {
            this.publicKey = null;
        }
    }
}
