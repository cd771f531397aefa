/*
 * Declares three empty classes, each with only a parameterless constructor and no state.
 */
using java.io;

namespace lornevia.toolkit.imaging
{
   public class BulkMarshaller
   {
      public BulkMarshaller()
      {
      }
   }

   public class BulkResource
   {
      public BulkResource()
      {
      }
   }

   public class ClientPeer
   {
      public ClientPeer()
      {
      }
   }
}
