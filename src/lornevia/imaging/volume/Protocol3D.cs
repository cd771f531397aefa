/*
 * Applies a stored protocol to the volumes and presentation shown in a data view. A model DataSet
 * arrives through the model port listener and is kept. Volume currency events set the current
 * protocol to the data set of the latest image change. apply uses the model to pick a data view
 * pin and a point, fetches that view's image and presentation nodes, refills the selected volumes
 * from the protocol's first volume, and copies two protocol values into each presentation
 * transform entry. Nothing happens until both a model and a protocol are set.
 */
namespace lornevia.imaging.volume
{
	using com.ms.vjsharp.cor;
	using System.ComponentModel;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.imaging.volume;
	using lornevia.util;
	using java.util;

	[JavaInterfaces("2;lornevia/core/Actor;lornevia/imaging/volume/VolumeCurrencyAttachable;")]
	public partial class ProtocolApplier : PortalImpl, Actor, VolumeCurrencyAttachable
	{
	 public const string MODEL = "#ModelPort";
	 public const string DATAVIEW = "#DataViewPort";
	 public static readonly Port.Definition[] CONFORMANCE = new Port.Definition[] {
			new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
			new Port.Definition(DATAVIEW, false, int.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }) };
	 private DataSet model;
	 private DataSet currentProtocol;
	 private Portal.Listener modelPortSink;
	 private static readonly LocaleResourceManager[] lrm = new LocaleResourceManager[1];
	 private static readonly DataSet _template = ContextBroker.infospace().createDataSet(Config.Element);

	 /// <summary>
	 /// Binds the shared locale resource manager lazily. The second null check inside the lock
	 /// stops two threads that both saw null from binding it twice.
	 /// </summary>
	 private static LocaleResourceManager getLrmInstance()
	{
		if (lrm[0] == null)
		{
			lock (lrm)
			{
				if (lrm[0] == null)
				{
					lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
				}
			}
		}
		return lrm[0];
	}

	 public ProtocolApplier() : base(CONFORMANCE)
	{
		this.model = null;
		currentProtocol = null;
		modelPortSink = new ProtocolApplier.ModelPortListener(this);
		// The listener is registered here, so a DataSet wired to the model port is picked up from
		// the start.
		port("#ModelPort").addListener(this.modelPortSink);
	}

	 [JavaFlags(4227077)]
	 public override object MemberwiseClone()
	{
		return base.MemberwiseClone();
	}

	 public virtual void attached(Pin paramPin)
	{
	}

	 public virtual void detached(Pin paramPin)
	{
	}

	/// <summary>
	/// Only Image changes count. If one event holds several, the last one wins, and other change
	/// kinds leave currentProtocol as it was.
	/// </summary>
	public virtual void occurred(object paramObject, VolumeCurrencyChangeEvent paramVolumeCurrencyChangeEvent)
	{
		for (int i = 0; i < paramVolumeCurrencyChangeEvent.size(); i++)
		{
			VolumeCurrencyChange localVolumeCurrencyChange = paramVolumeCurrencyChangeEvent.get(i);
			CurrencyChange localCurrencyChange = localVolumeCurrencyChange.change();
			if (localCurrencyChange == CurrencyChange.Image)
			{
				currentProtocol = localVolumeCurrencyChange.getDataSet();
			}
		}

	}

	 		public virtual DataSet getModel()
		{
			return model;
		}

	 		/// <summary>
	 		/// A null argument, or the model already held, is ignored, so disconnecting the port
	 		/// keeps the previous model. A new model is stored as the value complete returns, not
	 		/// as the argument itself.
	 		/// </summary>
	 		public virtual void setModel(DataSet paramDataSet)
		{
			if ((model != paramDataSet) && (paramDataSet != null))
			{
				model = complete(paramDataSet);
			}
		}

	 		/// <summary>
	 		/// Any missing piece ends the call silently: no active nodes, no image node, no
	 		/// presentation node or no current protocol. The volumes are refilled before the
	 		/// presentation is updated.
	 		/// </summary>
	 		public virtual void apply()
		{
			DataNode[] arrayOfDataNode = getActiveDataObjects();
			if (arrayOfDataNode == null)
			{
				return;
			}
			DataSet localDataSet1 = arrayOfDataNode[0];
			if (localDataSet1 == null)
			{
				return;
			}
			DataSet localDataSet2 = arrayOfDataNode[1];
			if (localDataSet2 == null)
			{
				return;
			}
			if (currentProtocol == null)
			{
				return;
			}
			string[] arrayOfString = volumesToApply();
			applyProtocol(currentProtocol, localDataSet1, arrayOfString);
			applyPresentation(currentProtocol, localDataSet2);
		}

	 public virtual DataNode[] getActiveDataObjects()
	{
		if (model == null)
		{
			return null;
		}
		// The model holds a nested data set naming a data view pin and the integer coordinates of
		// the point to show. A missing piece at any step yields null rather than a partial array.
		DataSet localDataSet1 = model.getDataSetAt(1074221088, 0, null);
		if (localDataSet1 == null)
		{
			return null;
		}
		string str = localDataSet1.getStringAt(1074221066, 0, null);
		if (str == null)
		{
			return null;
		}
		int[] arrayOfInt = (int[])localDataSet1.get(1074221067).toArray();
		if (arrayOfInt == null)
		{
			return null;
		}
		Pin localPin = port("#DataViewPort").pin(str);
		if (localPin == null)
		{
			return null;
		}
		DataView localDataView = (DataView)localPin.wire();
		if (localDataView == null)
		{
			return null;
		}
		// Index 0 of the result is the image node and index 1 the presentation node, and apply
		// relies on that order.
		DataNode localDataNode1 = localDataView.image(new DataPoint(arrayOfInt));
		DataNode localDataNode2 = localDataView.presentation(new DataPoint(arrayOfInt));
		DataNode[] arrayOfDataNode = new DataNode[2];
		arrayOfDataNode[0] = localDataNode1;
		arrayOfDataNode[1] = localDataNode2;
		return arrayOfDataNode;
	}

	/// <summary>
	/// Only the first volume found in the protocol is used; every selected target volume is cleared
	/// and refilled from its own fresh copy of it.
	/// </summary>
	private void applyProtocol(DataSet paramDataSet1, DataSet paramDataSet2, string[] paramArrayOfString)
	{
		if ((paramDataSet1 == null) || (paramDataSet2 == null))
		{
			return;
		}
		DataSet localDataSet1 = (DataSet)paramDataSet1.select(".//volume:Volume[1]")[0];
		if (localDataSet1 == null)
		{
			return;
		}
		DataSet localDataSet2 = (DataSet)localDataSet1.copy();
		DataSet[] arrayOfDataSet = volumesToApply(paramDataSet2, paramArrayOfString);
		if ((arrayOfDataSet == null) || (arrayOfDataSet.Length <= 0))
		{
			return;
		}
		for (int i = 0; i < arrayOfDataSet.Length; i++)
		{
			// A fresh copy is completed from each target before it replaces that target, so
			// values one target has and the protocol lacks stay with that target.
			localDataSet2 = (DataSet)localDataSet1.copy();
			localDataSet2.complete(arrayOfDataSet[i]);
			arrayOfDataSet[i].beginUpdate();
			arrayOfDataSet[i].clear();
			arrayOfDataSet[i].replace(localDataSet2);
			arrayOfDataSet[i].endUpdate();
		}
	}

	private void applyPresentation(DataSet paramDataSet1, DataSet paramDataSet2)
	{
		if ((paramDataSet1 == null) || (paramDataSet2 == null))
		{
			return;
		}
		DataSet[] arrayOfDataSet = null;
		// A presentation with no transform entry is given an empty one, so the loop below has at
		// least one entry to write into.
		if (!paramDataSet2.contains(2634000))
		{
			paramDataSet2.set(2634000, (object)ContextBroker.infospace().createDataSet(Dicom.VOIGLTrafo));
		}
		if (paramDataSet2.contains(2634000))
		{
			DataAttribute localDataAttribute = paramDataSet2.get(2634000);
			int i = paramDataSet2.sizeOf(2634000);
			arrayOfDataSet = (DataSet[])localDataAttribute.toArray(new DataSet[i]);
		}
		// Both values must be present in the protocol. Each transform entry then receives the same
		// pair, written inside one update bracket per entry.
		if ((arrayOfDataSet != null) && (arrayOfDataSet.Length > 0) && (paramDataSet1.contains(2625616)) && (paramDataSet1.contains(2625617)))
		{
			double d1 = paramDataSet1.getDoubleAt(2625616, 0);
			double d2 = paramDataSet1.getDoubleAt(2625617, 0);
			for (int j = 0; j < arrayOfDataSet.Length; j++)
			{
				arrayOfDataSet[j].beginUpdate();
				arrayOfDataSet[j].setAt(2625617, 0, d2);
				arrayOfDataSet[j].setAt(2625616, 0, d1);
				arrayOfDataSet[j].endUpdate();
			}
		}
	}

	private static Logger logger()
	{
		return Logger.getLogger("lornevia.imaging.Protocol3D");
	}
	#region Nested Classes
	
	[JavaFlags(57)]
	public sealed class Model
	{
		/// <summary>
		/// Callers receive a copy rather than the shared template built when the class is loaded.
		/// </summary>
		public static DataSet template()
		{
			return (DataSet)ProtocolApplier._template.copy();
		}

		[JavaFlags(4227077)]
		public object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}

	[InnerAttribute]
	[JavaFlags(32)]
	[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
	public class ModelPortListener : Portal.Listener
	{
	 [JavaFlags(32770)]
	 [EditorBrowsable(EditorBrowsableState.Never)]
	 private ProtocolApplier owner;

	 public virtual void connected(Pin paramPin)
	{
		// A pin with no wired data set leaves the current model untouched.
		DataSet localDataSet = (DataSet)paramPin.wire();
		if (localDataSet == null)
		{
		}
		else
		{
			owner.setModel(localDataSet);
		}
	}

	 public virtual void disconnected(Pin paramPin)
	{
		// setModel ignores null, so the last model stays in use after disconnection.
		owner.setModel(null);
	}

	 public ModelPortListener(ProtocolApplier paramProtocolApplier)
	{
		owner = paramProtocolApplier;
		if (paramProtocolApplier == null)
		{
			com.ms.vjsharp.lang.ObjectImpl.getClass(paramProtocolApplier);
		}
	}
	#region Helper-Methoden
	
	[JavaFlags(4227077)]
	public virtual object MemberwiseClone()
	{
		com.ms.vjsharp.lang.ObjectImpl.clone(this);
		return base.MemberwiseClone();
	}

	[JavaFlags(4227073)]
	public override string ToString()
	{
		return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
	}
	#endregion
	}

	#endregion
	}


	
	
}
