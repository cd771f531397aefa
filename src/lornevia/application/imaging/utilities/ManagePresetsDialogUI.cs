namespace lornevia.application.imaging.utilities
{
	/// <summary>
	/// Dialog view used to manage presets; presetsUpdated tells it the preset list has changed.
	/// </summary>
	[com.ms.vjsharp.cor.JavaInterface()]
	public interface ManagePresetsDialogUI
	{
        #region Public methods
        /// <summary>
        /// Get the selected item value from the combo Box
        /// </summary>
        /// <returns>The selected item string</returns>
        string getCurrentPreset();

        /// <summary>
        /// Call back method for presets updated
        /// </summary>
        void presetsUpdated();
        #endregion
	}
}
