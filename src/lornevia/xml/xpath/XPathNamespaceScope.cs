/*
 * Enumeration of namespace scopes built on IntEnum. The static constructor creates its three fixed
 * instances once: All (0), ExcludeXml (1) and Local (2).
 */
using System;

using lornevia.util;

namespace lornevia.xml.xpath 
{
  public sealed class XPathNamespaceScope : IntEnum
{
  public static readonly XPathNamespaceScope All;
  public static readonly XPathNamespaceScope ExcludeXml;
  public static readonly XPathNamespaceScope Local;
  public XPathNamespaceScope(String name, int value) : base(name, value) {}


  static XPathNamespaceScope() {
    All = new XPathNamespaceScope("All", 0);
    ExcludeXml = new XPathNamespaceScope("ExcludeXml", 1);
    Local = new XPathNamespaceScope("Local", 2);
  }
};
}
