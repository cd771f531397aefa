/*
 * A PropertyTrafo that, besides the base linking, subscribes or unsubscribes this property set on
 * each linked child's ActiveSet.
 */
namespace lornevia.imaging {

using ActiveSet = lornevia.toolkit.imaging.ActiveSet ;
using Class = java.lang.Class ;
using ContextAspectFactory = lornevia.core.ContextAspectFactory ;
using DataSet = lornevia.data.model.DataSet ;

public class ActiveTrafo : PropertyTrafo {

  public ActiveTrafo(DataSet host, string type, ContextAspectFactory factory) : base(host, type, factory){
  }

  [com.ms.vjsharp.cor.JavaFlags(4)]
  public override void link(PropertyTrafo child, bool add){
    // The base linking runs first, then the cast requires the child's set to be an ActiveSet.
    base.link(child, add);
    ((ActiveSet)child.propertySet).subscribe(this.propertySet, add);
  }
}
}
