using System;
using AsyncResult = lornevia.util.AsyncResult;
using ContextBroker = lornevia.core.ContextBroker;
using AttributeDefinition = lornevia.data.model.AttributeDefinition;
using DataSetDefinition = lornevia.data.model.DataSetDefinition;
using Preference = lornevia.util.Preference;
namespace lornevia.data.dicom
{
	
	public partial class DcmQueryRetrieveSCU : DcmSCU
	{
		
		public const System.String SOPCLASS_STUDY_ROOT_FIND = "1.2.840.10008.5.1.4.1.2.2.1";
		public const System.String SOPCLASS_PATIENT_ROOT_FIND = "1.2.840.10008.5.1.4.1.2.1.1";
		
		/// <summary> 
		/// The UID for the patient root move
		/// </summary>
		public const System.String SOPCLASS_PATIENT_ROOT_MOVE = "1.2.840.10008.5.1.4.1.2.1.2";
		/// <summary> 
		/// The UID for the study root move
		/// </summary>
		public const System.String SOPCLASS_STUDY_ROOT_MOVE = "1.2.840.10008.5.1.4.1.2.2.2";

		/// <summary> Constructor</summary>
		public DcmQueryRetrieveSCU():this(null)
		{
		}
		
		/// <summary> Constructor</summary>
		public DcmQueryRetrieveSCU(DicomContext ctx):base(ctx, "QueryRetrieveSCU")
		{
			keys = new java.util.HashMap();
			queryLevel = QLEVEL_PATIENT;
			maxResults = 0;
		}

		
		
		public virtual void  setMaxResults(int results)
		{
			maxResults = results;
		}
		
		/// <summary> Sets the query key attribute and includes its tag in the result 
		/// data set.
		/// </summary>
		public virtual void  setKey(int tag, System.Object value)
		{
			AttributeDefinition ad = ContextBroker.infospace().getAttributeDefinition(tag);
			if (ad == null)
				return ;
			
			// When the preference is on (the default), the specific character set is not added
			// as a key at all.
			if (tag == 0x80005 && Preference.getBoolean(java.lang.Class.FromType(typeof(DcmQueryRetrieveSCU)), "DcmQueryIgnoreCharSet", true))
			{
				// This is because patient name might be specified in japanese 
				// character set with escape sequences (ISO-2022-3) which
				// stops DICOM ui recognition, thus no results will ever be returned.
				// This is assumed to be a temporary solution.
				return ;
			}
			keys.put(new java.lang.Integer(tag), value);
			
			// update appropriate query level
			if (queryLevel < QLEVEL_IMAGE && tag != 0x80005)
			{
				
				if (ad.hasAffinityMapping())
				{
					// set query level based on affinity mapping.
					java.util.Collection maps = ad.affinityMappings();
					java.util.Iterator iter = maps.iterator();
					if (iter.hasNext())
					{
						AttributeDefinition.AffinityMapping aff = (AttributeDefinition.AffinityMapping) iter.next();
						// Only the first affinity mapping counts. The level is the depth of its
						// base definition, for example the Study definition, under Patient, Root
						// and Null, gives depth 3, which is QLEVEL_STUDY.
						DataSetDefinition def = aff.@base();
						// calculate data nodedefinition depth.
						int depth = 0;
						while (def.getParent() != null)
						{
							depth++;
							def = def.getParent();
						}
						
						if (depth > queryLevel)
							queryLevel = depth;
					}
				}
				else
				{
					switch (tag)
					{
						
						case 0x201206: // number of patient related studies
						case 0x201208: // number of study related instances
						case 0x80061: // modalities in study
							{
								if (queryLevel < QLEVEL_STUDY)
									queryLevel = QLEVEL_STUDY;
								break;
							}
						
						case 0x201209: // number of series related instances
							{
								if (queryLevel < QLEVEL_SERIES)
									queryLevel = QLEVEL_SERIES;
								break;
							}
						}
				}
			}
		}
		
		/// <summary> Adds the keys to the command with the required default keys</summary>
		private void  addKeys(DcmMsgDimse cmd, bool studyRoot)
		{
			java.util.Iterator iter = keys.keySet().iterator();
			while (iter.hasNext())
			{
				java.lang.Integer tagKey = (java.lang.Integer) iter.next();
				cmd.addRequestAttribute(tagKey.intValue(), keys.get(tagKey));
			}
			
			// A Query Retrieve Level given by the caller as a key is sent unchanged, with no level
			// added.
			if (keys.containsKey(new java.lang.Integer(0x80052)))
			{
				// don't set a query retrieve level if set by user.
				return ;
			}
			
			// IMAGE is the fallback when queryLevel is QLEVEL_IMAGE or any level the chain below
			// does not name.
			System.String queryLevelValue = "IMAGE";
			// The study root model has no PATIENT level, so it is raised to STUDY. This also
			// changes the stored queryLevel.
			if (studyRoot && queryLevel == QLEVEL_PATIENT)
			{
				// correct malformed query
				queryLevel = QLEVEL_STUDY;
			}
			
			if (queryLevel == QLEVEL_PATIENT)
				queryLevelValue = "PATIENT";
			else if (queryLevel == QLEVEL_STUDY)
				queryLevelValue = "STUDY";
			else if (queryLevel == QLEVEL_SERIES)
				queryLevelValue = "SERIES";
			
			cmd.addRequestAttribute(0x80052, queryLevelValue); // Query Retrieve Level
		}
		
		public virtual DcmOperationResult find()
		{
			return find(false, null);
		}
		/// <summary> 
		/// Performs a find command and returns the result
		/// The listener will receive asynchronous calls about progress with 
		/// DcmOperationResults
		/// </summary>
		public virtual DcmOperationResult find(AsyncResult.Listener progressListener)
		{
			return find(false, progressListener);
		}
		
		/// <summary> Executes a Study Root or Patient Root move operation
		/// 
		/// </summary>
		/// <param name="toAE">the destination AE to move to
		/// </param>
		/// <returns> the result of the move operation
		/// </returns>
		public virtual DcmOperationResult move(System.String toAE)
		{
			return move(toAE, false, null);
		}
		
		/// <summary> Executes a Study Root or Patient Root move operation
		/// 
		/// </summary>
		/// <param name="toAE">the destination AE to move to
		/// </param>
		/// <param name="progressListener">
		/// the progress listered that will recieve incremental results from
		/// the find procedure
		/// </param>
		/// <returns> the result of the move operation
		/// </returns>
		public virtual DcmOperationResult move(System.String toAE, AsyncResult.Listener progressListener)
		{
			return move(toAE, false, progressListener);
		}
		
		/// <summary> Executes a Study Root or Patient Root move operation
		/// 
		/// </summary>
		/// <param name="toAE">the destination AE to move to
		/// </param>
		/// <param name="progressListener">
		/// the progress listered that will recieve incremental results from
		/// the find procedure
		/// </param>
		/// <param name="studyRoot">
		/// true if the study root information model is to be used for query
		/// 
		/// </param>
		/// <returns> the result of the move operation
		/// </returns>
		public virtual DcmOperationResult move(System.String toAE, bool studyRoot, AsyncResult.Listener progressListener)
		{
			return move(toAE, studyRoot, progressListener, false);
		}
		
		/// <summary> Resets the query key attributes to prepare for a new query</summary>
		public virtual void  reset()
		{
			keys.clear();
			queryLevel = QLEVEL_PATIENT;
		}
		private java.util.HashMap keys;
		
		/// <summary>
		/// These values are compared with definition depths in setKey, so their order and spacing
		/// matter.
		/// </summary>
		private const int QLEVEL_PATIENT = 0x0002;
		private const int QLEVEL_STUDY = 0x0003;
		private const int QLEVEL_SERIES = 0x0004;
		private const int QLEVEL_IMAGE = 0x0005;
		private int queryLevel;
		
		private int maxResults;
	}
}
