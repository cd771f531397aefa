using System;
using System.Collections;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
namespace lornevia.application.imaging.interactors
{
	/// <summary> Phases:
	/// #start - Turn on the magnifying glass and capture the interaction.
	/// #continue - Pan the magnifying glass.
	/// #step - Discrete step. The magnification increments from the initial
	/// factor in step size increments. After the final step is passed, the
	/// magnification returns to the initial factor.
	/// #stepUp - Step up unless the final step is reached.
	/// #stepDown - Step down unless the initial factor is reached.
	/// #stop - Turn off the magnifying glass and release the interaction.
	/// </summary>
	public partial class MagnificationInteractor:KernelInteractor
	{
		/// <summary>The viewers attached as magnification sources </summary>
		private java.util.ArrayList sourceViewers;
		
		/// <summary>The cursor displayed when the magnifying glass is invoked </summary>
		private System.Object glassCursor;
		
		/// <summary>The current Cell where the mouse was pressed. </summary>
		private Viewer.Cell sourceCell;
		
		/// <summary>The number of steps displaced from the minimum increment </summary>
		private int stepCounter;
		
		/// <summary>The minimum pan displacement that, in conjunction with the granularity of
		/// the display, will force a screen update </summary>
		private int panDelta;
		
		/// <summary>The state of the magnifying glass </summary>
		private bool magEngaged;
		
		/// <summary>Used to constrain screen updates for visual performance. </summary>
		private java.awt.Point lastPoint;
		
		/// <summary>The magnifying glass object that has the Viewer for magnification. </summary>
		private MagnifyingGlass magnifyingGlass;
		
		/// <summary>The HIDDEN viewer of the magnifying glass </summary>
		private Viewer magnifyingGlassViewer;
		
		/// <summary>The resource provider for cursors </summary>
		private ResourceProvider resourceProvider;
		
		/// <summary>Text specification for dynamic magnifying glass zoom </summary>
		private DataSet zoomText;
		
		/// <summary>Relative or absolute size of magnifying glass window
		/// A relative magnifying glass obtains its size as a percentage of the viewer.
		/// An absolute magnifying glass uses a fixed pixel size. </summary>
		private DoubleAttribute relativeSize;
		
		/// <summary>Initial magnifying glass displacement </summary>
		private DoubleAttribute initialFactor;
		
		/// <summary>Step increment size </summary>
		private DoubleAttribute stepSize;
		
		/// <summary>Permit cell updates on pans outside the source cell. </summary>
		private StringAttribute cellUpdate;
		
		/// <summary>Display the zoom value </summary>
		private StringAttribute displayZoom;
		
		/// <summary>Number of steps inclusive. If the current position plus steps exceeds
		/// this bound, this method will pass back to the minimum increment. </summary>
		private IntAttribute maxSteps;
		
		/// <summary>The MouseListener to corral mouse events of the glass viewer.
		/// Only called if MI2 is wired.
		/// 
		/// </summary>
		public readonly MouseListener mouseEventSink;
		
		/// <summary>Internal structures to retrieve indices </summary>
		private const System.String STEP = "#step";
		private const System.String STEP_UP = "#stepUp";
		private const System.String STEP_DOWN = "#stepDown";
		
		/// <summary>The StateChangeListener attached to the receiving's properties used to
		/// synchronize the receiving instance at a later time.
		/// 
		/// </summary>
		private readonly StateChangeListener absorber;
		
		/// <summary>This model graft completes the specification of the interactor in the case
		/// that it is partially specified. It is specialized to this receiving type of
		/// interactor.
		/// 
		/// </summary>
		private static readonly DataSet graft = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(MagnificationInteractor)), "MagnificationInteractor.model", "MagnificationInteractor.graft", "magnificationinteractor.xml");
		
		/// <summary>The queued resync; blocks reentrance while it is pending.
		/// 
		/// </summary>
		private java.lang.Runnable resync;
		
		/// <summary>
		/// Starts disengaged with no glass; the glass is built lazily on the first start, and sync
		/// only resets it once it exists.
		/// </summary>
		public MagnificationInteractor()
		{
			sourceViewers = null;
			glassCursor = null;
			sourceCell = null;
			stepCounter = 0;
			// Moves smaller than two screen pixels on both axes are ignored by pan, which limits
			// redraws while dragging.
			panDelta = 2;
			magEngaged = false;
			lastPoint = new java.awt.Point(0, 0);
			magnifyingGlass = null;
			magnifyingGlassViewer = null;
			// Can yield null; start then leaves the glass cursor null instead of looking it up.
			resourceProvider = (ResourceProvider) ContextBroker.bindToObject("#ResourceManager");
			mouseEventSink = new MouseEventListener(this);
			absorber = new PropertyAbsorber(this);
		}
		
		/// <summary>Builds the glass: a Forms magnifying glass over a viewer of its own, whose model is the viewer
		/// template (its renderer draws the glass's copies of the source images). </summary>
		private void  constructMagnifyingGlass()
		{
			magnifyingGlass = new FormsMagnifyingGlass().magnifier();
			magnifyingGlass.getGlassViewer().port("#ModelPort").connect(Viewer.Model.template());
		}
		
		/// <summary>Filter commands according to phase and invoke specifics.
		/// 
		/// </summary>
		/// <param name="mode">the mode of the interactor (unused)
		/// </param>
		/// <param name="phase">the phase of activation.
		/// </param>
		public override bool  action(System.String mode, System.String phase)
		{
			// Returning false ends the interaction: stop and any unhandled phase report false,
			// everything else keeps it alive.
			bool status = true;
			Event evt = getEvent();
			// With no current event there is nothing to route, so the interaction is declined.
			if (evt == null)
				return false;
			if (evt is MouseEvent)
			{
				// The magEngaged guards make a repeated start a no-op and drop step, pan or stop
				// phases that arrive before the glass is engaged.
				if (string.Equals(phase, "#start", StringComparison.OrdinalIgnoreCase) && (!magEngaged))
				{
					start((MouseEvent) evt);
					// Runs only when start engaged the glass, so the viewers are never captured
					// while magEngaged is still false.
					if (magEngaged)
						captureInteraction();
				}
				else if (string.Equals(phase, "#continue", StringComparison.OrdinalIgnoreCase) && magEngaged)
				{
					pan((MouseEvent) evt);
				}
				else if (string.Equals(phase, STEP, StringComparison.OrdinalIgnoreCase) && magEngaged)
				{
					step((MouseEvent) evt);
				}
				else if (string.Equals(phase, STEP_UP, StringComparison.OrdinalIgnoreCase) && magEngaged)
				{
					stepUp((MouseEvent) evt);
				}
				else if (string.Equals(phase, STEP_DOWN, StringComparison.OrdinalIgnoreCase) && magEngaged)
				{
					stepDown((MouseEvent) evt);
				}
				else if (string.Equals(phase, "#stop", StringComparison.OrdinalIgnoreCase) && magEngaged)
				{
					stop((MouseEvent) evt);
					status = false;
				}
				else
				{
					// Also reached by a start while engaged or any phase while disengaged, not
					// only by unknown names.
					KernelInteractor.logger().warn("Unhandled phase: " + phase + ".");
					status = false;
				}
			}
			return status;
		}

		/// <summary>When the mouse sink is wired, sink the incomming event.
		/// 
		/// </summary>
		/// <param name="pin">an indication of the wiring.
		/// </param>
		public override void  attached(Pin pin)
		{
			base.attached(pin);
			// The MI2 pin is the glass viewer's own interactor port connected in start; its mouse
			// events are fed back through activate.
			if (string.Equals(pin.name(), "MI2", StringComparison.OrdinalIgnoreCase))
				((Viewer) pin.port().actor).addListener(mouseEventSink);
			
            else if (pin.port().actor is Viewer)
			{
				// Every other viewer wiring becomes a candidate source for pans that leave the
				// current source viewer.
				if (sourceViewers == null)
					sourceViewers = new java.util.ArrayList(1);
				sourceViewers.add(pin.port().actor);
			}
		}
		
		/// <summary>When the mouse sink is cut, stop sinking the incoming event.
		/// 
		/// </summary>
		/// <param name="pin">an indication of the wiring.
		/// </param>
		public override void  detached(Pin pin)
		{
			base.detached(pin);
			if (string.Equals(pin.name(), "MI2", StringComparison.OrdinalIgnoreCase))
				((Viewer) pin.port().actor).removeListener(mouseEventSink);
			
            else if (pin.port().actor is Viewer && sourceViewers != null && sourceViewers.contains(pin.port().actor))
				sourceViewers.remove(pin.port().actor);
		}

		/// <summary>Set our interactor as an exclusive interactor on all attached viewers.
		/// Some attachments may not have an interactor manager. 
		/// </summary>  
		private void  captureInteraction()
		{
			{
				int index = 0;
				// Assumes at least one source viewer was wired; with none, sourceViewers is still
				// null here.
				for (; index < sourceViewers.size(); index++)
				{
					Viewer source = (Viewer) sourceViewers.get(index);
					InteractorManager manager = (InteractorManager)source.port("#InteractorManagerPort").pin(0).wire();
					if (manager != null)
					{
						// Clearing first makes the manager drop any interactor that already holds
						// exclusivity before this one takes it.
						manager.setExclusiveInteractor(null);
						manager.setExclusiveInteractor(this);
					}
				}
			}
		}
		
		/// <summary>Remove our interactor from all attached viewers that have the interactor.
		/// Some attachments may not have an attached interactor manager. 
		/// </summary>  
		private void  releaseInteraction()
		{
			{
				int index = 0;
				for (; index < sourceViewers.size(); index++)
				{
					Viewer source = (Viewer) sourceViewers.get(index);
					InteractorManager manager = (InteractorManager)source.port("#InteractorManagerPort").pin(0).wire();
					if (manager != null)
					{
						manager.setExclusiveInteractor(null);
						// Clears the mouse interactor too, so the next press is dispatched afresh
						// rather than back to this interactor.
						manager.setMouseInteractor(null);
					}
				}
			}
		}

		/// <summary>Ensure that the argument has all the required attributes.
		/// 
		/// </summary>
		/// <param name="model">a DataSet to be completed.
		/// </param>
		/// <returns> a DataSet value with attributes guaranteed.
		/// </returns>
        public override DataSet complete(DataSet model)
        {

            // The graft fills in any property the model lacks, so sync can read every property
            // without null checks.
            return sync(KernelInteractorExt.complete(model, graft));
        }

		/// <summary> This helper method returns the new value and flags whether it
		/// differs from the current one.
		/// 
		/// </summary>
		/// <param name="current">
		/// </param>
		/// <param name="prop">
		/// </param>
		/// <param name="tag">
		/// </param>
		/// <param name="changed">
		/// </param>
		/// <returns> the new argument
		/// </returns>
		private static  DataAttribute replace(DataAttribute current, DataSet prop, int tag, bool[] changed)
		{
			DataAttribute newValue = prop.get(tag);
			// Compares references, not values: a changed attribute object counts as a change even
			// if its value is equal.
			changed[0] = (System.Object) current != (System.Object) newValue;
			return newValue;
		}
		
		/// <summary> Update the model to the values therein.
		/// 
		/// </summary>
		/// <param name="model">a DataSet to be synchronized.
		/// </param>
		/// <returns> the argument
		/// </returns>
		private DataSet sync(DataSet model)
		{
			// Each entry of this sequence is a property set whose name picks which field receives
			// its value attribute.
			SequenceAttribute properties = (SequenceAttribute) model.get(1074221063);
			bool[] changed = new bool[]{false};
			for (int i = 0; i < properties.size(); i++)
			{
				DataSet prop = properties.get(i);
				System.String name = prop.getStringAt(1074221056, 0);
				changed[0] = false;
				// Uses string equality on the name, so the case must match exactly, unlike the
				// phase names in action.
				if (name == "#relativeSize")
					relativeSize = (DoubleAttribute)replace(relativeSize, prop, 1074221078, changed);
				else if (name == "#initialFactor")
					initialFactor = (DoubleAttribute)replace(initialFactor, prop, 1074221078, changed);
				
                else if (name == "#stepSize")
					stepSize = (DoubleAttribute)replace(stepSize, prop, 1074221078, changed);
				
                else if (name == "#steps")
					maxSteps = (IntAttribute)replace(maxSteps, prop, 1074221074, changed);

                else if (name == "#cellUpdate")
					cellUpdate = (StringAttribute)replace(cellUpdate, prop, 1074221060, changed);
				
                else if (name == "#displayZoom")
					displayZoom = (StringAttribute)replace(displayZoom, prop, 1074221060, changed);

                // The absorber is added only when the attribute object changed, so repeated syncs
                // do not stack listeners on an unchanged property.
                if (changed[0])
					prop.addListener(absorber);
			}
			// The zoom text set is rewritten on every sync, overriding whatever these two entries
			// held in the model.
			zoomText = model.getDataSetAt(7340040, 0);
			zoomText.setAt(7340036, 0, "WINDOW");
			zoomText.setAt(7340038, 0, " ");
			
			// in case the glass is created dynamically i.e. attach/detach
			if (magnifyingGlass != null)
				reset();
			
			return model;
		}

		/// <summary> Update the glass to the properties.
		/// 
		/// </summary>
		private void  reset()
		{
			// Without a prior sync the attribute fields are null; reset therefore depends on
			// complete having run.
			magnifyingGlass.setRelativeSize((double) relativeSize.get(0));
			if (displayZoom.isTrue())
				magnifyingGlass.setZoomText(zoomText);
		}

		/// <summary>
		/// Update the status of the magnifier to use the new source.
		/// </summary>
		/// <param name="newSourceCell">a <code>Viewer.Cell</code> value
		/// </param>
		/// <param name="screenPt">screen cordinate of the mouse event
		/// </param>
		/// <param name="newViewer">if false, the call to setSourceViewer is by-passed (ignored)
		/// </param>
		private void  setNewSourceCell(Viewer.Cell newSourceCell, java.awt.Point screenPt, bool newViewer)
		{
			// Within the current viewer the source viewer is kept and only the cell changes; a
			// refused viewer switch leaves the old source cell in place.
			if (newViewer && !magnifyingGlass.setSourceViewer(newSourceCell.getViewer()))
			{
				logger().warn("warning - magnifying glass cannot set source Viewer");
				return ;
			}
			sourceCell = newSourceCell;
			magnifyingGlass.setSourceCell(sourceCell, screenPt);
			// Reapplies the current step so the new cell shows the same zoom as the old one.
			apply();
			magnifyingGlass.setGlassVisible(true);
		}

		/// <summary> Magnify.
		/// 
		/// 
		/// </summary>
		private void  apply()
		{
			// Factor grows linearly with the step: for an initial factor 2.0 and step size 0.5,
			// step 3 gives 2.0 + 0.5 * 3 = 3.5.
			double factor = (double) initialFactor.get(0) + (double) stepSize.get(0) * stepCounter;
			magnifyingGlass.magnify(factor);
		}

		/// <summary> Helper method to display and pan the glass when the screen point
		/// is on the source cell.
		/// 
		/// </summary>
		/// <param name="screenPt">the screen point of the mouse
		/// </param>
		private void  visiblePan(java.awt.Point screenPt)
		{
			magnifyingGlass.setGlassVisible(true);
			magnifyingGlass.pan(screenPt);
		}
		
		/// <summary>
		/// Helper method to make invisible and pan the glass when the screen point
		/// is outside the source cell.
		/// </summary>
		/// <param name="screenPt">the screen point of the mouse
		/// </param>
		private void  invisiblePan(java.awt.Point screenPt)
		{
			magnifyingGlass.setGlassVisible(false);
			magnifyingGlass.pan(screenPt);
		}
		
		/// <summary> Role:<br>
		/// Responsible for panning the glass across the source plane.<br>
		/// <br>
		/// Responsibilities:<br>
		/// maintain the visibility state of the glass or panning, this implies
		/// knowledge of the source cell<br>
		/// accomodate panning across/off of the source cell depending upon the update
		/// cell<br>
		/// 
		/// </summary>
		/// <param name="e">
		/// </param>
		/// <preconditions> panning is active and the glass exists.
		/// </preconditions>
		/// <postconditions> the glass has been panned according to the visibility state of
		/// the event. the state of the glass's visibility and the source cell has been
		/// updated accordingly.
		/// </postconditions>
		public virtual void  pan(MouseEvent e)
		{
			// Converts to screen coordinates so points from different cells and viewers can be
			// compared and hit-tested.
			java.awt.Point newPt = e.cell().cellToScreen(new java.awt.Point(e.getCellX(), e.getCellY()));
			// Both axes must move by less than panDelta to skip; for panDelta 2, a move of (1, 1)
			// is dropped but (2, 0) pans.
			if ((System.Math.Abs(newPt.x - lastPoint.x) < panDelta) && (System.Math.Abs(newPt.y - lastPoint.y) < panDelta))
				return ;
			lastPoint.x = newPt.x;
			lastPoint.y = newPt.y;
			/* different effects for a switching source viewer a pan inside the source
			viewer, a pan inside the source cell, a pan outside the source cell, but
			inside a viewer */
			if (sourceCell.isHit(newPt))
				visiblePan(newPt);
			else if (!cellUpdate.isTrue())
				invisiblePan(newPt);
			else if (magnifyingGlass.sourceViewerIsHit(newPt.x, newPt.y))
			{
				Viewer.Cell newCell = magnifyingGlass.getSourceViewer().cell(newPt);
				// A point between cells of the same viewer keeps the current cell and keeps the
				// glass visible.
				if ((newCell == null) || (newCell == sourceCell))
					visiblePan(newPt);
				else
					setNewSourceCell(newCell, newPt, false);
			}
			else
			{
				bool newSource = false;
				java.util.Iterator i = sourceViewers.iterator();
				while (i.hasNext())
				{
					Viewer viewer = (Viewer) i.next();
					Viewer.Cell cell = viewer.cell(newPt);
					// The first matching viewer in wiring order wins when several overlap the
					// point.
					if ((cell != null) && (magnifyingGlass.isCandidateSourceViewer(viewer)))
					{
						newSource = true;
						setNewSourceCell(cell, newPt, true);
						break;
					}
				}
				if (!(newSource))
					invisiblePan(newPt);
			}
		}
		
		/// <summary> Role: responsible for beginning the magification event. Responsibilities:
		/// maintains the state of the focus and grabs of the magnifying glass;
		/// activates the magnifying glass.
		/// 
		/// </summary>
		/// <param name="e">the generating press MouseEvent
		/// </param>
		/// <preconditions> The magnifying glass has not been turned on.
		/// </preconditions>
		/// <postconditions> The magnifying glass is visible and magnified centered upon
		/// (pressX,pressY). This interactor is set as the exclusive interactor. the
		/// cursor of the magnifying glass is controlled
		/// </postconditions>
		public virtual void  start(MouseEvent e)
		{
			if (getModel() == null)
				return ;
			sourceCell = e.cell();
			if (glassCursor != null)
				sourceCell.setCursor(glassCursor);
			// Every press restarts at the initial factor regardless of the previous session's
			// step.
			stepCounter = 0;
			java.awt.Point screenPt = sourceCell.cellToScreen(new java.awt.Point(e.getCellX(), e.getCellY()));
			lastPoint.x = screenPt.x;
			lastPoint.y = screenPt.y;
			if (magnifyingGlass == null)
				constructMagnifyingGlass();
			magnifyingGlassViewer = magnifyingGlass.getGlassViewer();
            magnifyingGlassViewer.port("#InteractorPort").connect("MI2", this);
			reset();
			System.String newCursor = queryCursor(null);
			System.Object cursor = (resourceProvider == null)?null:resourceProvider.getObject(newCursor);
			glassCursor = cursor;
			magnifyingGlass.setCursor(glassCursor);
			// A refused source viewer returns before magEngaged is set, so later phases are
			// ignored until the next start.
			if (!(magnifyingGlass.setSourceViewer(sourceCell.getViewer())))
				return ;
			magnifyingGlass.setSourceCell(sourceCell, lastPoint);
			Viewer.Cell magnifyingGlassViewerCell = magnifyingGlassViewer.cell(0);
			setExclusive(true);
			// Uses the initial factor directly; it equals apply() only because stepCounter was
			// just reset to zero.
			magnifyingGlass.magnify(initialFactor.get(0));
			magnifyingGlass.setGlassVisible(true);
			// Mouse grab moves from the source cell to the glass viewer so drags keep arriving
			// while over the glass.
			sourceCell.releaseMouse();
			magnifyingGlassViewerCell.grabMouse();
			magEngaged = true;
		}

		/// <summary> Discretely increment the magnification factor.
		/// 
		/// </summary>
		/// <param name="e">The generating MouseEvent.
		/// </param>
		/// <preconditions> the magnifying glass must be active.
		/// </preconditions>
		/// <postconditions> the magnifying glass factor has been incremented.
		/// </postconditions>
        public virtual void step(MouseEvent e)
        {

            stepCounter++;
            // maxSteps counts steps inclusive of zero: for maxSteps 4 the counter cycles 0, 1, 2,
            // 3, 0.
            if (stepCounter >= maxSteps.get(0))
            {
                stepCounter = 0;
            }

            apply();
        }

		/// <summary> Provides an up stepping interface for discrete factors to set a lower
		/// bound for manual adjustment.
		/// 
		/// </summary>
		/// <param name="e">The generating MouseEvent.
		/// </param>
		/// <preconditions> the magnifying glass must be active.
		/// </preconditions>
		/// <postconditions> the magnifying glass factor has been incremented unless to do
		/// so would exceed the upper bound.
		/// </postconditions>
		public virtual void  stepUp(MouseEvent e)
		{

            // Caps the counter at maxSteps - 1, the same top step that step reaches before
            // wrapping.
            if (stepCounter < maxSteps.get(0) - 1)
            {
                stepCounter++;
                apply();
            }
        }

		/// <summary> Provides a down stepping interface for discrete factors to set an upper
		/// bound for manual adjustment.
		/// 
		/// </summary>
		/// <param name="e">The generating MouseEvent.
		/// </param>
		/// <preconditions> the magnifying glass must be active.
		/// </preconditions>
		/// <postconditions> the magnifying glass factor has been decremented unless to do
		/// so would exceed the lower bound.
		/// </postconditions>
        public virtual void stepDown(MouseEvent e)
        {

            // Stops at zero so the factor never falls below the initial factor.
            if (stepCounter > 0)
            {
                stepCounter += -1;
                apply();
            }
        }

		/// <summary> This method turns off the magnifying glass as the phase for the end of
		/// the event. This method releases the grab, hides the magnifying glass,
		/// stores the source cell index in the source viewer's model, focuses the
		/// source cell, releases the interaction and clears the source viewer.
		/// 
		/// </summary>
		/// <param name="e">The generating MouseEvent.
		/// </param>
		/// <postconditions> The magnifying glass and affected models are updated.
		/// </postconditions>
		public virtual void  stop(MouseEvent e)
		{
            if (magnifyingGlass != null)
            {
                // The glass viewer's cell holds the mouse grab taken in start, so it must be
                // released before focus moves back.
                magnifyingGlassViewer.cell(0).releaseMouse();
                magnifyingGlass.setGlassVisible(false);
                magEngaged = false;
                // synchronizes the viewer's model with the source cell index
                Viewer viewer = magnifyingGlass.getSourceViewer();
                Pin y = viewer.port("#ModelPort").pin(0);
                if (y != null)
                {
                    DataSet z = (DataSet)y.wire();
                    DataSet d = (DataSet)z.getAt(1074221314, 0, null);
                    // Records the last source cell index in the viewer's model so the viewer keeps
                    // the cell the glass ended on.
                    d.setAt(1074221068, 0, sourceCell.getIndex());
                }
                sourceCell.focus();
                releaseInteraction();
                // Clearing the source viewer last keeps it available above for the model update.
                magnifyingGlass.setSourceViewer(null);
            }
        }
	}
}
