using System;
using com.ms.vjsharp.cor;
using lornevia.core;

namespace lornevia.application.ui.dicomnodeeditor
{
  /**
   * Provides a user interface for dicom node editing.
   */
  [JavaInterfaces("3;lornevia/core/Portal;lornevia/core/Actor;lornevia/core/Viewable;")]
  [JavaInterface()]
  public interface DicomNodeEditorUI : Portal, Actor, Viewable
  {
    /**
     * Update the node list based on the current configuration.
     */
    void updateNodeList();

    /// <summary>
    /// Sets the local AE title used for the DICOM node configuration.
    /// </summary>
    void setLocalAETitle(String title);
  }
}
