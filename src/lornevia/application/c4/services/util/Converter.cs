using System;
using java.security;
using com.ms.vjsharp.lang;

namespace lornevia.application.c4.services.util
{
    /// <summary>
    /// Converter class
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Characters outside ASCII do not keep their own byte value before hashing, so differing
        /// non-ASCII inputs may produce the same digest.
        /// </summary>
        public const System.String  STRING_ENCODING = "ASCII";
        public const System.String  SHA_ENCODING = "SHA";

        /// <summary> Computes the SHA digest of a string</summary>
        /// <param name="inputString">Input string to convert
        ///
        /// </param>
        /// <returns> 
        /// Base64 encoded converted string of the the input string using SHA algorithm.
        /// </returns>
        /// <exception cref="java.lang.Exception">if error occured in retrieving digest implementation
        /// or any other exception
        /// </exception>
        public static System.String toSHAString(System.String inputString)
        {
            System.String shaBase64String;
            System.SByte[] buffer;
            System.SByte[] shaDigest;

            //encode the string into a sequence of java bytes
            buffer = StringImpl.getBytes(inputString, STRING_ENCODING);

            // Throws when no provider supplies the "SHA" algorithm.
            MessageDigest md = MessageDigest.getInstance(SHA_ENCODING);

            shaDigest = md.digest(buffer);
            // The result is the Base64 text of the raw digest bytes, not hex.
            shaBase64String = lornevia.c4.utilities.Base64Coder.encode(shaDigest);

            return shaBase64String;
        }
    } // END class Converter
} // END namespace lornevia.application.c4.services.util
