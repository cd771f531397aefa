// Stand-in for the J# runtime (vjslib): java.security.Key, the base of the key interfaces.
namespace java.security
{
    public interface Key : java.io.Serializable
    {
    }
}
