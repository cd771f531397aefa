using lornevia.data.model;

namespace lornevia.imaging.volume {
/// <summary>
/// Implemented by classes which are able to make a user selection within the
/// volume data context.
/// </summary>
public interface CurrencySelection {
    
    /// <summary>
    /// Sets the current DataSet to be used of selection.
    /// </summary>
    /// <param name="set">describes the parameters to be used as selection</param>
    void setSelection(DataSet set);
}

}
