using System;
using System.Runtime.InteropServices;
using lornevia.util;

namespace lornevia.toolkit.licensing {
	
	/**
	* Bridging class between the native and Java layers.
	*/
	public abstract class BaseLicense {
	
		private delegate int AdviseDelegate(int reason);
	
		/// <summary>
		/// Held in a field so the delegate stays reachable while native code may still call it back
		/// through the passed pointer.
		/// </summary>
		readonly AdviseDelegate advise;
	
		[System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "License_create", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        private static extern long create(long provider, System.String feature, int major, int minor, lornevia.toolkit.licensing.BaseLicense.AdviseDelegate advise);
		/**
		* Allocates the peer for a Java license.
		*
		* @param provider the provider against which this license is authorized.
		* @param feature the feature that this license controls.
		* @param major the minimum major revision.
		* @param minor the minimum minor revision.
		*/
		public virtual long createPeer(long provider, System.String feature, int major, int minor) {
			return create(provider, feature, major, minor, advise);
		}
	
		/**
		* Communication channel back to the Java layer.
		*
		* @param reason the termination reason,
		* <ul>
		* <li>{@link License.Reason#Dropped}</li>
		* <li>{@link License.Reason#Gone}</li>
		* </ul>
		* @return 1 if the license was handled, otherwise 0.
		*/
        public abstract int notify(int reason);
	
		
		public BaseLicense() {
			// Created in the constructor before any subclass calls createPeer, so the callback
			// exists when the peer is allocated.
			advise = new AdviseDelegate(notify);
		}
	}
}
