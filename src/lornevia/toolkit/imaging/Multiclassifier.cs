/*
 * A client-side proxy for a remote multi-classification volume object. It holds one volume input
 * and up to eight classifier inputs, keyed by slot index in a Hashtable. Each setter records its
 * value locally and then sends a Specific command message, and each getter returns only the local
 * copy. Inputs are linked to and unlinked from this proxy through the connection, with link type
 * 18 for the volume and 20 for classifiers. Messages of type 282 become FinishEvents and go to the
 * listeners added with addFinishEventListener.
 */
namespace lornevia.toolkit.imaging;

using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

[JavaInterfaces(
	"2;lornevia/toolkit/imaging/Topology+ClassificationExporter;lornevia/toolkit/imaging/Topology+VolumeExporter;")]
public sealed class Multiclassifier : lornevia.toolkit.Proxy, Topology.ClassificationExporter,
	Topology.VolumeExporter
{
	private const int PR_MULTCLASSVOL = 152;

	private const int PRE_MCLVOL_COMPUTE_FINISHED = 282;

	private const int MAXCL = 8;

	private const int MCLVOL_PROP_BASE = 8000;

	/// <summary>
	/// The single volume input; setInput replaces and relinks it, and it is null when none is
	/// attached.
	/// </summary>
	private Topology.VolumeExporter volume;

	private const int MCLVOL_CL_SET_INDEX = 2011;

	/// <summary>
	/// Maps a boxed slot index (0..7) to the classifier proxy linked in that slot; only occupied
	/// slots have keys.
	/// </summary>
	private java.util.Hashtable clinputs;

	private const int MCLVOL_DELTA_PRIORITY = 2019;

	private int delta;

	private const int MCLVOL_SET_OP = 2012;

	[JavaFlags(0)]
	public Multiclassifier.OperationPolicy policy;

	private const int MCLVOL_SET_MASK = 2017;

	/// <summary>
	/// Keyed by proxy, holding the last mask set for it; it is written only by setMask.
	/// </summary>
	private java.util.Hashtable masks;

	private const int MCLVOL_SET_SURFACE_INTERSECTION_MODE = 2020;

	private Multiclassifier.SurfaceIntersect mode;

	public static Multiclassifier newInstance(ImagingConnection connection)
	{
		Multiclassifier @return = new Multiclassifier(connection);
		return @return;
	}

	[JavaFlags(0)]
	public Multiclassifier(Connection connection)
		: base(connection, PR_MULTCLASSVOL)
	{
		volume = null;
		clinputs = new java.util.Hashtable();
		delta = 0;
		// These defaults are recorded locally only; nothing is sent to the remote object until a
		// setter is called.
		policy = Multiclassifier.OperationPolicy.MinimumIndex;
		masks = new java.util.Hashtable();
		mode = Multiclassifier.SurfaceIntersect.OpacityWeightedAverage;
	}

	public int maxClassifierInputs()
	{
		int @return = MAXCL;
		return @return;
	}

	[JavaFlags(0x00000004)]
	public override Proxy.Event constructEvent(int type, ReadBuffer message)
	{
		switch (type)
		{

			case PRE_MCLVOL_COMPUTE_FINISHED:
				return new Multiclassifier.FinishEvent(this, message);

			default:
				// Any other event type yields null.
				return null;
		}
	}

	public void addInput(Topology.VolumeExporter exporter)
	{
		// Type 18 is the volume link type, the same value hasInput(Proxy, int) tests for the
		// volume case.
		volume = (Topology.VolumeExporter) setInput((Proxy) volume, (Proxy) exporter, 18);
	}

	public Topology.VolumeExporter getVolume()
	{
		Topology.VolumeExporter @return = volume;
		return @return;
	}

	public void addInput(Topology.ClassificationExporter exporter, int index)
	{
		// The index is checked against 0..MAXCL-1; for example, index 8 throws with the message
		// "index must be >= 0 and <= 7".
		if (index < 0 || index >= maxClassifierInputs())
		{
			throw new java.lang.IllegalArgumentException(
				"index must be >= 0 and <= " + java.lang.Integer.toString(maxClassifierInputs() - 1));
		}

		Proxy current = null;

		//? We have to be careful about the order of the remove/add.
		//?  If we remove the old one after we add the new one then
		//?  we might delete the object if it is the same object.
		Proxy proxy = (Proxy) exporter;

		// Finds the key equal to index and unlinks its proxy; the link call passes false to
		// detach.
		Enumeration keys = clinputs.keys();
		while (keys.hasMoreElements())
		{
			java.lang.Integer i = (java.lang.Integer) keys.nextElement();
			if (i.intValue() == index)
			{
				if ((current = (Proxy) clinputs.get(i)) != null)
				{
					me().connection.link(current, me(), 20, false);

					clinputs.remove(i);
					break;
				}
			}
		}

		// With a null exporter the slot is only unlinked and removed locally, and no message is
		// sent.
		if (proxy != null)
		{
			// The command carries the slot index followed by the classifier's handle; only then is
			// the proxy linked and stored.
			new Multiclassifier.Specific(this, MCLVOL_CL_SET_INDEX).pack(index).pack(proxy.handle).send();
			me().connection.link(proxy, me(), 20, true);
			clinputs.put(new java.lang.Integer(index), proxy);
		}
	}

	public void removeInput(Topology.ClassificationExporter exporter)
	{
		Proxy current = null;

		Proxy proxy = (Proxy) exporter;

		// hasInput checks the Hashtable's values, so an exporter not held in any slot returns here
		// without change.
		if (proxy == null || !this.hasInput(exporter))
		{
			return;
		}

		// Only the first slot found holding this exact reference is cleared, and no message is
		// sent. An exporter placed in two slots stays in the other one.
		Enumeration keys = clinputs.keys();
		while (keys.hasMoreElements())
		{
			java.lang.Integer i = (java.lang.Integer) keys.nextElement();
			Proxy element = (Proxy) clinputs.get(i);
			current = element;
			if (element != null && (current == proxy))
			{
				me().connection.link(current, me(), 20, false);
				clinputs.remove(i);
				break;
			}
		}
	}

	public int getClassifierCount()
	{
		// This counts occupied slots, not the highest index; with slots 0 and 5 filled it returns
		// 2.
		int @return = clinputs.size();
		return @return;
	}

	public Proxy getClassifier(int index)
	{
		// The result is null when the slot is empty or the index is out of range.
		Proxy returnCl = null;

		Enumeration keys = clinputs.keys();
		while (keys.hasMoreElements())
		{
			java.lang.Integer i = (java.lang.Integer) keys.nextElement();

			if (index == i.intValue())
			{
				if ((returnCl = (Proxy) clinputs.get(i)) != null)
				{
					return returnCl;
				}
			}
		}

		return returnCl;
	}

	public bool hasInput(Topology.VolumeExporter exporter)
	{
		bool @return = (exporter != null && volume == exporter);
		return @return;
	}

	public bool hasInput(Topology.ClassificationExporter exporter)
	{
		bool @return = (exporter != null && clinputs.contains((Proxy) exporter));
		return @return;
	}

	public bool hasInput(Proxy exporter, int type)
	{
		bool @return = false;

		// Link types outside 18 and 20 leave the result false.
		switch (type)
		{

			case 18:
				@return = hasInput((Topology.VolumeExporter) exporter);
				break;

			case 20:
				@return = hasInput((Topology.ClassificationExporter) exporter);
				break;
		}

		return @return;
	}

	public void removeAll()
	{
		// A null volume goes through setInput, which releases the current volume.
		addInput(null);

		Proxy current = null;

		// Every classifier is unlinked during the enumeration. The table is cleared only
		// afterwards, so no key is removed while the enumeration runs.
		Enumeration keys = clinputs.keys();
		while (keys.hasMoreElements())
		{
			java.lang.Integer i = (java.lang.Integer) keys.nextElement();
			if ((current = (Proxy) clinputs.get(i)) != null)
			{
				me().connection.link(current, me(), 20, false);
			}
		}

		clinputs.clear();
	}

	public void setDeltaPriority(int delta)
	{
		this.delta = delta;
		// The local value is stored before sending, so getDeltaPriority reflects it even if the
		// message is not processed.
		new Multiclassifier.Specific(this, MCLVOL_DELTA_PRIORITY).pack(delta).send();
	}

	public int getDeltaPriority()
	{
		int @return = delta;
		return @return;
	}

	public void setOperation(Multiclassifier.OperationPolicy policy)
	{
		this.policy = policy;
		// The ordinal's explicit value (0 or 1) is what goes over the wire, not its name.
		new Multiclassifier.Specific(this, MCLVOL_SET_OP).pack(policy.value).send();
	}

	public Multiclassifier.OperationPolicy getOperation()
	{
		Multiclassifier.OperationPolicy @return = policy;
		return @return;
	}

	public void setMask(Proxy proxy, int mask)
	{
		// A null proxy is ignored and nothing is sent.
		if (proxy == null)
		{
			return;
		}

		masks.put(proxy, new java.lang.Integer(mask));
		new Multiclassifier.Specific(this, MCLVOL_SET_MASK).pack(mask).pack(proxy.handle).send();
	}

	public int getMask(Proxy proxy)
	{
		int return_val;

		// A proxy that has no recorded mask reads as 0.
		if (proxy == null || !masks.containsKey(proxy))
		{
			return_val = 0;
		}
		else
		{
			return_val = ((java.lang.Integer) masks.get(proxy)).intValue();
		}

		return return_val;
	}

	public void setSurfaceIntersectionMode(Multiclassifier.SurfaceIntersect mode)
	{
		this.mode = mode;
		new Multiclassifier.Specific(this, MCLVOL_SET_SURFACE_INTERSECTION_MODE).pack(mode.value).send();
	}

	public Multiclassifier.SurfaceIntersect getSurfaceIntersectionMode()
	{
		Multiclassifier.SurfaceIntersect @return = mode;
		return @return;
	}

	/// <summary>
	/// The values are written as two properties: base 8000 for the mask and 8001 for the target,
	/// matching TissueLens.Mask and Target. Each property is paired with the proxy's handle, so
	/// proxy must not be null. Neither value is stored locally, and no getter exists for them.
	/// </summary>
	public void setTissueLens(Proxy proxy, int tissue_mask, int tissue_target)
	{
		setProperty(MCLVOL_PROP_BASE, 0, new int[] { tissue_mask, proxy.handle });
		setProperty(MCLVOL_PROP_BASE + 1, 0, new int[] { tissue_target, proxy.handle });
	}

	public void addFinishEventListener(Proxy.Listener listener)
	{
		addEventListener(PRE_MCLVOL_COMPUTE_FINISHED, listener);
	}

	public void removeFinishEventListener(Proxy.Listener listener)
	{
		removeEventListener(PRE_MCLVOL_COMPUTE_FINISHED, listener);
	}

	[JavaFlags(0x000022)]
	[com.ms.vjsharp.cor.InnerAttribute]
	private class Specific
	{
		private readonly Proxy.Specific inner;

		[JavaFlags(0x8002)]
		private Multiclassifier owner;

		public Specific(Multiclassifier owner, int type)
		{
			this.owner = owner;
			if (owner == null) { ObjectImpl.getClass(owner); }

			// The inner message takes the command type given here, such as MCLVOL_SET_MASK, and
			// packed values follow in call order.
			this.inner = new Proxy.Specific(owner.me(), type);
		}

		public virtual void send()
		{
			inner.send();
		}

		public virtual Multiclassifier.Specific pack(int value)
		{
			inner.pack(value);
			Multiclassifier.Specific @return = this;
			return @return;
		}

		[JavaFlags(0x408005)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object @return = base.MemberwiseClone();
			return @return;
		}

		[JavaFlags(0x408001)]
		public override string ToString()
		{
			string @return = ObjectImpl.jloToString(this);
			return @return;
		}
	}

	[JavaFlags(0x000029)]
	public class OperationPolicy : lornevia.toolkit.utility.Ordinal
	{
		private static java.util.Vector ordinals = new java.util.Vector();

		/// <summary>
		/// The second constructor argument is the value sent by setOperation.
		/// </summary>
		public static readonly Multiclassifier.OperationPolicy MinimumIndex = new OperationPolicy("MinimumIndex", 0);

		public static readonly Multiclassifier.OperationPolicy MaximumOpacityAverageColour = new OperationPolicy("MaximumOpacityAverageColour", 1);

		private OperationPolicy(string name, int value)
			: base(name, value, ordinals)
		{
		}

		[JavaFlags(0x408005)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object @return = base.MemberwiseClone();
			return @return;
		}
	}

	[JavaFlags(0x000029)]
	public class SurfaceIntersect : lornevia.toolkit.utility.Ordinal
	{
		private static java.util.Vector ordinals = new java.util.Vector();

		/// <summary>
		/// The second constructor argument is the value sent by setSurfaceIntersectionMode.
		/// </summary>
		public static readonly Multiclassifier.SurfaceIntersect MinimumExposedIndex = new SurfaceIntersect("MinimumExposedIndex", 0);

		public static readonly Multiclassifier.SurfaceIntersect OpacityWeightedAverage = new SurfaceIntersect("OpacityWeightedAverage", 1);

		private SurfaceIntersect(string name, int value)
			: base(name, value, ordinals)
		{
		}

		[JavaFlags(0x408005)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object @return = base.MemberwiseClone();
			return @return;
		}
	}

	[JavaFlags(0x00002a)]
	private class TissueLens
	{
		[JavaFlags(0x000018)]
		public const int Mask = 8000;

		[JavaFlags(0x000018)]
		public const int Target = 8001;

		private TissueLens()
		{
		}

		[JavaFlags(0x408005)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			object @return = base.MemberwiseClone();
			return @return;
		}

		[JavaFlags(0x408001)]
		public override string ToString()
		{
			string @return = ObjectImpl.jloToString(this);
			return @return;
		}
	}

	[JavaFlags(0x000039)]
	public sealed class FinishEvent : Proxy.Event
	{
		[JavaFlags(0x00000000)]
		public FinishEvent(Proxy source, ReadBuffer message)
			: base(source, message)
		{
		}
	}
}
