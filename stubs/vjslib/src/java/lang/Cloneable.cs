// Stand-in for the J# runtime (vjslib): java.lang.Cloneable, which lets Object.clone copy a class.
namespace java.lang
{
    public interface Cloneable
    {
    }
}
