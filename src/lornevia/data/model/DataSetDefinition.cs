/*
 * Declares a data-set definition that can be iterated, with its base, origin and parent
 * definitions and a test for derivation from another definition, plus delegates for merging,
 * domain-sentry qualification and conformance checks.
 */
namespace lornevia.data.model
{
   /// <summary>
   /// Interface for describing phenotype of data-set.
   /// </summary>
   public interface DataSetDefinition : EntityDefinition, java.lang.Iterable
   {
      /// <summary>
      /// Reserved definition names shared as constants on the interface.
      /// </summary>
      public const string ROOT = "Root";
      public const string NULL = "Null";
      public const string ANY = "Any";

      DataSetDefinition getBase();
      DataSetDefinition getOrigin();
      DataSetDefinition getParent();

      bool isDerivedFrom(DataSetDefinition other);
   }

   /// <summary>
   /// Prototype for event-driven merging.
   /// </summary>
   public delegate void DataSetMergeHandler(
      DataSet sds, DataAttribute satt, DataEntity gent);

   public delegate bool DataDomainSentryQualifier(DataSet dataset, DataSet parent);

   public delegate bool DataSetConformsHandler(DataSet sds, DataSet gds);
}
