/*
 * Forwards all volume aspect calls to the broker's VolumeContext, except get("volume.upstream"),
 * which returns a lazily created BulklessImagingContext.
 */
using System;
using System.Runtime.CompilerServices;
using java.lang;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
	public class BulklessVolumeContext: ContextAspectFactory
	{
		/// <summary>
		/// Both fields are static, so the upstream context created on the first request is shared
		/// by all instances.
		/// </summary>
		private static VolumeContext volumeContext;

		private static BulklessImagingContext bulklessImaging;

		public BulklessVolumeContext()
		{
			volumeContext = (VolumeContext)ContextBroker.bindToObject("#VolumeContext");
		}

		[MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
		public virtual ContextAspect bind(DataSet host, string hint)
		{
			return volumeContext.bind(host, hint);
		}
		public virtual ContextAspect bind(DataSet host)
		{
			return volumeContext.bind(host);
		}

		public virtual void unbind(DataSet host)
		{
			volumeContext.unbind(host);
		}
		public virtual void add(ContextAspect.Factory factory)
		{
			volumeContext.add(factory);
		}

		/// <summary>
		/// Synchronized locks on this instance, which serialises the lazy creation below for
		/// callers that share it.
		/// </summary>
		[MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
		public virtual object get(string service)
		{
			// A null service name throws IllegalArgumentException instead of being forwarded.
			if (service == null)
			{
				throw new IllegalArgumentException();
			}
			object @object = null;
			if ("volume.upstream".Equals(service))
			{
				if (BulklessVolumeContext.bulklessImaging == null)
				{
					BulklessVolumeContext.bulklessImaging = new BulklessImagingContext();
				}
				@object = BulklessVolumeContext.bulklessImaging;
			}
			else
			{
				@object = volumeContext.get(service);
			}
			return @object;
		}
	}
}
