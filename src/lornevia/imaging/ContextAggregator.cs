/*
 * Wraps an ImagingContext and forwards binding, unbinding, service lookup and factory registration
 * to it, passing itself as the aggregating context. An optional Binder is told about each
 * successful bind, so it can attach more state to the same host under the same moniker.
 */
namespace lornevia.imaging
{
	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.util;

	using lornevia.core;
	using lornevia.data.model;
	
	
	/// <summary>Context enhacement that supplies a context for a newly created data set (model).</summary>
	public class ContextAggregator : lornevia.core.ContextAspectFactory
	{
		public interface Binder : lornevia.data.model.Context
		{
			void bind(DataSet host, string moniker, ContextAggregator context);
		}

		public readonly lornevia.imaging.ImagingContext inner;
		
		public readonly Binder binder;
		
		public ContextAggregator(lornevia.imaging.ImagingContext inner)
		{
			this.inner = inner;
			this.binder = null;
		}

		public ContextAggregator(lornevia.imaging.ImagingContext inner, Binder binder)
		{
			this.inner = inner;
			this.binder = binder;
		}

		public virtual ContextAspect bind(DataSet host)
		{
			return bind(host, host.name());
		}

		public virtual ContextAspect bind(DataSet host, string moniker)
		{
			if (host == null)
			{
				return null;
			}

			// The binder runs only when the inner context returned an aspect, so a failed bind has
			// no binder side effects; a null host returns null before either is touched.
			ContextAspect answer = inner.bind(host, moniker, this);
			if (answer != null && binder != null)
			{
				binder.bind(host, moniker, this);
			}
			return answer;
		}

		public virtual void unbind(DataSet source)
		{
			inner.unbind(source);
		}

		public virtual object get(string service)
		{
			return inner.get(service);
		}

		public virtual void add(ContextAspect.Factory factory)
		{
			inner.add(factory);
		}
	}
}
