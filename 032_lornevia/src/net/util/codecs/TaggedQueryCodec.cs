using System;
namespace lornevia.net.util.codecs {
   
   using java.util;
   
public abstract class TaggedQueryCodec : QueryCodec {
   
   /// <summary>
   /// Immutable description of one query field: its name, numeric tag and default value, which may
   /// be null.
   /// </summary>
   public class Item {
      
      public readonly int tag;
      public readonly String key;
      public readonly String defval;

      public Item(String key, int tag, String defval) {
         this.tag = tag;
         this.key = key;
         this.defval = defval;
      }
   }
 
   
   /// <summary>
   /// Linear search over iterator(); returns the first item with the given tag, or null if none
   /// matches.
   /// </summary>
   public virtual Item item(int tag) {
      switch (0) {

      default:
         Iterator i = iterator();
         while (i.hasNext()) {
            Item item = (Item)i.next();
            if ( item.tag == tag )
               return item;
         }
         return null;
      }
   }

 
   public abstract Iterator iterator();
   public abstract String value(Object state, TaggedQueryCodec.Item item);
   public abstract Object newContainer(java.util.Map map);
   /**
    * @exception java/text/ParseException
    */
   public abstract void decode(Object state, TaggedQueryCodec.Item item, String value);
}

}
