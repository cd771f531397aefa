/*
 * Declares shared static state: two integers, a flag, four Runtime2.Progress.State values and a
 * Runtime2.HandleSlot, none with initializers, so each starts at its type's default value.
 */
using System.Runtime.CompilerServices;

internal static partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps this field at one address for its whole lifetime, as the same
    /// attribute does for every field below.
    /// </summary>
    [FixedAddressValueType]
    internal static int ProgressIndex;

    [FixedAddressValueType]
    internal static Runtime2.Progress.State ProgressStateFirst;

    [FixedAddressValueType]
    internal static bool ProgressDone;

    [FixedAddressValueType]
    internal static Runtime2.Progress.State ProgressStateSecond;

    [FixedAddressValueType]
    internal static int ProgressCount;

    [FixedAddressValueType]
    internal static Runtime2.Progress.State ProgressStateThird;

    [FixedAddressValueType]
    internal static Runtime2.Progress.State ProgressStateFourth;

    [FixedAddressValueType]
    internal static Runtime2.HandleSlot Registry;
}
