/*
 * Declares one call that sets up series propagation of a graphic between two viewers.
 */
using lornevia.data.model;
using lornevia.imaging.viewer;
using com.ms.vjsharp.cor;

namespace lornevia.application.mirror.imaging.utilities {
  [JavaInterface]
  public interface PropagationManager {
    void setSeriesPropagation(Viewer srcViewer, Viewer dstViewer, DataSet graphic);
  }
}
