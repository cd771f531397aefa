/*
 * DataDropCore links one thumbnail bar to many viewers through a model whose viewer entries pair a
 * viewer pin with an output pin of the bar. Port listeners follow the model, bar and viewers as
 * they are wired. Each connected viewer gets a CurrencyListener on its currency data set, which
 * keeps currentViewer and the active flag of the bar outputs in step with which viewer is
 * maximized. When a bar output is wired or unwired, connectOutput puts that output's data on data
 * pin "0" of each viewer whose entry names it, or into the volume input of a viewer showing a 3D
 * view. validData and updateOutputThumbnailPin check and record which thumbnail feeds a viewer's
 * output, and most lookups return null or "" while the model or bar is not yet wired, so calls
 * made before wiring do nothing.
 */
namespace lornevia.application.mirror.ui.datadrop
{
    /// <summary>
    /// Names the same two interfaces the class declares, DataDrop and Actor, for the Java runtime
    /// layer.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/application/mirror/ui/datadrop/DataDrop;lornevia/core/Actor;")]
    public class DataDropCore : lornevia.core.PortalImpl, DataDrop, lornevia.core.Actor
	{
		/// <summary>
		/// Tag compared with each attribute change and used to read the currency value from a
		/// viewer's currency data set, both in CurrencyListener and in addViewer.
		/// </summary>
		private const int CURRENCY_TAG = 1074221068;
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class CurrencyListener : lornevia.data.model.StateChangeListener
		{
			/// <summary>
			/// One listener is built per connected viewer by addViewer; the viewer is kept because
			/// the event carries the currency data set as its source, and occurred must know whose
			/// output to mark.
			/// </summary>
			public CurrencyListener(DataDropCore owner, lornevia.imaging.viewer.Viewer inV)
			{
				outer = owner;
				// Forces a null check on owner; getClass on a null reference throws before the
				// listener can be built without an outer instance.
				if (owner == null) com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
				viewer = inV;
			}
			
			/// <summary>
			/// Reacts to currency changes on one viewer's model, keeping outer.currentViewer and
			/// the thumbnail bar's active flag in step with which viewer is maximized.
			/// </summary>
			public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				// Every currency change in one event re-reads the same current value from the
				// source, so repeats lead to the same outcome, and setActive writes nothing when
				// the flag already matches.
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange sc = (lornevia.data.model.AttributeStateChange) e.get(i);
						if (sc.tag() == CURRENCY_TAG)
						{
							// The currency value is read back from the changed data set; -1 is the
							// fallback when it is absent, and any value of 0 or more counts as
							// this viewer being maximized.
							int tmp = ((lornevia.data.model.DataSet) source).getIntAt(CURRENCY_TAG, 0, -1);
							if (tmp >= 0)
							{
								// A maximized viewer becomes current even when another one was;
								// the previous viewer's output flag is left to that viewer's own
								// currency event.
								outer.currentViewer = viewer;
								outer.setActive(viewer, java.lang.Boolean.TRUE.ToString());
							}
							else if (outer.currentViewer == viewer)
							{
								// This viewer was current and is no longer maximized: its output
								// goes inactive and no viewer is current until one reports a value
								// of 0 or more.
								outer.setActive(viewer, java.lang.Boolean.FALSE.ToString());
								outer.currentViewer = null;
							}
							else if (outer.currentViewer != null)
							{
								// Another viewer is current, so this viewer's output goes inactive
								// only when it differs from the current viewer's output. Example:
								// with A current on "out1", B un-maximizing on "out1" changes
								// nothing, while C on "out2" sets "out2" inactive.
								string s1 = outer.getPin(viewer, DataDrop.Model.Viewer.outputPin);
								string s2 = outer.getPin(outer.currentViewer, DataDrop.Model.Viewer.outputPin);
								if (s1 != null && !com.ms.vjsharp.lang.StringImpl.equals(s1, s2))
								{
									outer.setActive(viewer, java.lang.Boolean.FALSE.ToString());
								}
							}
						}
			
					}
				}
				
			}
			
			/// <summary>
			/// The viewer this listener was registered for, compared by reference with
			/// outer.currentViewer.
			/// </summary>
			private lornevia.imaging.viewer.Viewer viewer;
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataDropCore outer;
		}
		
		/// <summary>
		/// Two SINGULAR ports, for the model data set and the thumbnail bar, and one COLLECTIVE
		/// port of viewers on named pins that the model's viewer entries refer to; the names match
		/// DataDrop.Ports.
		/// </summary>
		private static readonly lornevia.core.Port.Definition[] PORT_DEFINITIONS = new lornevia.core.Port.Definition[]{new lornevia.core.Port.Definition("#ModelPort", typeof(lornevia.data.model.DataSet), lornevia.core.Port.SINGULAR, 0), new lornevia.core.Port.Definition("#ThumbnailBarPort", typeof(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar), lornevia.core.Port.SINGULAR, 0), new lornevia.core.Port.Definition("#ViewerPort", typeof(lornevia.imaging.viewer.Viewer), lornevia.core.Port.COLLECTIVE, 0)};
		
		/// <summary>
		/// Every sink, the map and the logger are built before any port listener is added, because
		/// the connection callbacks use them: ThumbnailBarPortListener adds outputPortSink,
		/// ModelListener sets model, addViewer fills viewerPortListenerMap.
		/// </summary>
		public DataDropCore() : base(PORT_DEFINITIONS)
		{
			this.modelPortSink = new DataDropCore.ModelListener(this);
			// The model is held through a DataDomainSentry whose qualifier accepts every data set.
			this.model = new lornevia.data.model.DataDomainSentry(new DataDropCore.DataDomainSentryImpl(this));
			this.modelSink = new DataDropCore.ModelSink(this);
			this.thumbnailBarPortSink = new DataDropCore.ThumbnailBarPortListener(this);
			this.outputPortSink = new DataDropCore.OutputPortListener(this);
			this.viewerPortSink = new DataDropCore.ViewerPortListener(this);
			this.viewerPortListenerMap = new java.util.HashMap();
			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
			
			logger.info("DataDropCore instantiation started.");
			port("#ModelPort").addListener(modelPortSink);
			port("#ThumbnailBarPort").addListener(thumbnailBarPortSink);
			port("#ViewerPort").addListener(viewerPortSink);
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		public class ModelListener : lornevia.core.Portal.Listener
		{
			public ModelListener(DataDropCore owner)
			{
				outer = owner;
				if (owner == null) com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			
			public virtual void connected(lornevia.core.Pin pin)
			{
				outer.logger.info("Model set.");
				// A null wire sets nothing, so the sentry keeps whatever data set it held before.
				lornevia.data.model.DataSet m = (lornevia.data.model.DataSet) pin.wire();
				if (m != null)
				{
					// The data set is completed from the template before it is handed to the
					// sentry, so any attributes the template defines exist when readers look them
					// up.
					m.complete(DataDrop.Model.template());
					outer.model.setDataSet(m);
				}
			}
			
			public virtual void disconnected(lornevia.core.Pin pin)
			{
				outer.logger.info("Model unset.");
				// The sentry is cleared whichever data set was the one disconnected.
				outer.model.setDataSet(null);
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataDropCore outer;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class DataDomainSentryImpl : lornevia.data.model.DataDomainSentry.Qualifier
		{
			public DataDomainSentryImpl(DataDropCore owner)
			{
				outer = owner;
				if (owner == null) com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			
			/// <summary>
			/// Asked by the sentry about each candidate; every candidate qualifies, whatever its
			/// parent.
			/// </summary>
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataDropCore outer;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class ModelSink : lornevia.data.model.StateChangeListener
		{
			public ModelSink(DataDropCore owner)
			{
				outer = owner;
				if (owner == null) com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange sc = (lornevia.data.model.AttributeStateChange) e.get(i);
						if (sc.tag() == DataDrop.Model.viewer)
						{
						}
					}
				}
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataDropCore outer;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ThumbnailBarPortListener : lornevia.core.Portal.Listener
		{
			public ThumbnailBarPortListener(DataDropCore owner)
			{
				outer = owner;
				if (owner == null) com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			
			public virtual void connected(lornevia.core.Pin pin)
			{
				outer.logger.info("Thumbnail Bar connected.");
				object wiredTo = pin.wire();
				// A wire that is not a ThumbnailBar is ignored and thumbnailBar keeps its previous
				// value.
				if (wiredTo == null || !(wiredTo is lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar))
				{
					return;
				}
				
				outer.thumbnailBar = (lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar) wiredTo;
				// Listening on the bar's output port routes each later wiring or unwiring of an
				// output to connectOutput.
				outer.thumbnailBar.port("#OutputPort").addListener(outer.outputPortSink);
				
				// A viewer can become current before the bar is wired; its active flag is replayed
				// here because setActive has no output to write to while thumbnailBar is null.
				if (outer.currentViewer != null)
				{
					outer.setActive(outer.currentViewer, java.lang.Boolean.TRUE.ToString());
				}
			}
			
			public virtual void disconnected(lornevia.core.Pin pin)
			{
				// The output listener is taken off the port of the bar read from this pin, before
				// the field is cleared.
				outer.logger.info("Thumbnail Bar disconnected.");
				((lornevia.core.Portal) pin.wire()).port("#OutputPort").removeListener(outer.outputPortSink);
				
				outer.thumbnailBar = null;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataDropCore outer;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ViewerPortListener : lornevia.core.Portal.Listener
		{
			public ViewerPortListener(DataDropCore owner)
			{
				outer = owner;
				if (owner == null) com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			
			public virtual void connected(lornevia.core.Pin pin)
			{
				outer.logger.info("Viewer connected on pin [" + pin.name() + "].");
				object wiredTo = pin.wire();
				// Only viewers are tracked; from here on addViewer follows this viewer's currency.
				if (wiredTo == null || !(wiredTo is lornevia.imaging.viewer.Viewer))
				{
					return;
				}
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) wiredTo;
				outer.addViewer(viewer);
			}
			
			public virtual void disconnected(lornevia.core.Pin pin)
			{
				outer.logger.info("Viewer disconnected.");
				object wiredTo = pin.wire();
				// The wire is read before the pin is gone; if it is null or not a Viewer,
				// removeViewer's map lookup finds nothing and it returns early.
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) wiredTo;
				outer.removeViewer(viewer);
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataDropCore outer;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class OutputPortListener : lornevia.core.Portal.Listener
		{
			public OutputPortListener(DataDropCore owner)
			{
				outer = owner;
				if (owner == null) com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			
			/// <summary>
			/// An output of the thumbnail bar wired (a thumbnail dropped on its viewer) or unwired hands its data on
			/// to the viewers on that output.
			/// </summary>
			public virtual void connected(lornevia.core.Pin pin)
			{
				// Both wiring and unwiring call connectOutput, which reads the output's wire
				// itself and so serves both cases with one call.
				outer.connectOutput(pin.name());
			}
			
			public virtual void disconnected(lornevia.core.Pin pin)
			{
				outer.connectOutput(pin.name());
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataDropCore outer;
		}
		
		private lornevia.core.Portal.Listener modelPortSink;
		
		/// <summary>
		/// The wired thumbnail bar, or null; the lookups below return early while it is null.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar thumbnailBar;
		
		/// <summary>
		/// Sentry over the model data set, set and cleared by ModelListener.
		/// </summary>
		private readonly lornevia.data.model.DataSentry model;
		
		private readonly lornevia.data.model.StateChangeListener modelSink;
		
		private readonly lornevia.application.core.interfaces.Logger logger;
		
		private lornevia.core.Portal.Listener thumbnailBarPortSink;
		
		private lornevia.core.Portal.Listener viewerPortSink;
		
		private lornevia.core.Portal.Listener outputPortSink;
		
		/// <summary>
		/// Maps each added viewer to its CurrencyListener, so removeViewer can detach that exact
		/// instance.
		/// </summary>
		private java.util.HashMap viewerPortListenerMap;
		
		/// <summary>
		/// The viewer last seen maximized, or null; set by addViewer and CurrencyListener and
		/// replayed when the bar connects.
		/// </summary>
		private lornevia.imaging.viewer.Viewer currentViewer;
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public new object MemberwiseClone()
		{
			// The result of ObjectImpl.clone is not used; the returned copy is the base memberwise
			// clone.
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		/// <summary>
		/// Whether the data source may go to the viewer: every input pin of the source's thumbnail
		/// must be among the input pins of the viewer's output. Example: output pins {A, B, C} with
		/// thumbnail pins {A, C} gives true, {A, D} fails at D; a missing entry, output or
		/// thumbnail, or an empty pin list, gives false.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual bool validData(lornevia.imaging.viewer.Viewer viewer, lornevia.data.DataSource ds)
		{
			string outputPin = getPin(viewer, DataDrop.Model.Viewer.outputPin);
			if (outputPin == null)
			{
				return false;
			}

			lornevia.data.model.DataSet @out = getOutput(outputPin);
			if (@out == null)
			{
				return false;
			}

			lornevia.data.model.DataAttribute att = @out.get(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Output.inputPin);
			// getArray returns an empty list, not null, when the attribute is missing or empty, so
			// the size test is what ends here.
			java.util.ArrayList outputPins = getArray((lornevia.data.model.StringAttribute) att);
			if (outputPins == null || outputPins.size() == 0)
			{
				return false;
			}

			lornevia.data.model.DataSet thumb = getThumbnailModel(ds);
			if (thumb == null)
			{
				return false;
			}
			att = thumb.get(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Thumbnail.inputPin);
			java.util.ArrayList thumbnailPins =  getArray((lornevia.data.model.StringAttribute) att);
			if (thumbnailPins == null || thumbnailPins.size() == 0)
			{
				logger.warning("No input pins specified for the Thumbnail");
				return false;
			}

			// thumbnails pins should be a subset of output pins
			if (thumbnailPins.size() > outputPins.size())
			{
				return false;
			}

			for (int i = 0; i < thumbnailPins.size(); i++)
			{
				string pin = (string) thumbnailPins.get(i);
				// ArrayList.contains compares by equals, so pin names must match exactly, case
				// included.
				if (!outputPins.contains(pin))
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Scans the model's viewer entries for the one whose viewer pin is wired to this very
		/// viewer and returns its value under tag. Example: an entry with viewerPin "v1" and
		/// outputPin "out2", "v1" wired to the viewer, gives "out2" for outputPin. With no model or
		/// no match the result is null; the scan runs to the end, so of two entries for one viewer
		/// the last wins.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual string getPin(lornevia.imaging.viewer.Viewer viewer, int tag)
		{
			lornevia.data.model.DataSet m = getModel();
			string pin = null;
			if (m != null && m.contains(DataDrop.Model.viewer))
			{
				int size = m.get(DataDrop.Model.viewer).size();
				for (int i = 0; i < size; i++)
				{
					lornevia.data.model.DataSet vie = m.getDataSetAt(DataDrop.Model.viewer, i);
					string pinName = vie.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
					// Entries with no viewer pin name, or naming a pin not on the viewer port, are
					// skipped rather than failing on pin(pinName).
					if (com.ms.vjsharp.lang.StringImpl.equals(pinName, "") || !port("#ViewerPort").contains(pinName))
					{
						continue;
					}
					// The pin's wired object must be this very viewer, compared by reference.
					lornevia.imaging.viewer.Viewer v = (lornevia.imaging.viewer.Viewer) port("#ViewerPort").pin(pinName).wire();
					if (v == viewer)
					{
						pin = vie.getStringAt(tag, 0);
					}
				}
			}
			return pin;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void addViewer(lornevia.imaging.viewer.Viewer viewer)
		{
			DataDropCore.CurrencyListener currencyListener = new DataDropCore.CurrencyListener(this, viewer);
			// The listener goes on the viewer's currency data set, the first match of this path in
			// its model; removeViewer finds the set the same way to detach it.
			lornevia.data.model.DataSet viewerModel = (lornevia.data.model.DataSet) ((lornevia.data.model.DataEntity) ((
			                                                                                                           lornevia.core.Actor)
			                                                                                                          viewer).getModel()).select(
			                                                                                                                                    "./viewer:currency/viewer:Currency")[
			                                                                                                                                                                         0];
			viewerModel.addListener(currencyListener);
			// Keyed by the viewer so removeViewer gets back this exact listener.
			viewerPortListenerMap.put(viewer, currencyListener);
			// A viewer that is already maximized when it connects raises no change event, so its
			// current state is applied here.
			int maximized = viewerModel.getIntAt(CURRENCY_TAG, 0, - 1);
			if (maximized >= 0)
			{
				currentViewer = viewer;
				setActive(viewer, java.lang.Boolean.TRUE.ToString());
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void removeViewer(lornevia.imaging.viewer.Viewer viewer)
		{
			// Taking the entry out of the map first means a second removal, or one for a viewer
			// never added, finds no listener and returns.
			DataDropCore.CurrencyListener currencyListener = (DataDropCore.CurrencyListener) viewerPortListenerMap.remove(viewer);
			if (currencyListener == null)
			{
				return ;
			}
			lornevia.data.model.DataSet viewerModel = (lornevia.data.model.DataSet) ((lornevia.data.model.DataEntity) ((
			                                                                                                           lornevia.core.Actor)
			                                                                                                          viewer).getModel()).select(
			                                                                                                                                    "./viewer:currency/viewer:Currency")[
			                                                                                                                                                                         0];
			viewerModel.removeListener(currencyListener);
		}
		
		/// <summary>
		/// The model is read from the port's first pin, not from the sentry; null when nothing is
		/// connected.
		/// </summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			lornevia.core.Port modelPort = port("#ModelPort");
			return modelPort.count() <= 0?null:(lornevia.data.model.DataSet) modelPort.pin(0).wire();
		}
		
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet tmp = this.getModel();
			// Disconnects the old model before connecting the new one, so the port never holds two
			// models; an identical model is a no-op.
			if (tmp == model)
			{
				return ;
			}
			if (tmp != null)
			{
				port("#ModelPort").disconnect(tmp);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
		}
		
		/// <summary>
		/// Returns the first thumbnail entry of the bar model whose thumbnail pin matches; null
		/// with no bar, a null or empty pin, no thumbnails or no match.
		/// </summary>
		private lornevia.data.model.DataSet getThumbnailModel(string thumbnailPin)
		{
			if (thumbnailBar == null || thumbnailPin == null || com.ms.vjsharp.lang.StringImpl.equals(thumbnailPin, ""))
			{
				return null;
			}
			
			lornevia.data.model.DataSet m = thumbnailBar.getModel();
			if (!m.contains(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.thumbnail))
			{
				return null;
			}
			for (int i = 0; i < m.get(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.thumbnail).size(); i++)
			{
				lornevia.data.model.DataSet thumb = m.getDataSetAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.thumbnail, i);
				string pin = thumb.getStringAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Thumbnail.thumbnailPin, 0, "");
				// Thumbnail pins are compared without regard to case; clearOutput compares them
				// exactly.
				if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(pin, thumbnailPin))
				{
					return thumb;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Two steps: the thumbnail pin wired to the source, then the thumbnail entry with that
		/// pin; a source wired to no thumbnail pin yields "" and so null.
		/// </summary>
		private lornevia.data.model.DataSet getThumbnailModel(lornevia.data.DataSource ds)
		{
			if (ds == null)
			{
				return null;
			}
			// find thumbnail pin that shows the specified data source
			string thumbPin = getThumbnailPin(ds);
			return getThumbnailModel(thumbPin);
		}
		
		private string getThumbnailPin(lornevia.data.DataSource ds)
		{
			if (thumbnailBar == null)
			{
				// An empty string, not null, means "not found"; getThumbnailModel treats both the
				// same.
				return "";
			}
			lornevia.core.Port port = thumbnailBar.port("#ThumbnailPort");
			if (port == null)
			{
				return "";
			}
			
			java.util.List pins = port.pins();
			for (int i = 0; i < pins.size(); i++)
			{
				string name = ((lornevia.core.Pin) pins.get(i)).name();
				// Pins are matched by the identity of their wired object, and the first such pin
				// in the port's list wins.
				if (port.pin(name).wire() == ds)
				{
					return name;
				}
			}
			
			return "";
		}
		
		/// <summary>
		/// Writes the text of java.lang.Boolean TRUE or FALSE into the active field of the viewer's
		/// output entry in the bar model; nothing happens when the viewer has no output pin or the
		/// bar no such output.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void setActive(lornevia.imaging.viewer.Viewer viewer, string active)
		{
			string outputPin = getPin(viewer, DataDrop.Model.Viewer.outputPin);
			lornevia.data.model.DataSet output = getOutput(outputPin);
			if (output != null)
			{
				// A missing active field reads as false, so marking such an output inactive writes
				// nothing; the comparison ignores case.
				string oldActiveStr = output.getStringAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Output.active, 0, java.lang.Boolean.FALSE.ToString());
				// Writes only on a real change, so listeners on the output don't see redundant
				// events.
				if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(oldActiveStr, active))
				{
					output.setAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Output.active, 0, active);
				}
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void updateOutputThumbnailPin(lornevia.imaging.viewer.Viewer viewer, lornevia.data.DataSource ds)
		{
			if (thumbnailBar == null)
			{
				return ;
			}
			string newThumbnail = getThumbnailPin(ds);
			if (thumbnailBar != null && thumbnailBar.getModel() != null)
			{
				// A missing setting defaults to "Y". Only "N", in any case, unlinks other outputs
				// from the thumbnail first, so one thumbnail ends up with a single output.
				string multipleOut = thumbnailBar.getModel().getStringAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.multipleOutputsPerThumbnail, 0, "Y");
				if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(multipleOut, "N"))
				{
					clearOutput(newThumbnail);
				}
			}
			
			// The output entry then records which thumbnail feeds it, "" when the source is on no
			// thumbnail pin. Example: with multipleOutputsPerThumbnail "N", dropping thumbnail
			// "t3" on a viewer of "out1" while "out2" also shows "t3" first empties out2's pin,
			// then sets out1's to "t3".
			string outputPin = getPin(viewer, DataDrop.Model.Viewer.outputPin);
			lornevia.data.model.DataSet output = getOutput(outputPin);
			if (output != null)
			{
				output.setAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Output.thumbnailPin, 0, newThumbnail);
			}
		}
		
		/// <summary>
		/// Empties the thumbnail pin of every output entry that shows this thumbnail, compared
		/// exactly; the number of outputs stays the same.
		/// </summary>
		private void clearOutput(string thumbnailPin)
		{
			if (thumbnailBar == null)
			{
				return ;
			}
			lornevia.data.model.DataSet m = thumbnailBar.getModel();
			if (!m.contains(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.output))
			{
				return ;
			}
			// The size is taken once. Only the thumbnail pin value changes inside the loop, so the
			// count of outputs stays the same.
			for (int i = 0, imax = m.get(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.output).size(); i < imax; i++)
			{
				lornevia.data.model.DataSet output = m.getDataSetAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.output, i);
				string pin = output.getStringAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Output.thumbnailPin, 0, "");
				if (com.ms.vjsharp.lang.StringImpl.equals(pin, thumbnailPin))
				{
					output.setAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Output.thumbnailPin, 0, "");
				}
			}
		}
		
		/// <summary>
		/// The first output entry of the bar model whose output pin matches, ignoring case; null
		/// for a null pin, no bar, or no outputs.
		/// </summary>
		private lornevia.data.model.DataSet getOutput(string outputPin)
		{
			if (outputPin == null)
			{
				return null;
			}
			if (thumbnailBar == null)
			{
				return null;
			}
			lornevia.data.model.DataSet m = thumbnailBar.getModel();
			if (!m.contains(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.output))
			{
				return null;
			}
			for (int i = 0, imax = m.get(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.output).size(); i < imax; i++)
			{
				lornevia.data.model.DataSet output = m.getDataSetAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.output, i);
				string pin = output.getStringAt(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Model.Output.outputPin, 0, "");
				if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(pin, outputPin))
				{
					return output;
				}
			}
			return null;
		}
		
		/// <summary>
		/// The data source wired to the named pin of the bar's output port, or null when the bar,
		/// that port or that pin is absent.
		/// </summary>
		private lornevia.data.DataSource getOutputData(string outputPin)
		{
			if (thumbnailBar == null)
			{
				return null;
			}
			if (((lornevia.core.Portal) thumbnailBar).port("#OutputPort") == null || ((lornevia.core.Portal) 
			                                                                                                                                thumbnailBar).port("#OutputPort").pin(
			                                                                                                                                                                                                                             outputPin) == null)
			{
				return null;
			}
			lornevia.data.DataSource output = (lornevia.data.DataSource)thumbnailBar.port("#OutputPort").pin(outputPin).wire();
			return output;
		}
		
		/// <summary>
		/// Puts the data of the thumbnail bar's output on the data pin ("0") of each viewer whose entry names that
		/// output, or takes it off when the output has none. A viewer showing a 3D view on that pin keeps it: the
		/// output's images become the input its volume is made from.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void connectOutput(string outputPin)
		{
			// The output's data is read once and shared by all matching viewers.
			lornevia.data.DataSource data = getOutputData(outputPin);
			java.util.List pins = port("#ViewerPort").pins();
			for (int i = 0; i < pins.size(); i++)
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) ((lornevia.core.Pin) pins.get(i)).wire();
				// Viewers whose entry names another output, ignoring case, are skipped; a viewer
				// without an entry gets a null output pin and is skipped too.
				if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(outputPin, getPin(viewer, DataDrop.Model.Viewer.outputPin)))
				{
					continue;
				}
				lornevia.data.DataViewlet volumeInput = getVolumeInput(viewer);
				if (volumeInput != null)
				{
					// The clear and the refill sit between beginUpdate and endUpdate, so they form
					// one update of the volume input.
					volumeInput.beginUpdate();
					volumeInput.clear();
					// With no data the volume input is left empty rather than removed; each image
					// is put with the presentation the output view gives it.
					for (java.util.Iterator images = data == null ? java.util.Collections.EMPTY_LIST.iterator() : data.content().iterator(); images.hasNext(); )
					{
						lornevia.data.model.DataNode image = (lornevia.data.model.DataNode) images.next();
						volumeInput.put(image, ((lornevia.data.DataView) data).presentation(image));
					}
					volumeInput.endUpdate();
				}
				else if (data != null)
				{
					// A viewer without a 3D view gets the output's data connected on data pin "0".
					viewer.port("#DataPort").connect("0", data);
				}
				else
				{
					viewer.port("#DataPort").disconnect("0");
				}
			}
		}
		
		/// <summary>
		/// The view a viewer's 3D view (the render images on its data pin "0") makes its volume from, or null when
		/// the viewer shows no 3D view.
		/// </summary>
		private lornevia.data.DataViewlet getVolumeInput(lornevia.imaging.viewer.Viewer viewer)
		{
			// A viewer counts as showing a 3D view when the first image on its data pin "0" has a
			// render model; the source view is returned only when it is a DataViewlet, else null.
			lornevia.core.Pin pin = viewer.port("#DataPort").pin("0");
			lornevia.data.DataView shown = pin == null ? null : (lornevia.data.DataView) pin.wire();
			if (shown == null || shown.length(0) == 0 || lornevia.application.data.utilities.Render3dModel.getRender3D(shown.image(new lornevia.data.DataPoint(0))) == null)
			{
				return null;
			}
			return lornevia.application.data.utilities.Render3dImageSource.getSourceDataView(shown.image(new lornevia.data.DataPoint(0))) as lornevia.data.DataViewlet;
		}
		
		/// <summary>
		/// Copies the attribute's values into a new list; a null or empty attribute gives an empty
		/// list, never null.
		/// </summary>
		private java.util.ArrayList getArray(lornevia.data.model.StringAttribute att)
		{
			java.util.ArrayList array = new java.util.ArrayList();
			if (att == null || att.size() == 0)
			{
				return array;
			}
			for (int i = 0; i < att.size(); i++)
			{
				array.add((string) att.getAt(i));
			}
			return array;
		}
	}
}
