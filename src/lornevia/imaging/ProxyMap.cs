namespace lornevia.imaging
{
	using Connection = lornevia.toolkit.Connection;
	using Proxy = lornevia.toolkit.Proxy;
	using Entry = java.util.Map.Entry;
	using Object = System.Object;
	using java.util;
	using com.ms.vjsharp.cor;
	/// <summary>
	/// Weak map of proxies; entries vanish once their keys are no longer referenced elsewhere.
	/// </summary>
	[JavaFlags(0x20)]
	public class ProxyMap : WeakHashMap
	{
		private readonly Connection connection;
		private readonly Factory factory;
		public ProxyMap(Connection connection, Factory factory):base()
		{
			this.connection = connection;
			this.factory = factory;
		}
		public override Set entrySet()
		{
			return base.entrySet();
		}
		/// <summary>
		/// A key not yet in the map gets a new proxy from the factory, on the map's connection.
		/// </summary>
		public override Object get(Object key)
		{
			Object proxy = base.get(key);
			if (proxy == null && !containsKey(key))
			{
				proxy = factory.newInstance(connection);
				put(key, proxy);
			}
			return proxy;
		}
		
		[JavaFlags(0x608)]
		[JavaInterface()]
		public interface Factory
		{
			Proxy newInstance(Connection connection);
		}
	}
}
