// Stand-in for the J# runtime (vjslib): java.security.PrivateKey, the private half of a key pair.
namespace java.security
{
    public interface PrivateKey : Key
    {
    }
}
