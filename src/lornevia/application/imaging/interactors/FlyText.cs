using System;
using System.Windows.Forms;
using lornevia.core;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.data.model;
using lornevia.imaging.viewer.events;

namespace lornevia.application.imaging.interactors
{
	/// <summary>
	/// Text makes a text annotation.
	/// 
	/// Template parameters:
	/// none
	/// </summary>
	public class FlyText : Text
	{
		private String cursor = null;

		/// <summary>
		/// A cursor indicating that a current manipulator will move
		/// the locus.  
		/// </summary>
		public override String queryCursor(Event e)
		{
			// A cursor chosen by solicit overrides the inherited one; when none was chosen the
			// base class decides.
			return  cursor == null ? base.queryCursor(e) : cursor;
		}

		public override String solicit(String[] candidates)
		{
			// Reset on every call so a move cursor from an earlier selection never lingers once a
			// different candidate is chosen.
			cursor = null;
			String selection = base.solicit(candidates);
			// Only the "cursor" candidate switches to the move cursor; a null selection leaves the
			// inherited cursor in place.
			if (selection != null &&  String.CompareOrdinal(selection, "cursor") == 0) {
				cursor = "cursor.GraphicMove";
			}
			return selection;
		}
	} 
}
