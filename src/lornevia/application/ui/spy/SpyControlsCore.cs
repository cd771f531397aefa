/*
 * Exposes a spy's settings to a UI and lets the UI drive it, using two ports: one wired to the
 * controls' own data set and one wired to the spy actor whose data set is read and written. Port
 * listeners wrap whichever data set is currently wired in one of two sentries. State-change
 * listeners on those sentries turn every attribute change into a SpyControlsChangedEvent for
 * registered SpyControlsListeners. Getters and setters go through getModel or getSpyModel on each
 * call, so they fall back to defaults whenever a port is empty.
 */
using System;
using System.Text;
using lornevia;
using lornevia.core;
using com.ms.vjsharp.lang;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
using lornevia.application.ui.spy.events;
using java.util;

namespace lornevia.application.ui.spy
{

	/// <summary>
	/// The nested listener and qualifier classes each hold a back-reference to the instance that
	/// built them, and they only reach it through the private fields declared further down.
	/// </summary>
	public class SpyControlsCore:lornevia.core.PortalImpl, lornevia.application.ui.spy.SpyControls
	{
		/// <summary>
		/// With no model wired this returns true. Otherwise the stored string is parsed as a Java
		/// Boolean, which is true only for "true" in any letter case. A missing value defaults to
		/// "true", and any other text such as "yes" gives false.
		/// </summary>
		public virtual bool areBookmarksPermitted()
		{
			java.lang.Boolean rv;
			if (getModel() != null)
			{
				rv = new java.lang.Boolean(getModel().getStringAt(1695093096, 0, "true"));
				return rv.booleanValue();
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Follows the same rule as areBookmarksPermitted but reads a different attribute, so a
		/// missing value or the absence of a model also means dumping is allowed.
		/// </summary>
		public virtual bool isDumpPermitted()
		{
			java.lang.Boolean rv;
			if (getModel() != null)
			{
				rv = new java.lang.Boolean(getModel().getStringAt(1695093097, 0, "true"));
				return rv.booleanValue();
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Builds a fresh map from data-set name to whether that entry is marked primary. Entries
		/// with an empty name are skipped. If two entries share a name, HashMap.put lets the later
		/// one win: entries ("a", primary "true") then ("a", primary missing) yield a→false.
		/// </summary>
		public virtual java.util.Map getDataSets()
		{
			java.util.Map collected = new java.util.HashMap();
			if (this.getSpyModel() != null && this.getSpyModel().contains(Spy.Model.dataset))
			{
				lornevia.data.model.SequenceAttribute seq = (lornevia.data.model.SequenceAttribute)this.getSpyModel().get(Spy.Model.dataset);
				if (seq != null)
				{
					for (int i = 0; i < seq.size(); i++)
					{
						lornevia.data.model.DataSet item = seq.get(i);
						string name = item.getStringAt(Spy.Model.DataSet.name, 0, "");
						string prim = item.getStringAt(Spy.Model.DataSet.primary, 0, "false");
						if (!(name.Equals("")))
						{
							collected.put(name, new java.lang.Boolean(prim.Equals("true")));
						}
					}
				}
			}
			return collected;
		}

		/// <summary>
		/// Returns "none" both when no spy is wired and when the spy's model has no current value,
		/// so callers cannot tell these two cases apart.
		/// </summary>
		public virtual string getSelectedName()
		{
			string rv = "none";
			if (this.getSpyModel() != null)
			{
				rv = this.getSpyModel().getStringAt(Spy.Model.current, 0, "none");
			}
			return rv;
		}

		/// <summary>
		/// Does nothing, and logs nothing, when no spy is wired. The write reaches listeners
		/// indirectly, as an attribute change on spyModel.
		/// </summary>
		public virtual void setSelectedName(string name)
		{
			if (this.getSpyModel() != null)
			{
                logger.info(new StringBuilder()
                    .Append("Setting current dataset to [")
                    .Append(name)
                    .Append("].").ToString());
				this.getSpyModel().setAt(Spy.Model.current, 0, name);
			}
		}

		/// <summary>
		/// Writes no file here; it only records the request in the spy's model. The file name is
		/// stored before the flag is set, so the name is already present when the flag changes.
		/// </summary>
		public virtual void dump(string filename)
		{
			if (this.getSpyModel() == null)
			{
				return ;
			}
			logger.info(new StringBuilder()
                .Append("Attempting to dump [")
                .Append(getSelectedName())
                .Append("] to [")
                .Append(filename)
                .Append("]")
                .ToString());
			this.getSpyModel().setAt(Spy.Model.dumpFile, 0, filename);
			this.getSpyModel().setAt(Spy.Model.dump, 0, "true");
		}

		/// <summary>
		/// Looks up the first actor wired to "#SpyPort" on each call and returns its model, or null
		/// if nothing is connected.
		/// </summary>
		private lornevia.data.model.DataSet getSpyModel()
		{
			lornevia.data.model.DataSet spy = null;
			if (port("#SpyPort").count() > 0)
			{
				lornevia.core.Actor actor = (lornevia.core.Actor)port("#SpyPort").pin(0).wire();
				spy = actor.getModel();
			}
			return spy;
		}

		/// <summary>
		/// Every reconfiguration is just an event broadcast to listeners, and port and attribute
		/// changes all end up here.
		/// </summary>
		private void reconfigure()
		{
            logger.debug("Reconfiguring...");
			this.raiseEvent(new lornevia.application.ui.spy.events.SpyControlsChangedEvent(this));
            logger.debug("Reconfigure complete.");
		}

		/// <summary>
		/// Each registered listener is cast to SpyControlsListener. This holds because addListener
		/// is the only place that adds entries.
		/// </summary>
		private void raiseEvent(lornevia.application.ui.spy.events.SpyControlsEvent e)
		{
			if (multicaster != null)
			{
				foreach (java.util.EventListener listener in multicaster.invocations())
				{
                    ((lornevia.application.ui.spy.events.SpyControlsListener)listener).occurred(e);
				}
			}
		}

		/// <summary>
		/// A null listener is ignored, and the multicaster is created lazily on the first add.
		/// </summary>
		public virtual void addListener(lornevia.application.ui.spy.events.SpyControlsListener listener)
		{
			if (listener != null)
			{
				if (multicaster == null)
				{
					multicaster = new lornevia.util.EventMulticaster();
				}
				multicaster.add(listener);
			}
		}

		/// <summary>
		/// The multicaster is dropped once it is empty, so raiseEvent sees null and skips the loop
		/// until the next add.
		/// </summary>
		public virtual void removeListener(lornevia.application.ui.spy.events.SpyControlsListener listener)
		{
			if (listener != null && multicaster != null)
			{
				multicaster.remove(listener);
				if (multicaster.isEmpty())
				{
					multicaster = null;
				}
			}
		}

		public virtual DataSet getModel()
		{
			Port modelPort = port("#ModelPort");
			return modelPort.count() <= 0 ? null : (DataSet)modelPort.pin(0).wire();
		}

		/// <summary>
		/// Passing the same instance returns early without any port traffic. Passing null only
		/// disconnects. The port listener then updates the sentry and raises events.
		/// </summary>
		public virtual void setModel(DataSet model) 
		{
			DataSet existing = getModel();
			if (existing == model)
			{
				// Model unchanged.
				return ;
			}

			// Disconnect existing model, if extant.
			if (existing != null)
			{
				port("#ModelPort").disconnect(existing);
			}

			// Connect new model if non-null.
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
		}

		/// <summary>
		/// Keeps the model sentry in step with whatever is wired to the model port.
		/// </summary>
		public class ModelPortListener : lornevia.core.Portal.Listener
		{
			private SpyControlsCore owner;

			/// <summary>
			/// A null wire returns before any reconfigure. Otherwise the model is completed against
			/// the SpyControls template before it is handed to the sentry.
			/// </summary>
			public virtual void connected(lornevia.core.Pin pin)
			{
                owner.logger.info("Model set.");
				DataSet model = (DataSet)pin.wire();
				if (model == null)
				{
					return ;
				}
				model.complete(SpyControls.Model.template());
				owner.model.setDataSet(model);
				owner.reconfigure();
			}

			public virtual void disconnected(lornevia.core.Pin pin)
			{
                owner.logger.info("Model unset.");
				owner.model.setDataSet(null);
				owner.reconfigure();
			}

			public ModelPortListener(SpyControlsCore outer)
			{
				owner = outer;
			}
		}

		/// <summary>
		/// Accepts every candidate, so the sentry never filters any data set out of its domain.
		/// </summary>
		public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			private SpyControlsCore owner;

			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

			public ModelQualifier(SpyControlsCore outer)
			{
				owner = outer;
			}
		}

		public class ModelStateListener : StateChangeListener
		{
			private SpyControlsCore owner;

			/// <summary>
			/// Calls reconfigure once per AttributeStateChange in the batch: three attribute
			/// changes raise three events, and a batch with none raises none.
			/// </summary>
			public virtual void occurred(object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						owner.reconfigure();
					}
				}
			}

			public ModelStateListener(SpyControlsCore outer)
			{
				owner = outer;
			}
		}

		public class SpyPortListener : lornevia.core.Portal.Listener
		{
			private SpyControlsCore owner;

			/// <summary>
			/// Takes the actor's current model. When the actor is also a Portal, it subscribes to
			/// that actor's model port, so a later swap of the spy's model is followed by
			/// SpyModelPortListener.
			/// </summary>
			public virtual void connected(lornevia.core.Pin pin)
			{
                owner.logger.info("Spy set.");
				lornevia.core.Actor actor = (lornevia.core.Actor)pin.wire();
				owner.spyModel.setDataSet(actor.getModel());
				if (actor is lornevia.core.Portal)
				{
					((lornevia.core.Portal)actor).port("#ModelPort").addListener(owner.spyModelPortSink);
				}
				owner.reconfigure();
			}

			/// <summary>
			/// Removes the same sink instance that connected added, then clears the spy sentry.
			/// </summary>
			public virtual void disconnected(lornevia.core.Pin pin)
			{
                owner.logger.info("Spy unset.");
				lornevia.core.Actor actor = (lornevia.core.Actor)pin.wire();
				if (actor is lornevia.core.Portal)
				{
					((lornevia.core.Portal)actor).port("#ModelPort").removeListener(owner.spyModelPortSink);
				}
				owner.spyModel.setDataSet(null);
				owner.reconfigure();
			}

			public SpyPortListener(SpyControlsCore outer)
			{
				owner = outer;
			}
		}

		/// <summary>
		/// Follows model swaps inside the connected spy actor rather than on this object's own
		/// ports.
		/// </summary>
		public class SpyModelPortListener : lornevia.core.Portal.Listener
		{
			private SpyControlsCore owner;

			public virtual void connected(lornevia.core.Pin pin)
			{
                owner.logger.info("Spy Model set.");
				owner.spyModel.setDataSet((lornevia.data.model.DataSet)
                    pin.wire());
				owner.reconfigure();
			}

			public virtual void disconnected(lornevia.core.Pin pin)
			{
                owner.logger.info("Spy Model unset.");
				owner.spyModel.setDataSet(null);
				owner.reconfigure();
			}

			public SpyModelPortListener(SpyControlsCore outer)
			{
				owner = outer;
			}
		}

		public class SpyModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			private SpyControlsCore owner;

			/// <summary>
			/// Like ModelQualifier, this admits every data set.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

			public SpyModelQualifier(SpyControlsCore outer)
			{
				owner = outer;
			}
		}

		public class SpyModelStateListener : StateChangeListener
		{
			private SpyControlsCore owner;

			/// <summary>
			/// Uses the same per-change rule as ModelStateListener, one reconfigure for each
			/// AttributeStateChange.
			/// </summary>
			public virtual void occurred(object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						owner.reconfigure();
					}
				}
			}

			public SpyModelStateListener(SpyControlsCore outer)
			{
				owner = outer;
			}
		}

			/// <summary>
			/// Sentry wrapping the controls' own data set. It is swapped by ModelPortListener and
			/// never replaced itself, so modelSink stays attached.
			/// </summary>
			private readonly lornevia.data.model.DataSentry model;
			private readonly StateChangeListener modelSink;
			private lornevia.core.Portal.Listener spyPortSink;
			/// <summary>
			/// Kept in a field so that SpyPortListener can remove exactly the instance it added to
			/// the spy actor's model port.
			/// </summary>
			private lornevia.core.Portal.Listener spyModelPortSink;
			/// <summary>
			/// Sentry wrapping the spy actor's data set, which is written by setSelectedName and
			/// dump.
			/// </summary>
			private readonly lornevia.data.model.DataSentry spyModel;
			private readonly StateChangeListener spyModelSink;
			private readonly lornevia.application.core.interfaces.Logger logger;
			private lornevia.core.Portal.Listener modelPortSink;
			/// <summary>
			/// Stays null while there are no listeners.
			/// </summary>
			private EventMulticaster multicaster;

		/// <summary>
		/// The controls of a spy: their own model, and the spy (an actor) whose model they edit.
		/// </summary>
		public SpyControlsCore(lornevia.core.Portal owner)
			: base(owner, new lornevia.core.Port.Definition[] {
				new lornevia.core.Port.Definition(SpyControls.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
				new lornevia.core.Port.Definition(SpyControls.SPY, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.core.Actor)) }) })
		{
			// The logger is created first because the port listeners log as soon as a connection
			// is reported. The sentries are built before their state listeners are attached to
			// them.
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			modelPortSink = new ModelPortListener(this);
			model = new lornevia.data.model.DataDomainSentry(new ModelQualifier(this));
			modelSink = new ModelStateListener(this);
			spyPortSink = new SpyPortListener(this);
			spyModelPortSink = new SpyModelPortListener(this);
			spyModel = new lornevia.data.model.DataDomainSentry(new SpyModelQualifier(this));
			spyModelSink = new SpyModelStateListener(this);
			port(SpyControls.MODEL).addListener(modelPortSink);
			port(SpyControls.SPY).addListener(spyPortSink);
			model.addListener(modelSink);
			spyModel.addListener(spyModelSink);
		}
	}
}
