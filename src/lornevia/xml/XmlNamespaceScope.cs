/*
 * Declares a namespace scope that maps prefixes to namespace URIs and back, and exposes its name
 * table.
 */
namespace lornevia.xml
{
   using System;

   public interface XmlNamespaceScope
   {
      bool                 hasNamespace(System.String prefix);
      System.String           lookupPrefix(System.String uri);
      System.String           lookupNamespace(System.String prefix);
      XmlNameTable         getNameTable();
   }
}
