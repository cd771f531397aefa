/*
 * Hands out one Raster per instance UID per connection, and reuses it while anything else still
 * holds it. newInstance keeps a single RasterFactory in the connection's association under a
 * reserved key, then sends non-empty UIDs to its synchronized bind. bind caches a weak reference
 * to each raster in a Hashtable keyed by UID. A null or empty UID gets a new raster that is never
 * cached. Each cached raster stores its UID in its own association and gets a DisposeListener that
 * forwards dispose messages to onDisposed.
 */
namespace lornevia.imaging
{
	using Association = lornevia.toolkit.Association;
	using Connection = lornevia.toolkit.Connection;
	using Raster = lornevia.toolkit.imaging.Raster;
	using ImagingConnection = lornevia.toolkit.imaging.ImagingConnection;
	using System.Runtime.CompilerServices;
	using Synchronized = System.Runtime.CompilerServices.MethodImplOptions;
	using WeakReference = java.lang.@ref.WeakReference;
	using Hashtable = java.util.Hashtable;
	using Proxy = lornevia.toolkit.Proxy;
	using StringImpl = com.ms.vjsharp.lang.StringImpl;
	using com.ms.vjsharp.cor;
	[JavaFlags(0x20)]
	public class RasterFactory
	{
		/// <summary>
		/// Maps instance UID strings to WeakReferences of rasters, so the cache alone never keeps a
		/// raster alive.
		/// </summary>
		private readonly Hashtable cache;
		
		/// <summary>
		/// Association key under which bind stores a raster's instance UID on the raster itself.
		/// </summary>
		private const System.String uidkey = "..oereserved.factory.raster.sopinstance";
		/// <summary>
		/// Association key under which a connection holds its single factory.
		/// </summary>
		private const System.String key = "..oereserved.factory.raster";
		
		private RasterFactory(ImagingConnection connection):base()
		{
			cache = new Hashtable();
			initialise(connection);
		}
		
		private void  initialise(ImagingConnection connection)
		{
		}
		
		[MethodImpl(Synchronized.Synchronized)]
		private Raster bind(ImagingConnection connection, System.String instanceuid)
		{
			// A missing entry and a cleared weak reference both leave raster null, and either case
			// builds a new raster.
			WeakReference wr = (WeakReference) cache.get(instanceuid);
			Raster raster = wr == null ? null : (Raster) wr.get();
			
			if (raster == null)
			{
				// Removes the entry whose referent was collected before a new reference goes in
				// under the same UID.
				if (wr != null)
					cache.remove(instanceuid);
				
				Raster instance = Raster.newInstance(connection);
				instance.getAssociation().put(uidkey, instanceuid);
				
				instance.addDisposeListener(new RasterFactory.DisposeListener(this));
				
				wr = new WeakReference(instance);
				cache.put(instanceuid, wr);
				raster = instance;
			}
			
			// The local raster variable keeps the instance strongly reachable until it is
			// returned.
			return raster;
		}
		
		[MethodImpl(Synchronized.Synchronized)]
		private void  onDisposed(Raster.DisposedEvent e)
		{
			if (e.action == Raster.DisposedEvent.Action.Discarded)
			{
				return ;
			}
		}
		
		public static Raster newInstance(ImagingConnection connection, System.String instanceuid)
		{
			Raster raster;
			if (instanceuid == null || StringImpl.length(instanceuid) == 0)
				raster = Raster.newInstance(connection);
			else
			{
				Association association = connection.getAssociation();
				
				// The first non-empty UID on a connection creates the factory, and later calls
				// reuse it.
				RasterFactory factory = (RasterFactory) association.get(key);
				if (factory == null)
				{
					factory = new RasterFactory(connection);
					association.put(key, factory);
				}
				
				raster = factory.bind(connection, instanceuid);
			}
			return raster;
		}
		[JavaFlags(0x20)]
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
		[Inner()]
		public class DisposeListener : Proxy.Listener
		{
			[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(0x8002)]
			private RasterFactory outer_this;
			public virtual void occurred(Proxy.Message m)
			{
				// Every message on this listener is cast to Raster.DisposedEvent before it reaches
				// the factory.
				Raster.DisposedEvent de = (Raster.DisposedEvent) m;
				outer_this.onDisposed(de);
			}
			public DisposeListener(RasterFactory paramouter_this)
			{
				outer_this = paramouter_this;
			}
		}
	}
}
