/*
 * An abstract error event carrying its source, an optional cause and a description, handed to the
 * base event together with the source and the number 10. ToString puts the three fields on
 * separate tab-indented lines and writes an empty string for a null cause. Reports go to one of
 * two nested listener interfaces: Handler's handled returns a bool, while the older Listener's
 * occurred returns nothing.
 */
using System;

using lornevia.core;
using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
public abstract class ErrorReport : AbstractEvent
{
    public readonly Object source;
    public readonly Object cause;
    public readonly String description;
    public ErrorReport(Object source, Object cause, String description) :
        base(source, 10)
    {
        this.source = source;
        this.cause = cause;
        this.description = description;
    }
    public override String ToString()
    {
        String s = new java.lang.StringBuffer
        ("ErrorReport ...\n\tsource: ").append(source.ToString()).append
        ("\n\tcause: ").append(cause != null ? (cause.ToString()) : (""))
        .append("\n\tdescription: ").append
        (description).ToString();
        return s;
    }

    public interface Handler : java.util.EventListener
    {
        bool handled(ErrorReport report);
    }

/** @deprecated Replaced by Handler */
    [Obsolete(null, false)]
    public interface Listener : java.util.EventListener
    {
        void occurred(ErrorReport report);
    }

}
}
