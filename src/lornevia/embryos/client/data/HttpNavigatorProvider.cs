using System;
namespace lornevia.embryos.client.data {

   using lornevia.data;
   using lornevia.data.model;
   using lornevia.data.dicom.codec;
   using lornevia.net.client;

   using java.net;

  

   using java.text;
	
   public class HttpNavigatorProvider: DcmChannelNavigator.Provider {

   private java.net.URL context;
   private bool _boundsOnly;

   public HttpNavigatorProvider(java.net.URL contextUrl) {
      this._boundsOnly = true;
      this.context = contextUrl;
   }

   public virtual String url() {
      return this.context.ToString();
   }

   private String action() {
      // Selects the server action: "bounds" fetches only volume bounds, "slices" fetches image
      // slices.
      return this._boundsOnly ? "bounds" : "slices";
   }

   public virtual bool boundsOnly() {
      return this._boundsOnly;
   }

   public virtual void boundsOnly(bool val) {
      this._boundsOnly = val;
   }

   private class Syntax {
      
      public readonly String name;
      
      private readonly java.text.MessageFormat syntax;
      
      private readonly int tag;

      public Syntax(String node, int tag, String format) {
         this.name   = node;
         this.syntax = new java.text.MessageFormat(format);
         this.tag    = tag;
      }

      public virtual String format(DataNode parent) {
         // The value at the given tag, with "*" as the fallback, is filled into the first
         // placeholder of the format.
         return syntax.format(new Object[]{parent.getStringAt(tag, 0, "*")});
      }
   }  


   // The query that asks the server for the children of a node, by the name of the node and
   // the attribute naming it.
   static Syntax[] formats = new Syntax[]{
      new Syntax(lornevia.data.dicom.Dicom.Root, 0, "?level=patient"),
      new Syntax(lornevia.data.dicom.Dicom.Patient, 0x00100020, "?level=study&patient={0}"),
      new Syntax(lornevia.data.dicom.Dicom.Study, 0x0020000D, "?level=series&study={0}"),
      new Syntax(lornevia.data.dicom.Dicom.Series, 0x0020000E, "?level=image&id={0}")
   };

   /// <summary>
   /// Fetches the children of the node from the server: its answer is a stream of data sets.
   /// Null for a node whose children the server does not give.
   /// </summary>
   public virtual lornevia.data.dicom.channels.DcmInputChannel children(DataNode node) {
      for (int i = 0; i < formats.Length; i++) {
         if (!formats[i].name.Equals(node.name()))
            continue;
         java.net.URL url = new java.net.URL(context, formats[i].format(node) + "&get=" + action()
            + "&.tk=" + lornevia.net.util.codecs.HttpReader.Xid);
         java.io.InputStream input = url.openStream();
         try {
            java.io.ByteArrayOutputStream bytes = new java.io.ByteArrayOutputStream();
            sbyte[] chunk = new sbyte[8192];
            for (int n; (n = input.read(chunk)) > 0; )
               bytes.write(chunk, 0, n);
            return new lornevia.data.dicom.channels.DcmInputByteBufferChannel(java.nio.ByteBuffer.wrap(bytes.toByteArray()), url.ToString());
         }
         finally {
            input.close();
         }
      }
      return null;
   }

   /// <summary>The subtree, already expanded, is adopted by the target cluster.</summary>
   public virtual void readTo(DataNode apex, DataCluster target) {
      target.adoptDataNode(apex);
   }

}
}
