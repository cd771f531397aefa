namespace Lornevia_Registration {
    /// <summary>
    /// The figures of a registration engine's last run, for display; Update reads them again.
    /// </summary>
    public class ObjectProperties {
        private readonly RegistrationEngine engine;

        public ObjectProperties(RegistrationEngine engine) {
            this.engine = engine;
            Update();
        }

        /// <summary> Normalized mutual information of the two volumes at the result (1 to 2).</summary>
        public double NormalizedMutualInformation { get; private set; }

        /// <summary> Reference samples that fell inside the homologous volume at the result.</summary>
        public int OverlappingSamples { get; private set; }

        /// <summary> Metric evaluations the optimisation took.</summary>
        public int Evaluations { get; private set; }

        /// <summary> Root mean square distance (mm) of the paired features after the transform.</summary>
        public double FeatureRmsError { get; private set; }

        public virtual void Update() {
            NormalizedMutualInformation = engine.metric;
            OverlappingSamples = engine.overlap;
            Evaluations = engine.evaluations;
            FeatureRmsError = engine.featureRms;
        }
    }
}
