using System;

using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;

namespace lornevia.data.imagemanager
{
  /// <summary>
  /// Indexer schema.
  /// <para>All reads and writes to the indexer/archive are performed via this interface.</para>
  /// </summary>

  public abstract class IndexerSchema {

    public IndexerSchema() {
    }

    /// <summary>
    /// Level Study.
    /// </summary>
    public const int LEVEL_STUDY = 1;
    /// <summary>
    /// Level Series.
    /// </summary>
    public const int LEVEL_SERIES = 2;
    /// <summary>
    /// Level Instance.
    /// </summary>
    public const int LEVEL_INSTANCE = 3;
    /// <summary>
    /// Unknown level.
    /// <para>This level should not be used, which is why there is no "filename" level.</para>
    /// </summary>
    public const int LEVEL_UNKNOWN = 4;
    /// <summary>
    /// Bulk storage level
    /// </summary>
    public const int LEVEL_BULKSTORAGE = 5;

    /**
     * Container abstraction.
     * 
     * Basically an encapsulation of an entity/set
     * of attributes/values so that it can easily
     * be processed independently of the underlying
     * data structures used to hold it.
     */
    
    public interface Composite {
      /// <summary>
      /// A Composite gives read access to tagged values whatever structure holds them.
      /// </summary>
      bool contains (int tag);
      Object getAt (int tag, int index, Object defaultValue);
      DataAttribute getAt (int tag);
      java.util.Iterator iterator ();
    }

    /**
     * Result iteration.
     */
    public interface FindListener {
      bool result (ValueSet res);
    }

    /**
     * Schema descriptor.
     * 
     * Groups of attributes are encapsulated into
     * opaque value objects that reflect the level
     * of detail called Study, Series, Instance
     * which is suited to the matching/reduction
     * needs of the DICOM QR service.
     *
     * The Schema is responsible for "wrapping" &
     * "unwrapping" these ValueSets.
     *
     * Each value is a get/set pairing known to the
     * schema via distinct name. Indexes are provided to
     * enable the values to be stored in arrays rather than
     * relying on hashtables, for small to modest-sized
     * data sets, arrays are thus more efficient.
     *
     * For virtual access (storage on file systems) or
     * special purpose data stores, the schema implementation
     * has free-rein over how the fields are implemented and
     * what methodology is used to set field values.
     *
     * Access to ValueSets should be encapsulated behind
     * a get-set abstraction, so that access code is free
     * again to select arrays, hashtables, or whatever
     * best-suits the overall design and run-time requirements.
     */

    public interface DbConnection {
      void insertRecord ( ValueSet values);
      void deleteRecord (String key, int level);
      void updateRecords (ValueSet values);
      int getRecordCount (ValueSet query);
      void findRecords (ValueSet query, bool fullInfo, FindListener listener);
      ValueSet findRecord (String key, int level);
    }

    /// <summary>
    /// A schema-defined group of values for one level; its layout is known only to the schema that
    /// wrapped it.
    /// </summary>
    public interface ValueSet {
      /// <summary>
      /// Get the level of this value set.
      /// </summary>
      int getLevel ();
    }

    /// <summary>
    /// Obtain db connection.
    /// </summary>
    /// <param name="context">The connection context.</param>
    /// <returns>The db connection.</returns>

    public abstract DbConnection createConnection (Object context);
    /// <summary>
    /// wrap builds a value set for storage, wrapQuery one for matching; read copies a value set
    /// back into destination.
    /// </summary>
    public abstract ValueSet wrap (Composite set, int level, DbConnection db); 
    public abstract ValueSet wrapQuery (Composite set, int level, DbConnection db); 
    public abstract DataSet read (ValueSet values, DbConnection db, DataSet destination); 
    public abstract String createDataReference (Composite data, DbConnection db);
  }

}
