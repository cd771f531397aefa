using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.ui.dicomcontrols
{
  /**
   * Provides a user interface for dicom node control.
   */
  [JavaInterfaces("1;lornevia/core/Portal;")]
  [JavaInterface()]
  public interface DicomControlsUI : Portal
  {
    /**
     * Reapply all fields.
     */
    void reconfigure();

    /**
     * Apply button pressed.
     * 
     * @param node
     *            the added node
     * 
     */
    void nodeAdded(DataNode node);
  }
}
