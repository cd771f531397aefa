/*
 * Keeps a 2D view's displayed area, rotation and width/level reset as data views connect and
 * change. Three ports feed it: one model data set, handed to a DataDomainSentry; DataView objects,
 * tracked in dataviews and watched for changes; and Render2DReset objects, tracked in resetters in
 * connection order. Each reset offers the view to the resetters in turn and stops at the first one
 * that reports it handled the view. Only the displayed area has a built-in fallback, which spans
 * each image's full size.
 */
using lornevia.data;

namespace lornevia.application.imaging.core
{
	public partial class Render2DEngine : lornevia.core.PortalImpl, lornevia.core.Actor
	{
		public const string MODEL = "#ModelPort";
		public const string DATA = "#DataPort";
		public const string RESETTER = "#ResetterPort";
		private lornevia.core.Portal.Listener modelPortSink;
		private readonly lornevia.data.model.DataSentry model;
		private readonly lornevia.data.model.StateChangeListener modelSink;
		private lornevia.core.Portal.Listener dataPortSink;
		private lornevia.data.DataSource.ChangeListener dataChangeSink;
		private lornevia.core.Portal.Listener resetterPortSink;
		private lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Views currently wired to the DATA port; the public reset methods ignore any view not
		/// listed here.
		/// </summary>
		private java.util.List dataviews;
		/// <summary>
		/// Resetters in the order they were connected, which decides who gets the first chance in
		/// each reset loop.
		/// </summary>
		private java.util.List resetters;

		public Render2DEngine() : base(new lornevia.core.Port.Definition[] {
			new lornevia.core.Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) }),
			new lornevia.core.Port.Definition(DATA, false, lornevia.core.Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
			new lornevia.core.Port.Definition(RESETTER, false, lornevia.core.Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.application.core.interfaces.Render2DReset)) }) })
		{
			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
			this.dataviews = new java.util.ArrayList();
			this.resetters = new java.util.ArrayList();
			// Every data set is accepted into the domain, because AcceptAllQualifier.belongs
			// returns true for any candidate.
			this.model = new lornevia.data.model.DataDomainSentry(new AcceptAllQualifier(this));
			this.modelSink = new ModelChangeListener(this);
			this.model.addListener(this.modelSink);
			this.modelPortSink = new ModelPortListener(this);
			this.dataChangeSink = new DataViewChangeListener(this);
			this.dataPortSink = new DataPortListener(this);
			this.resetterPortSink = new ResetterPortListener(this);
			// The port listeners use the lists and dataChangeSink created above, so they are
			// attached last.
			this.port(MODEL).addListener(this.modelPortSink);
			this.port(DATA).addListener(this.dataPortSink);
			this.port(RESETTER).addListener(this.resetterPortSink);
		}

		/// <summary>
		/// Acts only on views connected through the DATA port and passes force as true to the
		/// displayed-area step.
		/// </summary>
		public virtual void reset(DataView dv)
		{
			if (this.dataviews.contains(dv))
			{
				this.resetAll(dv);
			}
		}

		/// <summary>
		/// Runs the three resets in a fixed order, displayed area first; a view with empty content
		/// is left untouched. Used on connection and on every change event of a watched view.
		/// </summary>
		private void resetAll(DataView dv)
		{
			if (dv.content().size() > 0)
			{
				this.resetDisplayedArea(dv, true);
				this.resetRotation(dv);
				this.resetWidthLevel(dv);
			}
		}

		/// <summary>
		/// Same as reset(DataView), except the caller chooses the force flag, which only reaches
		/// the resetters' displayed-area call.
		/// </summary>
		public virtual void reset(DataView dv, bool force)
		{
			if (this.dataviews.contains(dv))
			{
				this.resetAll(dv, force);
			}
		}

		private void resetAll(DataView dv, bool force)
		{
			if (dv.content().size() > 0)
			{
				this.resetDisplayedArea(dv, force);
				this.resetRotation(dv);
				this.resetWidthLevel(dv);
			}
		}

		/// <summary>
		/// If no resetter returns true, width/level stays as it is.
		/// </summary>
		private void resetWidthLevel(DataView dv)
		{
			java.util.Iterator resetterIterator = this.resetters.iterator();
			while (resetterIterator.hasNext())
			{
				lornevia.application.core.interfaces.Render2DReset resetter = (lornevia.application.core.interfaces.Render2DReset)resetterIterator.next();
				if (resetter.resetWidthLevel(dv))
				{
					break;
				}
			}
		}

		/// <summary>
		/// As with window/level, the first resetter that handles the view ends the search.
		/// </summary>
		private void resetRotation(DataView dv)
		{
			java.util.Iterator resetterIterator = this.resetters.iterator();
			while (resetterIterator.hasNext())
			{
				lornevia.application.core.interfaces.Render2DReset resetter = (lornevia.application.core.interfaces.Render2DReset)resetterIterator.next();
				if (resetter.resetRotation(dv))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Resetters get first say; a true result returns at once and skips the fallback below. The
		/// force flag is only passed on to them.
		/// </summary>
		private void resetDisplayedArea(DataView dv, bool force)
		{
			java.util.Iterator resetterIterator = this.resetters.iterator();
			while (resetterIterator.hasNext())
			{
				lornevia.application.core.interfaces.Render2DReset resetter = (lornevia.application.core.interfaces.Render2DReset)resetterIterator.next();
				if (resetter.resetDisplayedArea(dv, force))
				{
					return;
				}
			}
			// Fallback: each content node with positive row and column counts gets the full image
			// range written into its presentation's displayed-area data set. Nodes whose size
			// reads as 0, or that have no presentation or no displayed-area entry, are skipped.
			java.util.Iterator nodeIterator = dv.content().iterator();
			while (nodeIterator.hasNext())
			{
				lornevia.data.model.DataNode node = (lornevia.data.model.DataNode)nodeIterator.next();
				int rows = node.getIntAt(2621456, 0, 0);
				int columns = node.getIntAt(2621457, 0, 0);
				if (rows > 0 && columns > 0)
				{
					lornevia.data.model.DataSet presentation = dv.presentation(node);
					if (presentation != null)
					{
						lornevia.data.model.DataSet displayedArea = presentation.getDataSetAt(7340122, 0);
						if (displayedArea != null)
						{
							// Both values are written inside one begin/end update pair, columns
							// before rows: a node with 512 rows and 256 columns gets {1, 1} and
							// {256, 512}.
							displayedArea.beginUpdate();
							displayedArea.set(7340114, new int[] { 1, 1 });
							displayedArea.set(7340115, new int[] { columns, rows });
							displayedArea.endUpdate();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the data set wired to the MODEL port's first pin, or null when nothing is
		/// connected.
		/// </summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			lornevia.core.Port modelPort = this.port(MODEL);
			return modelPort.count() <= 0 ? null : (lornevia.data.model.DataSet)modelPort.pin(0).wire();
		}

		/// <summary>
		/// If the same reference is passed, nothing happens. Otherwise the old model is
		/// disconnected before the new one is connected, and a null argument just clears the port.
		/// ModelPortListener then updates the sentry.
		/// </summary>
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet current = this.getModel();
			if (current == model)
			{
				return;
			}
			if (current != null)
			{
				this.port(MODEL).disconnect(current);
			}
			if (model != null)
			{
				this.port(MODEL).connect(model);
			}
		}

		/// <summary>
		/// Mirrors the MODEL port into the sentry: a non-null connected data set becomes its data
		/// set, and any disconnect sets it to null.
		/// </summary>
		public class ModelPortListener : lornevia.core.Portal.Listener
		{
			private Render2DEngine engine;

			public virtual void connected(lornevia.core.Pin pin)
			{
				lornevia.data.model.DataSet dataSet = (lornevia.data.model.DataSet)pin.wire();
				if (dataSet != null)
				{
					this.engine.logger.info("Model set.");
					this.engine.model.setDataSet(dataSet);
				}
			}

			public virtual void disconnected(lornevia.core.Pin pin)
			{
				this.engine.logger.info("Model removed.");
				this.engine.model.setDataSet(null);
			}

			public ModelPortListener(Render2DEngine engine)
			{
				this.engine = engine;
			}
		}

		public class AcceptAllQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			private Render2DEngine engine;

			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}

			public AcceptAllQualifier(Render2DEngine engine)
			{
				this.engine = engine;
			}
		}

		public class ModelChangeListener : lornevia.data.model.StateChangeListener
		{
			private Render2DEngine engine;

			public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
			}

			public ModelChangeListener(Render2DEngine engine)
			{
				this.engine = engine;
			}
		}

		/// <summary>
		/// Keeps dataviews and the change listener in step with the DATA port. A new view is reset
		/// at once; on disconnect the listener is removed before the view leaves the list.
		/// </summary>
		public class DataPortListener : lornevia.core.Portal.Listener
		{
			private Render2DEngine engine;

			public virtual void connected(lornevia.core.Pin pin)
			{
				DataView dataView = (DataView)pin.wire();
				this.engine.logger.info("DataView connected on pin [" + pin.name() + "].");
				this.engine.dataviews.add(dataView);
				dataView.addListener(this.engine.dataChangeSink);
				this.engine.resetAll(dataView);
			}

			public virtual void disconnected(lornevia.core.Pin pin)
			{
				DataView dataView = (DataView)pin.wire();
				this.engine.logger.info("DataView disconnected from pin [" + pin.name() + "].");
				dataView.removeListener(this.engine.dataChangeSink);
				this.engine.dataviews.remove(pin.wire());
			}

			public DataPortListener(Render2DEngine engine)
			{
				this.engine = engine;
			}
		}

		/// <summary>
		/// Any change event from a watched view triggers a full reset with force set to true; the
		/// event's contents are not inspected.
		/// </summary>
		public class DataViewChangeListener : lornevia.data.DataSource.ChangeListener
		{
			private Render2DEngine engine;

			public virtual void occurred(lornevia.data.DataSource dataSource, lornevia.data.DataSource.ChangeEvent @event)
			{
				DataView dataView = (DataView)dataSource;
				this.engine.resetAll(dataView);
			}

			public DataViewChangeListener(Render2DEngine engine)
			{
				this.engine = engine;
			}
		}

		/// <summary>
		/// Null wires are ignored on both connect and disconnect, so resetters never holds null.
		/// </summary>
		public class ResetterPortListener : lornevia.core.Portal.Listener
		{
			private Render2DEngine engine;

			public virtual void connected(lornevia.core.Pin pin)
			{
				if (pin.wire() != null)
				{
					this.engine.logger.info("Resetter connected on pin [" + pin.name() + "].");
					this.engine.resetters.add(pin.wire());
				}
			}

			public virtual void disconnected(lornevia.core.Pin pin)
			{
				if (pin.wire() != null)
				{
					this.engine.logger.info("Resetter disconnected from pin [" + pin.name() + "].");
					this.engine.resetters.remove(pin.wire());
				}
			}

			public ResetterPortListener(Render2DEngine engine)
			{
				this.engine = engine;
			}
		}
	}
}
