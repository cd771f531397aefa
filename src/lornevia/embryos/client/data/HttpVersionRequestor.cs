/*
 * Sets up a requestor for the given gateway whose version field is a slash followed by the entry
 * assembly's version.
 */
using System;
namespace lornevia.embryos.client.data {
   using java.lang;
   
   using lornevia.data.dicom;
   using lornevia.net.client;
   using System.Reflection;

   public class HttpVersionRequestor: HttpRequestor {

      /**
      * @exception java/io/IOException
      */
      public HttpVersionRequestor(HttpGateway gateway):base(gateway) {
         this.version = "/" + Assembly.GetEntryAssembly().GetName().Version;
      }
   }

}
