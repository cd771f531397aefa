// Stand-in for WSE 3.0's Microsoft.Web.Services3.Security.Tokens.SecurityTokenManager: the creation of the key
// algorithm for a token type, as 001's SAML access token asks for its proof key.
using System;
using Microsoft.Web.Services3.Security.Cryptography;

namespace Microsoft.Web.Services3.Security.Tokens
{
    public class SecurityTokenManager
    {
        /// <summary>A new, keyless algorithm of the asked type for tokens of the given type (a URI).</summary>
        public static KeyAlgorithm CreateTokenKeyAlgorithm(string tokenType, Type algorithmType)
        {
            if (tokenType == null || tokenType.Length == 0)
                throw new ArgumentNullException("tokenType");
            return (KeyAlgorithm) Activator.CreateInstance(algorithmType);
        }
    }
}
