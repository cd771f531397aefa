/*
 * Turns a colour string into a java.awt.Color by trying, in order, a hex form, a system property,
 * the AWT constant names and a table of the platform's named colours. The table is built once, on
 * first need, under a static lock. An unmatched name yields null.
 */
using System;
using System.Collections;
using System.Drawing;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.toolkit.utility {
public partial class Color
{
    /// <summary>
    /// Private, so the class is used only through its static methods.
    /// </summary>
    private Color()
    {
    }

    public static java.awt.Color fromName(
        string name
    )
    {
        // Surrounding whitespace is removed first; a null name throws here.
        name = name.Trim();
        if(name.StartsWith(@"#"))
        { 
            float r, g, b;
            // Only "#RRGGBB" (7 characters) and "#RRRRGGGGBBBB" (13 characters) are accepted. Any
            // other length throws IllegalArgumentException carrying the name, and a non-hex digit
            // makes parseInt throw.
            if(name.Length != 7 && name.Length != 13)
                throw new java.lang.IllegalArgumentException(name);
            if(name.Length == 7)
            {
                // Two hex digits per channel, scaled to 0–1: "#FF8000" gives r = 255/255 = 1.0, g
                // = 128/255 ≈ 0.502 and b = 0.
                r = java.lang.Integer.parseInt(name.Substring(1, 2), 16)/255.0f;
                g = java.lang.Integer.parseInt(name.Substring(3, 2), 16)/255.0f;
                b = java.lang.Integer.parseInt(name.Substring(5, 2), 16)/255.0f;
            }
            else 
            {
                // Four hex digits per channel, divided by 65535: "#FFFF80000000" gives 1.0, about
                // 0.5 and 0.
                r = java.lang.Integer.parseInt(name.Substring(1, 4), 16)/65535.0f;
                g = java.lang.Integer.parseInt(name.Substring(5, 4), 16)/65535.0f;
                b = java.lang.Integer.parseInt(name.Substring(9, 4), 16)/65535.0f;
            }
            return new java.awt.Color(r, g, b);
        }
        // java.awt.Color.getColor reads a system property of this name as an integer colour and
        // returns null when there is none, so a matching property takes precedence over the names
        // below.
        java.awt.Color color = java.awt.Color.getColor(name);
        if(color != null)
            return color;
        // These comparisons ignore case, so "RED" and "red" both give Color.red.
        if(string.Compare(name, "black", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.black;
        } else if(string.Compare(name, "blue", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.blue;
        } else if(string.Compare(name, "cyan", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.cyan;
        } else if(string.Compare(name, "darkgray", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.darkGray;
        } else if(string.Compare(name, "gray", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.gray;
        } else if(string.Compare(name, "green", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.green;
        } else if(string.Compare(name, "lightgray", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.lightGray;
        } else if(string.Compare(name, "magenta", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.magenta;
        } else if(string.Compare(name, "orange", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.orange;
        } else if(string.Compare(name, "pink", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.pink;
        } else if(string.Compare(name, "red", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.red;
        } else if(string.Compare(name, "white", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.white;
        } else if(string.Compare(name, "yellow", StringComparison.OrdinalIgnoreCase) == 0) {
            return java.awt.Color.yellow;
        }
        // The table keys are lowercase and the name is looked up as given, so "navy" resolves
        // while "Navy" returns null.
        return lookup(name);
    }

    private static readonly object guard = new object();
    
    private static java.util.Hashtable names = null;


    private static java.awt.Color lookup(string name)
    {
        // The lock makes only one thread build the table; later calls find it already set.
        lock(guard)
        {
            if(names == null)
            {
                names = defaultNames();
            }
        }
        return (java.awt.Color) names.get(name);
    }

    /// <summary>
    /// The named colours of the platform (the X11/CSS names such as "navy" or "lightsteelblue"),
    /// keyed by their exact names.
    /// </summary>
    private static java.util.Hashtable defaultNames()
    {
        java.util.Hashtable table = new java.util.Hashtable();
        foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
        {
            System.Drawing.Color c = System.Drawing.Color.FromKnownColor(known);
            // System colours, the desktop theme entries, are skipped. Names are lowercased and
            // alpha is dropped, so "transparent" maps to an opaque colour with its RGB values.
            if (!c.IsSystemColor)
                table.put(c.Name.ToLowerInvariant(), new java.awt.Color(c.R, c.G, c.B));
        }
        return table;
    }

    [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public virtual object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
    [JavaFlags(4227073)] public override string ToString() { return ObjectImpl.jloToString(this); }
} // class Color
} // namespace lornevia.toolkit.utility
