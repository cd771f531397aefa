using System;
namespace lornevia.imaging.overlay
{
	/// <summary>Adds opacity map to the Java Event functionality </summary>        
	
	public class OpacityChangeEvent:java.util.EventObject
	{
		private OverlayOpacity.OpacityMap.PwlVector map;
		
		/// <summary>Create a new opacity change event </summary>
		/// <param name="source">The opacity model that spawned this event </param>
		/// <param name="map">The new opacity map </param>
		public OpacityChangeEvent(System.Object source, OverlayOpacity.OpacityMap.PwlVector map):base(source)
		{
			// The map is kept as given, so later changes to it show through getMap.
			this.map = map;
		}
		
		/// <summary>Returns the new opacity map </summary>
		public virtual OverlayOpacity.OpacityMap.PwlVector getMap()
		{
			return map;
		}
	}
}
