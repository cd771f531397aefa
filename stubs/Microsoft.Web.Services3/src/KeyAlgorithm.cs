// Stand-in for WSE 3.0's Microsoft.Web.Services3.Security.Cryptography key algorithms: the general key algorithm
// that a token's proof key is declared as, and the symmetric one whose key bytes 001 writes and reads back.
using System;

namespace Microsoft.Web.Services3.Security.Cryptography
{
    public abstract class KeyAlgorithm
    {
    }

    public class SymmetricKeyAlgorithm : KeyAlgorithm
    {
        private byte[] keyBytes;

        /// <summary>The secret key; a copy goes in and out, so the holder's array can't change it.</summary>
        public virtual byte[] KeyBytes
        {
            get { return keyBytes == null ? null : (byte[]) keyBytes.Clone(); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                keyBytes = (byte[]) value.Clone();
            }
        }
    }
}
