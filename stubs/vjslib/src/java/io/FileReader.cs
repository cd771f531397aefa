// Stand-in for the J# runtime (vjslib): java.io.FileReader, reading a file's chars in the default encoding.
namespace java.io
{
    public class FileReader : InputStreamReader
    {
        public FileReader(string fileName) : base(new FileInputStream(fileName))
        {
        }

        public FileReader(File file) : base(new FileInputStream(file))
        {
        }
    }
}
