// Stand-in for the J# runtime (vjslib): java.io.Serializable, the marker of a class whose state may be serialized.
namespace java.io
{
    public interface Serializable
    {
    }
}
