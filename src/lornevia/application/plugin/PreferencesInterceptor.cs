/*
 * Redirects Java preferences to the host's store. The nested Factory is what the preferences
 * factory property can name. Its roots are the interceptor's two static root nodes, unless there
 * is no service but there is an external factory, in which case that factory's roots are returned
 * directly. Each node carries a user flag fixed at construction and copied from parent to child,
 * which picks the user or system side of whatever store updateUnderlying selects. All store state
 * is held in static fields that every node shares.
 */
using java.util.prefs;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.core;
using lornevia.util;
namespace lornevia.application.plugin
{
	public partial class PreferencesInterceptor : java.util.prefs.AbstractPreferences
	{
		/// <summary>
		/// Both root methods refresh the store state first, so each call follows the current host
		/// and property value.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/prefs/PreferencesFactory;")]
		public class Factory : java.util.prefs.PreferencesFactory
		{
			/// <summary>
			/// Hands off to the underlying factory only when there is no preference service and a
			/// factory exists; otherwise the interceptor's own root nodes are returned.
			/// </summary>
			public virtual java.util.prefs.Preferences systemRoot()
			{
				PreferencesInterceptor.updateUnderlying();
				java.util.prefs.Preferences root;
				if (PreferencesInterceptor.service == null && PreferencesInterceptor.factory != null)
					root = PreferencesInterceptor.factory.systemRoot();
				else
					root = PreferencesInterceptor.systemRootNode;
				return root;
			}
			/// <summary>
			/// Makes the same choice as systemRoot, on the user side.
			/// </summary>
			public virtual java.util.prefs.Preferences userRoot()
			{
				PreferencesInterceptor.updateUnderlying();
				java.util.prefs.Preferences root;
				if (PreferencesInterceptor.service == null && PreferencesInterceptor.factory != null)
					root = PreferencesInterceptor.factory.userRoot();
				else
					root = PreferencesInterceptor.userRootNode;
				return root;
			}
			public Factory() : base()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object)this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((object)this);
			}
		}
		/// <summary>
		/// The last host seen; a different one triggers a new service lookup in updateUnderlying.
		/// </summary>
		private static lornevia.c4.Host host;
		private static lornevia.c4.Product product;
		private static lornevia.c4.services.PreferenceService service;
		/// <summary>
		/// The factory class name last read from the property, or null; factory is rebuilt only
		/// when this changes.
		/// </summary>
		private static string klass;
		private static java.util.prefs.PreferencesFactory factory;
		/// <summary>
		/// Both roots are created once, when the type is initialized, and Factory returns them
		/// whenever the interceptor's own nodes are in use.
		/// </summary>
		private static lornevia.application.plugin.PreferencesInterceptor systemRootNode = new lornevia.application.plugin.PreferencesInterceptor(false);
		private static lornevia.application.plugin.PreferencesInterceptor userRootNode = new lornevia.application.plugin.PreferencesInterceptor(true);
		/// <summary>
		/// The in-memory store, mapping a node key ("user:" or "system:" plus the absolute path) to
		/// that node's value map. It is also the object updateUnderlying locks on.
		/// </summary>
		private static java.util.Map preferences = new java.util.HashMap();
		private bool user;
		/// <summary>
		/// Scans the names the host lists; a null host counts as having no service.
		/// </summary>
		private static bool hasPreferenceService(lornevia.c4.Host host)
		{
			bool found = false;
			if (host != null)
			{
				// Service names must match "PreferenceService" exactly and are case-sensitive.
				foreach (string serviceName in (string[])lornevia.c4.utilities.Result.resolve(host.getServices()))
				{
					if (com.ms.vjsharp.lang.StringImpl.equals(serviceName, (object)"PreferenceService"))
					{
						found = true;
						break;
					}
				}
			}
			return found;
		}
		/// <summary>
		/// A root node needs a null parent and an empty name, as AbstractPreferences requires.
		/// </summary>
		private PreferencesInterceptor(bool user) : base((java.util.prefs.AbstractPreferences)null, "")
		{
			this.initialize(user);
		}
		private PreferencesInterceptor(lornevia.application.plugin.PreferencesInterceptor parent, string name) : base((java.util.prefs.AbstractPreferences)parent, name)
		{
			// Child nodes inherit the user or system flag from their parent, so a whole subtree
			// stays in one store.
			this.initialize(parent.user);
		}
		private void initialize(bool user)
		{
			this.user = user;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override java.util.prefs.AbstractPreferences childSpi(string name)
		{
			// AbstractPreferences calls this the first time a child is requested. The new node
			// takes this node's user flag through the child constructor.
			java.util.prefs.AbstractPreferences child = new PreferencesInterceptor(this, name);
			return child;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/util/prefs/BackingStoreException;")]
		public override void syncSpi()
		{
			updateUnderlying();
			// When the host service is present, sync is left to it; only the fallback factory's
			// matching node is synced.
			if (service != null)
				return;
			if (factory != null)
			{
				// The node is reached by the same absolute path that underlyingNode uses, on the
				// side the user flag picks.
				if (this.user)
					factory.userRoot().node(this.absolutePath()).sync();
				else
					factory.systemRoot().node(this.absolutePath()).sync();
			}
		}
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public override object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone((object)this);
			return base.MemberwiseClone();
		}
	}
}
