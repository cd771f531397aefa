namespace lornevia.util
{
   using System;

   /// <summary>
   /// Interface describing a resource provider.
   /// </summary>
   public interface ResourceProvider
   {
      /// <summary>
      /// Resources are looked up by name as an object, a stream or a string.
      /// </summary>
      object getObject(System.String name);
      java.io.InputStream getStream(System.String name);
      System.String getString(System.String name);
   }
}
