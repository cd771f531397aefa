/*
 * Rebuilds the actor's filter and dimension list from the model whenever the model's state
 * changes, then reconfigures the actor, all inside one beginUpdate/endUpdate bracket.
 */
namespace lornevia.data
{
using lornevia.data.model;

public partial class DataViewActor
  {
public sealed partial class ModelChangeSink
  {
    /// <summary>
    /// Takes the filter and the dimensions from the model again and rebuilds the view; without a
    /// model there is neither.
    /// </summary>
    public void occurred(object sender, StateChangeEvent e)
      { DataSet model = this.actor.getModel();
        // The try/finally makes sure endUpdate runs even when compiling the filter expression or
        // reading a dimension throws.
        this.actor.beginUpdate();
        try {
          // Both are cleared first, so a null model, or one with a blank filter and no dimension
          // sequence, leaves no filter and no dimensions.
          this.actor.filter = null;
          this.actor.dimensions.clear();
          if (model != null)
            { string xpath = model.getStringAt(Model.filter, 0, null);
              // Filter text made only of whitespace counts as no filter.
              if (xpath != null && xpath.Trim().Length > 0) this.actor.filter = model.navigator().compile(xpath);
              SequenceAttribute dims = model.get(Model.dimensionSequence) as SequenceAttribute;
              for (int i = 0; dims != null && i < dims.size(); ++i)
                { DataSet dim = dims.get(i);
                  this.actor.dimensions.add(new DataViewActor.Dimension(this.actor.getTagArray(dim),
                    this.actor.getIntArray(dim, Model.Dimension.sortingIndex), this.actor.getIntArray(dim, Model.Dimension.sortingOrder)));
                }
            }
          // Reconfigure runs even when the model is null, so the view drops to no filter and no
          // dimensions.
          this.actor.reconfigure();
        } finally { this.actor.endUpdate(); }
      }
  }
  }
}
