namespace lornevia.net.client
{
	using java.lang;
	using System = global::System;

	using lornevia.toolkit;

	public partial class TransientBulk
	{
		private partial class Consumer
		{
			/// <summary>
			/// Runs on the cache's pool: decodes the data received so far into the exported
			/// memory of the raster and counts the parts it covered; the Lander then releases the
			/// mapping and looks for more.
			/// </summary>
			public virtual void run()
			{
				try
				{
					TransientBulk.State state;
					Mapping mapping;
					object monitor = this.monitor;
					lock (monitor)
					{
						state = this.state;
						mapping = this.mapping;
					}
					int available = state.available();
					int count = state.count();
					while (this.progress < count && state.offset(this.progress) <= available)
					{
						this.progress++;
					}
					state.decode(mapping.address(), mapping.length());
				}
				catch (java.lang.Exception e)
				{
					this.logger().error(e);
				}
				finally
				{
					this.cache.post(this.lander);
				}
			}
		}
	}
}
