/*
 * Callback that receives an entity, a relay value and the path list, and returns an object.
 */
namespace lornevia.data.model
{
   public delegate object DataEntityTraverseHandler(
      DataEntity entity, object relay, java.util.List path);
}
