/*
 * Compares doubles with a fixed tolerance of 0.0001. closeEnough counts a difference of up to the
 * tolerance as equal, while lessEnough and greatEnough need a strictly larger gap, so for finite
 * inputs exactly one of the three holds. For example, 1.0 against 1.0002 makes lessEnough(1.0,
 * 1.0002) true. If either value is NaN, all three return false.
 */
namespace lornevia.application.core.utilities
{
	using System;

    
	public class NumericUtil
	{
		private const double Epsilon = 0.000100;

        public static bool closeEnough(double v1, double v2)
        {
            return System.Math.Abs(v2 - v1) <= NumericUtil.Epsilon;
        }
        public static bool lessEnough(double v1, double v2)
        {
            return (v2 - v1 > NumericUtil.Epsilon) ? true : false;
        }
        public static bool greatEnough(double v1, double v2)
        {
            return (v1 - v2 > NumericUtil.Epsilon) ? true : false;
        }

		public new virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
