namespace lornevia.imaging.activator;



using System.Collections;
using System.Windows.Forms;
using java.awt;
using java.awt.geom;
using java.util;
using lornevia.core;
using lornevia.imaging.viewer;
using lornevia.data;
using lornevia.data.model;
using util = lornevia.util;



/// <summary>
/// Base class for sub-applications used to program multi-viewer
/// behavior.
/// </summary>
/// <seealso cref="TextFormat"/>
/// <seealso cref="OpalApplet"/>
/// <seealso cref="Activator"/>
public class ActivatorBase
{
    /// <summary>
    /// Every member here casts this to Activator. On any other subclass the cast throws
    /// InvalidCastException.
    /// </summary>
    public virtual DataSet ControlModel
    {
        get { return ((Activator)this).getModel(); }
    }

    public virtual IEnumerable Viewers
    {
        // Wraps the Java iterator so that foreach works over the portals.
        get { return new util.EnumerableImpl(((Activator)this).portals()); }
    }

    public virtual IEnumerable Pins
    {
        get { return new util.EnumerableImpl(((Activator)this).pins()); }
    }

    /// <summary>
    /// Abstract base class for an annotated data tuple associated with an inset.
    /// </summary>
    public abstract class InsetBase : DataTuple
    {
        public Viewer Viewer
        {
            // The members cast this to Activator.Inset, so the instance must be one.
            get { return ((Activator.Inset)this).viewer(); }
        }

        public ContextAspectFactory Factory
        {
            get { return ((Activator.Inset)this).context(); }
        }

        public Pin Pin
        {
            get { return ((Activator.Inset)this).pin(); }
        }

        public DataPoint Point
        {
            get { return ((Activator.Inset)this).point(); }
        }

        public DataView DataView
        {
            get { return ((Activator.Inset)this).dataView(); }
        }

        public Dimension2D VirtualSize
        {
            get { return ((Activator.Inset)this).getVirtualSize(); }
        }

        public Dimension Size
        {
            get { return ((Activator.Inset)this).getSize(); }
        }

        /// <summary>
        /// See <see cref="object.ToString()"/>.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}

/// <summary>
/// Extension of <see cref="java.text.MessageFormat"/> that converts .NET
/// numeric values to Java wrapper types before formatting.
/// </summary>
/// <seealso cref="java.text.MessageFormat">
/// </seealso>
public class TextFormat : java.text.MessageFormat
{
    public TextFormat(string pattern)
        : base(pattern)
    {
    }

    /// <remarks>
    /// Uses {@link Convert#ToInt32(Object)}, {@link Convert#ToInt16(Object)},
    /// {@link Convert#ToDouble(Object)} and {@link Convert#ToSingle(Object)} to
    /// convert values to Java primitive wrapper types and thus make strings ready
    /// for processing by the <see cref="java.text.MessageFormat"/> format function.
    /// </remarks>
    private object convert(object o)
    {
        // NOTE: conversion of short and double types isn't reported as
        // applicable anywhere in documentation. Still including them.
        if (o is int)
            return (new java.lang.Integer(System.Convert.ToInt32(o)));
        if (o is short)
            return (new java.lang.Short(System.Convert.ToInt16(o)));
        if (o is double)
            return (new java.lang.Double(System.Convert.ToDouble(o)));
        if (o is float)
            return (new java.lang.Float(System.Convert.ToSingle(o)));
        return (o);
    }

    /// <remarks>
    /// Common entry point for formatting data entries te be used as such.
    /// 
    /// Calls {@link #convert(Object)} to convert objects to a format that the
    /// <see cref="java.text.MessageFormat"/> format function can process.
    /// </remarks>
    public virtual string format(object[] @params)
    {
        // Converting into a copy leaves the caller's array untouched. A null array throws when its
        // Length is read.
        object[] p = new object[@params.Length];
        for (int k = 0; k < @params.Length; k++)
            p[k] = convert(@params[k]);
        // The cast passes the whole array as the single argument of MessageFormat's
        // format(Object).
        return base.format((object)p);
    }

    public override string ToString()
    {
        return base.ToString();
    }
}
