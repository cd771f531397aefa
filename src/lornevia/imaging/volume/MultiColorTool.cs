using System;

namespace lornevia.imaging.volume {

/// <summary>
/// Defines the interface to be implemented by a tool which can be embedded as
/// a card-view within the Classification-Tool.
/// </summary>
public interface MultiColorTool {
    
    java.awt.Color[] getPredefinedColors();
    
    java.awt.Color[] getNodeColors();
    
    void setPredefinedColors(java.awt.Color[] colors);
    
    void setNodeColors(java.awt.Color[] colors);
    
    /// <summary>
    /// Returns whether activation took effect, so callers can react when the tool cannot be shown.
    /// </summary>
    bool activate();
    
    void setParent(Object parent);
    
    Object getParent();
}

}
