/*
 * Static helpers that build protocol browsers, image browsers and classification editors through
 * the inherited construct method, giving it the target type plus constructor arguments and casting
 * the result to that type.
 */
using System;

using lornevia.core;
using lornevia.util;

namespace lornevia.imaging.volume {

/// <summary> Factory to create Java GUI objects - which depends as little as possible on the concrete GUI technology.</summary>
public class UIFactory : lornevia.util.UIFactory {
    /// <summary>
    /// The browsers pass parent and style as separate arguments, while the editor overloads pack
    /// their arguments into an Object array.
    /// </summary>
    public static ProtocolBrowser newProtocolBrowser(Object parent, int style) {
        return (ProtocolBrowser)lornevia.util.UIFactory.construct(java.lang.Class.FromType(typeof(ProtocolBrowser)), parent, style);
    }
    public static ImageBrowser newImageBrowser(Object parent, int style) {
        return (ImageBrowser)lornevia.util.UIFactory.construct(java.lang.Class.FromType(typeof(ImageBrowser)), parent, style);
    }
    public static ClassificationEditor newClassificationEditor(Object parent) {
        Object[] t_3 = new Object[1];
        t_3[0] = parent;
        Object[] args = t_3;
        return (ClassificationEditor)lornevia.util.UIFactory.construct(java.lang.Class.FromType(typeof(ClassificationEditor)), args);
    }
    /// <summary>
    /// The array order, parent first and context second, must match a ClassificationEditor
    /// constructor; this overload and the next differ only in the static type of the context.
    /// </summary>
    public static ClassificationEditor newClassificationEditor(Object parent, String context) {
        Object[] t_6 = new Object[2];
        t_6[0] = parent;
        t_6[1] = context;
        Object[] args = t_6;
        return (ClassificationEditor)lornevia.util.UIFactory.construct(java.lang.Class.FromType(typeof(ClassificationEditor)), args);
    }
    public static ClassificationEditor newClassificationEditor(Object parent, ContextAspectFactory context) {
        Object[] t_9 = new Object[2];
        t_9[0] = parent;
        t_9[1] = context;
        Object[] args = t_9;
        return (ClassificationEditor)lornevia.util.UIFactory.construct(java.lang.Class.FromType(typeof(ClassificationEditor)), args);
    }
}

}
