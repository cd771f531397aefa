/*
 * A mouse event about a cell border; it passes every argument unchanged to the MouseEvent
 * constructor and adds no behaviour of its own.
 */
using System;
using lornevia.imaging.viewer;

namespace lornevia.imaging.viewer.events
{
    public class BorderEvent : MouseEvent
    {
        public BorderEvent(int type,
                             int button, int cell_x, int cell_y, int modifiers,
                             Viewer.Cell cell, Object nativeEvent)
                    : base(type, button, cell_x, cell_y, modifiers, cell, nativeEvent) {}

        private static readonly string SCCS_ID = "@(#)$Id: BorderEvent.cs,v 1.8 2008/01/29 15:57:15 jdoe Exp $ PRINETOR";
    }
}
