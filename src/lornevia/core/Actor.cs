/*
 * Declares an object holding a data-set model, read through a getter and replaced through a
 * setter.
 */
namespace lornevia.core
{
   using DataSet = lornevia.data.model.DataSet;

   public interface Actor
   {
      DataSet getModel();
      void setModel(DataSet model);
   }
}
