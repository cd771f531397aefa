/*
 * Two-value ordinal, Opportunistic and OnDemand, registered in a private vector through the
 * Ordinal base. The private constructor keeps other code from making more instances with new.
 */
using System;
using System.Windows;
using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.utility {
public sealed class ComputeMode
    :
        Ordinal
{
    /// <summary>
    /// Declared before the instances because static initializers run in textual order, so the
    /// vector exists when each instance registers.
    /// </summary>
    static readonly java.util.Vector ordinals = new java.util.Vector();

    public static ComputeMode Opportunistic = new ComputeMode("Opportunistic");

    public static ComputeMode OnDemand = new ComputeMode("OnDemand");

    private ComputeMode(
        System.String name
    ) : base(name, ordinals) {}

    [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public override object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
} // class ComputeMode

} // namespace lornevia.toolkit.utility
