using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.awt.geom;
using java.util;
using lornevia.application.core.utilities;
using lornevia.application.imaging.utilities;
using lornevia.core;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using Math = java.lang.Math;

namespace lornevia.application.imaging.interactors
{
	public class Scroll : KernelInteractorExt
	{
		#region Member Fields

		private const String SCROLL_UP = "scrollUp";
		private const String SCROLL_DOWN = "scrollDown";
		private const String SCROLL_MOUSEWHEEL_UP = "scrollMouseWheelUp";
		private const String SCROLL_MOUSEWHEEL_DOWN = "scrollMouseWheelDown";

		/// <summary>
		/// A step moves one image.
		/// </summary>
		private int scrollIncrement = 1;
		/// <summary>
		/// -1 is below minScrollValue, marking the maximum as not yet read; it is fetched on the
		/// first start or continue event.
		/// </summary>
		private int maxScrollValue = -1;
		private int minScrollValue = 0;

		/// <summary>
		/// Stores a link between the model and its data indexer.
		/// </summary>
		private HashMap viewerToIndexer = new HashMap();
		/// <summary>
		/// Int32.MinValue means no position has been recorded yet, so a drag with no press before
		/// it scrolls forward.
		/// </summary>
		private int lastMouseYCoord = Int32.MinValue;
		private Scroller scroller = null;
		private lornevia.application.core.interfaces.Logger bpLogger=null;

		#endregion

		#region Methods

		public Scroll() {
			bpLogger = lornevia.application.core.utilities.Log.getLogger(this); // logger must be attained after callers of this constructor are completed
		}


		[JavaFlags(4)]
		override public String solicit(String[] candidates)
		{

			if (candidates.Length > 0)
			{
				String strCandidate = candidates[0];
				Event evt = getEvent();

				Point2D ptXY = null;

				if (evt != null)
				{
					Viewer.Cell cell = evt.cell();
					if (cell != null && evt is MouseEvent)
					{
						ptXY = cell.cellToImage(new java.awt.Point(((MouseEvent)evt).getCellX(), ((MouseEvent)evt).getCellY()));

						if (ptXY == null)
						{
							// Declines the gesture when the mouse is not over image content.
							return null;
						}
					}
				}

				return strCandidate;
			}
			else
			{
				return null;
			}
		}
 
		[JavaFlags(4)]
		override public bool action(string mode, string phase)
		{
			Event evt = getEvent();

			if (evt == null)
			{
				return false;
			}

			// The scroller is looked up again on every event because viewer wiring can change
			// between gestures.
			scroller = this.getScroller();

			if (String.Equals(phase, "#start", StringComparison.CurrentCultureIgnoreCase))
			{	
				this.resetData();
			}

			if (evt is MouseEvent)
			{
				// This is just being used to click (i.e. to scroll up or down)
				if (String.Equals(phase, "#start", StringComparison.CurrentCultureIgnoreCase)
					|| String.Equals(phase, "#continue", StringComparison.CurrentCultureIgnoreCase))
				{					
					if (this.maxScrollValue < this.minScrollValue)
					{
						this.maxScrollValue = this.getMaximum();
					}					

					if (((MouseEvent)evt).getType() == MouseEvent.MOUSE_PRESSED)
					{
						// We record the cell Y coordinate if the event is a press
						// but do not scroll yet.
						this.lastMouseYCoord = ((MouseEvent)evt).getCellY();
					}
					else if (((MouseEvent)evt).getType() == MouseEvent.MOUSE_DRAGGED
						&& (String.Equals(mode, SCROLL_UP, StringComparison.CurrentCultureIgnoreCase) || String.Equals(mode, SCROLL_DOWN, StringComparison.CurrentCultureIgnoreCase)))
					{
						int cellY = ((MouseEvent)evt).getCellY();
						int increment = this.scrollIncrement;

						// Drag scrolling follows drag direction: same Y does not move, a smaller
						// Y than last time scrolls back, anything else scrolls forward by the
						// increment.
						if (cellY == this.lastMouseYCoord)
						{
							increment = 0;
						}
						else if (cellY < this.lastMouseYCoord)
						{
							increment *= -1;
						}

						this.scroll(increment);							
						this.lastMouseYCoord = cellY;
					}
					else if (String.Equals(mode, SCROLL_UP, StringComparison.CurrentCultureIgnoreCase) 
						|| String.Equals(mode, SCROLL_MOUSEWHEEL_UP, StringComparison.CurrentCultureIgnoreCase))
					{
						this.scroll(this.scrollIncrement*-1);
					}
					else if (String.Equals(mode, SCROLL_DOWN, StringComparison.CurrentCultureIgnoreCase) 
						|| String.Equals(mode, SCROLL_MOUSEWHEEL_DOWN, StringComparison.CurrentCultureIgnoreCase))
					{
						this.scroll(this.scrollIncrement);
					}

					return false;
				}
				else if (String.Equals(phase, "#stop", StringComparison.CurrentCultureIgnoreCase))
				{
					return false;
				}
			}
			else if (evt is KeyEvent)
			{
				if (String.Equals(phase, "#start", StringComparison.CurrentCultureIgnoreCase) 
					|| String.Equals(phase, "#continue", StringComparison.CurrentCultureIgnoreCase))
				{					
					if (this.maxScrollValue < this.minScrollValue)
					{
						this.maxScrollValue = this.getMaximum();
					}					

					if (String.Equals(mode, SCROLL_UP, StringComparison.CurrentCultureIgnoreCase))
					{
						this.scroll(this.scrollIncrement*-1);
					}
					else if (String.Equals(mode, SCROLL_DOWN, StringComparison.CurrentCultureIgnoreCase))
					{
						this.scroll(this.scrollIncrement);
					}					

					return false;
				}
				else if (String.Equals(phase, "#stop", StringComparison.CurrentCultureIgnoreCase))
				{
					return false;
				}
			}

			return false;
		}

		private void resetData()
		{
			this.lastMouseYCoord = Int32.MinValue;
			this.maxScrollValue = -1;
		}
		
		override public void attached(Pin pin)
		{
			base.attached(pin);
			
			if (pin.port().actor is Viewer)
			{
				Viewer viewer = (Viewer)pin.port().actor;
				DataIndexer indexer = new DataIndexer(viewer);
				viewerToIndexer.put(viewer, indexer);
			}
		}
		
		override public void detached(Pin pin)
		{
			base.detached(pin);
			
			// As in attach, this checks the port actor, so the indexer added in attach is
			// removed from the map.
			if (pin.port().actor is Viewer)
			{
				Viewer viewer = (Viewer)pin.port().actor;
				viewerToIndexer.remove(viewer);
			}
		}

		private void scroll(int increment)
		{			
			int currentValue = this.getScrollValue();

			// A current value already outside 0..maximum blocks scrolling entirely.
			if (currentValue < this.minScrollValue || currentValue > this.maxScrollValue)
			{
				return;
			}

			int newValue = currentValue;

			// Steps that would pass either bound are dropped, not clamped: at 9 of max 10 with
			// increment 2 nothing happens.
			if (currentValue + increment <= this.maxScrollValue && currentValue + increment >= this.minScrollValue)
			{
				newValue += increment;
			}
			else
			{
				return;
			}			

			if (newValue != currentValue)
			{
				this.setScrollValue(newValue);
			}
		}

		/// <summary>
		/// Gets the current scroll value.
		/// </summary>
		/// <returns>Scroll value.</returns>
		private int getScrollValue()
		{
			int value = 0;

			if (this.scroller != null)
			{
				if (this.scroller.getModel() != null)
				{
					value = this.scroller.getModel().getIntAt(Scroller.Model.current, 0, 0);
				}
			}
			else if (this.getBaseIndexer() != null)
			{
				value = this.getBaseIndexer().getOffset();	

				// An offset past the maximum is read as 0.
				if (value > this.getMaximum())
				{ value = 0; }
			}

			return value;
		}

		private void setScrollValue(int value)
		{
			if (this.scroller != null)
			{
				if (this.scroller.getModel() != null)
				{
					this.scroller.getModel().setAt(Scroller.Model.current, 0, value);
				}
			}
			else
			{
				DataIndexer di = this.getBaseIndexer();
				if (di != null)
				{
					di.setOffset(value);
				}				
			}
		}

		virtual public int getMaximum()
		{
			int max = 0;

			if (this.scroller != null)
			{
				if (this.scroller.getModel() != null)
				{
					max = this.scroller.getModel().getIntAt(Scroller.Model.maximum, 0, 0);
				}
			}		
			else if (this.getBaseIndexer() != null)
			{
				// Last valid index is point count minus one, floored at 0 so an empty indexer
				// gives 0.
				max = Math.max(0, this.getBaseIndexer().getNumPoints() - 1);
			}

			return max;
		}

		/// <summary>
		/// Gets the associated data indexer from the current viewer.
		/// </summary>
		/// <returns>Data indexer.</returns>
		private DataIndexer getBaseIndexer()
		{
			DataIndexer di = null;

			// With a scroller, the indexer with the most points among all attached viewers is
			// used; without one, only the current viewer's indexer.
			if (this.scroller != null)
			{
				if (this.viewerToIndexer.size() > 0)
				{
					java.util.Iterator it = this.viewerToIndexer.values().iterator();
					while (it.hasNext())
					{
						DataIndexer viewerDI = (DataIndexer)it.next();

						if (di == null || viewerDI.getNumPoints() > di.getNumPoints())
						{
							di = viewerDI;
						}
					}
				}
			}
			else
			{
				di = (DataIndexer)this.viewerToIndexer.get(this.getViewer());
			}

			return di;
		}
		
		/// <summary>
		/// Gets a reference to the Scroller connected to this interactor.
		/// </summary>
		/// <returns>Scroller or null if none found.</returns>
		private Scroller getScroller()
		{
			// Returns the first Scroller wired to any port of the current viewer.
			java.util.Iterator it = this.getViewer().ports();

			while (it.hasNext())
			{
				Port p = (Port)it.next();
				java.util.Iterator pinIt = p.pins().iterator();
				
				while (pinIt.hasNext())
				{
					Pin pin = (Pin)pinIt.next();
					
					if (pin.wire() is Scroller)
					{
						return (Scroller)pin.wire();
					}
				}
			}

			return null;
		}

		#endregion
	}
}
