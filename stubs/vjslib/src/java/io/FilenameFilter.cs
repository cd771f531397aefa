// Stand-in for the J# runtime (vjslib): java.io.FilenameFilter, which picks the names File.list/listFiles return.
namespace java.io
{
    public interface FilenameFilter
    {
        bool accept(File dir, string name);
    }
}
