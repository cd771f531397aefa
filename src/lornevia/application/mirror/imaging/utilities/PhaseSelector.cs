/*
 * Publishes views of the input image series on a multi-pin phase port, one pin per phase entry in
 * the model DataSet. Three port listeners and a data-source listener keep shared state current:
 * the input series, the product's mirror context, and the model tracked by the sentry. Whenever
 * any of these changes, or a phase index or pin attribute in the model changes, reconfigurePhases
 * clears the phase port and reconnects it. The generic Portal methods delegate to the PortalImpl
 * built in the constructor.
 */
using System;

using lornevia.application.mirror.data;
using lornevia.data;
using lornevia.data.model;
using lornevia.core;

namespace lornevia.application.mirror.imaging.utilities
{
	/**
	 *
	 * Portal description:<pre>
	
	 name="#ModelPort" modelType="lornevia.data.model.DataSet" role="MODEL"
	 name="#InputPort" modelType="lornevia.data.DataSource" role="INPUT" multiple="false"
	 name="#ProductPort" modelType="IResponseProduct" role="PRODUCT" multiple="false"
	 name="#PhasePort" modelType="lornevia.data.DataView" role="VIEW" multiple="true"
	 
	 * </pre>
	 * 
		<p>
			Context
		<ul> 
			<li> PHASE - (optional) view based on three-dimensional images where each phase makes sense.
		</ul>
		</p>
	 */
	public class PhaseSelector : Portal, Actor
	{
		public const string MODEL = "#ModelPort";
		public const string INPUT = "#InputPort";
		public const string OUTPUT = "#OutputPort";
		public const string PHASE = "#PhasePort";

		/// <summary>
		/// One listener instance is added to whichever data source is connected; removeListener
		/// needs this same instance to detach it.
		/// </summary>
		public DataSource.ChangeListener dataSourceChanged;
		private lornevia.application.core.interfaces.Logger logger;
		public PortalImpl portal;

		private DataSource inputDataSource;
		private DataNode inputSeries;
		public MirrorContext mirrorContext;
		/// <summary>
		/// Tracks the model DataSet handed over by the model-port listener and forwards its state
		/// changes to modelSink.
		/// </summary>
		private readonly DataSentry model;
		private Portal.Listener modelPortSink;
		private Portal.Listener productPortSink;
		private Portal.Listener inputPortSink;
		private readonly StateChangeListener modelSink;

		/**
		 * Constructor.
		 */
		public PhaseSelector()
		{
			// The phase port is declared with a count of int.MaxValue so it can hold one
			// connection per phase; every other port has a count of 1.
			portal = new PortalImpl(this, new Port.Definition[]{
				new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))}),
				new Port.Definition(INPUT, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSource))}),
				new Port.Definition("#ProductPort", false, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(IResponseProduct))}),
				new Port.Definition(PHASE, false, int.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataView))})
			});

			model = new DataDomainSentry(new AcceptAllQualifier(this));
			modelPortSink = new ModelPortListener(this);
			productPortSink = new ProductPortListener(this);
			inputPortSink = new InputPortListener(this);
			dataSourceChanged = new InputDataSourceListener(this);
			modelSink = new ModelStateListener(this);

			mirrorContext = null;
			logger = lornevia.application.core.utilities.Log.getLogger(this);

			// Listeners are attached only after every field is set, because a connection on any
			// port calls back into this object.
			portal.port(INPUT).addListener(inputPortSink);
			portal.port("#ProductPort").addListener(productPortSink);
			portal.port(MODEL).addListener(modelPortSink);
			model.addListener(modelSink);
		}

		public virtual java.util.Iterator ports()
		{
			return portal.ports();
		}

		public virtual Port port(String name)
		{
			return portal.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			return portal.containsPort(role);
		}

		public virtual void clear()
		{
			portal.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}

		public virtual DataSet getModel()
		{
			Port modelPort = port(MODEL);
			// The model is the wire on pin 0, or null while nothing is connected.
			return modelPort.count() > 0 ? (DataSet)modelPort.pin(0).wire() : null;
		}

		public virtual void setModel(DataSet model)
		{
			DataSet prev = getModel();
			// Returning on the same instance avoids a disconnect and reconnect, which would fire
			// the port listener and reset the sentry.
			if (prev == model)
				return;

			// The old model is disconnected before the new one is connected, so the single model
			// pin never holds two models.
			if (prev != null)
				port(MODEL).disconnect(prev);
			if (model != null)
				port(MODEL).connect(model);
		}

		public virtual void reconfigurePhases()
		{
			// Clearing first removes stale views; if the model, the phase data, the input series
			// or the mirror context is missing, the port stays empty.
			port(PHASE).clear();

			DataSet m = getModel();
			DataNode s = getInputSeries();

			if (m != null && m.contains(Model.phase) && s != null && mirrorContext != null)
			{
				Series series = mirrorContext.getSeries(s);

				for (int i = 0; i < m.sizeOf(Model.phase); i++)
				{
					DataSet phase = m.getDataSetAt(Model.phase, i);

					int index = phase.getIntAt(Model.Phase.phaseIndex, 0, -1);
					String pin = phase.getStringAt(Model.Phase.phasePin, 0, "");

					// Out-of-range indexes are skipped: with phases indexed 0 and 5 on a series
					// with 3 views, only index 0 is connected, to review(0). A missing phaseIndex
					// defaults to -1 and is also skipped.
					if (index >= 0 && index < series.getViewCount())
						port(PHASE).connect(pin, series.review(index));
				}
			}
		}

		public virtual DataNode getInputSeries()
		{
			// Uses only the first content node and maps that image to its series; returns null
			// when there is no source or no content.
			if (inputDataSource != null && inputDataSource.content().size() > 0)
			{
				DataNode node = (DataNode)inputDataSource.content().iterator().next();
				return lornevia.application.data.utilities.DataModelUtil.getSeriesFromImage(node);
			}

			return null;
		}

		void inputChanged()
		{
			DataNode node = ImageUtils.getSeries(inputDataSource);
			// Phases are rebuilt only when the series identity changes, so repeated change events
			// for the same series, or null followed by null, do nothing.
			if (node != inputSeries)
			{
				inputSeries = node;
				reconfigurePhases();
			}
		}

		#region PublicNestedClasses

		public sealed class Infoset
		{
			/// <summary>
			/// The infoset is resolved once, at class initialisation, by its prefix; tag() looks up
			/// attribute tags in it for the Model constants.
			/// </summary>
			private static lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());

			public static String prefix()
			{
				return "phaseselector";
			}

			public static int tag(String name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}

			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(Infoset));
			}
		}

		public sealed class Model
		{
			public static readonly String Name = "phaseselector:Model";
			public static readonly int phase = Infoset.tag("phase");
			/// <summary>
			/// A one-element array serves as both the lazy cache and the lock object.
			/// </summary>
			private static readonly DataSet[] _template = new DataSet[1];

			public static DataSet template()
			{
				lock (_template)
				{
					if (_template[0] == null)
						_template[0] = lornevia.util.Preference.getTemplate(PhaseSelector.Infoset.klass(), "PhaseSelector.template", "PhaseSelector.graft", "PhaseSelectorModel.xml");
				}

				// The template is loaded once under the lock, and each caller gets a copy, so
				// callers cannot alter the shared template.
				return (DataSet)_template[0].copy();
			}

			public sealed class Phase
			{
				public static readonly String Name = "phaseselector:Phase";
				public static readonly int phasePin = Infoset.tag("phasePin");
				public static readonly int phaseIndex = Infoset.tag("phaseIndex");
			}
		}
		#endregion

		#region Callbacks

		public class AcceptAllQualifier : DataDomainSentry.Qualifier
		{
			private PhaseSelector owner;

			public AcceptAllQualifier(PhaseSelector owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Always true, so the sentry admits every candidate DataSet.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
		}

		public class ModelPortListener : Portal.Listener
		{
			private PhaseSelector owner;

			public ModelPortListener(PhaseSelector owner)
			{
				this.owner = owner;
			}

			public virtual void connected(Pin pin)
			{
				DataSet m = (DataSet)pin.wire();
				if (m == null)
					return;
				// The model is completed against a fresh template copy before the sentry starts
				// tracking it; a null wire is ignored.
				m.complete(PhaseSelector.Model.template());
				owner.model.setDataSet(m);
			}

			public virtual void disconnected(Pin pin)
			{
				owner.model.setDataSet(null);
			}
		}

		public class ProductPortListener : Portal.Listener
		{
			private PhaseSelector owner;

			public ProductPortListener(PhaseSelector owner)
			{
				this.owner = owner;
			}

			public virtual void connected(Pin pin)
			{
				IResponseProduct prod = (IResponseProduct)pin.wire();
				// The mirror context is needed to resolve the series, so phases are reconfigured
				// as soon as it arrives.
				owner.mirrorContext = prod.getMirrorContext();
				owner.reconfigurePhases();
			}

			public virtual void disconnected(Pin pin)
			{
				owner.mirrorContext = null;
			}
		}

		public class InputPortListener : Portal.Listener
		{
			private PhaseSelector owner;

			public InputPortListener(PhaseSelector owner)
			{
				this.owner = owner;
			}

			public virtual void connected(Pin pin)
			{
				owner.inputDataSource = (DataSource)pin.wire();
				// The listener is registered first, and inputChanged then applies whatever content
				// is already in the source.
				owner.inputDataSource.addListener(owner.dataSourceChanged);
				owner.inputChanged();
			}

			public virtual void disconnected(Pin pin)
			{
				if (owner.inputDataSource != null)
				{
					// The listener is removed before the field is cleared; inputChanged then sees
					// a null source and drops the series.
					owner.inputDataSource.removeListener(owner.dataSourceChanged);
					owner.inputDataSource = null;
					owner.inputChanged();
				}
			}
		}

		public class InputDataSourceListener : DataSource.ChangeListener
		{
			private PhaseSelector owner;

			public InputDataSourceListener(PhaseSelector owner)
			{
				this.owner = owner;
			}

			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{
				owner.inputChanged();
			}
		}

		public class ModelStateListener : StateChangeListener
		{
			private PhaseSelector owner;

			public ModelStateListener(PhaseSelector owner)
			{
				this.owner = owner;
			}

			public virtual void occurred(Object source, StateChangeEvent e)
			{
				// Only phaseIndex and phasePin attribute changes trigger a rebuild, and it runs
				// once for each matching entry in the event.
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange attribute = (AttributeStateChange)e.get(i);

						if (attribute.tag() == Model.Phase.phaseIndex || attribute.tag() == Model.Phase.phasePin)
							owner.reconfigurePhases();
					}
				}
			}
		}
		#endregion
	}
}
