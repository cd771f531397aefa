/*
 * Steps the current view of a mirror partition backward or forward in response to mouse drags,
 * mouse-wheel modes and key events. solicit accepts the first candidate mode unless a mouse
 * event's cell point cannot be mapped into the image. action reads the current event and, by mode
 * and phase, calls scroll with -1, 0 or +1. scroll finds the partition behind the shown image's
 * source series, moves its current view within [0, viewCount - 1] and puts the indexer back at the
 * same offset, clamped to the new view's length. lastMouseYCoord carries the previous pointer
 * height across the phases of one drag.
 */
namespace lornevia.application.mirror.imaging.interactors
{
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.application.imaging.interactors;
	using lornevia.application.imaging.utilities;
	using lornevia.application.data.utilities;
	using lornevia.application.mirror.data;
	using lornevia.application.mirror.imaging.utilities;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging.viewer;
	using lornevia.imaging.viewer.events;
	using lornevia.util;
	public class ViewScroller : KernelInteractorExt
	{
		private const System.String SCROLL_UP = "scrollUp";

		private const System.String SCROLL_DOWN = "scrollDown";

		private const System.String SCROLL_MOUSEWHEEL_UP = "scrollMouseWheelUp";

		private const System.String SCROLL_MOUSEWHEEL_DOWN = "scrollMouseWheelDown";

		/// <summary>
		/// Previous mouse y in cell coordinates; Int32.MinValue means no earlier position, so the
		/// first drag event after a reset always compares as moving down (+1).
		/// </summary>
		private int lastMouseYCoord;

		private MirrorContext mirrorContext;

		private lornevia.application.core.interfaces.Logger bpLogger;

		/// <summary>
		/// One slot serves both as the lazily loaded template cache and as the lock object guarding
		/// its first load.
		/// </summary>
		private static readonly DataSet[] _template = { null };

		public ViewScroller() : base()
		{
			lastMouseYCoord = System.Int32.MinValue;
			bpLogger = Log.getLogger(this);
			// scroll uses this context to look up the partition for a series.
			mirrorContext = (MirrorContext) ContextBroker.bindToObject("@Application.DataBackbone");
		}

		public static DataSet template()
		{
			{
				// The lock lets only one caller load the template when several arrive before it is
				// cached.
				lock (_template)
				{
					if (_template[0] == null)
						_template[0] = Preference.getTemplate(java.lang.Class.FromType(typeof(ViewScroller)), "ViewScroller.model", "ViewScroller.graft", "resources/ViewScroller.xml");
				}
				return (DataSet)_template[0].copy();
			}
		}

		/// <summary>
		/// Completes the interactor model from the template.
		/// </summary>
		public override DataSet complete(DataSet model)
		{
			return KernelInteractorExt.complete(model, template());
		}

		public override System.String solicit(System.String[] candidates)
		{
			// Only the first candidate is considered; an empty array yields null.
			if (candidates.Length > 0)
			{
				System.String candidate = candidates[0];
				lornevia.imaging.viewer.events.Event e = getEvent();
				java.awt.geom.Point2D p_image = null;
				if (e != null)
				{
					Viewer.Cell cell = e.cell();
					if (cell != null && e is lornevia.imaging.viewer.events.MouseEvent)
					{
						p_image = cell.cellToImage(new java.awt.Point(((lornevia.imaging.viewer.events.MouseEvent) e).getCellX(), ((lornevia.imaging.viewer.events.MouseEvent) e).getCellY()));
						// When the mouse point has no image coordinates the interactor declines;
						// p_image is used only for this test.
						if (p_image == null)
							return null;
					}
				}
				return candidate;
			}
			return null;
		}

		public override bool action(System.String mode, System.String phase)
		{
			{
				lornevia.imaging.viewer.events.Event e = getEvent();
				if (e == null)
					return false;
				// Resetting at #start stops a new drag from being measured against the last y of
				// the previous one.
				if (System.String.Equals(phase, "#start", System.StringComparison.OrdinalIgnoreCase))
					lastMouseYCoord = System.Int32.MinValue;
				if (e is lornevia.imaging.viewer.events.MouseEvent)
				{
					if (System.String.Equals(phase, "#start", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(phase, "#continue", System.StringComparison.OrdinalIgnoreCase))
					{
						// Type 5 mouse events only record the pointer height and never scroll.
						if (((lornevia.imaging.viewer.events.MouseEvent) e).getType() == 5)
							lastMouseYCoord = ((lornevia.imaging.viewer.events.MouseEvent) e).getCellY();
						else
						{
							// Type 1 events in scrollUp or scrollDown mode scroll by the sign of
							// the vertical movement: last y 40 and y 55 gives +1, y 30 gives -1,
							// equal y gives 0, which scroll turns into no change.
							if (((lornevia.imaging.viewer.events.MouseEvent) e).getType() == 1
								&& (System.String.Equals(mode, SCROLL_UP, System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(mode, SCROLL_DOWN, System.StringComparison.OrdinalIgnoreCase)))
							{
								System.Int32 y = ((lornevia.imaging.viewer.events.MouseEvent) e).getCellY();

								int direction = 1;
								if (y == lastMouseYCoord)
									direction = 0;
								else if (y < lastMouseYCoord)
									direction *= -1;
								scroll(direction);
								// Stored so the next event is compared with this one rather than
								// with the drag start.
								lastMouseYCoord = y;
							}
							else if (System.String.Equals(mode, SCROLL_UP, System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(mode, SCROLL_MOUSEWHEEL_UP, System.StringComparison.OrdinalIgnoreCase))
								scroll(-1);
							else if (System.String.Equals(mode, SCROLL_DOWN, System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(mode, SCROLL_MOUSEWHEEL_DOWN, System.StringComparison.OrdinalIgnoreCase))
								scroll(1);
						}
						// action returns false on every path, whatever it did.
						return false;
					}
					else if (System.String.Equals(phase, "#stop", System.StringComparison.OrdinalIgnoreCase))
						return false;
				}
				else if (e is lornevia.imaging.viewer.events.KeyEvent)
				{
					// Key events honour only scrollUp and scrollDown; the mouse-wheel modes do
					// nothing here.
					if (System.String.Equals(phase, "#start", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(phase, "#continue", System.StringComparison.OrdinalIgnoreCase))
					{
						if (System.String.Equals(mode, SCROLL_UP, System.StringComparison.OrdinalIgnoreCase))
							scroll(-1);
						else if (System.String.Equals(mode, SCROLL_DOWN, System.StringComparison.OrdinalIgnoreCase))
							scroll(1);
						return false;
					}
					else if (System.String.Equals(phase, "#stop", System.StringComparison.OrdinalIgnoreCase))
						return false;
				}
				return false;
			}
		}

		private void scroll(int increment)
		{
			Viewer viewer = getViewer();
			DataIndexer indexer = new DataIndexer(viewer);
			// The offset is read before the view changes so the same image position can be
			// restored afterwards.
			int offset = indexer.getOffset();
			DataNode img = image();
			// With no current image, the last image of the first data view is used and the offset
			// becomes its index; an empty view (offset -1) aborts.
			if (img == null)
			{
				DataView dataView = ImageUtils.getFirstDataView(viewer);
				offset = dataView.length(0) - 1;
				if (offset >= 0)
					img = dataView.image(new DataPoint(offset));
				else
					return ;
			}
			DataNode srcSeries = DataModelUtil.getSourceSeriesFromImage(img);
			// The partition is found through the image's source series, not the image itself.
			Partition partition = mirrorContext.getPartition(srcSeries);
			int currentView = partition.getCurrentView();
			int minView = 0;
			int maxView = partition.getViewCount() - 1;
			// A current view outside [0, viewCount - 1] leaves everything untouched.
			if ((currentView < minView) || (currentView > maxView))
				return ;
			System.Int32 newView = currentView;
			// Steps never wrap: with 3 views and current view 2, +1 gives 3, which is past maxView
			// 2, so scroll returns.
			if (((currentView + increment) <= maxView) && ((currentView + increment) >= minView))
				newView += increment;
			else
				return;
			if (newView != currentView)
			{
				partition.setCurrentView(newView);
				// Keeps the old offset if the new view is long enough, otherwise clamps to its
				// last index: offset 10 with a new view of 8 images sets 7.
				if (partition.review().length(0) > offset)
					indexer.setOffset(offset);
				else
					indexer.setOffset(partition.review().length(0) - 1);
			}
		}
	}
}
