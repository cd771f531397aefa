/*
 * Pairs a module definition with its rank, and exposes both as get-only properties for callers.
 */
namespace lornevia.data.model {
    public interface RankedModuleDefinition {
        lornevia.data.dicom.ModuleRank Rank {
            get;
        }
        ModuleDefinition ModuleDefinition {
            get;
        }
    } // interface RankedModuleDefinition
} // namespace lornevia.data.model
