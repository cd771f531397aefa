/*
 * Configures a native stack interpolation proxy and reports its compute progress. Four kinds of
 * input are linked through the base class's setInput, and each call replaces the previous input of
 * that kind. Every setter stores its value in a field and then immediately sends a SINTERP_SET
 * message whose body is a subtype code, a zero and the value. The getters only return the stored
 * fields and never query the native side. Nested ordinal classes wrap the integer codes these
 * messages carry, and ComputeEvent turns incoming progress messages back into those ordinals for
 * listeners registered through addComputeEventListener.
 */
using java.io;
using java.lang;
using java.util;
using lornevia.toolkit.utility;
using lornevia.toolkit.imaging;

namespace lornevia.toolkit.imaging
{
    using Exporter = Topology.Exporter;
    using BinaryVolumeExporter = Topology.BinaryVolumeExporter;
    using ConstraintExporter = Topology.ConstraintExporter;
    using PixelTableExporter = Topology.PixelTableExporter;
    using StackExporter = Topology.StackExporter;

	// * ************************************ *

	/// <summary>
	/// <para>imports a binary volume mask, interpolates slices to cubes in stack for pseudo 3D, displays result in stack exporter </para>
	/// </summary>
    public sealed class StackInterpolator : Proxy, StackExporter
	{
		/// <summary>
		/// Current binary volume input; its old value is handed to setInput so it can be replaced.
		/// </summary>
		private Topology.BinaryVolumeExporter bv;
	
		private Topology.ConstraintExporter lim3;
	
		private Topology.PixelTableExporter pvx;
	
		private Topology.StackExporter ss;
	
        private const int PR_SINTERP = 140;
        private const int PRE_SINTERPCOMPUTE = 142;
        /// <summary>
        /// Starts as CubicCubic, but that default is only stored here and is not sent to the native
        /// side.
        /// </summary>
        private StackInterpolator.InterpolationPolicy interpolation;
        public double interactivity;
        /// <summary>
        /// Null until setResampleFormat is called, so getResampleFormat returns null before then;
        /// ratio below behaves the same way.
        /// </summary>
        private StackInterpolator.ResampleFormat format;
	
		private int delta;
	
        private const int SINTERP_SET = 911;
        private StackInterpolator.CubicFilter filter;
        private StackInterpolator.ResampleRatio ratio;

        // construction
		
		public static StackInterpolator newInstance(ImagingConnection connection)
		{
			return new StackInterpolator (connection);
		} // ()

		public StackInterpolator(Connection connection): base (connection, PR_SINTERP)
		{
            this.interpolation = StackInterpolator.InterpolationPolicy.CubicCubic;
            this.interactivity = 0.0;
            this.delta = 0;
            
			// Default filter arrays. CubicFilter derives A = 3 * (1 - 0.5) = 1.5 and B = (6 * 1.0
			// - 8 * 1.5) / 24 = -0.25 from them. As with the other defaults in this constructor,
			// nothing is sent to the native side.
			double[] r0 = new double[4];  
			r0[0] = 0.750;
			r0[1] = -1.250;
			r0[2] = 0.0;
			r0[3] = 0.5;
			
			double[] r6 = new double[4];  
			r6[0] = -0.250;
			r6[1] = 1.250;
			r6[2] = -2.0;
			r6[3] = 1.0;
			
			this.filter = new StackInterpolator.CubicFilter(this, r0, r6);
		} // ( Connection )

		/// <summary>
		/// Only compute messages get a typed event; for any other type the result is null.
		/// </summary>
		public override Proxy.Event constructEvent( int type, ReadBuffer message)
		{
			Proxy.Event result;
            if (type != PRE_SINTERPCOMPUTE)
            {
                result = default(Proxy.Event);
            }
            else
            {
                result = new StackInterpolator.ComputeEvent(this, message);
            }
			return result;
		} // ( int, ReadBuffer )

	// * ******************************** *

	// Exporter forwarding sites

		public void addInput( Topology.BinaryVolumeExporter exporter)
		{
			// The value setInput returns becomes the field. The trailing number differs for each
			// of the four input kinds.
			this.bv = (Topology.BinaryVolumeExporter) base.setInput((Proxy) this.bv, (Proxy) exporter, 7);
		} // ( Topology.BinaryVolumeExporter )
		
		public Topology.BinaryVolumeExporter getBinaryVolume()
		{
			return this.bv;
		} // ()
		
		public void addInput( Topology.ConstraintExporter exporter)
		{
			this.lim3 = (Topology.ConstraintExporter) base.setInput((Proxy) this.lim3, (Proxy) exporter, 16);
		} // ( Topology.ConstraintExporter )
		
		public Topology.ConstraintExporter getConstraint()
		{
			return this.lim3;
		} // ()
		
		public void addInput( Topology.PixelTableExporter exporter)
		{
			this.pvx = (Topology.PixelTableExporter) base.setInput((Proxy) this.pvx, (Proxy) exporter, 4);
		} // ( Topology.PixelTableExporter )
		
		public Topology.PixelTableExporter getPixelValueTransformer()
		{
			return this.pvx;
		} // ()
		
		public void addInput( Topology.StackExporter exporter)
		{
			this.ss = (Topology.StackExporter) base.setInput((Proxy) this.ss, (Proxy) exporter, 14);
		} // ( Topology.StackExporter )
		
		public Topology.StackExporter getSliceStack()
		{
			return this.ss;
		} // ()

	// * ******************************** *

	// interpolation settings, each sent to native as a SINTERP_SET message

		public void setResampleRatio( StackInterpolator.ResampleRatio ratio)
		{
			this.ratio = ratio;
			// Message body: subtype, a zero, then the ratio's code (21 or 22). The field is
			// updated before the send, so the getter reports the new value even if sending throws.
			new StackInterpolator.Specific(this, SINTERP_SET).pack(SinterpSetMessageType.SINTERP_SET_SRATE).pack(0).pack(ratio.value).send();
		} // ( StackInterpolator.ResampleRatio )

		public StackInterpolator.ResampleRatio getResampleRatio()
		{
			return this.ratio;
		} // ()

		public void setInterpolationPolicy( StackInterpolator.InterpolationPolicy interpolation)
		{
			this.interpolation = interpolation;
			// Sends the policy's code, which lies between 10 and 21.
			new StackInterpolator.Specific(this, SINTERP_SET).pack(SinterpSetMessageType.SINTERP_SET_FILTER).pack(0).pack(interpolation.value).send();
		} // ( StackInterpolator.InterpolationPolicy )

		public StackInterpolator.InterpolationPolicy getInterpolationPolicy()
		{
			return this.interpolation;
		} // ()

		public void setInteractivity( double interactivity)
		{
			this.interactivity = interactivity;
			// Interactivity is a double, so it goes through the double overload of pack; the other
			// settings use the int overload.
			new StackInterpolator.Specific(this, SINTERP_SET).pack(SinterpSetMessageType.SINTERP_SET_INTERACTIVITY).pack(0).pack(interactivity).send();
		} // ( double )

		public double getInteractivity()
		{
			return this.interactivity;
		} // ()

		public void setResampleFormat( StackInterpolator.ResampleFormat format)
		{
			this.format = format;
			// Sends the format's code, which lies between 0 and 5.
			new StackInterpolator.Specific(this, SINTERP_SET).pack(SinterpSetMessageType.SINTERP_SET_OUTPUT_PIXTYPE).pack(0).pack(format.value).send();
		} // ( StackInterpolator.ResampleFormat )

		public StackInterpolator.ResampleFormat getResampleFormat()
		{
			return this.format;
		} // ()

		public void setDeltaPriority( int delta)
		{
			this.delta = delta;
			new StackInterpolator.Specific(this, SINTERP_SET).pack(SinterpSetMessageType.SINTERP_SET_DELTA_PRIORITY).pack(0).pack(delta).send();
		} // ( int )

		public int getDeltaPriority()
		{
			return this.delta;
		} // ()

		public void setCubicFilter( double A, double B)
		{
			// Both parameters must lie in [0, 1]. The check runs before the field changes, so bad
			// input leaves the previous filter in place.
			if (A < 0.0 || A > 1.0 || B < 0.0 || B > 1.0)
			{
				throw new IllegalArgumentException("invalid parameters");
			}
			// The filter derives both coefficient arrays from A and B. For A = 1 and B = 0 they
			// are a = {0.5, -1, 0, 0.667} and b = {-0.167, 1, -2, 1.333}.
			StackInterpolator.CubicFilter cubic = new StackInterpolator.CubicFilter(this, A, B);
			this.filter = cubic;
			double[] a = cubic.getACoefficients();
			double[] b = cubic.getBCoefficients();
			// Eight doubles are sent, the four a coefficients followed by the four b coefficients.
			new StackInterpolator.Specific(this, SINTERP_SET).pack(SinterpSetMessageType.SINTERP_SET_FILTER_PARAM).pack(0)
				.pack(a[0]).pack(a[1]).pack(a[2]).pack(a[3])
				.pack(b[0]).pack(b[1]).pack(b[2]).pack(b[3]).send();
		} // ( double, double )

		public void setCubicFilter( double[] a, double[] b)
		{
			// Only null and array lengths are checked here; the coefficient values themselves are
			// taken as given.
			if (a == null || b == null || a.Length != 4 || b.Length != 4)
			{
				throw new IllegalArgumentException("invalid parameters");
			}
			// CubicFilter copies the arrays, so later changes to the caller's arrays do not reach
			// the stored filter. The message reads the caller's arrays, which hold the same values
			// at this moment.
			this.filter = new StackInterpolator.CubicFilter(this, a, b);
			new StackInterpolator.Specific(this, SINTERP_SET).pack(SinterpSetMessageType.SINTERP_SET_FILTER_PARAM).pack(0)
				.pack(a[0]).pack(a[1]).pack(a[2]).pack(a[3])
				.pack(b[0]).pack(b[1]).pack(b[2]).pack(b[3]).send();
		} // ( double[], double[] )

		public StackInterpolator.CubicFilter getCubicFilter()
		{
			return this.filter;
		} // ()

		public void addComputeEventListener( Proxy.Listener listener)
		{
			// Listeners are keyed by PRE_SINTERPCOMPUTE, the same type that constructEvent turns
			// into a ComputeEvent.
			this.addEventListener(PRE_SINTERPCOMPUTE, listener);
		} // ( Proxy.Listener )

		public void removeComputeEventListener( Proxy.Listener listener)
		{
			this.removeEventListener(PRE_SINTERPCOMPUTE, listener);
		} // ( Proxy.Listener )

	// * ******************************** *

	// Inner class for packing and sending SINTERP_SET messages to native

		private class Specific
		{
			/// <summary>
			/// Wraps a Proxy.Specific so each pack returns this wrapper, which lets the setters
			/// chain pack calls and end with send.
			/// </summary>
			private readonly StackInterpolator outer;

			public Specific( StackInterpolator outer, int type)
			{
				this.outer = outer;
				this.Inner = new Proxy.Specific(outer.me(), type);
            } // ( StackInterpolator, int )

			private readonly Proxy.Specific Inner;
		
			public virtual void send()
			{
				this.Inner.send();
			} // ()
			
			/// <summary>
			/// The int and double overloads decide which Proxy.Specific pack is called, so the C#
			/// type of the argument picks how the value is packed.
			/// </summary>
			public virtual StackInterpolator.Specific pack( int value)
			{
                this.Inner.pack(value);
                return this;
			} // ( int )
			
			public virtual StackInterpolator.Specific pack( double value)
			{
				this.Inner.pack(value);
                return this;
			} // ( double )
			
		} // class Specific

	// * ******************************** *

	// Inner class holding the resample ratio values

		private class Ratio
		{
			/// <summary>
			/// Codes for the two resample ratios, sent by setResampleRatio and matched by
			/// ComputeEvent.getResampleRatio.
			/// </summary>
			public const int _21 = 21;
			public const int _11 = 22;
	
			private Ratio()
            {
			} // ( )
			
		} // class Ratio

	// * ******************************** *

	// Inner classes for selecting resample ratio, automate the const values

		public class ResampleRatio : Ordinal
		{
			/// <summary>
			/// Declared before the instances because C# runs static initializers in textual order.
			/// If it were moved below them, it would still be null when each instance hands it to
			/// the Ordinal base.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();
            public static readonly StackInterpolator.ResampleRatio _21 = new ResampleRatio("_21", Ratio._21);
            public static readonly StackInterpolator.ResampleRatio _11 = new ResampleRatio("_11", Ratio._11);
	
			private ResampleRatio( string name, int value): base (name, value, ordinals)
            {
			} // ( string, int )
		} // class ResampleRatio

	// * ******************************** *

	// Inner class for setting the interpolation policy, automate the const values

		private class Interpolation
		{
			/// <summary>
			/// Codes between 10 and 21, sent by setInterpolationPolicy and mapped back to policies
			/// by ComputeEvent.getInterpolationPolicy.
			/// </summary>
			public const int NearestNeighborLinear = 10;
			public const int LinearLinear = 11;
			public const int NearestNeighborCubic = 12;
			public const int LinearCubic = 13;
			public const int CubicCubic = 14;
			public const int CubicNone = 15;
			public const int NearestNeighborNearestNeighbor = 16;
			public const int NearestNeighborNone = 17;
			public const int CubicLinear = 18;
			public const int CubicNearestNeighbor = 19;
			public const int LinearNone = 20;
			public const int LinearNearestNeighbor = 21;
	
			private Interpolation()
            {
			} // ( )
			
		} // class Interpolation

	// * ******************************** *

		public class InterpolationPolicy: Ordinal
		{
			/// <summary>
			/// Must stay above the instances, for the same initializer-order reason as in
			/// ResampleRatio.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();
            public static readonly StackInterpolator.InterpolationPolicy NearestNeighborLinear = new InterpolationPolicy("NearestNeighborLinear", Interpolation.NearestNeighborLinear);
            public static readonly StackInterpolator.InterpolationPolicy LinearLinear = new InterpolationPolicy("LinearLinear", Interpolation.LinearLinear);
            public static readonly StackInterpolator.InterpolationPolicy NearestNeighborCubic = new InterpolationPolicy("NearestNeighborCubic", Interpolation.NearestNeighborCubic);
            public static readonly StackInterpolator.InterpolationPolicy LinearCubic = new InterpolationPolicy("LinearCubic", Interpolation.LinearCubic);
            public static readonly StackInterpolator.InterpolationPolicy CubicCubic = new InterpolationPolicy("CubicCubic", Interpolation.CubicCubic);
            public static readonly StackInterpolator.InterpolationPolicy CubicNone = new InterpolationPolicy("CubicNone", Interpolation.CubicNone);
            public static readonly StackInterpolator.InterpolationPolicy NearestNeighborNearestNeighbor = new InterpolationPolicy("NearestNeighborNearestNeighbor", Interpolation.NearestNeighborNearestNeighbor);
            public static readonly StackInterpolator.InterpolationPolicy NearestNeighborNone = new InterpolationPolicy("NearestNeighborNone", Interpolation.NearestNeighborNone);
            public static readonly StackInterpolator.InterpolationPolicy CubicLinear = new InterpolationPolicy("CubicLinear", Interpolation.CubicLinear);
            public static readonly StackInterpolator.InterpolationPolicy CubicNearestNeighbor = new InterpolationPolicy("CubicNearestNeighbor", Interpolation.CubicNearestNeighbor);
            public static readonly StackInterpolator.InterpolationPolicy LinearNone = new InterpolationPolicy("LinearNone", Interpolation.LinearNone);
            public static readonly StackInterpolator.InterpolationPolicy LinearNearestNeighbor = new InterpolationPolicy("LinearNearestNeighbor", Interpolation.LinearNearestNeighbor);
	
			private InterpolationPolicy( string name, int value): base (name, value, ordinals)
            {
			} // ( string, int )
		} // class InterpolationPolicy

	// * ******************************** *

		public class ResampleFormat: Ordinal
		{
			private static java.util.Vector ordinals = new java.util.Vector();
            /// <summary>
            /// Codes between 0 and 5, sent as the value of the SINTERP_SET_OUTPUT_PIXTYPE setting.
            /// </summary>
            public static readonly StackInterpolator.ResampleFormat Unsigned8 = new ResampleFormat("Unsigned8", 0);
            public static readonly StackInterpolator.ResampleFormat Unsigned12 = new ResampleFormat("Unsigned12", 1);
            public static readonly StackInterpolator.ResampleFormat Unsigned16 = new ResampleFormat("Unsigned16", 2);
            public static readonly StackInterpolator.ResampleFormat Signed16 = new ResampleFormat("Signed16", 3);
            public static readonly StackInterpolator.ResampleFormat FloatScalar16 = new ResampleFormat("FloatScalar16", 4);
            public static readonly StackInterpolator.ResampleFormat NoChange = new ResampleFormat("NoChange", 5);
	
			private ResampleFormat( string name, int value): base (name, value, ordinals)
            {
			} // ( string, int )
		} // class ResampleFormat

	// * ******************************** *

	// Inner class holding the SINTERP_SET message subtypes

		private class SinterpSetMessageType
		{
			/// <summary>
			/// Subtype codes. Each setter packs one of them as the first int of its SINTERP_SET
			/// body to say which setting the following value is for.
			/// </summary>
			public const int SINTERP_SET_DELTA_PRIORITY = 0;
			public const int SINTERP_SET_FILTER = 1;
			public const int SINTERP_SET_SRATE = 2;
			public const int SINTERP_SET_OUTPUT_PIXTYPE = 3;
			private readonly StackInterpolator outer;
			public const int SINTERP_SET_DEBUG = 4;
			public const int SINTERP_SET_FILTER_PARAM = 5;
			public const int SINTERP_SET_INTERACTIVITY = 6;
	
			private SinterpSetMessageType( StackInterpolator outer)
            {
				this.outer = outer;
            } // ( StackInterpolator )
			
		} // class SinterpSetMessageType

	// * ******************************** *

		public class CubicFilter
		{
			/// <summary>
			/// Four coefficients each, always fresh copies made by setCubicFilter, never the
			/// caller's arrays.
			/// </summary>
			public double[] a;
	
			public double[] b;
	
			public double A;
	
			public double B;
	
			private readonly StackInterpolator outer;
	
			public CubicFilter( StackInterpolator c, double[] a, double[] b)
			{
				this.outer = c;
				// The array constructor checks only null and length; the A/B constructor below
				// checks the [0, 1] range instead.
				if (a == null || b == null || a.Length != 4 || b.Length != 4)
				{
					throw new IllegalArgumentException("invalid parameters");
				}
				this.setCubicFilter(a, b);
			} // ( StackInterpolator, double[], double[] )
			
			public CubicFilter( StackInterpolator c, double A, double B)
			{
				this.outer = c;
				if (A < 0.0 || A > 1.0 || B < 0.0 || B > 1.0)
				{
					throw new IllegalArgumentException("invalid parameters");
				}
				this.setCubicFilter(A, B);
			} // ( StackInterpolator, double, double )
			
			public virtual void setCubicFilter( double[] a, double[] b)
			{
				if (a == null || b == null || a.Length != 4 || b.Length != 4)
				{
					throw new IllegalArgumentException("invalid parameters");
				}
				// New arrays are allocated on every call, so copies returned earlier by the
				// getters keep their old values.
				this.a = new double[4];
				this.b = new double[4];
				this.a[0] = a[0];
				this.a[1] = a[1];
				this.a[2] = a[2];
				this.a[3] = a[3];
				this.b[0] = b[0];
				this.b[1] = b[1];
				this.b[2] = b[2];
				this.b[3] = b[3];
				// A and B are recovered by inverting the formulas in setCubicFilter(A, B): a[3] =
				// (6 - 2A) / 6 gives A = 3 * (1 - a[3]), and b[3] = (8A + 24B) / 6 gives B = (6 *
				// b[3] - 8A) / 24.
				this.A = 3.0 * (1.0 - a[3]);
				this.B = (6.0 * b[3] - 8.0 * this.A) / 24.0;
			} // ( double[], double[] )
			
			public virtual void setCubicFilter( double A, double B)
			{
				if (A < 0.0 || A > 1.0 || B < 0.0 || B > 1.0)
				{
					throw new IllegalArgumentException("invalid parameters");
				}
				double[] array1 = new double[4];
				double[] array2 = new double[4];
				// For A = 0 and B = 0 this yields a = {2, -3, 0, 1} and b = {0, 0, 0, 0}.
				array1[0] = (12.0 - 9.0 * A - 6.0 * B) / 6.0;
				array1[1] = (-18.0 + 12.0 * A + 6.0 * B) / 6.0;
				array1[2] = 0.0;
				array1[3] = (6.0 - 2.0 * A) / 6.0;
				array2[0] = (-A - 6.0 * B) / 6.0;
				array2[1] = (6.0 * A + 30.0 * B) / 6.0;
				array2[2] = (-12.0 * A - 48.0 * B) / 6.0;
				array2[3] = (8.0 * A + 24.0 * B) / 6.0;
				// The array overload also recomputes A and B from a[3] and b[3]. They are then
				// overwritten with the given values, so the stored pair is exactly what the caller
				// passed, without rounding from the round trip.
				this.setCubicFilter(array1, array2);
				this.A = A;
				this.B = B;
			} // ( double, double )
			
			public virtual double getACoefficient()
			{
				return this.A;
			} // ()
			
			public virtual double[] getACoefficients()
			{
				// Returns a copy, so a caller cannot change the filter's state through the result.
				double[] array = new double[4];  
				array[0] = this.a[0];
				array[1] = this.a[1];
				array[2] = this.a[2];
				array[3] = this.a[3];
				return array;
			} // ()
			
			public virtual double[] getBCoefficients()
			{
				double[] array = new double[4];  
				array[0] = this.b[0];
				array[1] = this.b[1];
				array[2] = this.b[2];
				array[3] = this.b[3];
				return array;
			} // ()
			
			public virtual double getBCoefficient()
			{
				return this.B;
			} // ()
			
		} // class CubicFilter

		// * ******************************** *

		public sealed class ComputeEvent : Proxy.Event
		{
			private readonly int interp_mode;
			private readonly int resamp_rate;
			private readonly int percentage_complete;

			/// <summary>
			/// After the base constructor has run, three ints are read in this fixed order:
			/// interpolation code, resample ratio code, then the percentage.
			/// </summary>
			public ComputeEvent( Proxy source, ReadBuffer message) : base (source, message)
			{
				this.interp_mode = message.getInt();
				this.resamp_rate = message.getInt();
				this.percentage_complete = message.getInt();
			} // ( Proxy, ReadBuffer )
	
			public StackInterpolator.InterpolationPolicy getInterpolationPolicy()
			{
				StackInterpolator.InterpolationPolicy interpolationPolicy;
                // Maps the raw code back to its shared ordinal instance; any code outside 10 to 21
                // gives null.
                switch (this.interp_mode)
                {
                    case Interpolation.CubicCubic:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.CubicCubic;
                        break;
                    case Interpolation.CubicLinear:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.CubicLinear;
                        break;
                    case Interpolation.CubicNearestNeighbor:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.CubicNearestNeighbor;
                        break;
                    case Interpolation.CubicNone:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.CubicNone;
                        break;
                    case Interpolation.LinearCubic:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.LinearCubic;
                        break;
                    case Interpolation.LinearLinear:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.LinearLinear;
                        break;
                    case Interpolation.LinearNearestNeighbor:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.LinearNearestNeighbor;
                        break;
                    case Interpolation.LinearNone:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.LinearNone;
                        break;
                    case Interpolation.NearestNeighborCubic:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.NearestNeighborCubic;
                        break;
                    case Interpolation.NearestNeighborLinear:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.NearestNeighborLinear;
                        break;
                    case Interpolation.NearestNeighborNearestNeighbor:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.NearestNeighborNearestNeighbor;
                        break;
                    case Interpolation.NearestNeighborNone:
                        interpolationPolicy = StackInterpolator.InterpolationPolicy.NearestNeighborNone;
                        break;
                    default:
                        interpolationPolicy = default(StackInterpolator.InterpolationPolicy);
                        break;
                }
                return interpolationPolicy;
            } // ()
			
			public StackInterpolator.ResampleRatio getResampleRatio()
			{
				StackInterpolator.ResampleRatio resampleRatio;
                // Codes other than 21 and 22 give null.
                switch (this.resamp_rate)
                {
                    case Ratio._11:
                        resampleRatio = StackInterpolator.ResampleRatio._11;
                        break;
                    case Ratio._21:
                        resampleRatio = StackInterpolator.ResampleRatio._21;
                        break;
                    default:
                        resampleRatio = default(StackInterpolator.ResampleRatio);
                        break;
                }

				return resampleRatio;
			} // ()
			
			public int getPercentageComplete()
			{
				// Returned exactly as received, with no clamping to the 0 to 100 range.
				return this.percentage_complete;
			} // ()
		
		} // class ComputeEvent
		
		// * ******************************** *
	} // StackInterpolator
}
