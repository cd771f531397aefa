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

      /// <summary>
      /// A function registered with an XPathContext; it is called with the evaluated arguments
      /// and the context node of the call.
      /// </summary>
      public interface Function
      {
         object invoke(XPathContext context, java.util.List args, object node);
      }

      /// <summary>
      /// A variable registered with an XPathContext; its value is asked for at each use.
      /// </summary>
      public interface Variable
      {
         object value(XPathContext context);
      }
   }
}
