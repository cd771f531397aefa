namespace Lornevia_Registration {
    /// <summary>
    /// How a registration is found: from the two volumes alone, or from paired feature points
    /// (then refined on the volumes).
    /// </summary>
    public enum RegistrationGuidanceMode {
        FullyAutomatic,
        FeatureGuided
    }
}
