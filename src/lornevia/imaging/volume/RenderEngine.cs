/*
 * Abstract base for a renderer of one Image: it keeps the owning Image, forwards most accessors to
 * it, and holds a Dispatcher that the subclass builds. sync has the subclass create that
 * dispatcher, registers its listener hub on the owner's dispatcher under four names, calls
 * reconnect, then replays listeners for the image, each rendered volume and its series, and the
 * geometry if there is one. dispose takes the same four registrations off once. resetPixelFormat
 * rewrites pixel attributes of the owner's host data set inside one update bracket.
 */
using System;
using lornevia.toolkit.imaging;
using lornevia.data.model;
using lornevia.core;
namespace lornevia.imaging.volume
{
	public abstract class RenderEngine
	{
		public abstract void  reconnect();
		/// <summary>
		/// Set once in the constructor and read by every forwarding accessor, so the renderer stays
		/// tied to one Image for its life.
		/// </summary>
		private readonly Image owner;
		private bool disposed;
		/// <summary>
		/// Null from construction until initializeDispatcher assigns it during sync; dispatcher()
		/// returns this field as it stands.
		/// </summary>
		public Dispatcher eventDispatcher;
		public RenderEngine(Image image)
		{
			disposed = false;
			eventDispatcher = null;
			owner = image;
		}
		public virtual void  dispose()
		{
			// The flag makes repeated calls harmless; eventDispatcher must still be set, since the hub is read
			// to remove the four listeners.
			if (!disposed)
			{
				disposed = true;
				owner.dispatcher().removeListener(lornevia.imaging.volume.Image.hostName, eventDispatcher.listenerHub);
				owner.dispatcher().removeListener("volume:Volume", eventDispatcher.listenerHub);
				owner.dispatcher().removeListener("volume:Series", eventDispatcher.listenerHub);
				owner.dispatcher().removeListener("volume:Geometry", eventDispatcher.listenerHub);
			}
		}
		public abstract void  initializeDispatcher();
		public virtual void  sync()
		{
			// The subclass must assign eventDispatcher here, because the listener hub is read right after and
			// dispose relies on the same instance.
			initializeDispatcher();
			owner.dispatcher().addListener(lornevia.imaging.volume.Image.hostName, eventDispatcher.listenerHub);
			owner.dispatcher().addListener("volume:Volume", eventDispatcher.listenerHub);
			owner.dispatcher().addListener("volume:Series", eventDispatcher.listenerHub);
			owner.dispatcher().addListener("volume:Geometry", eventDispatcher.listenerHub);
			// Registration and reconnect both come before any replay, so each invokeListeners call
			// below goes through the dispatcher the subclass has just built.
			reconnect();
			dispatcher().invokeListeners(owner.sentry(), lornevia.imaging.volume.Image.aspectSensors, lornevia.imaging.volume.Image.attributeSensors);
			// volumeList() is re-read on each pass; each element is cast to Volume and its series
			// is used with no null check.
			for (int i = 0; i < volumeList().size(); i++)
			{
                Volume volume = (Volume)volumeList().get(i);
                Series series = volume.series();
				dispatcher().invokeListeners(volume.sentry(), lornevia.imaging.volume.Volume.aspectSensors, lornevia.imaging.volume.Volume.attributeSensors);
				dispatcher().invokeListeners(series.sentry(), lornevia.imaging.volume.Series.aspectSensors, lornevia.imaging.volume.Series.attributeSensors);
			}
			// Geometry is optional, and a null geometry skips its replay.
			if (geometry() != null)
				eventDispatcher.invokeListeners(geometry().sentry(), lornevia.imaging.volume.Geometry.aspectSensors, lornevia.imaging.volume.Geometry.attributeSensors);
		}
		public virtual void  resetPixelFormat()
		{
			// The try/finally makes endUpdate run even when a set call or one of the casts below
			// throws.
			host().beginUpdate();
			try
			{
				host().set(2621444, "MONOCHROME2");
				host().set(2621442, new short[]{1});
				host().set(2621446, new short[]{0});
				set(- 2, null);
				
			    // Only the first rendered volume's series is used; an empty list gives null and
			    // leaves the four host values below untouched.
			    Series series = volumeList().size() <= 0
			                        ? null
			                        : ((Volume) volumeList().get(0)).series();
                if (series != null)
                {
                    // Tag 20 must hold an int[] with at least one element. Its first value gates
                    // the copy, so a value of 0 or below writes nothing.
                    int guard = ((int[])series.get(20))[0];
                    if (guard > 0)
                    {
                        // Element 0 of tags 21, 9, 22 and 10 goes in that order to element 0 of
                        // the four host tags below.
                        int first = ((int[])series.get(21))[0];
                        int second = ((int[])series.get(9))[0];
                        int third = ((int[])series.get(22))[0];
                        int fourth = ((int[])series.get(10))[0];
                        host().setAt(2621696, 0, first);
                        host().setAt(2621697, 0, second);
                        host().setAt(2621698, 0, third);
                        host().setAt(2621699, 0, fourth);
                    }
                }
			}
			finally
			{
				host().endUpdate();
			}
		}
		public virtual Dispatcher dispatcher()
		{
			return eventDispatcher;
		}
		public virtual DataSentry sentry()
		{
			return owner.sentry();
		}
		public virtual DataSet host()
		{
			return owner.host();
		}
		public virtual ContextAspectFactory factory()
		{
			return owner.factory();
		}
		public virtual ImagingConnection connection()
		{
			return owner.connection();
		}
		public virtual void  set(int tag, System.Object aspect)
		{
			owner.set(tag, aspect);
		}
		public virtual System.Object get(int tag)
		{
			return owner.get(tag);
		}
		public virtual void  remove(int tag, System.Object aspect)
		{
			owner.remove(tag, aspect);
		}
		public virtual Image image()
		{
			return owner;
		}
		public virtual DataSet render3D()
		{
			return owner.render3D();
		}
		public virtual void  associateSeries()
		{
			owner.associateSeries();
		}
		public virtual StackTransform stackTransform()
		{
			return owner.stackTransform();
		}
		/// <summary>
		/// This returns the owner's rendered volume list, not seriesList; both sync and
		/// resetPixelFormat walk it.
		/// </summary>
		public virtual AspectList volumeList()
		{
			return owner.renderedVolumeList();
		}
		public virtual AspectList seriesList()
		{
			return owner.seriesList();
		}
		public virtual Geometry geometry()
		{
			return owner.geometry();
		}
		public virtual Raster raster()
		{
			return owner.raster();
		}
		public virtual void  raiseFinish()
		{
			owner.raiseFinish();
		}
		public virtual void  raiseAgileFinish()
		{
			owner.raiseAgileFinish();
		}
		/// <summary>
		/// Calls ObjectImpl.clone on this and ignores its result, then returns the base shallow
		/// copy, which shares owner and eventDispatcher with the original.
		/// </summary>
		public virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		public override System.String ToString()
		{
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
        /// <summary>
        /// Subscription to finish events is left to each subclass, while raiseFinish and
        /// raiseAgileFinish only forward to the owner.
        /// </summary>
        public abstract void subscribeForFinish();
        public abstract void unsubscribeFromFinish();
        public abstract void subscribeForAgileFinish();
        public abstract void unsubscribeFromAgileFinish();
    }
}
