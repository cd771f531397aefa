/*
 * Gives a 3D imaging aspect a Dispatcher registered with its own sentry, an optional attached
 * Series and an optional Clip. The constructor builds that dispatcher and fires it once with the
 * sensor tags it is given. Clip.sync later registers on the same dispatcher through dispatcher().
 * setSeries moves the dispatcher's listener hub from one series dispatcher to the next and records
 * the series host under tag 7. dispose tears all of this down once.
 */
namespace lornevia.imaging.volume
{
	public abstract class Clipping : lornevia.imaging.volume.ImagingAspect3D
	{
		private bool disposed = false;
		private lornevia.imaging.volume.Dispatcher sentryDispatcher = null;
		private lornevia.imaging.volume.Series attachedSeries;
		public lornevia.imaging.volume.Clip clip;

		public abstract string getHostName();

		public abstract int[] getAspectSensors();

		public abstract int[] getAttributeSensors();

		public Clipping(lornevia.data.model.DataSet host, lornevia.imaging.volume.VolumeContext factory, int[] aspectSensors, int[] attributeSensors) : base(host, factory)
		{
			this.disposed = false;
			this.sentryDispatcher = null;
			this.initializeDispatcher();
			this.sentryDispatcher.invokeListeners(this.sentry(), aspectSensors, attributeSensors);
		}

		public override void dispose()
		{
			if (!this.disposed)
			{
				// The flag is set before anything else, so a dispose re-entered through
				// base.dispose or clip.dispose returns at once.
				this.disposed = true;
				base.dispose();
				if (this.clip != null)
				{
					this.clip.dispose();
					this.clip = null;
				}

				if (this.attachedSeries != null)
				{
					this.attachedSeries.dispatcher().removeListener("volume:Series", this.sentryDispatcher.listenerHub);
				}

				this.sentryDispatcher.clear();
				this.sentryDispatcher.removeSentry(this.sentry());
			}
		}

		public virtual lornevia.imaging.volume.Dispatcher dispatcher()
		{
			return this.sentryDispatcher;
		}

		private void initializeDispatcher()
		{
			if (this.sentryDispatcher == null)
			{
				this.sentryDispatcher = new lornevia.imaging.volume.Dispatcher(this.factory());
				this.sentryDispatcher.addSentry(this.sentry());
			}
		}

		public override lornevia.imaging.volume.Series series()
		{
			return this.attachedSeries;
		}

		/// <summary>
		/// The old series is detached before the new one is attached. Passing null only detaches
		/// and writes null to tag 7. Passing the current series again re-registers it and fires the
		/// listeners again.
		/// </summary>
		public virtual void setSeries(lornevia.imaging.volume.Series series)
		{
			if (this.attachedSeries != null)
			{
				this.attachedSeries.dispatcher().removeListener("volume:Series", this.sentryDispatcher.listenerHub);
			}

			this.attachedSeries = series;
			if (series != null)
			{
				series.dispatcher().addListener("volume:Series", this.sentryDispatcher.listenerHub);
			}

			if (series != null)
			{
				this.sentryDispatcher.invokeListeners(series.sentry(), lornevia.imaging.volume.Series.aspectSensors, lornevia.imaging.volume.Series.attributeSensors);
			}

			this.set(7, series == null ? null : series.host());
		}
	}
}
