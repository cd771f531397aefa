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

 
   /// <summary>
   /// Encodes the items that have a value in the given state as "key=value" pairs joined by
   /// '&amp;', names and values escaped.
   /// </summary>
   public virtual Object encode(Object state) {
      java.lang.StringBuffer buff = new java.lang.StringBuffer();
      Iterator i = iterator();
      while (i.hasNext()) {
         Item item = (Item)i.next();
         String v = value(state, item);
         if ( v == null )
            continue;
         if ( buff.length() > 0 )
            buff.append('&');
         buff.append(UriQueryCodec.encode(item.key)).append('=').append(UriQueryCodec.encode(v));
      }
      return buff.ToString();
   }

   /// <summary>
   /// Decodes a query (a Map, or a query string) into a new container: every item is decoded with
   /// its value from the query, or its default when the query lacks it.
   /// </summary>
   public virtual Object decode(Object query) {
      java.util.Map map = (query is java.util.Map) ? (java.util.Map)query : new UriQuery(query.ToString()).map;
      Object state = newContainer(map);
      Iterator i = iterator();
      while (i.hasNext()) {
         Item item = (Item)i.next();
         String v = (String)map.get(item.key);
         decode(state, item, v == null ? item.defval : UriQueryCodec.decode(v));
      }
      return state;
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
