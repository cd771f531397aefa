/*
 * Declares the lookups a layer manager offers: ids, names and user info for the active layer, the
 * non-target layer and any given layer, whether a layer is editable for a user, the active color,
 * and a DataSet model of the layers.
 */
using System;
using lornevia.data.model;
using lornevia.imaging.viewer;
using java.lang;
using com.ms.vjsharp.cor;
using lornevia.application.core.interfaces;

namespace lornevia.application.mirror.imaging.utilities {
  [JavaInterface]
  public interface LayerManager {
    const String NONTARGETLAYER_PREFERENCE = "NonTargetLayer";
    const String NONTARGETLAYER_DEFAULT    = "NT";
    String getActiveLayerId();
    String getActiveNonTargetLayerId();
    String getActiveLayerName();
    String getActiveUserName();
    String getNonTargetLayerName();
    String getLayerName(String layerId);
    String getUserInfo(String layerId);
    String getLayerId(String layerName, String userName);
    bool getEditable(String layerName, String userName);
    int getActiveColor();
    /// <summary>The model of the layers; it changes whenever a layer or the active layer does.</summary>
    DataSet getModel();
  }
}
