using System; 
using System.Runtime.InteropServices;
using java.util;
using lornevia.util; 

namespace lornevia.toolkit.licensing {
	
	/**
	* License encapsulates a hardware or software feature that is managed by a
	* licensing provider. This class provides support for a simple producer - 
	* consumer architecture where the producer (i.e. license provider) supplies
	* zero or more instances (i.e. licenses) of a specific feature which are 
	* consumed by zero or more clients.
	* <p>
	* Licenses are invalidated in two cases:
	* <ul>
	* <li>the hardware key governing the license is removed from the system;</li>
	* <li>the license is released (i.e. its use count is decreased to zero).</li>
	* </ul>
	* The former represents the case in which client code will do well to
	* release the license and salvage resources.
	*/
	public class License : BaseLicense {
	
		/**
		* A collection of codes representing the cause of license invalidation.
		*/
		public sealed class Reason {

			private const int LIC_DROP = 1;
			private const int LIC_GONE = 2;
	
			/**
			* A code indicating that a license has been dropped, either because the
			* provider or the license itself was revoked.
			*/
			public static readonly Reason Dropped = new Reason(LIC_DROP, "DROPPED");
		
			/**
			* A code indicating that a license has gone, which occurs only when the
			* provider itself is dropped.
			*/
			public static readonly Reason Gone = new Reason(LIC_GONE, "GONE");
			
			public readonly int value;
	
			readonly String name;
	
			private Reason(int value, String name) {
				this.value = value;
				this.name = name;
			}
	
			/**
			* Return the reason code that corresponds to the reason.
			*
			* @throws IllegalArgumentException if the specified reason is not
			* <code>Dropped</code> or <code>Gone</code>.
			*/
			public static Reason lookup(int reason) {
				if (reason == Dropped.value) {
					return Dropped;
				}else if (reason == Gone.value) {
					return Gone;
				}else {
					throw new ArgumentException("unknown reason code: " + reason);
				}
			}
		}
		
		/**
		* Marks a failure that was caused by a missing or refused license.
		*/
		public interface Invalid {
		}

		/**
		* Defines the advice for a license termination event.
		*/
		public interface Listener : EventListener {
	
			/**
			* Advises the client imeediately after the license is invalidated.
			*
			* @return true if the invalidation was handled by a listener.
			*/
			bool advise(License license, Reason reason);
		}
	
		long peer;
		readonly String feature;
		readonly int major;
		readonly int minor;
		readonly Provider dm;
		int users;
		EventMulticaster multi;
	
		[System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "License_release")]
        private static extern void release(long peer);
		public License(Provider provider, String feature, int major, int minor) 
			: base() {
			this.multi = new lornevia.util.EventMulticaster();
			this.dm = provider;
			this.feature = feature;
			this.major = major;
			this.minor = minor;
			// Users starts at zero, so the peer lives until release runs after at least one obtain
			// balances it.
			this.peer = createPeer(provider.peer(), feature, major, minor);
		}
		
		/**
		* Returns true if the supplied feature and version numbers match this
		* instance.
		*
		* @param feature the feature to be compared.
		* @param major the minimum major revision to be compared.
		* @param minor the minor major revision to be compared.
		*/
		public virtual bool equals(String feature, int major, int minor) {
			return (valid() &&
				(this.major == major) &&
				(this.minor == minor) &&
				(feature.Equals(this.feature)));
		}
	
		/**
		* Obtain the license from the provider.
		* <p>
		* <b>WARNING:</b> Use the idiom as shown below:
		* <pre>
		* License license = provider.grab("my_license", 1, 2);
		* License dup = license.obtain();
		* // use license (but not dup)
		* // done
		* dup.release()
		* license.release();
		* </pre>
		* The idiom permits the client to pass the duplicate license object
		* around as part of its internal logic without being exposed to external
		* entities that might release the license, which would leave the internal
		* logic out in the cold with a possibly zombie license.
		* <p>
		* The failure on client code's part to honour the aforementioned idiom
		* will result in unpredictable behaviour.
		* 
		* @return this license with its use count increased, or <code>null</code> if
		* <code>!valid()</code>.
		*/
		public virtual License obtain() {
			// A released or revoked license cannot be obtained again.
			if (peer == 0) {
				return null;
			}
			users++;
			return this;
		}
	
		/**
		* Release this license. Releasing a license that has been released has no
		* effect. The resources allocated for this license are freed once the use
		* count drops to zero.
		*/
		public virtual void release() {
			License license = this;
			
			// Without prior obtain the count is zero and release does nothing, so extra releases
			// are harmless.
			if (users == 0) {
				return;
			}
			if (--users == 0) {
				license.dispose(false /* Not finalized */);
			}
		}
		
		/**
		* Return the provider that represents the repository of this license.
		*/
		public virtual Provider provider() {
			return dm;
		}

		public override System.String ToString() {
			return " < License: " + feature + " version: " + major + "." + minor + " >";
		}

		/**
		* Disposes the underlying peer of this license if it has not already been
		* disposed.
		*/
		private void dispose(bool finalized) {
			if (peer != 0) {
				// The field is cleared before the native release so re-entry, for example from a
				// callback, sees the license as already invalid.
				long handle = peer;
				peer = 0;
				release(handle);
				// The provider is told only on an explicit release, not during finalization.
				if (!finalized) {
					dm.revoke(this);
				}
			}
		}

		/**
		* Advise listeners of the license termination.
		*
		* If no listener is attached a warning is logged and the termination is
		* reported as handled.
		*/
		public override int notify(int reason)
		{
			bool f = true;
			bool treated = false;
			if (multi.isEmpty()) {
				treated = true;
				// this client appears to have lost its mind
				Logger.getLogger(java.lang.Class.FromType(typeof(License))).warn(ToString() + "..." + License.Reason.lookup(reason));
			}else {
				foreach (EventListener current in multi.invocations()) {
					// Every listener is called even after one reports handling; the reason is
					// looked up per listener and throws for unknown codes.
					if (((Listener) current).advise(this, License.Reason.lookup(reason)))
						treated = true;
				}
			}
			// Returns 1 when any listener handled it or none were attached, and 0 otherwise.
			return (treated != f) ? 0 : 1;
		}
		
		/**
		* Add an invalidation listener.
		*/
		public virtual void addListener(Listener listener)
		{
			multi.add(listener);
		}
		
		/**
		* Remove an invalidation listener.
		*/
		public virtual void removeListener(Listener listener)
		{
			multi.remove(listener);
		}
		
		/**
		* Test for the validity of an instance.
		*/
		public virtual bool valid() {
			return ((peer == 0) == false);
		}
	}
}
