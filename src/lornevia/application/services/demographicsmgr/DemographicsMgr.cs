using System;
using System.Data;
using java.util;
using java.io;
using lornevia.data.model;
using DataSet = lornevia.data.model.DataSet;
using lornevia.util;
using lornevia.application.data;
using lornevia.application.core.interfaces;
using lornevia.toolkit;

namespace lornevia.application.services.demographicsmgr
{
	/// <summary>
	/// Demographics manager
	/// </summary>
	public partial class DemographicsMgr : lornevia.application.core.interfaces.Service
	{
		private DataSet root = null;
		private lornevia.application.core.interfaces.Logger logger;
		public DataContext dcontext;
		#region instance and static Infoset

		//
		// instance attributes
		//
		public sealed class DemographicsAttribute
		{	
			public const int demographicsList = (1695093216);
			public const int styleList        = (1695093217);
			public const int positionList     = (1695093218);
			public const int lineList     = (1695093219);
			public static readonly int name  = 
				Infoset.instance.getAttributeDefinition("name").getTag();
			public const int context           = (1695093220);

			public const int style             = (1695093221);
			public const int position          = (1695093222);
			public const int lines             = (1695093223);
		}

		//
		// Object Infoset
		//
		public sealed class Infoset
		{
			public const string prefix = "demographics";
			public static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix);
			public static int tag(string name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}

			public static void init()
			{
			}
		}
		#endregion
		/// <summary>
		/// constructor
		/// </summary>
		public DemographicsMgr()
			: this(null)
		{
		}
		#region Template methods

		//
		// template
		//
		static DataSet m; 
		public virtual DataSet template()
		{
			// The template is loaded once and kept for all instances; the null check has no
			// locking around it.
			if (m == null)
			{
				DemographicsMgr.Infoset.init();
				m = 
					LocaleResourceManager.getTemplate(
					   typeof(DemographicsMgr), 
					   "DemographicsConfigFile", 
					   "DemographicsConfigFile.graft",
					   new int[] {1074221056, DemographicsAttribute.context},
					   "resources/lornevia.application.demographics.xml");
			}
			// A copy is handed out so callers cannot change the cached template.
			return (DataSet)m.copy();
		}
		#endregion

		#region Service methods

		//Service interface methods
		public virtual void start()
		{
		}

		public virtual void stop()
		{
		}
		#endregion


		
		private List demographicContexts;
		private Map contextToDemographicsNameMap;
		private Map contextToDemographicsMap;
		private Map contextToDemographicInfoMap;
		private Map styleToTextObjSeqMap;
		private Map positionMap;
		private Map lineMap;

		/// <summary>
		/// Gets the demographic name.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns></returns>
		public virtual string getDemographicName(string context)
		{
			string name;

			// When the map is empty the result is "", not the context passed in.
			if (contextToDemographicsNameMap.size() == 0)
			{
				// in case we have nothing in our hashmap
				name = "";
			}
			else
			{
				// in case we have something in our hashmap
				if (contextToDemographicsNameMap.containsKey(context))
				{
					// matching found
					name = Convert.ToString(contextToDemographicsNameMap.get(context));
				}
				else
				{
					//no macthing found
					name = context;
				}

			}
			
			
			return name;
		}
	

		/// <summary>
		/// Gets the demographic context.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public virtual string getDemographicContext(string name)
		{

			string context;
			

			// This is a reverse lookup by display name and scans every entry. If several contexts
			// share one name, the first one the iterator reaches wins, and that order is not
			// defined for a hash map.
			if (contextToDemographicsNameMap.size() == 0)
			{
				// in case we have nothing in our hashmap
			
				context = "";
			}
			else
			{
				// in case we have something in our hashmap
				Iterator iterator = contextToDemographicsNameMap.keySet().iterator();

				//no macthing found unless the loop finds one
				context = name;

				while (iterator.hasNext()) 
				{
					string key = Convert.ToString(iterator.next());
					string value = Convert.ToString(contextToDemographicsNameMap.get(key));

			
					if (value.Equals(name))
					{
						// matching found

						context = key;

						// comes out to avoid second iteration
						break;

					}
				}
			}
			
			return context;

			
		}
	
		/// <summary>
		/// Gets the demographic list.
		/// </summary>
		/// <returns></returns>
		public virtual string[] getDemographicList()
		{
			// A presized array is passed in so the result is typed string[].
			string[] templates = new string[demographicContexts.size()];
			templates = (string[])demographicContexts.toArray(templates);
    
			return templates;
		}

	}
}
