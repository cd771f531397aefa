// Stand-in for the J# runtime (vjslib): the exceptions of java.security, in Java's hierarchy.
namespace java.security
{
    public class GeneralSecurityException : java.lang.Exception
    {
        public GeneralSecurityException() : base()
        {
        }

        public GeneralSecurityException(string message) : base(message)
        {
        }

        public GeneralSecurityException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public GeneralSecurityException(System.Exception cause) : base(cause)
        {
        }
    }

    public class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException() : base()
        {
        }

        public NoSuchAlgorithmException(string message) : base(message)
        {
        }

        public NoSuchAlgorithmException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public NoSuchAlgorithmException(System.Exception cause) : base(cause)
        {
        }
    }

    public class KeyException : GeneralSecurityException
    {
        public KeyException() : base()
        {
        }

        public KeyException(string message) : base(message)
        {
        }

        public KeyException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public KeyException(System.Exception cause) : base(cause)
        {
        }
    }

    public class InvalidKeyException : KeyException
    {
        public InvalidKeyException() : base()
        {
        }

        public InvalidKeyException(string message) : base(message)
        {
        }

        public InvalidKeyException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public InvalidKeyException(System.Exception cause) : base(cause)
        {
        }
    }

    public class SignatureException : GeneralSecurityException
    {
        public SignatureException() : base()
        {
        }

        public SignatureException(string message) : base(message)
        {
        }

        public SignatureException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public SignatureException(System.Exception cause) : base(cause)
        {
        }
    }

    public class InvalidParameterException : java.lang.IllegalArgumentException
    {
        public InvalidParameterException() : base()
        {
        }

        public InvalidParameterException(string message) : base(message)
        {
        }

        public InvalidParameterException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public InvalidParameterException(System.Exception cause) : base(cause)
        {
        }
    }
}
