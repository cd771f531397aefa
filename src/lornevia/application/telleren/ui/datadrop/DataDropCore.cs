/*
 * Connects a data model, a thumbnail bar, viewers and composers through four ports, and routes
 * thumbnail bar outputs to viewers. Port listeners react to wiring. A model connect completes and
 * adopts the data set. A thumbnail bar connect tracks each output DataView by its pin name.
 * Viewers get a currency listener that mirrors their currency into the active flag of their
 * outputs, and composers add their 3D or 2D viewer component to the viewer port. The model's
 * viewer entries tie a viewer pin to an output pin and a data pin; connectOutputData walks these
 * entries, records the matching composer and output DataView as current, and flags the model as
 * updated, rerunning whenever the model, the thumbnail bar, a viewer or an output DataView
 * changes.
 */
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.ui.thumbnailbar;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.protocol;
using lornevia.imaging.viewer;
namespace lornevia.application.telleren.ui.datadrop
{
	/// <summary>
	/// Its state lives in the maps below, keyed by viewer, viewer component and DataView, plus the
	/// current composer and data view that the last routing pass set.
	/// </summary>
	[JavaInterfaces("2;lornevia/application/telleren/ui/datadrop/DataDrop;lornevia/core/Actor;")]
	public class DataDropCore : PortalImpl, DataDrop, Actor
	{
		/// <summary>
		/// On connect it completes the wired data set with the DataDrop model template, hands it to
		/// the sentry and reroutes every viewer; on disconnect it only clears the sentry's data
		/// set.
		/// </summary>
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class ModelPortListener : Portal.Listener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public virtual void connected(Pin pin)
			{
				this.core.logger.info("Model set.");
				DataSet dataSet = (DataSet)pin.wire();
				// A pin with no wire adopts nothing, and the sentry keeps its previous data set.
				if (dataSet == null)
				{
					return;
				}
				// Completion runs before the sentry and the routing pass read the data set, so
				// template attributes are already present for them.
				dataSet.complete(DataDrop.Model.template());
				this.core.model.setDataSet(dataSet);
				this.core.connectOutputData();
			}

			public virtual void disconnected(Pin pin)
			{
				this.core.logger.info("Model unset.");
				this.core.model.setDataSet(null);
			}

			public ModelPortListener(DataDropCore core)
			{
				this.core = core;
			}
		}

		/// <summary>
		/// belongs answers true for every candidate and parent pair, so the sentry is given no
		/// filtering rule here.
		/// </summary>
		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[JavaFlags(32)]
		[InnerAttribute]
		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

			public ModelQualifier(DataDropCore core)
			{
				this.core = core;
			}
		}

		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class ModelChangeListener : StateChangeListener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
			}

			public ModelChangeListener(DataDropCore core)
			{
				this.core = core;
			}
		}

		/// <summary>
		/// Tracks the wired thumbnail bar and the DataViews on its output port so that changes to
		/// an output can be routed back to viewers.
		/// </summary>
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class ThumbnailBarPortListener : Portal.Listener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public virtual void connected(Pin pin)
			{
				this.core.logger.info("Thumbnail Bar connected.");
				System.Object obj = pin.wire();
				// Wires that are not a ThumbnailBar are ignored, and thumbnailBar keeps whatever
				// it held before.
				if (obj == null || !(obj is ThumbnailBar))
				{
					return;
				}
				this.core.thumbnailBar = (ThumbnailBar)obj;
				Portal thumbnailBar = (Portal)this.core.thumbnailBar;
				// The output port is optional; without it no DataView is tracked and getOutputData
				// later returns null.
				if (thumbnailBar.port("#OutputPort") != null)
				{
					Port port = thumbnailBar.port("#OutputPort");
					// The listener covers pins connected later, and the loop covers pins already
					// present, so every output DataView ends up listened to and mapped to its pin
					// name.
					port.addListener(new OutputPortListener(this.core));
					for (int i = 0; i < thumbnailBar.port("#OutputPort").count(); i++)
					{
						Pin pin2 = thumbnailBar.port("#OutputPort").pin(i);
						DataView dataView = (DataView)pin2.wire();
						dataView.addListener(this.core.dataViewChanged);
						this.core.dataViewOutputPinMap.put(dataView, pin2.name());
					}
				}
				// Routing reruns for every viewer entry now that outputs can be looked up on the
				// bar.
				this.core.connectOutputData();
			}

			public virtual void disconnected(Pin pin)
			{
				this.core.logger.info("Thumbnail Bar disconnected.");
				// Only the reference is cleared; the listeners added on connect stay registered on
				// the bar's port and DataViews.
				this.core.thumbnailBar = null;
			}

			public ThumbnailBarPortListener(DataDropCore core)
			{
				this.core = core;
			}
		}

		/// <summary>
		/// Viewer wires on named pins are handed to addViewer; a disconnect detaches the currency
		/// listener through removeViewer.
		/// </summary>
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class ViewerPortListener : Portal.Listener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public virtual void connected(Pin pin)
			{
				this.core.logger.info("Viewer connected on pin [" + pin.name() + "].");
				System.Object obj = pin.wire();
				if (obj == null || !(obj is Viewer))
				{
					return;
				}
				this.core.addViewer((Viewer)obj);
			}

			public virtual void disconnected(Pin pin)
			{
				this.core.logger.info("Viewer disconnected.");
				System.Object obj = pin.wire();
				this.core.removeViewer((Viewer)obj);
			}

			public ViewerPortListener(DataDropCore core)
			{
				this.core = core;
			}
		}

		/// <summary>
		/// A composer is not wired as a viewer itself: addComposer puts the composer's viewer
		/// component on the viewer port under the same pin name.
		/// </summary>
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class ComposerPortListener : Portal.Listener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public virtual void connected(Pin pin)
			{
				this.core.logger.info("Composer connected on pin [" + pin.name() + "].");
				System.Object obj = pin.wire();
				if (obj == null || !(obj is Composer))
				{
					return;
				}
				this.core.addComposer(pin.name(), (Composer)obj);
			}

			public virtual void disconnected(Pin pin)
			{
				this.core.logger.info("Viewer disconnected.");
				System.Object obj = pin.wire();
				this.core.removeComposer((Composer)obj);
			}

			public ComposerPortListener(DataDropCore core)
			{
				this.core = core;
			}
		}

		/// <summary>
		/// One shared instance sits on every tracked output DataView; a change is turned back into
		/// an output pin name through dataViewOutputPinMap and rerouted.
		/// </summary>
		[JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		[JavaFlags(32)]
		[InnerAttribute]
		public class DataViewChangeListener : DataSource.ChangeListener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public virtual void occurred(DataSource sender, DataSource.ChangeEvent @event)
			{
				DataView key = (DataView)((System.Object)sender);
				string text = (string)this.core.dataViewOutputPinMap.get(key);
				this.core.connectOutput(text);
			}

			public DataViewChangeListener(DataDropCore core)
			{
				this.core = core;
			}
		}

		/// <summary>
		/// Each instance is bound to one viewer and watches that viewer's currency data set, as
		/// registered by addViewer.
		/// </summary>
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class CurrencyListener : StateChangeListener
		{
			private Viewer viewer;

			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public CurrencyListener(DataDropCore core, Viewer viewer)
			{
				this.core = core;
				this.viewer = viewer;
			}

			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange change = (AttributeStateChange)e.get(i);
						// Only changes to this tag matter, the same tag addViewer reads for the
						// initial state.
						if (((ContentStateChange)change).tag() == 1074221068)
						{
							// The value at index 0 defaults to -1 when it is absent, which counts
							// as inactive; any value of 0 or more, for example 0, makes the
							// viewer's outputs active.
							int intAt = ((DataSet)source).getIntAt(1074221068, 0, -1);
							if (intAt >= 0)
							{
								this.core.setActive(this.viewer, Boolean.TRUE.ToString());
							}
							else
							{
								this.core.setActive(this.viewer, Boolean.FALSE.ToString());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Registered on the thumbnail bar's output port for pins connected after the bar itself.
		/// </summary>
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[JavaFlags(33)]
		[InnerAttribute]
		public class OutputPortListener : Portal.Listener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private DataDropCore core;

			public virtual void connected(Pin pin)
			{
				DataView dataView = (DataView)pin.wire();
				dataView.addListener(this.core.dataViewChanged);
				this.core.dataViewOutputPinMap.put(dataView, pin.name());
				this.core.connectOutput(pin.name());
			}

			/// <summary>
			/// Undoes connected step by step: the listener comes off, the map entry is dropped and
			/// viewers on that output pin lose their data pin connection.
			/// </summary>
			public virtual void disconnected(Pin pin)
			{
				DataView dataView = (DataView)pin.wire();
				dataView.removeListener(this.core.dataViewChanged);
				this.core.dataViewOutputPinMap.remove(dataView);
				this.core.disconnectOutput(pin.name());
			}

			public OutputPortListener(DataDropCore core)
			{
				this.core = core;
			}
		}

		private Portal.Listener modelPortSink;

		/// <summary>
		/// Holds the model data set the model port delivers, behind a qualifier that accepts every
		/// candidate.
		/// </summary>
		private readonly DataSentry model;

		private readonly StateChangeListener modelSink;

		private Portal.Listener thumbnailBarPortSink;

		private Portal.Listener viewerPortSink;

		private Portal.Listener composerPortSink;

		/// <summary>
		/// A single instance is shared so that removeListener in OutputPortListener can detach
		/// exactly the listener that was added.
		/// </summary>
		private DataSource.ChangeListener dataViewChanged;

		// The model and the thumbnail bar are single anonymous wires; viewers and composers are
		// wired by pin name (the names the model's viewer entries and the composers' pins give).
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
			new Port.Definition(DataDrop.Ports.MODEL, true, 1, new Class[] { Class.FromType(typeof(DataSet)) }),
			new Port.Definition(DataDrop.Ports.THUMBNAILBAR, true, 1, new Class[] { Class.FromType(typeof(ThumbnailBar)) }),
			new Port.Definition(DataDrop.Ports.VIEWER, false, Port.Definition.Unlimited, new Class[] { Class.FromType(typeof(Viewer)) }),
			new Port.Definition(DataDrop.Ports.COMPOSER, false, Port.Definition.Unlimited, new Class[] { Class.FromType(typeof(Composer)) }) };

		private readonly Logger logger;

		/// <summary>
		/// Viewer to its CurrencyListener; removeViewer needs the same instance to detach it.
		/// </summary>
		private HashMap viewerPortListenerMap;

		[JavaFlags(4)]
		public ThumbnailBar thumbnailBar;

		/// <summary>
		/// Viewer component portal to the composer that owns it. The portal is the object
		/// addComposer wires onto the viewer port, so a viewer read back from that port finds its
		/// composer here.
		/// </summary>
		private HashMap viewerComposerMap;

		/// <summary>
		/// Set by each routing pass to the composer of the routed viewer, or null when the viewer
		/// came from no composer.
		/// </summary>
		[JavaFlags(4)]
		public Composer currentComposer;

		/// <summary>
		/// Set by each routing pass to the output DataView found for the viewer's output pin, or
		/// null when none is found.
		/// </summary>
		[JavaFlags(4)]
		public DataView currentDataView;

		/// <summary>
		/// DataView to the name of the thumbnail bar output pin it is wired on.
		/// </summary>
		private HashMap dataViewOutputPinMap;

		/// <summary>
		/// The base constructor creates the ports from PORT_DEFINITIONS before this body runs. The
		/// listeners are registered last, after the maps and the logger exist, because every
		/// listener callback uses them.
		/// </summary>
		public DataDropCore() : base(DataDropCore.PORT_DEFINITIONS)
		{
			this.modelPortSink = new ModelPortListener(this);
			this.model = new DataDomainSentry(new ModelQualifier(this));
			this.modelSink = new ModelChangeListener(this);
			this.thumbnailBarPortSink = new ThumbnailBarPortListener(this);
			this.viewerPortSink = new ViewerPortListener(this);
			this.composerPortSink = new ComposerPortListener(this);
			this.dataViewChanged = new DataViewChangeListener(this);
			this.viewerPortListenerMap = new HashMap();
			this.viewerComposerMap = new HashMap();
			this.currentComposer = null;
			this.currentDataView = null;
			this.dataViewOutputPinMap = new HashMap();
			this.logger = Log.getLogger(this);
			this.logger.info("DataDropCore instantiation started.");
			this.port("#ModelPort").addListener(this.modelPortSink);
			this.port("#ThumbnailBarPort").addListener(this.thumbnailBarPortSink);
			this.port("#ViewerPort").addListener(this.viewerPortSink);
			this.port("#ComposerPort").addListener(this.composerPortSink);
		}

		/// <summary>
		/// Checks that a data source fits the viewer's output: each input pin of the source's
		/// thumbnail must appear among the output's input pins.
		/// </summary>
		[JavaFlags(4)]
		public virtual bool validData(Viewer viewer, DataSource ds)
		{
			string pin = this.getPin(viewer, DataDrop.Model.Viewer.outputPin);
			DataSet output = this.getOutput(pin);
			if (output == null)
			{
				return false;
			}
			DataAttribute dataAttribute = output.get(ThumbnailBar.Model.Output.inputPin);
			ArrayList outputPins = this.getArray((StringAttribute)((System.Object)dataAttribute));
			// An output that names no input pins accepts any data source.
			if (outputPins == null || outputPins.size() == 0)
			{
				return true;
			}
			DataSet thumbnailModel = this.getThumbnailModel(ds);
			if (thumbnailModel == null)
			{
				return false;
			}
			dataAttribute = thumbnailModel.get(ThumbnailBar.Model.Thumbnail.inputPin);
			ArrayList thumbnailPins = this.getArray((StringAttribute)((System.Object)dataAttribute));
			if (thumbnailPins == null || thumbnailPins.size() == 0)
			{
				this.logger.warning("No input pins specified for the Thumbnail");
				return false;
			}
			// More thumbnail pins than output pins means at least one cannot match, so the loop is
			// skipped.
			if (thumbnailPins.size() > outputPins.size())
			{
				return false;
			}
			// Example: output input pins ["CT","MR"] with thumbnail pins ["CT"] passes; thumbnail
			// pins ["PET"] fails. The match is case-sensitive, since contains compares with
			// equals.
			for (int i = 0; i < thumbnailPins.size(); i++)
			{
				string thumbnailPin = (string)thumbnailPins.get(i);
				if (!outputPins.contains(thumbnailPin))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Applies the same input-pin check to every output pin of the viewer and stops at the
		/// first failure. Unlike validData, a viewer with no output pins, or an output that names
		/// no input pins, gives false.
		/// </summary>
		[JavaFlags(4)]
		public virtual bool validDataOLD(Viewer viewer, DataSource ds)
		{
			string[] pins = this.getPins(viewer, DataDrop.Model.Viewer.outputPin);
			bool result;
			if (pins.Length == 0)
			{
				result = false;
			}
			else
			{
				result = true;
				int index = 0;
				while (index < pins.Length && result)
				{
					DataSet output = this.getOutput(pins[index]);
					DataAttribute dataAttribute = output.get(ThumbnailBar.Model.Output.inputPin);
					ArrayList outputPins = this.getArray((StringAttribute)((System.Object)dataAttribute));
					if (outputPins == null || outputPins.size() == 0)
					{
						result = false;
						break;
					}
					DataSet thumbnailModel = this.getThumbnailModel(ds);
					dataAttribute = thumbnailModel.get(ThumbnailBar.Model.Thumbnail.inputPin);
					ArrayList thumbnailPins = this.getArray((StringAttribute)((System.Object)dataAttribute));
					if (thumbnailPins == null || thumbnailPins.size() == 0)
					{
						this.logger.warning("No input pins specified for the Thumbnail");
						result = false;
						break;
					}
					if (thumbnailPins.size() > outputPins.size())
					{
						result = false;
						break;
					}
					for (int i = 0; i < thumbnailPins.size(); i++)
					{
						string thumbnailPin = (string)thumbnailPins.get(i);
						if (!outputPins.contains(thumbnailPin))
						{
							result = false;
							return result;
						}
					}
					index++;
				}
			}
			return result;
		}

		/// <summary>
		/// Example: with viewer entries {viewerPin "A", outputPin "Out1"} and {viewerPin "B",
		/// outputPin "Out2"}, and this viewer wired on pin B, asking for outputPin returns "Out2".
		/// </summary>
		[JavaFlags(4)]
		public virtual string getPin(Viewer viewer, int tag)
		{
			DataSet model = this.getModel();
			// An empty string means no match; it is returned when there is no model, when it has no viewer
			// entries and when no entry is wired to this viewer.
			if (model == null || !model.contains(DataDrop.Model.viewer))
			{
				return "";
			}
			int count = model.get(DataDrop.Model.viewer).size();
			int i = 0;
			while (i < count)
			{
				DataSet entry = model.getDataSetAt(DataDrop.Model.viewer, i);
				string viewerPin = entry.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
				if (!StringImpl.equals(viewerPin, "") && this.port("#ViewerPort").contains(viewerPin))
				{
					// Viewers are matched by reference, comparing the object wired on the pin with
					// the argument.
					Viewer wiredViewer = (Viewer)this.port("#ViewerPort").pin(viewerPin).wire();
					if (wiredViewer == viewer)
					{
						return entry.getStringAt(tag, 0, "");
					}
				}
				i++;
			}
			return "";
		}

		/// <summary>
		/// Like getPin, but returns every value of the tag in the first matching entry, or an empty
		/// array when nothing matches.
		/// </summary>
		[JavaFlags(4)]
		public virtual string[] getPins(Viewer viewer, int tag)
		{
			DataSet model = this.getModel();
			string[] result = new string[0];
			if (model != null && model.contains(DataDrop.Model.viewer))
			{
				int count = model.get(DataDrop.Model.viewer).size();
				int i = 0;
				while (i < count)
				{
					DataSet entry = model.getDataSetAt(DataDrop.Model.viewer, i);
					string viewerPin = entry.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
					if (!StringImpl.equals(viewerPin, "") && this.port("#ViewerPort").contains(viewerPin))
					{
						Viewer wiredViewer = (Viewer)this.port("#ViewerPort").pin(viewerPin).wire();
						if (wiredViewer == viewer)
						{
							result = (string[])entry.get(tag).toArray();
							break;
						}
					}
					i++;
				}
			}
			return result;
		}

		/// <summary>
		/// Registers a currency listener for the viewer, sets its outputs' active flag from the
		/// current currency and then routes its outputs.
		/// </summary>
		[JavaFlags(4)]
		public virtual void addViewer(Viewer viewer)
		{
			CurrencyListener currencyListener = new CurrencyListener(this, viewer);
			// Takes the first currency data set that the path selects in the viewer's own model.
			DataSet dataSet = (DataSet)((DataEntity)((Actor)viewer).getModel()).select("./viewer:currency/viewer:Currency")[0];
			dataSet.addListener(currencyListener);
			// The listener is kept so that removeViewer can remove the same instance later.
			this.viewerPortListenerMap.put(viewer, currencyListener);
			int intAt = dataSet.getIntAt(1074221068, 0, -1);
			if (intAt >= 0)
			{
				this.setActive(viewer, Boolean.TRUE.ToString());
			}
			else
			{
				this.setActive(viewer, Boolean.FALSE.ToString());
			}
			this.connectOutputData(viewer);
		}

		[JavaFlags(4)]
		public virtual void removeViewer(Viewer viewer)
		{
			// A viewer without a stored listener was never added, so there is nothing to detach.
			CurrencyListener currencyListener = (CurrencyListener)this.viewerPortListenerMap.remove(viewer);
			if (currencyListener == null)
			{
				return;
			}
			DataSet dataSet = (DataSet)((DataEntity)((Actor)viewer).getModel()).select("./viewer:currency/viewer:Currency")[0];
			dataSet.removeListener(currencyListener);
		}

		/// <summary>
		/// Prefers the composer's 3D viewer component and falls back to the 2D one. It is wired on
		/// the viewer port under the composer's pin name, and viewerComposerMap lets routing find
		/// the composer again.
		/// </summary>
		[JavaFlags(4)]
		public virtual void addComposer(string pin, Composer composer)
		{
			Portal portal = (Portal)composer.component("Viewer.3D");
			if (portal == null)
			{
				portal = (Portal)composer.component("Viewer.2D");
			}
			this.port("#ViewerPort").connect(pin, portal);
			this.viewerComposerMap.put(portal, composer);
		}

		[JavaFlags(4)]
		public virtual void removeComposer(Composer composer)
		{
			// Uses the same 3D-then-2D lookup as addComposer, so the component found is the one
			// that was wired.
			Portal portal = (Portal)composer.component("Viewer.3D");
			if (portal == null)
			{
				portal = (Portal)composer.component("Viewer.2D");
			}
			if (portal == null)
			{
				return;
			}
			this.port("#ViewerPort").disconnect(portal);
			this.viewerComposerMap.remove(portal);
		}

		/// <summary>
		/// The model port holds at most one wire, so pin 0 is the model; an empty port gives null.
		/// </summary>
		public virtual DataSet getModel()
		{
			Port port = this.port("#ModelPort");
			return (port.count() <= 0) ? null : ((DataSet)port.pin(0).wire());
		}

		/// <summary>
		/// Setting the model that is already wired does nothing. Otherwise the old data set is
		/// disconnected before the new one is connected, so the single-wire model port never needs
		/// to hold two.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			DataSet model2 = this.getModel();
			if (model2 == model)
			{
				return;
			}
			if (model2 != null)
			{
				this.port("#ModelPort").disconnect(model2);
			}
			if (model != null)
			{
				this.port("#ModelPort").connect(model);
			}
		}

		/// <summary>
		/// Finds the thumbnail bar's thumbnail entry whose thumbnailPin matches, ignoring case;
		/// null or empty pins and a missing bar give null.
		/// </summary>
		private DataSet getThumbnailModel(string thumbnailPin)
		{
			if (this.thumbnailBar == null || thumbnailPin == null || StringImpl.equals(thumbnailPin, ""))
			{
				return null;
			}
			DataSet model = ((Actor)this.thumbnailBar).getModel();
			if (!model.contains(ThumbnailBar.Model.thumbnail))
			{
				return null;
			}
			for (int i = 0; i < model.get(ThumbnailBar.Model.thumbnail).size(); i++)
			{
				DataSet thumbnail = model.getDataSetAt(ThumbnailBar.Model.thumbnail, i);
				string pin = thumbnail.getStringAt(ThumbnailBar.Model.Thumbnail.thumbnailPin, 0, "");
				if (StringImpl.equalsIgnoreCase(pin, thumbnailPin))
				{
					return thumbnail;
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves the source to a thumbnail pin name first; a source on no pin yields an empty
		/// name and so null.
		/// </summary>
		private DataSet getThumbnailModel(DataSource ds)
		{
			if (ds == null)
			{
				return null;
			}
			string thumbnailPin = this.getThumbnailPin(ds);
			return this.getThumbnailModel(thumbnailPin);
		}

		/// <summary>
		/// Returns the name of the pin on the bar's thumbnail port whose wire is this exact source,
		/// or an empty string.
		/// </summary>
		[JavaFlags(4)]
		public virtual string getThumbnailPin(DataSource ds)
		{
			if (this.thumbnailBar == null)
			{
				return "";
			}
			Port port = ((Portal)this.thumbnailBar).port("#ThumbnailPort");
			if (port == null)
			{
				return "";
			}
			List list = port.pins();
			for (int i = 0; i < list.size(); i++)
			{
				string name = ((Pin)list.get(i)).name();
				if (port.pin(name).wire() == ds)
				{
					return name;
				}
			}
			return "";
		}

		/// <summary>
		/// For each output pin of the viewer, writes the active string into the output entry only
		/// when it differs, ignoring case. An unset value reads as the FALSE string. A missing
		/// output entry takes the active value itself as current and is skipped.
		/// </summary>
		[JavaFlags(4)]
		public virtual void setActive(Viewer viewer, string active)
		{
			string[] pins = this.getPins(viewer, DataDrop.Model.Viewer.outputPin);
			int i = 0;
			int count = pins.Length;
			while (i < count)
			{
				DataSet output = this.getOutput(pins[i]);
				string current = (output == null) ? active : output.getStringAt(ThumbnailBar.Model.Output.active, 0, Boolean.FALSE.ToString());
				if (!StringImpl.equalsIgnoreCase(current, active))
				{
					output.setAt(ThumbnailBar.Model.Output.active, 0, active);
				}
				i++;
			}
		}

		/// <summary>
		/// Stamps the source's thumbnail pin into every output of the viewer, unless some output
		/// already references that pin.
		/// </summary>
		[JavaFlags(4)]
		public virtual void updateOutputThumbnailPin(Viewer viewer, DataSource ds)
		{
			if (this.thumbnailBar == null)
			{
				return;
			}
			string thumbnailPin = this.getThumbnailPin(ds);
			// When the source is on no thumbnail pin, the name is empty, and it matches any output
			// whose thumbnail pin is unset, since that read also defaults to empty.
			if (this.isOutputConnected(thumbnailPin))
			{
				return;
			}
			string[] pins = this.getPins(viewer, DataDrop.Model.Viewer.outputPin);
			int i = 0;
			int count = pins.Length;
			while (i < count)
			{
				DataSet output = this.getOutput(pins[i]);
				output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, thumbnailPin);
				i++;
			}
		}

		/// <summary>
		/// Blanks the thumbnail pin of every output entry that references this pin; the comparison
		/// is case-sensitive.
		/// </summary>
		private void clearOutput(string thumbnailPin)
		{
			if (this.thumbnailBar == null)
			{
				return;
			}
			DataSet model = ((Actor)this.thumbnailBar).getModel();
			if (!model.contains(ThumbnailBar.Model.output))
			{
				return;
			}
			for (int i = 0; i < model.get(ThumbnailBar.Model.output).size(); i++)
			{
				DataSet output = model.getDataSetAt(ThumbnailBar.Model.output, i);
				string pin = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
				if (StringImpl.equals(pin, thumbnailPin))
				{
					output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
				}
			}
		}

		/// <summary>
		/// True when any output entry of the bar references the thumbnail pin, compared
		/// case-sensitively; false without a bar or without output entries.
		/// </summary>
		[JavaFlags(4)]
		public virtual bool isOutputConnected(string thumbnailPin)
		{
			bool result = false;
			if (this.thumbnailBar == null)
			{
				return result;
			}
			DataSet model = ((Actor)this.thumbnailBar).getModel();
			if (!model.contains(ThumbnailBar.Model.output))
			{
				return result;
			}
			for (int i = 0; i < model.get(ThumbnailBar.Model.output).size(); i++)
			{
				DataSet output = model.getDataSetAt(ThumbnailBar.Model.output, i);
				string pin = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
				if (StringImpl.equals(pin, thumbnailPin))
				{
					return true;
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the bar's output entry whose outputPin matches, ignoring case, or null.
		/// </summary>
		private DataSet getOutput(string outputPin)
		{
			if (this.thumbnailBar == null)
			{
				return null;
			}
			DataSet model = ((Actor)this.thumbnailBar).getModel();
			if (!model.contains(ThumbnailBar.Model.output))
			{
				return null;
			}
			for (int i = 0; i < model.get(ThumbnailBar.Model.output).size(); i++)
			{
				DataSet output = model.getDataSetAt(ThumbnailBar.Model.output, i);
				string pin = output.getStringAt(ThumbnailBar.Model.Output.outputPin, 0, "");
				if (StringImpl.equalsIgnoreCase(pin, outputPin))
				{
					return output;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the data source wired on the named pin of the bar's output port; a missing bar,
		/// port or pin gives null.
		/// </summary>
		private DataSource getOutputData(string outputPin)
		{
			if (this.thumbnailBar == null)
			{
				return null;
			}
			if (((Portal)this.thumbnailBar).port("#OutputPort") == null || ((Portal)this.thumbnailBar).port("#OutputPort").pin(outputPin) == null)
			{
				return null;
			}
			return (DataSource)((Portal)this.thumbnailBar).port("#OutputPort").pin(outputPin).wire();
		}

		/// <summary>
		/// Copies the attribute's string values in order; a null or empty attribute gives an empty
		/// list, never null.
		/// </summary>
		private ArrayList getArray(StringAttribute att)
		{
			ArrayList arrayList = new ArrayList();
			if (att == null || ((DataAttribute)att).size() == 0)
			{
				return arrayList;
			}
			for (int i = 0; i < ((DataAttribute)att).size(); i++)
			{
				arrayList.add((string)att.getAt(i));
			}
			return arrayList;
		}

		/// <summary>
		/// Reruns routing for each wired viewer whose model entry names this output pin, compared
		/// case-sensitively.
		/// </summary>
		private void connectOutput(string outputPin)
		{
			List pins = this.port("#ViewerPort").pins();
			Iterator iterator = pins.iterator();
			while (iterator.hasNext())
			{
				Pin pin = (Pin)iterator.next();
				System.Object obj = pin.wire();
				if (obj is Viewer && StringImpl.equals(this.getPin((Viewer)obj, DataDrop.Model.Viewer.outputPin), outputPin))
				{
					this.connectOutputData((Viewer)obj);
				}
			}
		}

		/// <summary>
		/// For each wired viewer whose entry names this output pin, disconnects the data pin that
		/// the entry names on the viewer's own data port.
		/// </summary>
		private void disconnectOutput(string outputPin)
		{
			List pins = this.port("#ViewerPort").pins();
			Iterator iterator = pins.iterator();
			while (iterator.hasNext())
			{
				Pin pin = (Pin)iterator.next();
				System.Object obj = pin.wire();
				if (obj is Viewer && StringImpl.equals(this.getPin((Viewer)obj, DataDrop.Model.Viewer.outputPin), outputPin))
				{
					string pin2 = this.getPin((Viewer)obj, DataDrop.Model.Viewer.dataPin);
					((Portal)((Viewer)obj)).port("#DataPort").disconnect(pin2);
				}
			}
		}

		/// <summary>
		/// Routes one viewer entry. An entry needs both an output pin and a data pin; otherwise
		/// nothing changes.
		/// </summary>
		[JavaFlags(4)]
		public virtual void connectOutputData(DataSet viewerModel, Viewer viewer)
		{
			if (viewer == null || viewerModel == null)
			{
				return;
			}
			string outputPin = viewerModel.getStringAt(DataDrop.Model.Viewer.outputPin, 0, "");
			if (StringImpl.equals(outputPin, ""))
			{
				return;
			}
			string dataPin = viewerModel.getStringAt(DataDrop.Model.Viewer.dataPin, 0, "");
			if (StringImpl.equals(dataPin, ""))
			{
				return;
			}
			// The output can be absent, for example before the thumbnail bar connects; the current
			// data view then becomes null.
			DataSource outputData = this.getOutputData(outputPin);
			this.currentComposer = (Composer)this.viewerComposerMap.get(viewer);
			this.currentDataView = (DataView)outputData;
			// The updated flag is written on each pass through here, whether or not an output was
			// found.
			this.getModel().setAt(DataDrop.Model.dataDropUpdated, 0, "true");
		}

		/// <summary>
		/// Routes every viewer entry whose viewer pin exists on the viewer port.
		/// </summary>
		[JavaFlags(4)]
		public virtual void connectOutputData()
		{
			// Nothing is done without a model on the model port; the model port listener calls it
			// only after a data set has been connected.
			DataSet model = this.getModel();
			if (model == null)
			{
				return;
			}
			DataAttribute dataAttribute = model.get(DataDrop.Model.viewer);
			if (dataAttribute == null)
			{
				return;
			}
			for (int i = 0; i < dataAttribute.size(); i++)
			{
				DataSet dataSet = (DataSet)dataAttribute.getAt(i);
				string viewerPin = dataSet.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
				if (!StringImpl.equals(viewerPin, ""))
				{
					// Entries naming a pin that is not on the port are skipped; a pin with no wire
					// reaches the router as null, and the router ignores it.
					if (this.port("#ViewerPort") != null && this.port("#ViewerPort").pin(viewerPin) != null)
					{
						Viewer viewer = (Viewer)this.port("#ViewerPort").pin(viewerPin).wire();
						this.connectOutputData(dataSet, viewer);
					}
				}
			}
		}

		/// <summary>
		/// Routes only the entries whose pin is wired to this viewer, compared by reference.
		/// </summary>
		[JavaFlags(4)]
		public virtual void connectOutputData(Viewer viewer)
		{
			// A viewer that connects before the model waits for it: the model port listener then
			// connects the outputs of every viewer.
			DataAttribute dataAttribute = (this.getModel() == null) ? null : this.getModel().get(DataDrop.Model.viewer);
			if (dataAttribute == null)
			{
				return;
			}
			for (int i = 0; i < dataAttribute.size(); i++)
			{
				DataSet dataSet = (DataSet)dataAttribute.getAt(i);
				string stringAt = dataSet.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
				if (!StringImpl.equals(stringAt, ""))
				{
					if (this.port("#ViewerPort") != null && this.port("#ViewerPort").pin(stringAt) != null)
					{
						Viewer viewer2 = (Viewer)this.port("#ViewerPort").pin(stringAt).wire();
						if (viewer2 == viewer)
						{
							this.connectOutputData(dataSet, viewer);
						}
					}
				}
			}
		}
	}
}
