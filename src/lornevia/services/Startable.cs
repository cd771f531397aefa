namespace lornevia.services {
    /// <summary>
    /// Abstraction of a component that can be started and shut down on demand.
    /// Usually, a startable component must be started after it is constructed,
    /// typically spawning one or more threads.
    /// </summary>
    public interface Startable {
        /// <summary>
        /// Initiate the component startup procedure. For multithreaded
        /// components, start() method should spawn one or more threads
        /// as necessary, which will drive the computations.
        /// </summary>
        void start();
        /// <summary>
        /// Initiate the component shutdown procedure. For multithreaded
        /// components, stop() method should asynchronously shut down the
        /// threads previously spawned by start(). There is no implicit
        /// requirement for threads created in start() to terminate before the
        /// stop() method returns.
        /// </summary>
        void stop();
    }
}
