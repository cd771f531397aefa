namespace lornevia.services {
    /// <summary>
    /// Structural type disposable.
    /// </summary>
    public interface Disposable {
        /// <summary>
        /// Invoked by a container to release resources held by the invoked
        /// instance.
        /// </summary>
        void dispose();
    }
}
