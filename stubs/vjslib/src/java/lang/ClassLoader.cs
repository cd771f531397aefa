// Stand-in for the J# runtime (vjslib): java.lang.ClassLoader; in .NET the loader of classes is the application
// domain with its assemblies.
namespace java.lang
{
    public abstract class ClassLoader
    {
    }
}
