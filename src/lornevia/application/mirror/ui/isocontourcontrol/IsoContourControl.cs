/*
 * Declares the isocontour control contract: an actor that is also a portal, with port names for
 * its data model and its interactors.
 */
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.mirror.ui.isocontourcontrol
{
  public interface IsoContourControl : Actor, Portal
  {
    public const string MODEL = "#ModelPort";
    public const string INTERACTOR = "#InteractorPort";

    /**
     * The data model infoset.
     */
    public sealed class Model
    {
      public static DataSet template()
      {
        return null;
      }
    }
  }
}
