/*
 * Checked exception carrying only a message, for XPath errors.
 */
using System;

using lornevia.util;
using com.ms.vjsharp.lang;

namespace lornevia.xml.xpath 
{
  public class XPathException : java.lang.Exception
{
  public XPathException(String message) : base(message)
  {
  }
};
}
