namespace lornevia.application.telleren.net.ui.mprcontrols
{
	/// <summary> MPRControlsUI defines the minimum programmatic interface for managing
	/// Multi Planar Reformatting (MPR) related functionality and then encapsulates
	/// all of the appropriate Java interface fundamentals. 
	/// ************************************************************************** </summary>
	[com.ms.vjsharp.cor.JavaInterface]
	public interface MPRControlsUI
	{
		/// <summary> Interface Member:  Sends a message to the Multi Planar Reformatting
		/// (MPR) interface instance so the Reconfigure method can be redirected
		/// at each component UI instance or class.
		/// </summary>
		/// <seealso cref="common.mpr.MPRRenderOptions">
		/// </seealso>
		/// <seealso cref="ui.mprcontrols.QuadrantMPRconfigUI">
		/// </seealso>
		void  Reconfigure();
		
		
		/// <summary> Interface Member:  Sends a message to the Multi Planar Reformatting
		/// (MPR) interface instance so the Reset method can be redirected at each
		/// component UI instance or class.
		/// </summary>
		/// <seealso cref="common.mpr.MPRRenderOptions">
		/// </seealso>
		/// <seealso cref="ui.mprcontrols.QuadrantMPRconfigUI">
		/// </seealso>
		void  Reset();
	}
}
