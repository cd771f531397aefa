/*
 * Lets a viewer interaction go ahead only when the mouse point maps to an image position, and then
 * opens a context menu in menu mode. solicit converts the event's cell coordinates with
 * cellToImage and picks the first candidate. queryCursor looks up the current interaction's cursor
 * string in the interaction scheme model. The context menu is built on first use and kept for
 * later calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms; 
using lornevia.data.model;
using lornevia.application.imaging.utilities;
using global::lornevia.application.core.utilities;
using global::lornevia.application.core.interfaces;

using lornevia.core;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;

namespace lornevia.application.imaging.interactors
{
/// <summary>
/// Interactor that accepts an interaction only within the image and
/// shows the image context menu on a mouse action in "menu" mode.
/// </summary>
public class ImageContext : KernelInteractor
{
    private int tolerance = 5;
	private ImageContextMenu contextMenu;

	private Logger bpLogger;

	private const int INTERACTION_OF_CURSOR_UID = 1074221988;
                
	/// <summary>
	/// Path pieces that are joined into a query. The interaction name is inserted after
	/// interactionName and closed with "']".
	/// </summary>
	public static String configuration = "interactionscheme:configuration/interactionscheme:Configuration",
		group = "/interactionscheme:group/interactionscheme:Group",
		interactionName = "/interactionscheme:interaction/interactionscheme:Interaction[config:name='";

	public ImageContext() {
		bpLogger = Log.getLogger(this);
	}

    /// <summary>
    /// In ImageContext we select an interaction, 
    /// which may be applicable to a subset of the 
    /// available candidates.
    /// </summary>
    public override String solicit(String[] candidates) {
		// An empty candidate list yields no selection.
		if(candidates.Length <= 0) {
			return null;
		}
        // terminate unless within the image
		Event currentEvent = base.getEvent();
		java.awt.geom.Point2D cell = null;
		if((currentEvent != null) && (currentEvent.cell() != null)) {
			if(currentEvent is MouseEvent) {
				cell = currentEvent.cell().cellToImage(new java.awt.Point( 
					((MouseEvent)currentEvent).getCellX(), 
					((MouseEvent)currentEvent).getCellY()));
			}
		}
		// Null results when there is no event, no cell, the event is not a MouseEvent, or the
		// conversion gives no image point.
		if(cell == null) return null;
		
		return candidates[0]; 
    }

	public override String queryCursor(Event e) {

		InteractionScheme smgr = getInteractionScheme();
		if(smgr == null) return null;
		String name = smgr.getCurrentInteraction();
		// First searches interactions directly under a top-level group. If none is found, the
		// second query looks one group level deeper. A match without a cursor value yields an
		// empty string.
		DataEntity[] interactions = smgr.getModel().select(configuration + group + interactionName + name + "']");
		if(interactions.Length > 0) {
			return ((DataSet)interactions[0]).getStringAt(INTERACTION_OF_CURSOR_UID, 0, "");
		}
		interactions = smgr.getModel().select(configuration + group + group + interactionName + name + "']");
		if(interactions.Length > 0) {
			return ((DataSet)interactions[0]).getStringAt(INTERACTION_OF_CURSOR_UID, 0, "");
		}
		return null;
	}

	public virtual InteractionScheme getInteractionScheme() {
		InteractionScheme smgr = null;
		// The manager comes from the viewer's port wire. Its arbitrator is used only when it is an
		// InteractionScheme, and otherwise null is returned.
		InteractorManager imgr = (InteractorManager) getViewer().port("#InteractorManagerPort").pin(0).wire();
		if(imgr.getInteractorArbitrator() is InteractionScheme) {
			smgr = (InteractionScheme) imgr.getInteractorArbitrator();
		}
		return smgr;
	}

    /// <summary>
    /// Implements the action
    /// </summary>
    public override bool action(String mode, String phase) {

		Event currentEvent = base.getEvent();
		if(currentEvent == null) return false;
		
		if((currentEvent is lornevia.imaging.viewer.events.MouseEvent) &&
			phase.Equals("#start", StringComparison.OrdinalIgnoreCase) && 
			mode.Equals("menu", StringComparison.OrdinalIgnoreCase) ) {
				
			// The cell is focused before the menu opens, so the menu acts on the clicked cell.
			currentEvent.cell().focus();
			showContextMenu((MouseEvent) currentEvent);
		}
		return false;
	}

    public virtual void showContextMenu(MouseEvent @event)
    {
        // The menu is created once for the viewer and reused. Later calls only show it again at
        // the new event.
        if (contextMenu == null)
        {
            contextMenu = new ImageContextMenu(getViewer());
        }
        contextMenu.show(getViewer(), @event);
    }
}
}
