/*
 * Loads the images of the current data scope into this view step by step, paced by timers or by an
 * external advancer, and keeps a local data source mirrored from all connected sources. Nested
 * listeners serve the five ports: the model port supplies the settings every getter reads, the
 * data source and scope ports build the scope chain, and the validator and advancer ports plug in
 * optional steps. reset ends any pass in progress, may clear the view, and calls begin, which
 * builds waitingImages and then starts the advancer or advances by itself. Slot 1 of the model's
 * loadProgress attribute holds the total, and a nonzero total is what loading() treats as a pass
 * in progress.
 */
using System;

using lornevia.application.core.interfaces;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.application.data.utilities;
using lornevia.imaging.viewer;
using lornevia.util;
using lornevia.toolkit;


namespace lornevia.application.data
{
	
	
	public partial class ContextDataView : DataViewlet, Actor, Portal, Attachable
	{
		
		public const string MODEL = "#ModelPort";
		
		public const string DATASOURCE = "#DataSourcePort";
		
		public const string DATASCOPE = "#DataScopePort";
		
		public const string VALIDATOR = "#ValidatorPort";
		
		public const string ADVANCER = "#AdvancerPort";
		
		private static readonly java.util.Comparator defaultComparator;
		
		private PortalImpl portal;
		
		private Portal.Listener modelPortSink;
		
		private Portal.Listener dataSourcePortSink;
		
		private Portal.Listener dataScopePortSink;
		
		private Portal.Listener validatorPortSink;
		
		private Portal.Listener advancerPortSink;
		
		/// <summary>
		/// Sentry whose data set the model port listener points at the connected model.
		/// </summary>
		private readonly DataSentry model;
		
		private readonly StateChangeListener modelSink;
		
		private readonly DataSource.ChangeListener localDataSourceSink;
		
		private readonly DataSource.ChangeListener scopeListener;
		
		private readonly DataSource.ChangeListener contextListener;
		
		private const String DEFAULT_CHUNK_POLICY = "Normal";
		
		private const int DEFAULT_CHUNK_SIZE = 5;
		
		private const int DEFAULT_DELAY = 1000;
		
		private const int DEFAULT_LOAD_THRESHOLD = 100;
		
		private const String DEFAULT_AUTOWL_POLICY = "none";
		
		/// <summary>
		/// Names accepted by getChunkPolicy. It compares them ignoring case.
		/// </summary>
		public sealed class ChunkPolicy
		{
			
			public const String Normal = "Normal";
			
			public const String Double = "Double";
			
			public const String Incremental = "Incremental";
			
			
			public ChunkPolicy()
			{
			}
		}
		
		private const int ALL_IMAGES = 0;
		
		private readonly lornevia.application.core.interfaces.Logger logger;
		
		private readonly DataContext dataContext;
		
		private readonly Postmaster postmaster;
		
		private String defaultChunkPolicy;
		
		private int defaultChunkSizeInitial;
		
		private int defaultChunkSize;
		
		private int defaultDelayInitial;
		
		private int defaultDelay;
		
		private int defaultLoadThreshold;
		
		private DataViewlet localDataSource;
		
		private DataScopeChain scopeChain;
		
		private Validator validator;
		
		private Advancer advancer;
		
		/// <summary>
		/// Last seen values of the enabled and dataSourcesOnly flags. ModelListener restarts
		/// loading only when the model's value differs from these.
		/// </summary>
		private bool lastEnabled;
		
		private bool lastDataSourcesOnly;
		
		/// <summary>
		/// Images still to load in the current pass; begin replaces the list and end empties it.
		/// </summary>
		private java.util.List waitingImages;
		
		/// <summary>
		/// Size handed out by the previous getChunkSize call, reset to 0 by begin. The Double and
		/// Incremental policies grow from it.
		/// </summary>
		private int lastChunkSize;
		
		/// <summary>
		/// Viewer actors attached through a "#DataPort" port, each mapped to the name of its pin.
		/// </summary>
		private java.util.Map viewers;
		
		/// <summary>
		/// Per-image copies of presentations, filled by getPresentation while cacheStates is on.
		/// </summary>
		private java.util.Map stateCache;
		
		/// <summary>
		/// True while a SchedulerRunnable is queued and should still act. unschedule clears it, so
		/// the queued runnable then does nothing.
		/// </summary>
		private bool posted;
		
		public java.util.Map getViewers()
		{
			return java.util.Collections.unmodifiableMap(viewers);
		}
		
		/// <summary>
		/// Wraps the list as it is now. begin assigns a new list, so a view taken earlier keeps
		/// showing the old one.
		/// </summary>
		public java.util.List getWaitingImages()
		{
			return java.util.Collections.unmodifiableList(waitingImages);
		}
		
		/// <summary>
		/// A fresh copy of the scope's content, so later scope changes don't show in the returned
		/// list.
		/// </summary>
		public java.util.List getAllImages()
		{
			return java.util.Collections.unmodifiableList(new java.util.ArrayList(scopeChain.getScope().content()));
		}
		
		/// <summary>
		/// Works in two passes inside one beginUpdate/endUpdate pair. The first removes local
		/// images that no connected source still contains. The second adds each source image that
		/// is missing locally or, for a PresentationMap source, whose presentation is not the same
		/// object as the local one.
		/// </summary>
		private void reconcileLocalDataSource()
		{
			localDataSource.beginUpdate();
			java.util.List images = new java.util.ArrayList();
			for (java.util.Iterator localIterator = localDataSource.content().iterator(); localIterator.hasNext(); )
			{
				bool found = false;
				DataNode image = (DataNode) localIterator.next();
				for (java.util.Iterator pinIterator = port("#DataSourcePort").pins().iterator(); pinIterator.hasNext(); )
				{
					Pin pin = (Pin) pinIterator.next();
					DataSource source = (DataSource) pin.wire();
					if (source.content().contains(image))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					images.add(image);
				}
			}
			if (images.size() > 0)
			{
				localDataSource.remove(images);
				// The same list is reused to gather the additions of the second pass, so it is
				// emptied here.
				images.clear();
			}
			java.util.List presentations = new java.util.ArrayList();
			for (java.util.Iterator pinIterator = port("#DataSourcePort").pins().iterator(); pinIterator.hasNext(); )
			{
				Pin pin = (Pin) pinIterator.next();
				DataSource source = (DataSource) pin.wire();
				for (java.util.Iterator nodeIterator = source.content().iterator(); nodeIterator.hasNext(); )
				{
					DataNode image = (DataNode) nodeIterator.next();
					if (!localDataSource.contains(image) || ((source is PresentationMap) && !ReferenceEquals(localDataSource.presentation(image), ((PresentationMap) source).presentation(image))))
					{
						DataNode presentation = null;
						if (source is PresentationMap)
						{
							presentation = ((PresentationMap) source).presentation(image);
						}
						// A source with no presentation for an image gets a new empty
						// PresentationState data set.
						if (presentation == null)
						{
							presentation = (DataNode) ContextBroker.infospace().createDataSet(Dicom.PresentationState);
						}
						images.add(image);
						presentations.add(presentation);
					}
				}
			}
			if (images.size() > 0)
			{
				localDataSource.put(images, presentations);
				images.clear();
			}
			localDataSource.endUpdate();
		}
		
		/// <summary>
		/// Puts every image of the source into this view itself, not into the local source. Each
		/// image goes in with the source's presentation, or a new empty PresentationState where
		/// none is supplied.
		/// </summary>
		private void updatePresentationStates(DataSource source)
		{
			java.util.List images = new java.util.ArrayList();
			java.util.List presentations = new java.util.ArrayList();
			for (java.util.Iterator iterator = source.content().iterator(); iterator.hasNext(); )
			{
				DataNode image = (DataNode) iterator.next();
				DataNode presentation = null;
				if (source is PresentationMap)
				{
					presentation = ((PresentationMap) source).presentation(image);
				}
				if (presentation == null)
				{
					presentation = (DataNode) ContextBroker.infospace().createDataSet(Dicom.PresentationState);
				}
				images.add(image);
				presentations.add(presentation);
			}
			beginUpdate();
			this.put(images, presentations);
			endUpdate();
		}
		
		/// <summary>
		/// A running pass is ended first, so its timer or advancer stops before begin builds a new
		/// one. base.clear is used because this class's own clear override clears the ports.
		/// </summary>
		private void reset(bool clear)
		{
			if (loading())
			{
				end();
			}
			if (clear)
			{
				beginUpdate();
				base.clear();
				endUpdate();
			}
			begin();
		}
		
		/// <summary>
		/// Loads only when the scope has images and enabled is set. With dataSourcesOnly set, it
		/// also requires the chain's root to be the local data source, which the data source port
		/// listener sets when the first source connects.
		/// </summary>
		private void begin()
		{
			if (loading())
			{
				logger.warning("ContextDataView begin() called when loading...ignoring.");
				return ;
			}
			waitingImages = new java.util.ArrayList(scopeChain.getScope().content());
			if (waitingImages.size() > 0 && enabled())
			{
				if (!dataSourcesOnly() || ReferenceEquals(scopeChain.getRoot(), localDataSource))
				{
					lastChunkSize = 0;
					// The budget comes from the model's memoryBudget, then from the "MemoryBudget"
					// preference; 0 from both means no trimming.
					double budget = getModel().getDoubleAt(DataDictionary.Attributes.memoryBudget, 0, 0.0);
					if (budget == 0.0)
					{
						budget = lornevia.util.Preference.getDouble(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "MemoryBudget", 0.0);
					}
					if (budget > 0.0)
					{
						waitingImages = fitToBudget(waitingImages, budget);
					}
					// The order matters: trim to budget, then reorder, then validate, so the
					// validator sees the final ordered list.
					if (chunkyLoading())
					{
						organizeWaitingImages();
					}
					if (validator != null)
					{
						waitingImages = validator.validate(waitingImages);
					}
					// When no images remain, the total stays 0, so loading() stays false. With
					// nonValidInputReset set, a Reset change is recorded and raised.
					if (waitingImages.size() < 1)
					{
						logger.info("No valid images, load aborted.");
						if (nonValidInputReset())
						{
							recordChange(StateTransition.Reset, (DataNode)null);
							raise();
						}
						return ;
					}
					// Storing the total here is what makes loading() true from now on.
					getModel().setAt(DataDictionary.Attributes.loadProgress, 1, waitingImages.size());
					// A connected advancer sets the pace from outside through advance(); without
					// one, the first chunk is advanced right away.
					if (advancer != null)
					{
						advancer.start(this);
					}
					else
					{
						advanceInternal(false);
					}
				}
			}
		}
		
		/// <summary>
		/// Stops the advancer or drops a queued timer step, then zeros the progress so loading()
		/// turns false.
		/// </summary>
		private void end()
		{
			if (!loading())
			{
				logger.error("ContextDataView end() called when not active...ignoring.");
				return ;
			}
			if (advancer != null)
			{
				advancer.end(this);
			}
			else
			{
				unschedule();
			}
			getModel().set(DataDictionary.Attributes.loadProgress, new int[]{ 0, 0 });
			waitingImages.clear();
		}
		
		public virtual void advance()
		{
			advanceInternal(true);
		}
		
		private void advanceInternal(bool fromExternal)
		{
			advanceInternal(fromExternal, getNextChunkSize());
		}
		
		public virtual void advance(int chunkSize)
		{
			advanceInternal(true, chunkSize);
		}
		
		/// <summary>
		/// Takes the first chunkSize waiting images. When chunkSize is 0 or at least the number
		/// waiting, it passes null instead of a list. Example: with 12 waiting and chunk 5 the
		/// first five go; with 3 waiting and chunk 5 it passes null.
		/// </summary>
		private void advanceInternal(bool fromExternal, int chunkSize)
		{
			if (chunkSize > 0 && waitingImages.size() > chunkSize)
			{
				java.util.List chunk = new java.util.ArrayList();
				for (int index = 0; index < chunkSize; index++)
				{
					DataNode image = (DataNode) waitingImages.get(index);
					chunk.add(image);
				}
				advanceInternal(fromExternal, chunk);
			}
			else
			{
				advanceInternal(fromExternal, (java.util.List) null);
			}
		}
		
		public virtual void advance(java.util.List images)
		{
			advanceInternal(true, images);
		}
		
		/// <summary>
		/// posted is set before posting so the runnable acts when it fires; the first step waits
		/// getDelayInitial, later ones getDelay.
		/// </summary>
		private void schedule(bool initial)
		{
			posted = true;
			postmaster.post(new SchedulerRunnable(this), (initial) ? getDelayInitial() : getDelay());
		}
		
		/// <summary>
		/// Only clears the flag. A runnable already posted still runs but returns without
		/// advancing.
		/// </summary>
		private void unschedule()
		{
			posted = false;
		}
		
		private bool enabled()
		{
			if (getModel() == null)
			{
				return false;
			}
			return getModel().getIntAt(DataDictionary.Attributes.enabled, 0, 0) != 0;
		}
		
		private bool dataSourcesOnly()
		{
			if (getModel() == null)
			{
				return false;
			}
			return getModel().getIntAt(DataDictionary.Attributes.dataSourcesOnly, 0, 0) != 0;
		}
		
		private bool nonValidInputReset()
		{
			if (getModel() == null)
			{
				return false;
			}
			return getModel().getIntAt(DataDictionary.Attributes.nonValidInputReset, 0, 0) != 0;
		}
		
		private bool loading()
		{
			return getProgressTotal() != 0;
		}
		
		private bool chunkyLoading()
		{
			if (getModel() == null)
			{
				return false;
			}
			return getModel().getIntAt(DataDictionary.Attributes.loadChunky, 0, 0) != 0;
		}
		
		private bool useSourceStates()
		{
			return DataSetUtil.getBoolean(getModel(), DataDictionary.Attributes.useSourceStates, false);
		}
		
		private int getProgress()
		{
			if (getModel() == null)
			{
				return 0;
			}
			return getModel().getIntAt(DataDictionary.Attributes.loadProgress, 0, 0);
		}
		
		private int getProgressTotal()
		{
			if (getModel() == null)
			{
				return 0;
			}
			return getModel().getIntAt(DataDictionary.Attributes.loadProgress, 1, 0);
		}
		
		/// <summary>
		/// Any unknown name falls back to "Normal". A valid name is returned as stored, so callers
		/// compare ignoring case.
		/// </summary>
		private string getChunkPolicy()
		{
			string policy = defaultChunkPolicy;
			if (getModel() != null)
			{
				policy = getModel().getStringAt(DataDictionary.Attributes.loadChunkPolicy, 0, defaultChunkPolicy);
			}
			if (!(com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policy, "Normal")) && !(com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policy, "Double")) && !(com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policy, "Incremental")))
			{
				policy = "Normal";
			}
			return policy;
		}
		
		/// <summary>
		/// Needs a nonzero total as the divisor, which holds while loading(). Integer percent
		/// example with threshold 50: progress 60 of 100 gives 60 &gt; 50, so 0 is returned and the
		/// rest goes at once. Progress 0 gives the initial size; anything else gives getChunkSize.
		/// </summary>
		private int getNextChunkSize()
		{
			int size;
			size = 0;
			if (getProgress() * 100 / getProgressTotal() > getLoadThreshold())
			{
				size = 0;
			}
			else if (getProgress() == 0)
			{
				size = getChunkSizeInitial();
			}
			else
			{
				size = getChunkSize();
			}
			return size;
		}
		
		private int getLoadThreshold()
		{
			if (getModel() == null)
			{
				return defaultLoadThreshold;
			}
			return getModel().getIntAt(DataDictionary.Attributes.loadThreshold, 0, defaultLoadThreshold);
		}
		
		private int getChunkSizeInitial()
		{
			if (getModel() == null)
			{
				return defaultChunkSizeInitial;
			}
			return getModel().getIntAt(DataDictionary.Attributes.loadChunkInitial, 0, defaultChunkSizeInitial);
		}
		
		/// <summary>
		/// Example with a configured size of 5 over three calls: Normal gives 5, 5, 5; Double gives
		/// 5, 10, 20; Incremental gives 5, 10, 15. The initial chunk chosen by getNextChunkSize
		/// bypasses this method, so it does not set lastChunkSize.
		/// </summary>
		private int getChunkSize()
		{
			int size = defaultChunkSize;
			if (getModel() != null)
			{
				size = getModel().getIntAt(DataDictionary.Attributes.loadChunk, 0, defaultChunkSize);
			}
			if (lastChunkSize != 0)
			{
				if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(getChunkPolicy(), "Double"))
				{
					size = lastChunkSize * 2;
				}
				else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(getChunkPolicy(), "Incremental"))
				{
					size += lastChunkSize;
				}
			}
			lastChunkSize = size;
			return size;
		}
		
		private int getDelayInitial()
		{
			if (getModel() == null)
			{
				return defaultDelayInitial;
			}
			return getModel().getIntAt(DataDictionary.Attributes.loadDelayInitial, 0, defaultDelayInitial);
		}
		
		private int getDelay()
		{
			if (getModel() == null)
			{
				return defaultDelay;
			}
			return getModel().getIntAt(DataDictionary.Attributes.loadDelay, 0, defaultDelay);
		}
		
		/// <summary>
		/// Looks up the config Property named "#autoWLPolicy" in the model and reads its string
		/// value. It returns "none" when there is no model or no such property.
		/// </summary>
		private string getAutoWLPolicy()
		{
			string policy;
			if (getModel() == null || getModel().select(".//config:Property[config:name='#autoWLPolicy']").Length == 0)
			{
				policy = "none";
			}
			else
			{
				DataSet property = (DataSet) getModel().select(".//config:Property[config:name='#autoWLPolicy']")[0];
				policy = property.getStringAt(1074221060, 0, "none");
			}
			return policy;
		}
		
		/// <summary>
		/// Keeps the text before "_preset": "X_presetY" becomes "X". A string without that marker
		/// is returned whole.
		/// </summary>
		private string getOnlyApplyingAutoWLPolicy(string fullPolicy)
		{
			int presetIndex = com.ms.vjsharp.lang.StringImpl.indexOf(fullPolicy, "_preset");
			string result;
			if (presetIndex >= 0)
			{
				result = com.ms.vjsharp.lang.StringImpl.substring(fullPolicy, 0, presetIndex);
			}
			else
			{
				result = fullPolicy;
			}
			return result;
		}
		
		private bool cacheStates()
		{
			return DataSetUtil.getBoolean(getModel(), DataDictionary.Attributes.cacheStates, false);
		}
		
		/// <summary>
		/// The presentation comes from the local data source when useSourceStates is set and that
		/// source is non-empty, otherwise from the scope. With cacheStates on, the first request
		/// stores a copy and later ones return that same copy, so edits persist per image until the
		/// cache is pruned or cleared.
		/// </summary>
		private DataNode getPresentation(DataNode image)
		{
			DataNode presentation;
			if (useSourceStates() && localDataSource.content().size() > 0)
			{
				presentation = localDataSource.presentation(image);
			}
			else
			{
				presentation = scopeChain.getScope().presentation(image);
			}
			if (cacheStates())
			{
				if (stateCache.containsKey(image))
				{
					presentation = (DataNode) stateCache.get(image);
				}
				else
				{
					presentation = (DataNode) presentation.copy();
					stateCache.put(image, presentation);
				}
			}
			return presentation;
		}
		
		/// <summary>
		/// Sorts with the comparator, then reorders by the index sequence from fill, so images
		/// spread across the range load first. With 5 images the order is 0, 4, 2, 1, 3: first,
		/// last, middle, then the gaps.
		/// </summary>
		private void organizeWaitingImages()
		{
			java.util.Collections.sort(waitingImages, getComparator());
			if (waitingImages.size() > 1)
			{
				java.util.List order = new java.util.ArrayList(waitingImages.size());
				fill(order, 0, waitingImages.size() - 1);
				java.util.List organized = new java.util.ArrayList(waitingImages.size());
				for (java.util.Iterator iterator = order.iterator(); iterator.hasNext(); )
				{
					int index = ((java.lang.Integer) iterator.next()).intValue();
					organized.add(waitingImages.get(index));
				}
				waitingImages = organized;
			}
		}
		
		/// <summary>
		/// Each round looks at the indices added in the previous round, from start onward. For
		/// each, it adds the midpoint of the gap to its nearest earlier-chosen neighbours below and
		/// above, when that gap has room. The new midpoints are appended alternately from the front
		/// and back of the round's list, and recursion stops once a round adds nothing. An empty
		/// list starts with 0 and max.
		/// </summary>
		private void fill(java.util.List indices, int start, int max)
		{
			java.util.List added = new java.util.ArrayList();
			if (indices.size() == 0)
			{
				added.add(new java.lang.Integer(0));
				added.add(new java.lang.Integer(max));
			}
			else
			{
				for (int position = start; position < indices.size(); position++)
				{
					int current = ((java.lang.Integer) indices.get(position)).intValue();
					int below = findBiggestBelow(indices, position);
					int above = findSmallestAbove(indices, position);
					if (below >= 0 && below < current - 1)
					{
						added.add(new java.lang.Integer(bisect(below, current)));
					}
					if (above >= 0 && above > current + 1)
					{
						added.add(new java.lang.Integer(bisect(current, above)));
					}
				}
			}
			int nextStart = indices.size();
			for (int step = 0; step < (added.size() / 2 + 1); step++)
			{
				int front = step;
				int back = added.size() - 1 - step;
				if (front <= back)
				{
					indices.add(added.get(front));
					if (front != back)
					{
						indices.add(added.get(back));
					}
				}
			}
			if (added.size() > 0)
			{
				fill(indices, nextStart, max);
			}
		}
		
		/// <summary>
		/// Returns the largest value stored before position index that is smaller than the value
		/// there, or -1 if there is none.
		/// </summary>
		private int findBiggestBelow(java.util.List indices, int index)
		{
			int biggest = -1;
			int value = ((java.lang.Integer) indices.get(index)).intValue();
			for (int position = 0; position < indices.size() && position < index; position++)
			{
				int candidate = ((java.lang.Integer) indices.get(position)).intValue();
				if (candidate < value && candidate > biggest)
				{
					biggest = candidate;
				}
			}
			return biggest;
		}
		
		/// <summary>
		/// Returns the smallest value stored before position index that is larger than the value
		/// there; -1 means none, as the indices are never negative.
		/// </summary>
		private int findSmallestAbove(java.util.List indices, int index)
		{
			int smallest = -1;
			int value = ((java.lang.Integer) indices.get(index)).intValue();
			for (int position = 0; position < indices.size() && position < index; position++)
			{
				int candidate = ((java.lang.Integer) indices.get(position)).intValue();
				if (candidate > value)
				{
					if (candidate < smallest || smallest == -1)
					{
						smallest = candidate;
					}
				}
			}
			return smallest;
		}
		
		/// <summary>
		/// Rounds down: (0, 4) gives 2 and (0, 2) gives 1.
		/// </summary>
		private int bisect(int low, int high)
		{
			int middle = low + (high - low) / 2;
			return middle;
		}
		
		private static double square(double x)
		{
			return x * x;
		}
		
		public virtual java.util.Iterator ports()
		{
			return portal.ports();
		}
		
		public virtual Port port(string name)
		{
			return portal.port(name);
		}
		
		public virtual void addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}
		
		public virtual bool containsPort(string role)
		{
			return portal.containsPort(role);
		}
		
		/// <summary>
		/// Clears the ports, not the view's images; reset calls base.clear for those.
		/// </summary>
		public override void clear()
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
		
		/// <summary>
		/// The model is the wire of the first pin on the model port, or null when nothing is
		/// connected. Every settings getter depends on this.
		/// </summary>
		public virtual DataSet getModel()
		{
			Port modelPort = port("#ModelPort");
			return (modelPort.count() <= 0) ? null : (DataSet) modelPort.pin(0).wire();
		}
		
		/// <summary>
		/// Only rewires the port; the model port listener does the setup and teardown.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			DataSet current = getModel();
			if (ReferenceEquals(current, model))
			{
				return ;
			}
			if (current != null)
			{
				port("#ModelPort").disconnect(current);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
		}
		
		/// <summary>
		/// Only Viewer actors attaching through a "#DataPort" port are tracked, keyed by actor with
		/// the pin's name.
		/// </summary>
		public virtual void attached(Pin pin)
		{
			Portal actor = pin.port().actor;
			if ((actor is lornevia.imaging.viewer.Viewer) && com.ms.vjsharp.lang.StringImpl.equals(pin.port().role(), "#DataPort"))
			{
				viewers.put(actor, pin.name());
			}
		}
		
		public virtual void detached(Pin pin)
		{
			Portal actor = pin.port().actor;
			if ((actor is lornevia.imaging.viewer.Viewer) && com.ms.vjsharp.lang.StringImpl.equals(pin.port().role(), "#DataPort"))
			{
				viewers.remove(actor);
			}
		}
	}
}
