/*
 * Keeps a list of catalog-change listeners and fans change events out to them in the order they
 * were added. All three methods are synchronized on the instance, so registration and dispatch
 * never overlap.
 */
namespace lornevia.c4.utilities
{
	using MethodImpl = System.Runtime.CompilerServices.MethodImplAttribute;
	using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;
	public class ProductCatalogUpdateBase : CatalogUpdate
	{
		/// <summary>
		/// The change types dispatched to listeners, as CatalogUpdate.Listener.ChangeType numbers
		/// them.
		/// </summary>
		public const int FILE_ADDED = CatalogUpdate.Listener.ChangeType.Created;
		public const int FILE_MODIFIED = CatalogUpdate.Listener.ChangeType.Changed;
		public const int FILE_DELETED = CatalogUpdate.Listener.ChangeType.Deleted;
		/// <summary>
		/// One already-completed result, shared by every add and remove call, because these calls
		/// finish synchronously.
		/// </summary>
		public readonly AsyncResult voidResult;
		public java.util.List listeners;
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual AsyncResult addListener(CatalogUpdate.Listener listener)
		{
			// Adding a listener that is already present is ignored, so each listener receives each
			// event at most once.
			if (!listeners.contains(listener))
			{
				listeners.add(listener);
			}
			return voidResult;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual AsyncResult removeListener(CatalogUpdate.Listener listener)
		{
			if (listeners.contains(listener))
			{
				listeners.remove(listener);
			}
			return voidResult;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void dispatchEvent(int type, string path)
		{
			// Listeners run on the caller's thread while the instance lock is held, so a listener
			// that blocks delays every other add, remove and dispatch.
			java.util.Iterator i = listeners.iterator();
			while (i.hasNext())
			{
				CatalogUpdate.Listener listener = (CatalogUpdate.Listener)i.next();
				listener.catalogChanged(this, type, path);
			}
		}
		public ProductCatalogUpdateBase()
		{
			voidResult = new CompletedResult(this, null);
			listeners = new java.util.ArrayList();
		}
	}
}
