using System;

using lornevia.core;
using lornevia.imaging.viewer;

using Event = lornevia.imaging.viewer.events.Event;

namespace lornevia.application.imaging.interactors
{
    public partial class Plan
    {
        /// <summary>
        /// Gives a newly attached viewer a cross reference that draws the plan's images (on its
        /// reference pin) over the viewer's own; tearDownXref undoes it.
        /// </summary>
        private void setupXrefAnnotator(Viewer viewer)
        {
            lornevia.imaging.viewer.CrossReference xRef = new lornevia.imaging.viewer.CrossReference();
            xRef.setModel(lornevia.imaging.viewer.CrossReference.Model.template());
            if (port(Ports.IMAGES).count() > 0)
            {
                xRef.port("#InputPort").connect(REF_PIN, port(Ports.IMAGES).pin(0).wire());
            }
            if (!viewer.containsPort(XREF_PORT))
            {
                viewer.addPort(new Port.Definition(XREF_PORT));
            }
            viewer.port(XREF_PORT).connect(REF_PIN, xRef);
            viewers.add(viewer);
            xRefs.add(xRef);
        }

        /// <summary>
        /// Shows (true) or hides (false) a cross reference's plan lines by connecting or
        /// disconnecting the plan's images on its reference pin.
        /// </summary>
        private void switchXRefTemp(lornevia.imaging.viewer.CrossReference xRef, bool active)
        {
            Port input = xRef.port("#InputPort");
            if (active && !input.contains(REF_PIN) && port(Ports.IMAGES).count() > 0)
            {
                input.connect(REF_PIN, port(Ports.IMAGES).pin(0).wire());
            }
            else if (!active && input.contains(REF_PIN))
            {
                input.disconnect(REF_PIN);
            }
        }

        /// <summary>
        /// The cursor that shows what dragging a graphic in the given mode does.
        /// </summary>
        private String getCursorNameForMode(String mode)
        {
            if (mode.Equals(MODE.Rotate, StringComparison.OrdinalIgnoreCase))
                return "cursor.Rotation";
            if (mode.Equals(MODE.Translate, StringComparison.OrdinalIgnoreCase) || mode.Equals(MODE.Current, StringComparison.OrdinalIgnoreCase))
                return "cursor.GraphicMove";
            if (mode.Equals(MODE.Resize, StringComparison.OrdinalIgnoreCase) || mode.Equals(MODE.Distance, StringComparison.OrdinalIgnoreCase) || mode.Equals(MODE.Number, StringComparison.OrdinalIgnoreCase))
                return "cursor.Shift";
            return null;
        }

        /// <summary>
        /// The cursor shown while hovering (null: the interactor's own); queryCursor reports it.
        /// </summary>
        private void changeFlyCursor(String cursor)
        {
            flyCursor = cursor;
        }

        public override String queryCursor(Event e)
        {
            return flyCursor == null ? base.queryCursor(e) : flyCursor;
        }

        /// <summary>
        /// Whether the planner keeps a current slice (its "#sliceCurrency" property).
        /// </summary>
        private bool updateCurrency()
        {
            return planner != null && planner.gotCurrent();
        }
    }
}
