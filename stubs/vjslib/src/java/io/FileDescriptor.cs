// Stand-in for the J# runtime (vjslib): java.io.FileDescriptor, the handle behind a file stream. Its public field
// `fd` holds the .NET FileStream (the program's src/java reads it by reflection under that name).
namespace java.io
{
    public sealed class FileDescriptor
    {
        public System.IO.FileStream fd;

        public FileDescriptor()
        {
        }

        internal FileDescriptor(System.IO.FileStream fd)
        {
            this.fd = fd;
        }
    }
}
