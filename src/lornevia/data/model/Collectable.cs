/*
 * Declares objects that add items to a set while tracking a path stack.
 */
namespace lornevia.data.model
{
   using System.Collections;

   public interface Collectable
   {
      void collect(java.util.Set bag, java.util.Stack path);
   }
}
