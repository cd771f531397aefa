/*
 * Acts as the client-side proxy for a filter object reached through a Connection. It keeps local
 * copies of its settings (input handle, delta priority, operation, kernel half-size and compute
 * mode), and each setter sends a Specific message tagged with one of the FILT2_* codes. Operation
 * and Policy are registries of named numbered values, with lookups by name or by number. Inbound
 * traffic comes back through constructEvent, which builds a FinishEvent for type 100, and through
 * constructError, which maps major codes 1801 to 1810 to the error classes here. setKernel works
 * by re-sending setOperation, because the kernel only travels inside the FILT2_SET message.
 */
#region Using directives

using System;
using com.ms.vjsharp.lang;

using lornevia.toolkit;
using lornevia.toolkit.utility;

#endregion

namespace lornevia.toolkit.imaging
{
	/// <summary>
	/// Because it implements Topology.RasterExporter, a Filter can itself be passed to another
	/// Filter's setInput to chain filters.
	/// </summary>
	public sealed class Filter
		 : Proxy,
			Topology.RasterExporter
	{
		/// <summary>
		/// Handle of the upstream proxy, as returned by the inherited setInput; getInput turns it
		/// back into an object through fromHandle.
		/// </summary>
		public int input;

		/// <summary>
		/// Local copy of the last value given to setDeltaPriority; getDeltaPriority returns it
		/// without asking the remote side.
		/// </summary>
		public int delta = 0;

		public class Operation
			: HashOrdinal
		{
			/// <summary>
			/// Every Operation, including each Spatial, Statistical, Functional and Frequency
			/// value, hands this list to HashOrdinal, and both lookup overloads search it.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();

			/// <summary>
			/// Its value of -1 lies outside every family's numbering.
			/// </summary>
			public static readonly Operation Unknown = new Operation("Unknown", -1);

			// The kinds share Operation's list, so each is numbered in its own hundred.
			public sealed class Spatial
				: Operation
			{
				public static readonly Spatial Identity = new Spatial("Identity", 1);
				public static readonly Spatial Unsharp = new Spatial("Unsharp", 2);
				public static readonly Spatial EnhancedUnsharp = new Spatial("EnhancedUnsharp", 3);
				public static readonly Spatial Sobel = new Spatial("Sobel", 4);
				public static readonly Spatial EnhancedSobel = new Spatial("EnhancedSobel", 5);
				public static readonly Spatial Median = new Spatial("Median", 6);
				public static readonly Spatial Gaussian = new Spatial("Gaussian", 7);
				public static readonly Spatial Correlation = new Spatial("Correlation", 8);
				public static readonly Spatial WeightedEnhancedUnsharp = new Spatial("WeightedEnhancedUnsharp", 9);
				public static readonly Spatial Convolution = new Spatial("Convolution", 10);

				private Spatial(string name, int value)
					: base(name, value) {}


				/// <summary>
				/// Holds only constants, and the constructor ignores the Spatial passed to it.
				/// </summary>
				public sealed class Parameter
				{
					public const int scale = 0;
					public const int profile = 0;
					public const int kernel = 0;

					public Parameter(Spatial outer)
					{}
					/// <summary>
					/// The value returned is the shallow copy from object.MemberwiseClone, not the
					/// result of the ObjectImpl.clone call.
					/// </summary>
					public new object MemberwiseClone()
					{
						com.ms.vjsharp.lang.ObjectImpl.clone(this);
						return base.MemberwiseClone();
					}
					public override string ToString()
					{ return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
				}
			}


			public sealed class Statistical
				: Operation
			{
				public static readonly Statistical Rank = new Statistical("Rank", 101);
				public static readonly Statistical Minimum = new Statistical("Minimum", 102);
				public static readonly Statistical Erosion = new Statistical("Erosion", 103);
				public static readonly Statistical Maximum = new Statistical("Maximum", 104);
				public static readonly Statistical Dilation = new Statistical("Dilation", 105);
				public static readonly Statistical Median = new Statistical("Median", 106);
				public static readonly Statistical Mean = new Statistical("Mean", 107);
				public static readonly Statistical Sigma = new Statistical("Sigma", 108);
				public static readonly Statistical GlobalHistogramEqualisation = new Statistical("GlobalHistogramEqualisation", 109);
				public static readonly Statistical LocalHistogramEqualisation = new Statistical("LocalHistogramEqualisation", 110);

				private Statistical(string name, int value)
					: base(name, value) {}
				

				public sealed class Parameter
				{
					public const int rank = 0;

					public Parameter(Statistical outer)
					{}
					public new object MemberwiseClone()
					{
						com.ms.vjsharp.lang.ObjectImpl.clone(this);
						return base.MemberwiseClone();
					}
					public override string ToString()
					{ return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
				}
			}


			public sealed class Functional
				: Operation
			{
				public static readonly Functional PixelValueTransformation = new Functional("PixelValueTransformation", 201);
				public static readonly Functional WindowDisk = new Functional("WindowDisk", 202);
				public static readonly Functional WindowHanning = new Functional("WindowHanning", 203);
				public static readonly Functional WindowBartlett = new Functional("WindowBartlett", 204);
				public static readonly Functional WindowRadial = new Functional("WindowRadial", 205);

				private Functional(string name, int value)
					: base(name, value) {}


				public sealed class Parameter
				{
					public const int radius = 0;
					public const int samples = 0;
					public const int pvx = 0;
					public const int profile = 0;
					
					public Parameter(Functional outer)
					{}
					public new object MemberwiseClone()
					{
						com.ms.vjsharp.lang.ObjectImpl.clone(this);
						return base.MemberwiseClone();
					}
					public override string ToString()
					{ return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
				}
			}


			public sealed class Frequency
				: Operation
			{
				public static readonly Frequency IdealLowPass = new Frequency("IdealLowPass", 301);
				public static readonly Frequency IdealHighPass = new Frequency("IdealHighPass", 302);
				public static readonly Frequency ButterworthLowPass = new Frequency("ButterworthLowPass", 303);
				public static readonly Frequency ButterworthHighPass = new Frequency("ButterworthHighPass", 304);
				public static readonly Frequency HanningLowPass = new Frequency("HanningLowPass", 305);
				public static readonly Frequency HanningHighPass = new Frequency("HanningHighPass", 306);
				public static readonly Frequency Radial = new Frequency("Radial", 307);
				public static readonly Frequency HammingLowPass = new Frequency("HammingLowPass", 308);
				public static readonly Frequency HammingHighPass = new Frequency("HammingHighPass", 309);
				public static readonly Frequency GeneralHammingLowPass = new Frequency("GeneralHammingLowPass", 310);
				public static readonly Frequency GeneralHammingHighPass = new Frequency("GeneralHammingHighPass", 311);
				public static readonly Frequency HorizontalMultiplier = new Frequency("HorizontalMultiplier", 312);
				public static readonly Frequency VerticalMultiplier = new Frequency("VerticalMultiplier", 313);

				private Frequency(string name, int value)
					: base(name, value) {}


				public sealed class Parameter
				{
					public const int cutoffFrequency = 0;
					public const int radialScalar = 0;
					public const int generalHammingScalar = 1;
					public const int profile = 0;

					public Parameter(Frequency outer)
					{}
					public new object MemberwiseClone()
					{
						com.ms.vjsharp.lang.ObjectImpl.clone(this);
						return base.MemberwiseClone();
					}
					public override string ToString()
					{ return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
				}
			}


			/// <summary>
			/// Public, so callers can build operations beyond the predefined ones; the name and
			/// value go to HashOrdinal together with the shared list.
			/// </summary>
			public Operation(string name, int value)
				: base(name, value, ordinals)
			{}

			
			/// <summary>
			/// Returns the number that seek finds for the name, not an Operation object.
			/// </summary>
			public new static int lookup(string name)
			{ int value = seek(name, ordinals); return value; }


			/// <summary>
			/// Never returns null: when no Operation matches, it builds one named after the number,
			/// so lookup(999) gives an Operation named "999" with value 999.
			/// </summary>
			public new static Operation lookup(int value)
			{
				object result = seek(value, ordinals);
				if (result is Operation)
					return ((Operation) result);
				return new Operation(""+value, value);
			}
		}

		/// <summary>
		/// Message type codes given to Specific; setDeltaPriority, setOperation and setComputeMode
		/// each send one of them.
		/// </summary>
		private const int FILT2_DELTA_PRIORITY = 820;
		private const int FILT2_SET = 540;
		private const int FILT2_SET_COMPUTE_MODE = 821;

		/// <summary>
		/// Immutable half-extents of the kernel, sent as two ints after the operation value;
		/// ToString on HalfSize(3, 2) gives "(3x2)".
		/// </summary>
		public sealed class HalfSize
		{
			public readonly int x;
			public readonly int y;

			public HalfSize(int x, int y) { this.x = x; this.y = y; }

			/// <summary>
			/// Square kernel: HalfSize(2) is the same as HalfSize(2, 2).
			/// </summary>
			public HalfSize(int dim) { x = y = dim; }

			public override string ToString()
			{
				java.lang.StringBuffer buffer = new java.lang.StringBuffer();
				buffer.append("(").append(x).append("x").append(y).append(")");
				return buffer.ToString();
			}
			public new object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		private Operation op2 = Operation.Statistical.Dilation, op3 = Operation.Functional.WindowDisk;

		private Operation op4 = Operation.Frequency.GeneralHammingHighPass;

		/// <summary>
		/// Assigning this field directly sends nothing; setOperation also sends the operation and
		/// switches the compute mode.
		/// </summary>
		public Operation operation = Operation.Spatial.Identity;

		/// <summary>
		/// Starts at (0, 0) and is sent with every setOperation call.
		/// </summary>
		public HalfSize kernel = new HalfSize(0, 0);

		/// <summary>
		/// The value of each mode is what setComputeMode sends.
		/// </summary>
		public sealed class ComputeMode
			: Ordinal
		{
			private ComputeMode(string name, int value)
				: base(name, value) {}

			public static ComputeMode Opportunistic = new ComputeMode("Opportunistic", 32);
			public static ComputeMode OnDemand = new ComputeMode("On Demand", 16);
			public override object MemberwiseClone()
			{ return base.MemberwiseClone(); }
		}

		/// <summary>
		/// setComputeMode compares against this field, so a first setComputeMode(Opportunistic)
		/// sends nothing.
		/// </summary>
		public ComputeMode mode = ComputeMode.Opportunistic;

		private const int FILT2_EXCEPT = 548;

		public class Policy
			: HashOrdinal
		{
			/// <summary>
			/// Each subfamily below hands its own list to the three-argument constructor instead,
			/// so Border, Negative, Overflow, Underflow and Precision keep separate name sets, and
			/// their values overlap: Border.Zero and Negative.Ignore are both 0.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();

			public static readonly Policy Unknown = new Policy("Unknown", -1);

			public Policy(string name, int value, java.util.Vector ordinals)
				: base(name, value, ordinals) {}

			public Policy(string name, int value) : base(name, value, ordinals) {}


			/// <summary>
			/// Its value picks the policy family that setExceptionPolicy addresses, and
			/// lookup(Exception, name) uses it to pick which subfamily's lookup to call.
			/// </summary>
			public sealed class Exception
				: Policy
			{
				private static java.util.Vector ordinals = new java.util.Vector();

				public static readonly Exception Border = new Exception("Border", 0);
				public static readonly Exception Negative = new Exception("Negative", 1);
				public static readonly Exception Overflow = new Exception("Overflow", 2);
				public static readonly Exception Underflow = new Exception("Underflow", 3);
				public static readonly Exception Precision = new Exception("Precision", 4);

				public Exception(string name, int value)
					: base(name, value, ordinals) {}
				
				public new static int lookup(string name)
				{ int value = seek(name, ordinals); return value; }
			};

			public new static int lookup(string name)
			{ int value = seek(name, ordinals); return value; }

			public new static Policy lookup(int value)
			{
				object result = seek(value, ordinals);
				if (result is Policy)
					return ((Policy) result);
				// As in Operation.lookup, a miss yields a new Policy named after the number rather
				// than null.
				return new Policy(""+value, value);
			}

			public sealed class Border
				: Policy
			{
				private static java.util.Vector ordinals = new java.util.Vector();

				public static readonly Border Zero = new Border("Zero", 0);
				public static readonly Border Ignore = new Border("Ignore", 1);
				public static readonly Border Extend = new Border("Extend", 2);
				public static readonly Border Wrap = new Border("Wrap", 3);

				public Border(string name, int value)
					: base(name, value, ordinals)
				{}

				public new static int lookup(string name)
				{ int value = seek(name, ordinals); return value; }
			}

			public sealed class Negative
				: Policy
			{
				private static java.util.Vector ordinals = new java.util.Vector();

				public static readonly Negative Ignore = new Negative("Ignore", 0);
				public static readonly Negative Zero = new Negative("Zero", 1);
				public static readonly Negative Remap = new Negative("Remap", 2);
				public static readonly Negative Shift = new Negative("Shift", 3);

				public Negative(string name, int value)
					: base(name, value, ordinals)
				{}

				public new static int lookup(string name)
				{ int value = seek(name, ordinals); return value; }
			}

			public sealed class Overflow
				: Policy
			{
				private static java.util.Vector ordinals = new java.util.Vector();

				public static readonly Overflow Truncate = new Overflow("Truncate", 0);
				public static readonly Overflow Remap = new Overflow("Remap", 1);
				public static readonly Overflow Scale = new Overflow("Scale", 2);

				public Overflow(string name, int value)
				: base(name, value, ordinals)
				{}

				public new static int lookup(string name)
				{ int value = seek(name, ordinals); return value; }
			}

			public sealed class Underflow
				: Policy
			{
				private static java.util.Vector ordinals = new java.util.Vector();

				public static readonly Underflow Truncate = new Underflow("Truncate", 0);
				public static readonly Underflow Remap = new Underflow("Remap", 1);
				public static readonly Underflow Scale = new Underflow("Scale", 2);

				public Underflow(string name, int value)
					: base(name, value, ordinals)
				{}

				public new static int lookup(string name)
				{ int value = seek(name, ordinals); return value; }
			}

			public sealed class Precision
				: Policy
			{
				private static java.util.Vector ordinals = new java.util.Vector();

				public static readonly Precision Ignore = new Precision("Ignore", 0);
				public static readonly Precision Scale1 = new Precision("Scale1", 1);
				public static readonly Precision Scale2 = new Precision("Scale2", 2);
				public static readonly Precision Scale4 = new Precision("Scale4", 3);
				public static readonly Precision Scale8 = new Precision("Scale8", 4);

				public Precision(string name, int value)
				: base(name, value, ordinals)
				{}

				public new static int lookup(string name)
				{ int value = seek(name, ordinals); return value; }
			}

			/// <summary>
			/// A leading '#' bypasses the families, so "#7" gives 7 for any exception; text after
			/// '#' that is not an integer makes the Integer constructor throw
			/// NumberFormatException. Otherwise the name is looked up in the family matching the
			/// exception's value, and Unknown.value (-1) is returned when the exception matches
			/// none of the five.
			/// </summary>
			public int lookup(Exception exception, string name)
			{
				if (StringImpl.charAt(name, 0) == '#')
					return (new java.lang.Integer(StringImpl.substring(name, 1)).intValue());
				if (exception.value == Exception.Border.value)
					return Border.lookup(name);
				if (exception.value == Exception.Negative.value)
					return Negative.lookup(name);
				if (exception.value == Exception.Overflow.value)
					return Overflow.lookup(name);
				if (exception.value == Exception.Underflow.value)
					return Underflow.lookup(name);
				if (exception.value == Exception.Precision.value)
					return Precision.lookup(name);
				return Unknown.value;
			}
		}

		/// <summary>
		/// Type tag sent ahead of parameter data. setParameter sends TypeInt for int arrays and
		/// TypeDouble for double arrays, doubles and parsed strings.
		/// </summary>
		private sealed class CType
			: Ordinal
		{
			public static readonly CType TypeNull = new CType("Null", 0);
			public static readonly CType TypeInt = new CType("Integer", 1);
			public static readonly CType TypeDouble = new CType("Double", 2);
			private CType(string name, int value)
				: base(name, value) {}
			public override object MemberwiseClone()
			{ return base.MemberwiseClone(); }
		}

		/// <summary>
		/// Message codes for the setParameter overloads: FILT2_PWL for profiles, FILT2_BUFFER for
		/// arrays and FILT2_CONS for single values.
		/// </summary>
		private const int FILT2_PWL = 546;
		private const int FILT2_BUFFER = 542;
		private const int FILT2_CONS = 544;



		/// <summary>
		/// Event type that constructEvent turns into a FinishEvent and under which finish listeners
		/// are registered.
		/// </summary>
		private const int PRE_FILT2FINISH = 100;

		public sealed class FinishEvent
			: Proxy.Event
		{
			public readonly int operation;
			public readonly int xhalf;
			public readonly int yhalf;

			/// <summary>
			/// Reads three ints in this order (operation, x half-size, y half-size), so the message
			/// must carry them in that order.
			/// </summary>
			public FinishEvent(Proxy source, ReadBuffer message)
				: base(source, message)
			{
				operation = message.getInt();
				xhalf = message.getInt();
				yhalf = message.getInt();
			}
			
			public HalfSize getKernel()
			{
				return new HalfSize(xhalf,yhalf);
			}

			/// <summary>
			/// Goes through Operation.lookup(int), so an unrecognised number yields a numbered
			/// Operation rather than null.
			/// </summary>
			public Operation getOperation()
			{
				Operation result = Operation.lookup(operation);
				return (result);
			}

			/// <summary>
			/// For operation 4 with half-sizes 3 and 3 this appends "::[4] (3x3)" to the base text.
			/// </summary>
			public override string ToString()
			{
				String text = new java.lang.StringBuffer().append(
					base.ToString()).append("::[").append(
					operation).append("] ").append(getKernel().ToString()).
					ToString();
				return (text);
			}
		}

		/// <summary>
		/// Same as the constructor, but typed for an ImagingConnection.
		/// </summary>
		public static Filter newInstance(ImagingConnection connection)
		{
			return new Filter(connection);
		}

		public Filter(Connection connection)
			: base(connection, 116) {}


		public class BaseError
			: Proxy.BaseError
		{
			/// <summary>
			/// The codes below run from 1801 to 1810, the range that constructError checks.
			/// </summary>
			private const int PR_ERR_FILT2 = 1800;

			public const int UnknownOperation = 1801;
			public const int BadIndex = 1802;
			public const int UnsupportedFormat = 1803;
			public const int UnsupportedSize = 1804;
			public const int UnsupportedKernelSize = 1805;
			public const int UnsupportedBorderPolicy = 1806;
			public const int UnsupportedNegativePolicy = 1807;
			public const int UnsupportedOverflowPolicy = 1808;
			public const int UnsupportedUnderflowPolicy = 1809;
			public const int UnsupportedPrecisionPolicy = 1810;

			public BaseError(Filter owner, ReadBuffer message)
				: base(owner, message) {}
		}

		public class UnknownOperationError
			: BaseError
		{
			public UnknownOperationError(Filter owner, ReadBuffer message)
				: base(owner, message)
			{}

			/// <summary>
			/// With a minor code of 7 the text reads "... operation [7] failed".
			/// </summary>
			public override string specific()
			{
				String text = new java.lang.StringBuffer().
					append("... operation [").
					append(getMinor()).
					append("] failed").
					ToString();
				return (text);
			}
		}

		public class IllegalKernelWarning
			: BaseError
		{
			public IllegalKernelWarning(Filter owner, ReadBuffer message)
				: base(owner, message) {}

			public override string specific()
			{
				String text = new java.lang.StringBuffer().
					append("... illegal kernel size: ").
					append(getMinor()).
					ToString();
				return (text);
			}
		}


		/// <summary>
		/// Any type other than PRE_FILT2FINISH yields null.
		/// </summary>
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			switch (type)
			{
				case (int) PRE_FILT2FINISH:
					return new FinishEvent(this, message);
				default: return null;
			}
		}

		/// <summary>
		/// Passes the current handle and slot 1 to the inherited setInput and keeps the handle it
		/// returns. An exporter that is not a Proxy makes the cast throw InvalidCastException.
		/// </summary>
		public void setInput(Topology.RasterExporter input)
		{
			this.input = setInput(this.input, (Proxy) input, 1);
		}

		public Topology.RasterExporter getInput()
		{ return (Topology.RasterExporter) fromHandle(input); }


		/// <summary>
		/// The field is updated before sending, so it holds the new value even if sending throws.
		/// </summary>
		public void setDeltaPriority(int delta)
		{
			this.delta = delta;
			new Specific(this, FILT2_DELTA_PRIORITY).pack(delta).send();
		}

		public int getDeltaPriority()
		{ return (delta); }


		/// <summary>
		/// Identity selects Opportunistic and every other operation selects OnDemand, and that mode
		/// message goes out before FILT2_SET. FILT2_SET then carries the operation value and both
		/// half-sizes: Sobel with kernel (1, 1) sends 4, 1, 1.
		/// </summary>
		public void setOperation(Operation operation)
		{
			this.operation = operation;
			if (operation == Operation.Spatial.Identity)
				setComputeMode(ComputeMode.Opportunistic);
			else
				setComputeMode(ComputeMode.OnDemand);
			new Specific(this, FILT2_SET).
				pack(operation.value).pack(kernel.x).pack(kernel.y).
				send();
		}

		public Operation getOperation()
		{ return operation; }


		/// <summary>
		/// The kernel has no message of its own, so it is re-sent through setOperation, which may
		/// also change the compute mode.
		/// </summary>
		public void setKernel(HalfSize kernel)
		{
			this.kernel = kernel;
			setOperation(operation);
		}

		public HalfSize getKernel()
		{ return kernel; }


		/// <summary>
		/// Compares by reference and sends only on a change, so repeated calls with the same mode
		/// produce no traffic.
		/// </summary>
		public void setComputeMode(ComputeMode mode)
		{
			if (this.mode != mode)
			{
				this.mode = mode;
				new Specific(this, FILT2_SET_COMPUTE_MODE).pack(mode.value).send();
			}
		}

		public ComputeMode getComputeMode()
		{ return mode; }


		/// <summary>
		/// Neither value is kept locally. The code does not check that the policy belongs to the
		/// family the exception names: Overflow with Overflow.Scale sends 2, 2.
		/// </summary>
		public void setExceptionPolicy(Policy.Exception exception, Policy policy)
		{
			new Specific(this, FILT2_EXCEPT).
				pack(exception.value).pack(policy.value).
				send();
		}

		public void setParameter(int index, lornevia.toolkit.utility.Profile pwl)
		{
			new Specific(this, FILT2_PWL).
				pack(index).
				pack(pwl).
				send();
		}

		/// <summary>
		/// Sends the index, the Double tag, the byte length at 8 per element, a 0, and then each
		/// element; three doubles give a length of 24. An empty array sends length 0 and no
		/// elements, and a null array throws at buffer.Length.
		/// </summary>
		public void setParameter(int index, double[] buffer)
		{
			Specific specific = new Specific(this, FILT2_BUFFER);
			specific.
				pack(index).
				pack(CType.TypeDouble.value).
				pack(buffer.Length*8).pack(0);
			for (int i = 0; i < buffer.Length; ++i)
				specific.pack(buffer[i]);
			specific.send();
		}

		/// <summary>
		/// Same layout as the double overload, at 4 bytes per element: five ints give a length of
		/// 20.
		/// </summary>
		public void setParameter(int index, int[] buffer)
		{
			Specific specific = new Specific(this, FILT2_BUFFER);
			specific.
				pack(index).
				pack(CType.TypeInt.value).
				pack(buffer.Length*4).pack(0);
			for (int i = 0; i < buffer.Length; ++i)
				specific.pack(buffer[i]);
			specific.send();
		}

		/// <summary>
		/// Parses the text first, so text that is not a number throws NumberFormatException before
		/// anything is sent; otherwise it behaves like the double overload.
		/// </summary>
		public void setParameter(int index, string value)
		{
			double dble = java.lang.Double.parseDouble(value);
			 new Specific(this, FILT2_CONS).
				pack(index).
				pack(CType.TypeDouble.value).
				pack(dble).
				send();
		}

		public void setParameter(int index, double value)
		{
			new Specific(this, FILT2_CONS).
				pack(index).
				pack(CType.TypeDouble.value).
				pack(value).
				send();
		}

		/// <summary>
		/// Listeners receive the FinishEvent objects that constructEvent builds for type 100.
		/// </summary>
		public void addFinishListener(Proxy.Listener listener)
		{ addEventListener(PRE_FILT2FINISH, listener); }

		public void removeFinishListener(Proxy.Listener listener)
		{ removeEventListener(PRE_FILT2FINISH, listener); }


		/// <summary>
		/// Within 1801 to 1810, only UnknownOperation and UnsupportedKernelSize get their own
		/// classes, and every other code in that range gets a plain BaseError. Codes outside the
		/// range go to Proxy.
		/// </summary>
		public override Proxy.Error constructError(
			int major, int minor, ReadBuffer message)
		{
			if (major >= BaseError.UnknownOperation &&
				major <= BaseError.UnsupportedPrecisionPolicy)
			{
				switch (major)
				{
					case BaseError.UnknownOperation:
						return new UnknownOperationError(this, message);
					case BaseError.UnsupportedKernelSize:
						return new IllegalKernelWarning(this, message);

					default: return new BaseError(this, message);
				}
			}
			return base.constructError(major, minor, message);
		}


		/// <summary>
		/// Each message is built from owner.me() and a type code; callers chain pack calls and
		/// finish with send.
		/// </summary>
		private class Specific
			: Proxy.Specific
		{
			public Specific(Filter owner, int type)
				: base(owner.me(), type)
			{}
		}
	}
}
