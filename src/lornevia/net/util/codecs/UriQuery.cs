/*
 * Parses a query string once at construction and keeps both the raw text and the resulting map of
 * names to values for lookup.
 */
using System;
namespace lornevia.net.util.codecs {
   
public class UriQuery : MapQueryCodec {
   
   public readonly String raw;

   public readonly java.util.Map map;

   public UriQuery(String query) {
      raw = query;

      switch (0) {

      default:
         map = (java.util.Map)decode(query);
         return;
      }
   }

   public virtual String get(String name) {
      return (String)map.get(name);
   }
}

}
