/*
 * Abstract base for a volume aspect that ties together a series, a list of classifications and two
 * data pipes, quality and agility. Rendering is reference counted: the first volume-render
 * connection creates, connects and configures the pipes, and the last one tears them down. A
 * separate count connects only the agility pipe for interactive use. setSeries swaps the series,
 * moving pipe connections and event forwarding and pushing the series to classifications and
 * clippings. Each classification added to the list feeds both pipes' multiclassifiers and forwards
 * its events to this volume's dispatcher.
 */
using System;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;

namespace lornevia.imaging.volume
{
	public abstract class Volume : ImagingAspect3D
	{
		public const String hostName = "volume:Volume";
		/// <summary>
		/// Attribute ids passed to invokeListeners so that registered listeners re-read current
		/// host state.
		/// </summary>
		public static readonly int[] attributeSensors = new int[] { 537350757, 537350756, 537350764, 537350765 };
		/// <summary>
		/// Aspect ids passed together with attributeSensors when listeners are replayed.
		/// </summary>
		public static readonly int[] aspectSensors = new int[] { 537526272, 537526273 };
		/// <summary>
		/// Stays null until baseInit runs. Holds the classifications whose pipes feed both
		/// multiclassifiers.
		/// </summary>
		public AspectList classificationList = null;
		private bool disposed = false;
		public Dispatcher eventDispatcher = null;
		private readonly StateChangeListener updateClassificationList;
		private readonly StateChangeListener saveVolume;
		private readonly AspectList.Listener classificationListSink;
		/// <summary>
		/// Reference counts; only the steps between 0 and 1 trigger pipe setup or teardown.
		/// </summary>
		private int volRenderConnections = 0;
		private int interactiveConnections = 0;
		
		public abstract override Series series();
		public abstract DataPipe quality();
		public abstract DataPipe agility();
		public abstract void saveVolumeData(String filename);
		public abstract void updateClassifications();
		public abstract Series findSeries();
		public abstract void setSeriesForClippings(Series series);
		public abstract void setDataPipeAttributes();
		public abstract void removeDataPipeAttributes();
		public abstract void createDataPipes();
		public abstract void disposeDataPipes();
		public abstract void assignSeries(Series series);
		public abstract void connectDataPipes(bool connect);
		public abstract void connectDataPipe(DataPipe pipe, bool connect);
		
		public virtual String seriesInstance()
		{
			return host().getStringAt(537350471, 0, "0");
		}
		
		/// <summary>
		/// Only creates the listener objects; baseInit must follow to build the classification list
		/// and the dispatcher.
		/// </summary>
		public Volume(DataSet host, VolumeContext factory) : base(host, factory)
		{
			updateClassificationList = new ClassificationListListener(this);
			saveVolume = new SaveVolumeListener(this);
			classificationListSink = new ClassificationListSink(this);
		}
		
		/// <summary>
		/// The sink is attached before the replay, and replaying the sensors makes the listeners
		/// act on attributes the host already holds.
		/// </summary>
		public virtual void baseInit(DataSet host, VolumeContext factory)
		{
			classificationList = new AspectList("volume:Classification", factory);
			classificationList.addListener(classificationListSink);
			this.initializeDispatcher();
			this.eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);
		}
		
		/// <summary>
		/// Needs the dispatcher from baseInit or initializeDispatcher. Passing null to setSeries
		/// makes it fall back to findSeries. Render teardown runs only while render connections
		/// remain.
		/// </summary>
		public override void dispose()
		{
			if (!this.disposed)
			{
				this.disposed = true;
				base.dispose();
				this.eventDispatcher.clear();
				this.eventDispatcher.removeSentry(this.sentry());
				this.setSeries(null);
				if (this.isVolumeRender())
				{
					this.cleanVolumeRender();
				}
			}
		}
		
		public virtual Dispatcher dispatcher()
		{
			return this.eventDispatcher;
		}
		
		public virtual void initializeDispatcher()
		{
			if (this.eventDispatcher == null)
			{
				this.eventDispatcher = new Dispatcher(this.factory());
				this.eventDispatcher.addSentry(this.sentry());
				this.eventDispatcher.addListener(hostName, 537350757, updateClassificationList);
				this.eventDispatcher.addListener(hostName, 537350765, saveVolume);
			}
		}
		
		public virtual bool isVolumeRender()
		{
			return this.volRenderConnections > 0;
		}
		
		/// <summary>
		/// Only the 0-to-1 step does work. The pipes are created, connected and given their
		/// attributes, then this volume's listeners and, if there is one, the series' listeners are
		/// replayed so they apply current state to the new pipes.
		/// </summary>
		public virtual void incrementVolRenderConnections()
		{
			this.volRenderConnections++;
			if (this.volRenderConnections == 1)
			{
				this.createDataPipes();
				this.connectDataPipes(true);
				this.setDataPipeAttributes();
				this.eventDispatcher.invokeListeners(this.sentry(), aspectSensors, attributeSensors);
				if (this.series() != null)
				{
					this.eventDispatcher.invokeListeners(this.series().sentry(), Series.aspectSensors, Series.attributeSensors);
				}
			}
		}
		
		/// <summary>
		/// Only reaching 0 tears down. The replay afterwards runs with rendering now off, so
		/// ClassificationListListener, for example, skips its update.
		/// </summary>
		public virtual void decrementVolRenderConnections()
		{
			this.volRenderConnections += -1;
			if (this.volRenderConnections == 0)
			{
				this.cleanVolumeRender();
				this.eventDispatcher.invokeListeners(this.sentry(), aspectSensors, attributeSensors);
			}
		}
		
		/// <summary>
		/// Disconnects first, then empties the classification list while the pipes still exist,
		/// because the sink's handlers reach into agility() and quality(). Pipe disposal and
		/// attribute removal share one batched host update.
		/// </summary>
		private void cleanVolumeRender()
		{
			this.connectDataPipes(false);
			this.classificationList.update(new java.util.ArrayList());
			this.host().beginUpdate();
			try
			{
				this.disposeDataPipes();
				this.removeDataPipeAttributes();
			}
			finally
			{
				this.host().endUpdate();
			}
		}
		
		public virtual bool isInteractive()
		{
			return this.interactiveConnections > 0;
		}
		
		/// <summary>
		/// The first interactive connection connects the agility pipe; further ones only count.
		/// </summary>
		public virtual void incrementInteractiveConnections()
		{
			this.interactiveConnections++;
			if (this.interactiveConnections == 1)
			{
				this.connectDataPipe(this.agility(), true);
			}
		}
		
		/// <summary>
		/// The last release disconnects the agility pipe.
		/// </summary>
		public virtual void decrementInteractiveConnections()
		{
			this.interactiveConnections += -1;
			if (this.interactiveConnections == 0)
			{
				this.connectDataPipe(this.agility(), false);
			}
		}
		
		/// <summary>
		/// Returns early when the series is unchanged. A null argument is replaced by findSeries,
		/// and nothing happens if that yields the current series. Otherwise the old series is
		/// disconnected and stops forwarding to this hub, and the new one is then assigned,
		/// connected and made to forward.
		/// </summary>
		public virtual void setSeries(Series series)
		{
			if (this.series() == series)
			{
				return;
			}
			if (series == null)
			{
				series = this.findSeries();
				if (this.series() == series)
				{
					return;
				}
			}
			if (this.series() != null)
			{
				this.connectDataPipes(false);
				this.series().dispatcher().removeListener("volume:Series", this.eventDispatcher.listenerHub);
			}
			this.assignSeries(series);
			if (series != null)
			{
				this.connectDataPipes(true);
				series.dispatcher().addListener("volume:Series", this.eventDispatcher.listenerHub);
			}
			
			// Every classification, and every clipping, follows the new series, which may be null.
			for (int n = 0; n < this.classificationList.size(); n++)
			{
				((Classification)(object)this.classificationList.get(n)).setSeries(series);
			}
			
			this.setSeriesForClippings(series);
			if (series != null)
			{
				// Replays the series' listeners so that state derived from the series is
				// refreshed.
				this.eventDispatcher.invokeListeners(series.sentry(), Series.aspectSensors, Series.attributeSensors);
			}
			// Slot 7 holds the series' host data set, or null when there is no series.
			this.set(7, (object)(series == null ? null : series.host()));
		}

		public class ClassificationListListener : StateChangeListener
		{
			private Volume owner;

			public ClassificationListListener(Volume owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Ignored unless rendering. Otherwise the list is rebuilt from a copy of attribute
			/// 537350757, or emptied when that attribute is absent.
			/// </summary>
			public virtual void occurred(Object source, StateChangeEvent e)
			{
				if (owner.isVolumeRender())
				{
					object[] items = new object[0];
					if (owner.host().contains(537350757))
					{
						items = (object[])(object)owner.host().get(537350757).toArray();
					}
					owner.classificationList.update(new java.util.ArrayList(java.util.Arrays.asList(items)));
				}
			}
		}

		public class SaveVolumeListener : StateChangeListener
		{
			private Volume owner;

			public SaveVolumeListener(Volume owner)
			{
				this.owner = owner;
			}

			public virtual void occurred(Object source, StateChangeEvent e)
			{
				if (owner.isVolumeRender())
				{
					bool save = owner.host().getIntAt(537350764, 0, 0) != 0;
				}
			}
		}

		public class ClassificationListSink : AspectList.Listener
		{
			private Volume owner;

			public ClassificationListSink(Volume owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Adds both of the classification's pipes at index getClassifierCount, after the
			/// existing inputs, and forwards the classification's events to this volume's hub.
			/// </summary>
			public virtual void added(AspectList sender, ContextAspect aspect)
			{
				Classification classification = (Classification)(object)aspect;
				classification.addParent(owner);
				classification.setSeries(owner.series());
				owner.agility().mclvol().addInput(classification.agility(), owner.agility().mclvol().getClassifierCount());
				owner.quality().mclvol().addInput(classification.quality(), owner.quality().mclvol().getClassifierCount());
				classification.dispatcher().addListener("volume:Classification", owner.dispatcher().listenerHub);
			}

			/// <summary>
			/// Undoes everything added does: parent link, series, both multiclassifier inputs and
			/// event forwarding.
			/// </summary>
			public virtual void removed(AspectList sender, ContextAspect aspect)
			{
				Classification classification = (Classification)(object)aspect;
				classification.removeParent(owner);
				classification.setSeries(null);
				owner.agility().mclvol().removeInput(classification.agility());
				owner.quality().mclvol().removeInput(classification.quality());
				classification.dispatcher().removeListener("volume:Classification", owner.dispatcher().listenerHub);
			}

			/// <summary>
			/// Any list update is handed to the subclass's updateClassifications.
			/// </summary>
			public virtual void updated(AspectList sender)
			{
				owner.updateClassifications();
			}
		}
	}
}
