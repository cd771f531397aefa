using System;
using System.Reflection;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.mirror.imaging.workflowselector;
using lornevia.application.ui.studylistbrowser;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.telleren
{
	
	/// <summary> DataValidator subclass for enforcing workflow assignment in the TELLEREN product</summary>
	[JavaInterfaces("1;lornevia/data/DataCluster+Validator;")]
	public class TellerenDataValidator:lornevia.data.DataCluster.Validator
	{
		private const int SopInstanceUidTag = 0x00080018;
		
		private Telleren product;
		private System.String reason;
		private System.String reasonParam;
		private bool anyRejected;
		private lornevia.application.core.interfaces.Logger logger;
		
		/// <summary> Constructor</summary>
		public TellerenDataValidator(Telleren product)
		{
			this.product = product;
			logger = Log.getLogger(this);
			reset();
		}
		
		/// <summary> Reset
		/// 
		/// </summary>
		/// <seealso cref="Validator#reset">
		/// </seealso>
		public virtual void  reset()
		{
			// Clears the state that validate() accumulates across calls.
			reason = "";
			reasonParam = "";
			anyRejected = false;
		}
		/// <summary> Any data nodes reject
		/// 
		/// </summary>
		/// <seealso cref="Validator#anyRejected">
		/// </seealso>
		public virtual bool getAnyRejected()
		{
			return anyRejected;
		}
		/// <summary> Get reject reason
		/// 
		/// </summary>
		/// <seealso cref="Validator#getReason">
		/// </seealso>
		public virtual System.String getReason()
		{
            return String.Concat(reason, reasonParam);
		}
		public virtual bool validate(DataNode node)
		{
			logger.debug("validate");
			
			MainUI mainUI = product.getMainUI();
			System.String currentWorkflow = product.getDefaultWorkflow();
			
			// get the current selection of the study list, if present and set the current workflow to that - otherwise
			// set it to the product default
			if (mainUI.getFullUI() && mainUI.getDataBrowser() != null)
			{
				DataSet model = ((Actor) mainUI.getDataBrowser()).getModel();
				// When the full UI has a data browser, the study list's selected load button
				// replaces the product default for currentWorkflow.
				currentWorkflow = model.getStringAt(StudyListBrowser.Model.loadButtonSelected, 0, null);
			}
			
			WorkflowSelector workflowSelector = mainUI.getWorkflowSelector();
			
			// Presentation states and RT structure sets are accepted before the workflow lookup,
			// so they never count as rejected.
			if ((Dicom.PresentationState.Equals(node.name())))
			{
				// get out of here as quick as you can so you don't get tagged with a workflow! :-)
				return true;
			}
			
			if ((Dicom.RTStructureSet.Equals(node.name())))
			{
				// get out of here as quick as you can so you don't get tagged with a workflow! :-)
				return true;
			}
			
			DataSet workflowModel = workflowSelector.getModel();
			// The workflow is always null here, because the non-null case has already returned, so
			// the message is formatted with a null first argument.
			System.String workflow = (System.String) workflowModel.getAt(lornevia.application.mirror.imaging.workflowselector.WorkflowSelector.Model.Workflow.currentWorkflow, 0, null);
			if (workflow != null)
				return true;
			
			System.String and = getResourceString("AndText");
			
			// get the mappable modalities so they can be included in the reject reason.
			System.String[] modalities = workflowSelector.getModalities();
			reasonParam = "";
			for (int i = 0; i < modalities.Length; i++)
			{
				// The list reads "A and B" for two modalities and "A, B, and C" for three or more.
				// A single modality is added bare, and an empty array leaves reasonParam empty
				// before formatting.
				if (i > 0 && i < modalities.Length - 1 && modalities.Length > 2)
				{
					reasonParam += ", ";
				}
				else if (i > 0 && modalities.Length > 2)
				{
					reasonParam += ", " + and + " ";
				}
				else if (i > 0)
				{
					reasonParam += " " + and + " ";
				}
				reasonParam += modalities[i];
			}
			// Each rejected node rebuilds reasonParam from its modality list and then wraps it in the
			// message format, so the reason reflects the latest rejection.
			reasonParam = System.String.Format(getResourceString("ReasonParamMsg"), new System.Object[]{workflow, reasonParam});
			
			// The cast assumes every node that reaches this point is a DataSet.
			logger.debug("Image rejected during validation: " + ((DataSet) node).getStringAt(SopInstanceUidTag, 0, null));
			anyRejected = true;
			// Even a rejected image returns true. The rejection is reported only through
			// getAnyRejected() and getReason().
			return true;
		}
		
		private static System.String getResourceString(System.String key)
		{
			// get the assembly that has the loadable resources
			Type assemblyFindingType = Type.GetType("lornevia.application.mirror.MirrorDataValidator");
			System.Reflection.Assembly resourceAssembly = Assembly.GetAssembly(assemblyFindingType);
			
			LocaleResourceManager resourceManager = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
			return resourceManager.getStringResource(resourceAssembly, "lornevia.application.mirror.resources.MirrorRes", key);
		}
	}
}
