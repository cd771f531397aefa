/*
 * Binds a helper to one Clipping and forwards its data access (sentry, host, factory, connection
 * and tag get, set and remove) to that owner. sync calls the subclass's initializeDispatcher,
 * hooks the resulting listener hub onto the owner's dispatcher under the owner's host name and
 * "volume:Series", then invokes its listeners once. dispose removes both registrations.
 */
namespace lornevia.imaging.volume
{
	public abstract class Clip
	{
		private lornevia.imaging.volume.Clipping owner;
		private bool disposed = false;
		/// <summary>
		/// Public and null until assigned. sync and dispose both dereference it, so
		/// initializeDispatcher must leave it non-null.
		/// </summary>
		public lornevia.imaging.volume.Dispatcher eventDispatcher = null;

		public Clip(lornevia.imaging.volume.Clipping clipping)
		{
			this.owner = clipping;
		}

		public virtual void dispose()
		{
			// The flag makes a repeated dispose harmless. This removes the host-name and series listeners
			// and assumes sync ran first, because eventDispatcher is still null until then.
			if (!this.disposed)
			{
				this.disposed = true;
				this.owner.dispatcher().removeListener(this.owner.getHostName(), this.eventDispatcher.listenerHub);
				this.owner.dispatcher().removeListener("volume:Series", this.eventDispatcher.listenerHub);
			}
		}

		public virtual void sync()
		{
			this.initializeDispatcher();
			this.owner.dispatcher().addListener(this.owner.getHostName(), this.eventDispatcher.listenerHub);
			this.owner.dispatcher().addListener("volume:Series", this.eventDispatcher.listenerHub);
			this.eventDispatcher.invokeListeners(this.owner.sentry(), this.owner.getAspectSensors(), this.owner.getAttributeSensors());
		}

		public virtual lornevia.imaging.volume.Dispatcher dispatcher()
		{
			return this.eventDispatcher;
		}

		public virtual lornevia.imaging.volume.Clipping clipping()
		{
			return this.owner;
		}

		public virtual lornevia.data.model.DataSentry sentry()
		{
			return this.owner.sentry();
		}

		public virtual lornevia.data.model.DataSet host()
		{
			return this.owner.host();
		}

		public virtual lornevia.core.ContextAspectFactory factory()
		{
			return this.owner.factory();
		}

		public virtual lornevia.toolkit.imaging.ImagingConnection connection()
		{
			return this.owner.connection();
		}

		/// <summary>
		/// Tag reads and writes go straight to the owner, so a Clip and its Clipping work on the
		/// same tags.
		/// </summary>
		public virtual void set(int tag, object aspect)
		{
			this.owner.set(tag, aspect);
		}

		public virtual object get(int tag)
		{
			return this.owner.get(tag);
		}

		public virtual void remove(int tag)
		{
			this.owner.remove(tag);
		}

		/// <summary>
		/// Runs at the start of every sync, so a second sync runs it again.
		/// </summary>
		public abstract void initializeDispatcher();
	}
}
