/*
 * Picks how the dispatch thread is woken when a job is queued, then forwards each wake-up to that
 * choice. The base class's post() enqueues a job and calls peerNotify(), which hands off to the
 * chosen notifier's postNotify(). The constructor chooses by the runtime's major version. Below 2,
 * a native window gets a callback delegate and a handle to the base class's dispatcher job.
 * Otherwise, a hidden Control created on the constructing thread gets a private window message and
 * calls dispatch() when that message arrives.
 */
using System;
using System.Runtime.InteropServices;
using java.lang;
using java.util;
using lornevia.util;
using System.Windows.Forms;

namespace lornevia.toolkit
{
	public class PostmasterImpl : Postmaster
	{
		#region Protected Methods
		/// <summary>
		/// Notify the peer that jobs are waiting to be dispatched.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void peerNotify()
		{
			// One notification is sent per successful enqueue, and each dispatch() call runs at
			// most one job.
			peer.postNotify();
		}
		#endregion Protected Methods
		#region Inner Notifier classes
		#region Ixtevio notifier
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/PostmasterImpl+PostNotifier;")]
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class IxtevioNotifier : PostmasterImpl.PostNotifier
		{
			#region Delegates
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaFlags(50)]
			private delegate void PostDelegate(System.Runtime.InteropServices.GCHandle runnable);
			#endregion Delegates

			#region Extern portal

			[DllImport("ixtevio.dll", EntryPoint = "PostWindow_create")]
			private static extern IntPtr nicreate(PostDelegate poster);

			[DllImport("ixtevio.dll", EntryPoint = "PostWindow_post")]
			private static extern void nipost(IntPtr peer, System.Runtime.InteropServices.GCHandle gch);

			[DllImport("ixtevio.dll", EntryPoint = "PostWindow_dispose")]
			private static extern void nidispose(IntPtr peer);

			#endregion

			#region Fields
			private readonly PostDelegate postDelegate;
			private readonly GCHandle gchDispatcher;
			private IntPtr peer;
			#endregion Fields

			#region Public Methods
			public IxtevioNotifier(java.lang.Runnable dispatcher)
			{
				postDelegate = new PostmasterImpl.IxtevioNotifier.PostDelegate( invoke );
				// The delegate stays in a readonly field so the garbage collector keeps it alive
				// while native code holds a pointer to it.
				peer = nicreate(postDelegate);
				// This one Normal handle keeps the dispatcher reachable and is passed on every
				// postNotify() call.
				gchDispatcher = GCHandle.Alloc(dispatcher, GCHandleType.Normal);
			}

			public virtual void postNotify()
			{
				nipost(peer, gchDispatcher);
			}

			private void invoke(System.Runtime.InteropServices.GCHandle gch)
			{
				try
				{
					// The cast throws if the handle's target is not a Runnable, but the finally
					// block still runs.
					Runnable runnable = (Runnable)gch.Target;

					if (runnable != null)
					{
						runnable.run();
					}
				}
				finally
				{
					// The shared dispatcher handle is kept for later posts. Any other handle that
					// comes back is freed once, after its single run.
					if (!gch.Equals(gchDispatcher))
					{
						gch.Free();
					}
				}
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public sealed override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}

			#endregion
		}
		#endregion Ixtevio notifier
		#region PostControl notifier model

		/// <summary>
		/// A Control subclass that will invoke pending jobs on MS Windows platforms.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/PostmasterImpl+PostNotifier;")]
		[com.ms.vjsharp.cor.JavaFlags(1066)]
		private abstract class PostControl : System.Windows.Forms.Control
			, PostmasterImpl.PostNotifier
		{
			#region Public Fields
			[com.ms.vjsharp.cor.JavaFlags(20)]
			public readonly PostmasterImpl master;
			[com.ms.vjsharp.cor.JavaFlags(20)]
			public readonly IntPtr handle;
			#endregion Public Fields

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			#region Protected Constructor(s)
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public PostControl(PostmasterImpl master)
			{
                lornevia.toolkit.PostmasterImpl.PostControl windows = this;

                this.master = master;
                // Reading Handle forces the native window to exist now, so posted messages have a
                // target. The window belongs to the constructing thread, which the base
                // constructor recorded as the dispatch thread.
                handle = windows.Handle;		// create the window!
                windows.Visible = false;
                windows.Enabled = false;
                windows.Text = "lornevia.postmaster.control";
            }
		    #endregion Protected Constructor(s)

			#region Overrides
			public abstract void postNotify();
			#endregion Overrides
		}

		[com.ms.vjsharp.cor.JavaFlags(42)]
		private sealed class InvokePostControl : PostControl
		{
			#region Fields
			private readonly DispatchDelegate dispatcher;
			#endregion Fields

			public InvokePostControl(PostmasterImpl master) : base(master)
			{
				dispatcher = new DispatchDelegate(dispatch);
            }
			
			public override void postNotify()
			{
				PostmasterImpl.InvokePostControl control = this;

				// With no created handle, BeginInvoke would throw, so the notification is dropped
				// instead.
				if (control.IsHandleCreated)
				{
					control.BeginInvoke(dispatcher);
				}
			}
			
			private void dispatch()
			{
				// This runs through BeginInvoke on the control's own thread, so dispatch() passes
				// its dispatch-thread check.
				master.dispatch();
            }

			// Delegate declaration
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaFlags(50)]
			private delegate void DispatchDelegate();
		}
		#endregion PostControl
		#region Our activation of our PostControl override
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private sealed class NativePostControl : PostControl
		{
			private const int WM_DISPATCH = 0x9fff;
			
			public NativePostControl(PostmasterImpl master) : base(master) {}

			[com.ms.vjsharp.cor.JavaFlags(4)]
			protected override void DefWndProc(ref Message msg)
			{
				// Every message is still passed to base.DefWndProc, including the dispatch
				// message.
				if (msg.Msg == WM_DISPATCH)
				{
					master.dispatch();
				}
				base.DefWndProc(ref msg);
			}
			
			public override void postNotify()
			{
				// This only queues the message, so it can be called from any thread. The return
				// value is ignored, so a failed post leaves the job waiting until the next
				// dispatch.
				postMessage(this.handle, WM_DISPATCH);
			}

			[DllImport("ixtevio.dll", EntryPoint = "PostWindow_postWM")]
			private static extern bool postMessage(IntPtr hwnd, int msg);
		}
		#endregion
		/// <summary>
		/// Declares the minimum subroutine suite needed for notifying the dispatch thread.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterface()]
		[com.ms.vjsharp.cor.JavaFlags(1546)]
		private interface PostNotifier
		{
			void postNotify();
		}
		#endregion Inner Notifier classes

		#region Constructors
		/// <summary>
		/// The factory method to create a postmaster whose dispatch method is called
		/// on the Windows message thread.
		/// </summary>
		public static Postmaster newInstance(System.String hint)
		{
			return new PostmasterImpl();
		}

		private readonly PostNotifier peer;

		/// <summary>
		/// The default constructor for Windows message thread posting.
		/// </summary>
		private PostmasterImpl()
		{
			// The base constructor has already created the dispatcher job, so it is non-null here.
			if (System.Environment.Version.Major < 2)
			{
				peer = new IxtevioNotifier(dispatcher);
			}
			else
			{
                // Because this is built on the same thread the base constructor captured, window
                // messages, and so dispatch(), run on the dispatch thread.
                peer = new NativePostControl(this);
			}
		}
		#endregion Constructors

		public override void doEvents()
		{
			// Pumps pending Windows messages on the calling thread, including queued dispatch
			// messages, so wait() with blockUI false can run jobs both here and through its own
			// dispatch() calls.
			Application.DoEvents();
		}
	}
}
