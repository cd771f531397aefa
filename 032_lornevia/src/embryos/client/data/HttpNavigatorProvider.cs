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
         return syntax.format(new Object[]{((DataSet)parent).getStringAt(tag, 0, "*")});
      }
   }  


   static Syntax[] formats;

}
}
