/*
 * Keeps a spy model DataSet, wired through the "#ModelPort" port, that lists named data sets with
 * their bookmarks, and turns the current data set and bookmark into a DataEntity. Two of those
 * data sets are builtins and the rest come from the models known to the data context.
 * ModelPortListener fills the model with these entries when a model is connected.
 * DataBrokerListener adds or removes entries as models come and go, and ModelStateListener reacts
 * to attribute edits on the model. Each change that can alter the selected entity ends in
 * dataEntityChanged, which sends a SpyEntityChangedEvent to the registered SpyListeners. The model
 * is read from the port on every call rather than held in a field.
 */
using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.data;
using lornevia.application.ui.spy.events;
using lornevia.util;

namespace lornevia.application.ui.spy
{
	/// <java name="lornevia.application.ui.spy.SpyCore" />
	/// <java-implements name="lornevia.application.ui.spy.Spy" />
	public partial class SpyCore : PortalImpl, Spy
	{
		/// <java name="lornevia.application.ui.spy.SpyCore.Builtins" type="class" />
		public sealed class Builtins
		{
			/// <summary>
			/// Names compared with a data set's name attribute in getDataSetEntity; this one
			/// resolves to the data context's default model.
			/// </summary>
			public static readonly System.String ControlModel = "ControlModel";
			/// <summary>
			/// Resolves to the root of the data context's cluster.
			/// </summary>
			public static readonly System.String DicomModel = "DicomModel";
			/// <java>public Builtins()</java>
			public Builtins()
			{
			}
		}

		/// <summary>
		/// Handles the model port: a connect fills the wired DataSet and notifies listeners, and a
		/// disconnect clears the sentry and notifies them.
		/// </summary>
		public class ModelPortListener : lornevia.core.Portal.Listener
		{
			private SpyCore owner;
			/// <java name="connected" return="void" />
			public virtual void connected(Pin pin)
			{
				owner.logger.info("Model set.");
				// A null wire ends the handler after the log line, with no model update and no
				// event.
				DataSet dataSet = (DataSet)pin.wire();
				if (dataSet == null)
				{
					return;
				}
				// The order matters: the DataSet is completed with the Spy template, handed to the
				// sentry, and filled with data set entries, and only then checked and announced.
				dataSet.complete(lornevia.application.ui.spy.Spy.Model.template());
				owner.model.setDataSet(dataSet);
				owner.completeModel();
				// An inconsistent model is only logged; listeners are still notified.
				if (!owner.consistent())
				{
					owner.logger.error("Model has inconsistencies.");
				}
				owner.dataEntityChanged();
			}
			/// <java name="disconnected" return="void" />
			public virtual void disconnected(Pin pin)
			{
				owner.logger.info("Model unset.");
				owner.model.setDataSet(null);
				owner.dataEntityChanged();
			}
			/// <java name="&lt;init&gt;" return="void" />
			public ModelPortListener(SpyCore paramSpyCore)
			{
				// A null owner is rejected with ArgumentNullException; the other nested classes
				// use the same constructor check.
				owner = paramSpyCore;
				if (paramSpyCore == null)
				{
					throw new System.ArgumentNullException("paramSpyCore");
				}
			}
		}

		/// <summary>
		/// Qualifier whose belongs returns true for every candidate and parent, whatever the
		/// arguments.
		/// </summary>
		public class AcceptAllQualifier : DataDomainSentry.Qualifier
		{
			private SpyCore owner;
			/// <java name="belongs" return="boolean" />
			public virtual System.Boolean belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
			/// <java name="&lt;init&gt;" return="void" />
			public AcceptAllQualifier(SpyCore paramSpyCore)
			{
				owner = paramSpyCore;
				if (paramSpyCore == null)
				{
					throw new System.ArgumentNullException("paramSpyCore");
				}
			}
		}

		/// <summary>
		/// Looks at every change in the event, acts only on AttributeStateChange entries, and
		/// chooses a reaction by the attribute tag.
		/// </summary>
		public class ModelStateListener : StateChangeListener
		{
			private SpyCore owner;
			/// <java name="occurred" return="void" />
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				for (System.Int32 i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange attributeStateChange = (AttributeStateChange)e.get(i);
						System.Int32 tag = attributeStateChange.tag();
						// The event source is the DataSet whose attribute changed, and the
						// branches below compare it with the model or the current data set.
						DataSet dataSet = (DataSet)e.getSource();
						if (tag == lornevia.application.ui.spy.Spy.Model.showBrowser)
						{
							owner.dataEntityChanged();
						}
						else if (tag == lornevia.application.ui.spy.Spy.Model.current)
						{
							// A change to current matters only on the model itself, where it names
							// the selected data set, or on the selected data set, where it names
							// the bookmark.
							if (dataSet == owner.getCurrentDataSet() || dataSet == owner.getModel())
							{
								owner.dataEntityChanged();
							}
						}
						else if (tag == lornevia.application.ui.spy.Spy.Model.dump)
						{
							// An AppIOException from dump is swallowed, so the remaining changes
							// in the event are still processed.
							try
							{
								owner.dump();
							}
							catch (AppIOException)
							{
							}
						}
						else if (tag == lornevia.application.ui.spy.Spy.Model.dumpFile)
						{
						}
						else if (tag == lornevia.application.ui.spy.Spy.Model.dataset)
						{
							// Edits to the data set sequence are checked with consistent and only
							// logged.
							if (!owner.consistent())
							{
								owner.logger.error("The current dataset attribute is inconsistent.");
							}
						}
						else if (tag == lornevia.application.ui.spy.Spy.Model.DataSet.name)
						{
							// Lookups in getDataSet and getBookmark match on the name, so a
							// renamed entry no longer matches a current value that still holds the
							// old name.
							owner.logger.error("DataSet and Bookmark names should not be changed.");
						}
						else if (tag == lornevia.application.ui.spy.Spy.Model.DataSet.primary)
						{
						}
						else if (tag == lornevia.application.ui.spy.Spy.Model.DataSet.bookmark)
						{
							if (!owner.consistent())
							{
								owner.logger.error("The current bookmark attribute is inconsistent.");
							}
						}
						else if (tag == lornevia.application.ui.spy.Spy.Model.DataSet.Bookmark.xpath && dataSet == owner.getCurrentBookmark(owner.getCurrentDataSet()))
						{
							owner.dataEntityChanged();
						}
					}
				}
			}
			/// <java name="&lt;init&gt;" return="void" />
			public ModelStateListener(SpyCore paramSpyCore)
			{
				owner = paramSpyCore;
				if (paramSpyCore == null)
				{
					throw new System.ArgumentNullException("paramSpyCore");
				}
			}
		}

		/// <summary>
		/// Keeps the model's data set entries in step with broker models; entries it adds are not
		/// primary, and data events are ignored.
		/// </summary>
		public class DataBrokerListener : DataBroker.Listener
		{
			private SpyCore owner;
			/// <java name="modelAdded" return="void" />
			public virtual void modelAdded(System.String name, DataEntity entity)
			{
				// addDataSet skips names that are already present, so repeated notifications add
				// no duplicates.
				owner.addDataSet(name, false);
			}
			/// <java name="modelRemoved" return="void" />
			public virtual void modelRemoved(System.String name, DataEntity entity)
			{
				// removeDataSet does nothing when no entry has this name.
				owner.removeDataSet(name);
			}
			/// <java name="dataAdded" return="void" />
			public virtual void dataAdded(System.String name, System.Object data)
			{
			}
			/// <java name="dataRemoved" return="void" />
			public virtual void dataRemoved(System.String name, System.Object data)
			{
			}
			/// <java name="&lt;init&gt;" return="void" />
			public DataBrokerListener(SpyCore paramSpyCore)
			{
				owner = paramSpyCore;
				if (paramSpyCore == null)
				{
					throw new System.ArgumentNullException("paramSpyCore");
				}
			}
		}

		/** Resource codec */
		/// <java name="lrm" type="lornevia.util.LocaleResourceManager[]">
		/// Resource codec.
		/// </java>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		/** My class Object */
		/// <java name="klass" type="java.lang.Class" />
		private static java.lang.Class klass;
		/** Resource file base name */
		/// <java name="fileBase" type="java.lang.String">
		/// Resource file base name.
		/// </java>
		private static System.String fileBase;
		/// <java name="modelPortSink" type="lornevia.core.Portal.Listener" />
		private lornevia.core.Portal.Listener modelPortSink;
		/// <java name="model" type="lornevia.data.model.DataSentry" />
		private readonly DataSentry model;
		/// <java name="modelSink" type="lornevia.data.model.StateChangeListener" />
		private readonly StateChangeListener modelSink;
		/// <java name="dataBrokerSink" type="lornevia.application.data.DataBroker.Listener" />
		private readonly lornevia.application.data.DataBroker.Listener dataBrokerSink;
		/// <java name="logger" type="lornevia.application.core.interfaces.Logger" />
		private readonly lornevia.application.core.interfaces.Logger logger;
		/// <java name="dataContext" type="lornevia.application.data.DataContext" />
		private readonly DataContext dataContext;
		/// <java name="multicaster" type="lornevia.util.EventMulticaster" />
		private EventMulticaster multicaster;
		/// <java name="getLrmInstance" return="lornevia.util.LocaleResourceManager" />
		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked lazy binding under a monitor on the array; the second check stops two
			// threads that both saw null from each binding the manager.
			if (lrm[0] == null)
			{
				System.Object lockTarget = lrm;
				System.Threading.Monitor.Enter(lockTarget);
				try
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(lockTarget);
				}
			}
			return lrm[0];
		}
		/// <java name="getStringResource" return="String" />
		private static System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
		/// <java name="getEntity" return="lornevia.data.model.DataEntity" />
		public virtual DataEntity getEntity()
		{
			// The bookmark entity wins when it resolves. For example, with current "ControlModel"
			// and a bookmark xpath that selects nothing, the control model itself is returned.
			DataSet dataSet = getCurrentDataSet();
			if (dataSet == null)
			{
				return null;
			}
			DataEntity dataSetEntity = getDataSetEntity(dataSet);
			DataEntity bookmarkEntity = getBookmarkEntity(dataSet);
			return bookmarkEntity == null ? dataSetEntity : bookmarkEntity;
		}
		/// <java name="dataEntityChanged" return="void" />
		private void dataEntityChanged()
		{
			logger.debug("Reconfiguring...");
			// The event is delivered synchronously to each listener, between the two debug lines.
			raiseEvent(new SpyEntityChangedEvent(this));
			logger.debug("Reconfigure complete.");
		}
		/// <java name="getCurrentDataSet" return="lornevia.data.model.DataSet" />
		private DataSet getCurrentDataSet()
		{
			if (getModel() == null)
			{
				return null;
			}
			// The model's current attribute holds the selected data set's name; a missing or empty
			// value means no selection.
			System.String stringAt = getModel().getStringAt(lornevia.application.ui.spy.Spy.Model.current, 0, "");
			if (stringAt.Equals(""))
			{
				return null;
			}
			return getDataSet(stringAt);
		}
		/// <java name="getDataSet" return="lornevia.data.model.DataSet" />
		private DataSet getDataSet(System.String name)
		{
			if (getModel() == null)
			{
				return null;
			}
			if (name == null || name.Equals(""))
			{
				return null;
			}
			// Linear scan by name in which the first match wins, so later entries with the same
			// name are never returned.
			if (getModel().contains(lornevia.application.ui.spy.Spy.Model.dataset))
			{
				SequenceAttribute sequenceAttribute = (SequenceAttribute)getModel().get(lornevia.application.ui.spy.Spy.Model.dataset);
				if (sequenceAttribute == null)
				{
					return null;
				}
				for (System.Int32 i = 0; i < sequenceAttribute.size(); i++)
				{
					DataSet dataSet = sequenceAttribute.get(i);
					if (name.Equals(dataSet.getStringAt(lornevia.application.ui.spy.Spy.Model.DataSet.name, 0, "")))
					{
						return dataSet;
					}
				}
			}
			return null;
		}
		/// <java name="getCurrentBookmark" return="lornevia.data.model.DataSet" />
		private DataSet getCurrentBookmark(DataSet dataset)
		{
			if (dataset == null)
			{
				return null;
			}
			// Each data set's own current attribute names its selected bookmark, and an empty
			// value means none.
			System.String stringAt = dataset.getStringAt(lornevia.application.ui.spy.Spy.Model.current, 0, "");
			if (stringAt.Equals(""))
			{
				return null;
			}
			return getBookmark(dataset, stringAt);
		}
		/// <java name="getBookmark" return="lornevia.data.model.DataSet" />
		private DataSet getBookmark(DataSet dataset, System.String name)
		{
			if (dataset == null)
			{
				return null;
			}
			if (name == null || name.Equals(""))
			{
				return null;
			}
			// Same first-match-by-name search, this time over the data set's bookmark sequence.
			if (dataset.contains(lornevia.application.ui.spy.Spy.Model.DataSet.bookmark))
			{
				SequenceAttribute sequenceAttribute = (SequenceAttribute)dataset.get(lornevia.application.ui.spy.Spy.Model.DataSet.bookmark);
				if (sequenceAttribute == null)
				{
					return null;
				}
				for (System.Int32 i = 0; i < sequenceAttribute.size(); i++)
				{
					DataSet dataSet = sequenceAttribute.get(i);
					if (name.Equals(dataSet.getStringAt(lornevia.application.ui.spy.Spy.Model.DataSet.name, 0, "")))
					{
						return dataSet;
					}
				}
			}
			return null;
		}
		/// <java name="getDataSetEntity" return="lornevia.data.model.DataEntity" />
		private DataEntity getDataSetEntity(DataSet dataset)
		{
			if (dataset == null)
			{
				return null;
			}
			System.String stringAt = dataset.getStringAt(lornevia.application.ui.spy.Spy.Model.DataSet.name, 0, "");
			if (stringAt.Equals(""))
			{
				return null;
			}
			// Builtin names are checked before context model names, so a context model named
			// "ControlModel" would resolve to the default model.
			if (stringAt.Equals(SpyCore.Builtins.ControlModel))
			{
				return dataContext.getModel();
			}
			if (stringAt.Equals(SpyCore.Builtins.DicomModel))
			{
				return dataContext.getCluster().getRoot();
			}
			// A name that is neither a builtin nor a context model resolves to null.
			if (dataContext.getModelNames().contains(stringAt))
			{
				return dataContext.getModel(stringAt);
			}
			return null;
		}
		/// <java name="getBookmarkEntity" return="lornevia.data.model.DataEntity" />
		private DataEntity getBookmarkEntity(DataSet dataset)
		{
			DataEntity dataEntity = getDataSetEntity(dataset);
			if (dataEntity == null)
			{
				return null;
			}
			DataSet currentBookmark = getCurrentBookmark(dataset);
			if (currentBookmark == null)
			{
				return null;
			}
			// The bookmark's xpath is evaluated against the data set's entity. If it selects three
			// entities, the first is returned; if it selects none, the result is null and
			// getEntity falls back to the data set entity.
			System.String stringAt = currentBookmark.getStringAt(lornevia.application.ui.spy.Spy.Model.DataSet.Bookmark.xpath, 0, "");
			if (stringAt.Equals(""))
			{
				return null;
			}
			DataEntity[] array = dataEntity.select(stringAt);
			if (array.Length <= 0)
			{
				return null;
			}
			return array[0];
		}
		/// <java name="completeModel" return="void" />
		private void completeModel()
		{
			// Builtins are added as primary and context models as non-primary; existing entries
			// are left as they are, including their primary flag.
			addDataSet(SpyCore.Builtins.ControlModel, true);
			addDataSet(SpyCore.Builtins.DicomModel, true);
			java.util.Iterator iterator = dataContext.getModelNames().iterator();
			while (iterator.hasNext())
			{
				System.String text = (System.String)iterator.next();
				addDataSet(text, false);
			}
		}
		/// <java name="addDataSet" return="void" />
		private void addDataSet(System.String name, System.Boolean primary)
		{
			if (getModel() == null)
			{
				return;
			}
			if (getDataSet(name) == null)
			{
				// A new entry carries only a name and a primary flag, with no current bookmark.
				DataSet dataSet = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
				dataSet.setAt(lornevia.application.ui.spy.Spy.Model.DataSet.name, 0, name);
				dataSet.setAt(lornevia.application.ui.spy.Spy.Model.DataSet.primary, 0, primary ? "true" : "false");
				getModel().add(lornevia.application.ui.spy.Spy.Model.dataset, dataSet);
			}
		}
		/// <java name="removeDataSet" return="void" />
		private void removeDataSet(System.String name)
		{
			if (getModel() == null)
			{
				return;
			}
			DataSet dataSet = getDataSet(name);
			if (dataSet == null)
			{
				return;
			}
			// The model's current value is not cleared; if it named the removed entry, consistent
			// returns false from then on.
			getModel().remove(lornevia.application.ui.spy.Spy.Model.dataset, dataSet);
		}
		/// <java name="consistent" return="boolean" />
		private System.Boolean consistent()
		{
			// The model is consistent when every non-empty current name resolves: the model's
			// current to a data set, and each data set's current to a bookmark. No model counts as
			// consistent.
			if (getModel() != null)
			{
				System.String stringAt = getModel().getStringAt(lornevia.application.ui.spy.Spy.Model.current, 0, "");
				if (!stringAt.Equals("") && getDataSet(stringAt) == null)
				{
					return false;
				}
				if (getModel().contains(lornevia.application.ui.spy.Spy.Model.dataset))
				{
					SequenceAttribute sequenceAttribute = (SequenceAttribute)getModel().get(lornevia.application.ui.spy.Spy.Model.dataset);
					if (sequenceAttribute != null)
					{
						for (System.Int32 i = 0; i < sequenceAttribute.size(); i++)
						{
							DataSet dataSet = sequenceAttribute.get(i);
							stringAt = dataSet.getStringAt(lornevia.application.ui.spy.Spy.Model.current, 0, "");
							if (!stringAt.Equals("") && getBookmark(dataSet, stringAt) == null)
							{
								return false;
							}
						}
					}
				}
			}
			return true;
		}
		/// <java name="raiseEvent" return="void" />
		private void raiseEvent(SpyEvent e)
		{
			if (multicaster != null)
			{
				// Each registered invocation is cast to SpyListener and called in the
				// multicaster's order.
				foreach (java.util.EventListener eventListener in multicaster.invocations())
				{
					((SpyListener)eventListener).occurred(e);
				}
			}
		}
		/// <java name="addListener" return="void" />
		public virtual void addListener(SpyListener listener)
		{
			// A null listener is ignored, and the multicaster is created on the first add.
			if (listener != null)
			{
				if (multicaster == null)
				{
					multicaster = new EventMulticaster();
				}
				multicaster.add(listener);
			}
		}
		/// <java name="removeListener" return="void" />
		public virtual void removeListener(SpyListener listener)
		{
			if (listener != null && multicaster != null)
			{
				multicaster.remove(listener);
				// An empty multicaster is dropped, so raiseEvent skips it until a listener is
				// added again.
				if (multicaster.isEmpty())
				{
					multicaster = null;
				}
			}
		}
		/// <java name="getModel" return="lornevia.data.model.DataSet" />
		public virtual DataSet getModel()
		{
			// The model is the wire on pin 0 of "#ModelPort"; with no pins the result is null.
			Port port1 = port("#ModelPort");
			return port1.count() > 0 ? (DataSet)port1.pin(0).wire() : null;
		}
		/// <java name="setModel" return="void" />
		public virtual void setModel(DataSet model)
		{
			DataSet dataSet = getModel();
			// Passing the model that is already connected changes nothing. Otherwise the old model
			// is disconnected before the new one is connected, and null just disconnects.
			if (dataSet == model)
			{
				return;
			}
			if (dataSet != null)
			{
				port("#ModelPort").disconnect(dataSet);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
		}
	}
}
