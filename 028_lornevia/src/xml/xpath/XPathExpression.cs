namespace lornevia.xml.xpath
{
   using System;

   /// <summary>
   /// Represents a natively executable XPath expression.
   /// </summary>
   public interface XPathExpression
   {
      /// <summary>
      /// Returns the source text of the XPath expression.
      /// </summary>
      System.String expression();
   }
}
