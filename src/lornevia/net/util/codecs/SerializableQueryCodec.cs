/*
 * Builds the items of a tagged query codec from an XML description. The root element and each
 * 'item' child give a name, a hex tag and an optional default value, and each item is stored by
 * its name. Namespace prefixes declared in the document are passed to bind, which subclasses
 * implement. Iteration yields the stored items in HashMap order.
 */
using System;
namespace lornevia.net.util.codecs {

   using java.util;
   using java.io;

   using lornevia.util;
   using lornevia.xml;
   using lornevia.xml.xpath;

public abstract class SerializableQueryCodec : lornevia.net.util.codecs.TaggedQueryCodec {

   public const int signature = -1;
 
   private java.util.HashMap key2item;


 
   public abstract void bind(String prefix, String uri);

   public SerializableQueryCodec() : base() {
      key2item = new java.util.HashMap();
   }

   /**
    * @exception java/io/IOException
    */
   public SerializableQueryCodec(java.io.Reader reader) : base() {
      SerializableQueryCodec x = this;
      key2item = new java.util.HashMap();

      XmlNamespaceManager map = new XmlNamespaceManager();
      XPath.Element root = lornevia.xml.xpath.XPath.Element.read(reader, map);
      // The root is added as an item too. If it lacks a name or tag, it is simply left out.
      x.addItem(root);

      for (Iterator i = map.iterator(); i.hasNext(); ) {
         String prefix = (String)i.next();
         // The empty prefix, the default namespace, is not bound.
         if ( prefix.Length > 0 )
            bind(prefix, map.lookupNamespace(prefix));
      }

      for (Iterator j = root.children(); j.hasNext(); ) {
         XPath.Element item = (XPath.Element)j.next();

         if ( "item".Equals(item.name()) ) {
            TaggedQueryCodec.Item i = x.addItem(item);
            if ( i == null )
               Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).warn("invalid item");
         }
      }

   }

   private TaggedQueryCodec.Item addItem(XPath.Element e) {
      XPath.Attribute aname = e.attribute("name");
      if ( aname == null )
         return null;

      String k = aname.value();
      XPath.Attribute atag = e.attribute("tag");
      if ( atag == null )
         return null;

      // The tag is read as hex, so "0020000D" gives 0x0020000D. A tag that is not hex throws
      // NumberFormatException.
      int v = java.lang.Integer.parseInt(atag.value().Trim(), 16);

      XPath.Attribute adefval = e.attribute("value");
      String dv = adefval == null ? null : adefval.value();

      TaggedQueryCodec.Item i = new TaggedQueryCodec.Item(k,v,dv);
      // An item whose name is already used replaces the earlier one.
      key2item.put(k, i);
      return i;
   }

   public override java.util.Iterator iterator() {
      Iterator i = key2item.values().iterator();
      return i;
   }

   public virtual int size() {
      return key2item.size();
   }
}

}
