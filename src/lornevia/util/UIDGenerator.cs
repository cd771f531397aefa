/*
 * Declares a source of identifiers, handed out one at a time as strings.
 */
namespace lornevia.util
{
   public interface UIDGenerator
   {
      string getNextUID();
   }
}
