/*
 * Gives each preference node one of three stores, chosen again on every SPI call: a preference
 * service, an external factory or a shared in-memory map. updateUnderlying refreshes the static
 * host, service, klass and factory fields. Each SPI method then tests service first, then factory,
 * then memory, so at any moment every node reads and writes through the same store. The memory
 * store keys each node's value map by "user:" or "system:" plus the node's absolute path, and
 * memory, removeNodeSpi and childrenNamesSpi all build that key the same way.
 */
using lornevia.c4.utilities;

namespace lornevia.application.plugin
{
	/// <summary>
	/// The store behind the nodes: the host's PreferenceService when the host offers one, else
	/// the preferences factory that the java.util.prefs.PreferencesFactory property names (other
	/// than this one), else the interceptor's own memory.
	/// </summary>
	public partial class PreferencesInterceptor
	{
		/// <summary>
		/// Follows the current host (the "#Host" moniker) to its preference service, and the
		/// factory property to its factory, whenever either has changed.
		/// </summary>
		private static void updateUnderlying()
		{
			// Locking the shared map makes refreshes of the static host, service, klass and
			// factory fields run one at a time.
			lock (preferences)
			{
				lornevia.c4.Host currentHost = (lornevia.c4.Host) MonikerMgr.Get("#Host");
				// The service is looked up again only when a different host object appears; an
				// unchanged host keeps the cached service.
				if (currentHost != host)
				{
					host = currentHost;
					product = (lornevia.c4.Product) MonikerMgr.Get("#Product");
					// Cleared first, so a new host without a preference service leaves service
					// null and the factory or memory store takes over.
					service = null;
					if (hasPreferenceService(host))
					{
						// A context is passed only when the current product is itself a host;
						// otherwise the lookup gets null.
						lornevia.c4.Context context = (product is lornevia.c4.Host) ? (lornevia.c4.Context) Result.resolve(((lornevia.c4.Host) product).getContext()) : null;
						service = (lornevia.c4.services.PreferenceService) Result.resolve(host.getService(lornevia.c4.services.PreferenceService.SERVICE_NAME, context));
					}
				}
				string name = java.lang.System.getProperty(ProductBase.PREFS_FACTORY);
				// A property naming this interceptor's own Factory counts as unset. Otherwise
				// Factory.systemRoot would call factory.systemRoot on another Factory, which would
				// do the same, with no end.
				if (name == java.lang.Class.FromType(typeof(PreferencesInterceptor.Factory)).getName())
				{
					name = null;
				}
				// klass holds the last name seen, so a new factory instance is made only when the
				// property value changes, and a null name drops the factory.
				if (name != klass)
				{
					klass = name;
					// The class is created through its no-argument constructor by reflection. A
					// failure to load or create it propagates out of the SPI call that triggered
					// the refresh.
					factory = (name != null) ? (java.util.prefs.PreferencesFactory) java.lang.Class.forName(name).newInstance() : null;
				}
			}
		}

		private java.util.prefs.Preferences underlyingNode()
		{
			// Called only in branches where factory is non-null. It maps this node to the same
			// absolute path under the factory's user or system root, and Preferences.node creates
			// that path if it is missing.
			java.util.prefs.Preferences root = this.user ? factory.userRoot() : factory.systemRoot();
			return root.node(this.absolutePath());
		}

		/// <summary>
		/// The values of this node in the interceptor's memory (made when create is set).
		/// </summary>
		private java.util.Map memory(bool create)
		{
			// For example, the user node /app/view is stored under "user:/app/view".
			string node = (this.user ? "user:" : "system:") + this.absolutePath();
			java.util.Map values = (java.util.Map) preferences.get(node);
			// Reads pass create false, so a get on an unknown node does not add an empty map to
			// the shared store.
			if (values == null && create)
			{
				values = new java.util.HashMap();
				preferences.put(node, values);
			}
			return values;
		}

		public override void putSpi(string key, string value)
		{
			updateUnderlying();
			// The order service, then factory, then memory is the same in every SPI method.
			// Changing it in only one method would split a node's data across two stores.
			if (service != null)
				Result.resolve(service.setString(this.absolutePath(), key, value));
			else if (factory != null)
				this.underlyingNode().put(key, value);
			else
				this.memory(true).put(key, value);
		}

		public override string getSpi(string key)
		{
			updateUnderlying();
			string value;
			if (service != null)
				value = Result.resolveAsString(service.getString(this.absolutePath(), key, null));
			else if (factory != null)
				value = this.underlyingNode().get(key, null);
			else
			{
				java.util.Map values = this.memory(false);
				// A node that was never written to has no map, and reads as a missing key.
				value = (values != null) ? (string) values.get(key) : null;
			}
			return value;
		}

		public override void removeSpi(string key)
		{
			updateUnderlying();
			if (service != null)
				Result.resolve(service.remove(this.absolutePath(), key));
			else if (factory != null)
				this.underlyingNode().remove(key);
			else
			{
				java.util.Map values = this.memory(false);
				if (values != null)
					values.remove(key);
			}
		}

		public override void removeNodeSpi()
		{
			updateUnderlying();
			if (service != null)
				Result.resolve(service.remove(this.absolutePath()));
			else if (factory != null)
				this.underlyingNode().removeNode();
			else
				preferences.remove((this.user ? "user:" : "system:") + this.absolutePath());
		}

		public override string[] keysSpi()
		{
			updateUnderlying();
			string[] keys;
			if (service != null)
				keys = (string[]) Result.resolve(service.getKeys(this.absolutePath()));
			else if (factory != null)
				keys = this.underlyingNode().keys();
			else
			{
				java.util.Map values = this.memory(false);
				// Returns an empty array, not null, for a node that has no map.
				keys = (values != null) ? (string[]) values.keySet().toArray(new string[0]) : new string[0];
			}
			return keys;
		}

		/// <summary>
		/// In memory, the children are the stored nodes one level below this one.
		/// </summary>
		public override string[] childrenNamesSpi()
		{
			updateUnderlying();
			string[] names;
			if (service != null)
				names = (string[]) Result.resolve(service.getChildNames(this.absolutePath()));
			else if (factory != null)
				names = this.underlyingNode().childrenNames();
			else
			{
				string prefix = (this.user ? "user:" : "system:") + this.absolutePath();
				// The trailing slash keeps siblings apart. For /a the prefix is "user:/a/", so
				// "user:/ab" is not taken as a child. The root path "/" already ends in a slash
				// and is left as it is.
				prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
				java.util.List children = new java.util.ArrayList();
				java.util.Iterator i = preferences.keySet().iterator();
				while (i.hasNext())
				{
					string node = (string) i.next();
					if (node.StartsWith(prefix) && node.Length > prefix.Length)
					{
						string child = node.Substring(prefix.Length);
						// Only the first segment below this node is kept: "user:/a/b/c" under /a
						// gives "b". The contains check then drops the repeats that deeper nodes
						// produce.
						child = (child.IndexOf('/') >= 0) ? child.Substring(0, child.IndexOf('/')) : child;
						if (!children.contains(child))
							children.add(child);
					}
				}
				names = (string[]) children.toArray(new string[0]);
			}
			return names;
		}

		public override void flushSpi()
		{
			updateUnderlying();
			// The memory store has nothing to flush, so in that case the call does nothing.
			if (service != null)
				Result.resolve(service.flush());
			else if (factory != null)
				this.underlyingNode().flush();
		}
	}
}
