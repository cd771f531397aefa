namespace Lornevia_Registration {
    /// <summary> The direction a registration result is asked for in.</summary>
    public enum TransformMode {
        HOMOLOGOUS_TO_REFERENCE,
        REFERENCE_TO_HOMOLOGOUS
    }
}
