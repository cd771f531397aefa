namespace lornevia.application.core.interfaces
{
	/// <summary>
	/// Main window whose closing can be blocked by the blockers held in a ShutdownManager.
	/// </summary>
	public interface BlockableMainWindow:MainWindow
	{
		
		/// <summary> This method is called to turn ShutdownManager's shutdown blockers into the main
		/// window close events.
		/// 
		/// </summary>
		/// <param name="enabled">true to start blocking and false to stop.
		/// </param>
		void enableBlocking(bool enabled);

        /// <summary> This method returns whether any future calls to close, from any source
        /// through an independent frame as the result of user-action or programmatic
        /// logic, will cause this frame to close -- if true.  Otherwise, the closing of this frame
        /// will be inhibited if false.
        /// 
        /// </summary>
        bool blockingEnabled();
		
		/// <summary> This method is called to set the shutdown manager that is use to determine if the
		/// main window shuts down or is blocked from shutting down.
		/// 
		/// </summary>
		/// <param name="manager">the shupdown manager instance to keep track of.
		/// </param>
		void  setShutdownManager(ShutdownManager manager);
		
		/// <summary> This method returns the shutdown manager's reference for this main window for floating
		/// window behaviors or null.
		/// 
		/// </summary>
		/// <returns> the shutdown manager's reference returns null if never set.
		/// </returns>
		ShutdownManager getShutdownManager();
	}
}
