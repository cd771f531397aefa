/*
 * Declares a stream over encoded bulk data with read, write and seek capability checks, length and
 * position accessors, and reads and writes that take the buffer as a long plus a count.
 */
namespace lornevia.data
{
   /// <summary>
   /// Interface description stream object.
   /// </summary>
   public interface BulkStream : EncodedBulk
   {
      bool canRead();
      bool canWrite();
      bool canSeek();

      int getLength();
      void setLength(int length);

      int getPosition();
      void setPosition(int pos);

      int read(long buffer, int count);
      void write(long buffer, int count);
   }
}
