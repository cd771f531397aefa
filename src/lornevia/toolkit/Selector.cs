using lornevia;
namespace lornevia.toolkit
{
	/// <summary>
	/// Thread that owns one native selector peer. The peer is created in the constructor and lives
	/// until dispose is called, independent of whether the thread ever ran.
	/// </summary>
	[com.ms.vjsharp.cor.JavaFlags(48)]
	public sealed class Selector : java.lang.Thread
	{
		[System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Selector_create")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long create();

		[System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Selector_destroy")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern void destroy(long handle);

		[System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint="Selector_select")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long select(long handle);

		private readonly long peerHandle;
		private static Selector single;

		/// <summary>
		/// The one selector of the process, created and started on the first call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static Selector instance()
		{
			if (single == null)
			{
				single = new Selector();
				single.start();
			}
			return single;
		}

		/// <summary>
		/// Waits for traffic on the attached connections and hands each connection peer that has
		/// messages to Connection.available; a zero peer (the selector was destroyed) ends the
		/// thread.
		/// </summary>
		public override void run()
		{
			long peer;
			while ((peer = select(this.peerHandle)) != 0)
			{
				Connection.available(peer);
			}
		}

		public Selector() : base("lornevia.toolkit.SELECTOR")
		{
			// The native peer is created eagerly, so every constructed Selector needs a matching
			// dispose even if start is never called.
			peerHandle = create();
		}

		/// <summary>
		/// Raw native handle, passed to other native calls. It stays valid only until dispose runs.
		/// </summary>
		public long peer()
		{
			return this.peerHandle;
		}

		/// <summary>
		/// Starts the selector as a daemon thread with raised priority.
		/// </summary>
		public override void start()
		{
			// Daemon status must be set before base.start; as a daemon the selector does not keep
			// the process alive on shutdown.
			setDaemon(true);
			// Priority 6 sits one step above the normal priority of 5 on the 1 to 10 scale.
			setPriority(6 /* MAX_PRIORITY - 4 */);
			
			base.start();
		}

		/// <summary>
		/// Releases the native peer. Nothing here prevents a second call or use of peer afterwards,
		/// so callers must call this exactly once and stop using the handle.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public void dispose()
		{
			destroy(this.peerHandle);
		}

		#region VJ++ INSERTED METHODS
		/// <summary>
		/// Provides default implementation for Object.MemberwiseClone ().
		/// </summary>
		/// <returns>A copy of this object.</returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public override object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		#endregion

		// End of VJ++ INSERTED methods
	}
}
