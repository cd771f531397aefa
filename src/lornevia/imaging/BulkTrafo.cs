/*
 * A PropertyTrafo whose type is the BulkRaster class name and whose property set is exposed as a
 * BulkRaster.
 */
namespace lornevia.imaging {

using BulkRaster = lornevia.toolkit.imaging.BulkRaster ;
using Class = java.lang.Class ;
using ContextAspectFactory = lornevia.core.ContextAspectFactory ;
using DataSet = lornevia.data.model.DataSet ;

public class BulkTrafo : PropertyTrafo {
  public BulkTrafo(DataSet host, ContextAspectFactory factory) : base(host, Class.FromType(typeof(BulkRaster)).getName(), factory)
  {
  }
  
  /// <summary>
  /// The cast throws unless the set is a BulkRaster.
  /// </summary>
  public virtual BulkRaster getBulkRaster(){
    return ((BulkRaster)this.propertySet);
  }
}

}
