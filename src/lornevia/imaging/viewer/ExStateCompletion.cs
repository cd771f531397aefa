/*
 * Holds an immutable pair of integers, sw and alias. The one-argument constructor sets alias to
 * NO_ALIAS. The pair can be formatted as text.
 */
using System;
using com.ms.vjsharp.lang;
using java.lang;

namespace lornevia.imaging.viewer
{
    public class ExStateCompletion
    {
        public readonly int sw;

        public readonly int alias;

        public const int NO_ALIAS = -1;

        public ExStateCompletion(int sw, int alias)
        {
            this.sw = sw;
            this.alias = alias;
        }

        public ExStateCompletion(int sw)
            : this(sw, NO_ALIAS)
        {
        }

        public override System.String ToString()
        {
            // Formats as "(sw,alias)". For example, sw 3 with no alias gives "(3,-1)".
            return  new StringBuffer().append("(").append(sw).append(",").append(alias).append(")").ToString();
        }

        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            System.Object obj = base.MemberwiseClone();
            return (System.Object)obj;
        }
    }
}
