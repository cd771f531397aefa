namespace lornevia.imaging.activator
{
    public partial class PresentationScope
    {
        /// <summary>
        /// Gathers the shared-scope changes that arrive together into one deferred update.
        /// </summary>
        private readonly UpdateAbsorber updateAbsorber;
    }
}
