/*
 * Binds imaging aspects under a per-instance lock. It reuses an aspect that the shared
 * ImagingContext or this factory already attached to the host, creates a BulklessImage for
 * Dicom.Image and Dicom.Frame hosts, and hands every other host to ImagingContext. unbind, get and
 * add also forward to ImagingContext.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.volume
{
	public class BulklessImagingContext: ContextAspectFactory
	{
		private readonly Object mutex;

		/// <summary>
		/// The field is static, so every instance shares it, and each constructor rebinds it
		/// through ContextBroker.
		/// </summary>
		private static ImagingContext imagingContext;

		public BulklessImagingContext()
		{
			this.mutex = new object();
			imagingContext = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
		}

		public virtual ContextAspect bind(DataSet host, String hint)
		{
			Object obj = this.mutex;
			Monitor.Enter(obj);
			try
			{
				ContextAspect aspect;
				// A null host or a null hint yields null without consulting ImagingContext.
				if (host == null)
				{
					aspect = null;
				}
				else
				{
					if (hint == null)
					{
						aspect = null;
					}
					else
					{
						ContextAspect contextAspect = ImagingAspect.seek(host, imagingContext);
						if (contextAspect == null)
						{
							contextAspect = ImagingAspect.seek(host, this);
						}
						if (contextAspect == null)
						{
							if (host.name().Equals(Dicom.Image) || host.name().Equals(Dicom.Frame))
							{
								contextAspect = new BulklessImage(host, this);
							}
							else
							{
								// Other host names fall through to the broker's ImagingContext
								// with the same hint.
								contextAspect = imagingContext.bind(host, hint);
							}
						}
						aspect = contextAspect;
					}
				}
				return aspect;
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}
		public virtual ContextAspect bind(DataSet host)
		{
			return (host != null) ? this.bind(host, host.name()) : null;
		}

		public virtual void unbind(DataSet host)
		{
			imagingContext.unbind(host);
		}
		public virtual Object get(String service)
		{
			Object obj = this.mutex;
			Monitor.Enter(obj);
			Object result;
			try
			{
				result = imagingContext.get(service);
			}
			finally
			{
				Monitor.Exit(obj);
			}
			return result;
		}
		public virtual void add(ContextAspect.Factory factory)
		{
			imagingContext.add(factory);
		}
	}
}
