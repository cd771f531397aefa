using System;

namespace lornevia.util
{
	
	using Config = lornevia.data.Config;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataAttribute = lornevia.data.model.DataAttribute;
	using DataSet = lornevia.data.model.DataSet;
	
	/// <summary> Helper class for reading, manipulating, amending configuration data
	/// from or to <see cref="lornevia.data.model.DataSet">data sets</see>.
	/// 
	/// </summary>
	/// <seealso cref="lornevia.data.Config">
	/// </seealso>
	public sealed class ConfigHelper
	{
		/// <summary>
		/// Each property is a Config.Property data set in the container sequence, with its name
		/// held under PropertyNameTag.
		/// </summary>
		private const int PropertyNameTag = 0x40075000;
		private const int PropertyContainerTag = 0x40075007;
		
		/// <summary> Create new
		/// <see cref="lornevia.data.Config.Property">Property</see>
		/// data set.
		/// 
		/// </summary>
		/// <param name="name">           Value of new property instance in the data set
		/// </param>
		/// <returns>            New property data set instance
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static DataSet create(System.String name)
		{
			DataSet propset = lornevia.core.ContextBroker.infospace().createDataSet(Config.Property);
			propset.set(PropertyNameTag, name);
			return propset;
		}
		
		/// <summary> Get first configuration property data set in the given data set with a
		/// specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="name">           Name of property to search for
		/// </param>
		/// <returns>            Found property set or null if not found
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static DataSet getPropertyDataSet(DataSet dataSet, System.String name)
		{
			// Linear scan that returns the first match by name, so when names are duplicated only
			// the first is seen. A null name throws.
			if (!dataSet.contains(PropertyContainerTag))
				return null;
			for (int i = 0; i < dataSet.sizeOf(PropertyContainerTag); ++i)
			{
				DataSet propset = dataSet.getDataSetAt(PropertyContainerTag, i);
				if (name.Equals(propset.getStringAt(PropertyNameTag, 0, null)))
					return propset;
			}
			return null;
		}
		
		/// <summary> Recursively get first configuration property data set in the given data
		/// set with a specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="name">           Name of property to search for
		/// </param>
		/// <param name="recurse">        Whether or not to search in child sets
		/// </param>
		/// <returns>            Found property set or null if not found
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static DataSet getPropertyDataSet(DataSet dataSet, System.String name, bool recurse)
		{
			if (!recurse)
				return getPropertyDataSet(dataSet, name);
			// The traversal returns the first set found in traversal order; this may be a nested
			// one even when the top level holds a match.
			return (DataSet) dataSet.traverse(propseeker, name);
		}
		
		/// <summary> Get values of first configuration property data set in the given data set
		/// with a specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="configType">     Configuration type of requested property
		/// </param>
		/// <param name="name">           Name of requested property
		/// </param>
		/// <returns>            Found configuration property data or null if not found
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static System.Object getProperty(DataSet dataSet, int configType, System.String name)
		{
			if (!dataSet.contains(PropertyContainerTag))
				return null;
			for (int i = 0; i < dataSet.sizeOf(PropertyContainerTag); ++i)
			{
				DataSet propset = dataSet.getDataSetAt(PropertyContainerTag, i);
				// Unlike the recursive seeker, a property without a name yields null here and
				// never matches.
				if (name.Equals(propset.getStringAt(PropertyNameTag, 0, null)))
				{
					DataAttribute propdata = propset.get(configType);
					// An existing property that lacks the requested type returns null, the same as
					// a missing property.
					return propdata != null?propdata.toArray():null;
				}
			}
			return null;
		}
		
		/// <summary> Get values of first configuration property data set in the given data set
		/// with a specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="configType">     Configuration type of requested property
		/// </param>
		/// <param name="name">           Name of requested property
		/// </param>
		/// <param name="recurse">        Whether or not to search in child sets
		/// </param>
		/// <returns>            Found configuration property data or null if not found
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static System.Object getProperty(DataSet dataSet, int configType, System.String name, bool recurse)
		{
			if (!recurse)
				return getProperty(dataSet, configType, name);
			DataSet propset = (DataSet) dataSet.traverse(propseeker, name);
			if (propset == null)
				return null;
			DataAttribute propdata = propset.get(configType);
			return propdata != null?propdata.toArray():null;
		}
		
		/// <summary> Get string value of first configuration property data set in the given
		/// data set with a specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="configType">     Configuration type of requested property
		/// </param>
		/// <param name="name">           Name of requested property
		/// </param>
		/// <param name="defaultValue">   Default value if property is not found
		/// </param>
		/// <returns>            Found configuration property data or default value if not
		/// found
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static System.String getString(DataSet dataSet, int configType, System.String name, System.String defaultValue)
		{
			// The cast assumes the configType attribute yields a String array; any other array
			// type throws InvalidCastException and does not fall back to the default.
			System.String[] value = (System.String[]) getProperty(dataSet, configType, name);
            return value != null && value.Length != 0?value[0]:defaultValue;
		}
		
		/// <summary> Get int value of first configuration property data set in the given data
		/// set with a specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="configType">     Configuration type of requested property
		/// </param>
		/// <param name="name">           Name of requested property
		/// </param>
		/// <param name="defaultValue">   Default value if property is not found
		/// </param>
		/// <returns>            Found configuration property data or default value if not
		/// found
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static int getInt(DataSet dataSet, int configType, System.String name, int defaultValue)
		{
			// Same cast rule: the attribute type must produce an int array.
			int[] value = (int[]) getProperty(dataSet, configType, name);
            return value != null && value.Length != 0 ? value[0] : defaultValue;
		}
		
		/// <summary> Get double value of first configuration property data set in the given data
		/// set with a specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="configType">     Configuration type of requested property
		/// </param>
		/// <param name="name">           Name of requested property
		/// </param>
		/// <param name="defaultValue">   Default value if property is not found
		/// </param>
		/// <returns>            Found configuration property data or default value if not
		/// found
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static double getDouble(DataSet dataSet, int configType, System.String name, double defaultValue)
		{
			double[] value = (double[]) getProperty(dataSet, configType, name);
            return value != null && value.Length != 0 ? value[0] : defaultValue;
		}
		
		/// <summary> Get data set value of first configuration property data set in the given
		/// data set with a specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="configType">     Configuration type of requested property
		/// </param>
		/// <param name="name">           Name of requested property
		/// </param>
		/// <param name="defaultValue">   Default value if property is not found
		/// </param>
		/// <returns>            Found configuration property data or default value if not
		/// found
		/// </returns>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static DataSet getDataSet(DataSet dataSet, int configType, System.String name, DataSet defaultValue)
		{
			DataSet[] value = (DataSet[]) getProperty(dataSet, configType, name);
            return value != null && value.Length != 0 ? value[0] : defaultValue;
		}
		
		/// <summary> Set value of first configuration property data set in the given data set
		/// with a specified name value. If property does not exist, a new one
		/// will be created.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="configType">     Configuration type of requested property
		/// </param>
		/// <param name="name">           Name of requested property
		/// </param>
		/// <param name="value">          New property value
		/// </param>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static void  setProperty(DataSet dataSet, int configType, System.String name, System.Object value)
		{
			// Only the top level is searched, so a same-named property in a child set is left
			// alone and a new one is added here.
			DataSet propset = getPropertyDataSet(dataSet, name);
			if (propset == null)
			{
				propset = create(name);
				dataSet.add(PropertyContainerTag, propset);
			}
			propset.set(configType, value);
		}
		
		/// <summary> Remove first configuration property data set in the given data set
		/// with a specified name value.
		/// 
		/// </summary>
		/// <param name="dataSet">        Data set to examine
		/// </param>
		/// <param name="name">           Name of requested property
		/// </param>
		/// <seealso cref="lornevia.data.Config">
		/// </seealso>
		public static void  removeProperty(DataSet dataSet, System.String name)
		{
			DataSet prop = getPropertyDataSet(dataSet, name);
			if (prop == null)
				return ;
			// Removes only the first match; duplicates with the same name remain.
			dataSet.remove(PropertyContainerTag, prop);
		}
		
		/// <summary> Merge patch into model.
		/// 
		/// Remove all Property DataSets with Property/name
		/// equal to Property/name of a Property DataSet of patch
		/// and add the patches' property DataSets to model.
		/// 
		/// Note: Property with name given in patch but no
		/// container in the model will be simply added to model.
		/// 
		/// </summary>
		/// <param name="model">          Existing data model
		/// </param>
		/// <param name="patch">          Patch to be applied on model
		/// </param>
		public static void  mergePropertyModel(DataSet model, DataSet patch)
		{
			// The batch of changes is bracketed by beginUpdate and endUpdate; finally ensures
			// endUpdate runs even when a select or add throws.
			model.beginUpdate();
			try
			{
				// Each patch property replaces at most one same-named model property, the first
				// one selected. Further duplicates stay, so the model can end up holding several
				// properties with that name.
				for (int i = 0; i < patch.sizeOf(PropertyContainerTag, 0); ++i)
				{
					DataSet prop = patch.getDataSetAt(PropertyContainerTag, i);
					System.String name = prop.getStringAt(PropertyNameTag, 0);
					// The name goes into the XPath literal unescaped, so a name containing a
					// single quote breaks the query.
					DataEntity[] found = model.select("config:property/config:Property[config:name='" + name + "']");
					if (found.Length > 0)
						model.remove(PropertyContainerTag, found[0]);
					// The patch's own property set is added, not a copy made here.
					model.add(PropertyContainerTag, prop);
				}
			}
			finally
			{
				model.endUpdate();
			}
		}
		
		private static readonly DataEntity.TraverseHandler propseeker = new PropertySeeker();
		
		public class PropertySeeker:DataEntity.TraverseHandler
		{
			public virtual System.Object handle(DataEntity candidate, System.Object relay, java.util.List path)
			{
				if (candidate.name().Equals(Config.Property))
				{
					// A property without a name is read as the empty string, so a search for an
					// empty name can match it.
					System.String name = ((DataSet) candidate).getStringAt(PropertyNameTag, 0, "");
					if (name.Equals(relay))
						return candidate;
				}
				return null;
			}
		}
	}
}
