using lornevia.data.model;
using DataSet = lornevia.data.model.DataSet;
using lornevia.application.core.utilities;

namespace lornevia.application.services.demographicsmgr
{
	public partial class DemographicsMgr
	{
		/// <summary>
		/// Reads the demographics list of the model, or of the template when there is none: each
		/// entry's context, in order, with its name, and the entry itself.
		/// </summary>
		public DemographicsMgr(DataSet model)
		{
			logger = Log.getLogger(this);
			root = (object)model != null ? model : template();
			demographicContexts = new java.util.ArrayList();
			contextToDemographicsNameMap = new java.util.HashMap();
			contextToDemographicsMap = new java.util.HashMap();
			contextToDemographicInfoMap = new java.util.HashMap();
			styleToTextObjSeqMap = new java.util.HashMap();
			positionMap = new java.util.HashMap();
			lineMap = new java.util.HashMap();
			if ((object)root == null || !root.contains(DemographicsAttribute.demographicsList))
			{
				return;
			}
			SequenceAttribute demographics = (SequenceAttribute)root.get(DemographicsAttribute.demographicsList);
			for (int i = 0; i < demographics.size(); i++)
			{
				DataSet demographic = demographics.get(i);
				string context = demographic.getStringAt(DemographicsAttribute.context, 0, null);
				if (context == null)
				{
					continue;
				}
				demographicContexts.add(context);
				contextToDemographicsNameMap.put(context, demographic.getStringAt(DemographicsAttribute.name, 0, context));
				contextToDemographicsMap.put(context, demographic);
			}
		}

		/// <summary>
		/// The demographic (layout of the demographic texts) of a context, or null when it has none.
		/// </summary>
		public virtual DataSet getDemographicModel(string context)
		{
			return (DataSet)contextToDemographicsMap.get(context);
		}

		/// <summary>
		/// Makes the data set the demographic of its context, in the list as well: it replaces the
		/// context's entry, or is added after the others.
		/// </summary>
		public virtual void setDemographicModel(string context, DataSet model)
		{
			DataSet old = getDemographicModel(context);
			if ((object)old != null && root.contains(DemographicsAttribute.demographicsList))
			{
				root.remove(DemographicsAttribute.demographicsList, old);
			}
			root.add(DemographicsAttribute.demographicsList, model);
			if (!demographicContexts.contains(context))
			{
				demographicContexts.add(context);
			}
			contextToDemographicsNameMap.put(context, model.getStringAt(DemographicsAttribute.name, 0, context));
			contextToDemographicsMap.put(context, model);
		}
	}
}
