namespace lornevia.imaging.hardcopy
{
    /// <summary>
    /// Defines a method which takes a list of parameters and attempts to
    /// capture a "Page" under those param settings.
    /// </summary>
    public interface Capturer {
        /// <summary>
        /// The shape of the parameters and of the returned page is left to each implementation;
        /// callers must agree on it.
        /// </summary>
        System.Object capture(System.Object @params);
	}
}
