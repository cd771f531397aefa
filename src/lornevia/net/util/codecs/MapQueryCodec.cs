/*
 * Turns a Map into a query string of key=value pairs joined by '&', and parses such a string back
 * into a HashMap of trimmed names and values. Nothing is escaped in either direction.
 */
using System;
namespace lornevia.net.util.codecs {

   using java.util;
   using java.text;

   using lornevia.util;

public class MapQueryCodec : QueryCodec {

   public virtual Object encode(Object state) {
      switch (0) {

      default:
         java.util.Map map = (java.util.Map)state;
         java.lang.StringBuffer buff = new java.lang.StringBuffer();

         for (java.util.Iterator i = map.entrySet().iterator(); i.hasNext(); ) {
            java.util.Map.Entry e = (java.util.Map.Entry)i.next();
            buff.append(e.getKey());
            buff.append('=');
            buff.append(e.getValue());
            buff.append('&');
         }

         // Drops the '&' left after the last pair. An empty map gives an empty string.
         if ( buff.length() > 0 )
            buff.setLength(buff.length()-1);

         return buff.ToString();
      }
   }

   public virtual Object decode(Object query) {
      switch (0) {

      default:
         java.util.HashMap map = new java.util.HashMap();

         // '?' separates pairs just as '&' does. Pieces with an empty name are skipped, a pair
         // without '=' gets an empty value, and a repeated name keeps its last value.
         foreach (String pair in Platform.split(query.ToString(), new char[]{'?','&'}, true)) {
            String[] nv = Platform.split(pair, new char[]{'='}, true);

            String name = nv[0].Trim();
            if ( name.Length == 0 )
               continue;

            String value = (nv.Length > 1 ? nv[1].Trim() : "");
           
            map.put(name, value);
         }
           
         return map;
      }
   }
}

}
