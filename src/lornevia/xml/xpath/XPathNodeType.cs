/*
 * Lists XPath node kinds as IntEnum instances, each pairing a name with a fixed integer, from Root
 * at 0 to All at 9.
 */
namespace lornevia.xml.xpath
{
   using IntEnum = lornevia.util.IntEnum;

   /// <summary>
   /// Complete set of node type of XPath 1.0 + extensions.
   /// </summary>
   public sealed class XPathNodeType : IntEnum
   {
      public static readonly XPathNodeType Root                 = new XPathNodeType("Root", 0);
      public static readonly XPathNodeType Element              = new XPathNodeType("Element", 1);
      public static readonly XPathNodeType Attribute            = new XPathNodeType("Attribute", 2);
      public static readonly XPathNodeType Namespace            = new XPathNodeType("Namespace", 3);
      public static readonly XPathNodeType Text                 = new XPathNodeType("Text", 4);
      /// <summary>
      /// SignificantWhitespace and Whitespace, at 5 and 6, go beyond the seven XPath 1.0 node
      /// kinds, which moves ProcessingInstruction and Comment to 7 and 8.
      /// </summary>
      public static readonly XPathNodeType SignificantWhitespace= new XPathNodeType("SignificantWhitespace", 5);
      public static readonly XPathNodeType Whitespace           = new XPathNodeType("Whitespace", 6);
      public static readonly XPathNodeType ProcessingInstruction= new XPathNodeType("ProcessingInstruction", 7);
      public static readonly XPathNodeType Comment              = new XPathNodeType("Comment", 8);
      public static readonly XPathNodeType All                  = new XPathNodeType("All", 9);
      
      /// <summary>
      /// The constructor is public, so values other than these ten fields can also be created.
      /// </summary>
      public XPathNodeType(System.String name, int value) : base(name, value) {}
   }
}
