namespace lornevia.application.data {
	using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;

	/// <summary>
	/// <para>Description: <code>DataClusterRelaxed</code> is a who is who service that enables clients
    /// to focus on the business of a cluster rather than the overhead of keeping a reference to
    /// everyone in the cluster. Unlike <code>DataCluster</code>, <code>DataClusterRelaxed</code>
    /// keeps no state about the associated infospace. This makes connecting a DataClusterRelaxed
    /// object to a different infospace quick and easy.</para>
	/// </summary>
	public class DataClusterRelaxed : DataCluster
	{
        private Logger logger;

        /// <summary>
        /// Builds a cluster bound to neither a schema nor an infospace; all setup is left to the
        /// base class.
        /// </summary>
        public DataClusterRelaxed() { }

        public DataClusterRelaxed(DcmSchema schema) : base(schema) { }

        public DataClusterRelaxed(Infospace infospace) : base(infospace) { }

        public DataClusterRelaxed(Infospace infospace, DcmSchema schema) : base(infospace, schema) { 
            // Only this two-argument constructor assigns the logger; after the other three
            // constructors it stays null, so any use of it must allow for that.
            logger = Log.getLogger(this);
        }
	}
}
