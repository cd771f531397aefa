/*
 * Declares an object that can create an XPathNavigator over its content.
 */
namespace lornevia.xml.xpath
{
   public interface XPathNavigable
   {
       XPathNavigator createNavigator();
   }
}
