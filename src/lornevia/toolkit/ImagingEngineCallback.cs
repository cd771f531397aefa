/*
 * Bridges a native imaging engine callback to the abstract invoke method: the constructor wraps
 * invoke in a delegate, registers it with the native library and keeps the returned handle as the
 * peer.
 */
using System.Runtime.InteropServices;

using com.ms.vjsharp.cor;

namespace lornevia.toolkit {
	[JavaFlags(1056)]
	public abstract class ImagingEngineCallback {		
		/// <summary>
		/// Held in a field so the delegate stays reachable for as long as this object lives.
		/// </summary>
		private readonly AdviseDelegate advise;
		private long _peer;

		[JavaFlags(4)]
		public ImagingEngineCallback() {
			advise = new AdviseDelegate(invoke);
			_peer = create(advise);
		}

		[DllImport("ixtevio.dll", EntryPoint = "ImagingEngineCallback_create")]
		[JavaFlags(266)]
		private static extern long create(AdviseDelegate callback);

		[JavaFlags(1028)]
		public abstract void invoke();

		public virtual long peer() {
			return _peer;
		}

		[JavaFlags(50)]
		private delegate void AdviseDelegate();
	}
}
