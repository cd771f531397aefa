using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.data.model;

namespace lornevia.application.services.interactionmgr
{
	public partial class InteractionMgr
	{
		/// <summary>
		/// Reads one interaction model (a file path or a "urn:" resource) and records each
		/// interaction it lists by name, and each interactor configuration by class; a later file
		/// replaces the entries of the same name.
		/// </summary>
		private void createModel(System.String configFile)
		{
			if (interactionToDsMap == null)
			{
				interactionToDsMap = new java.util.HashMap();
				interactorConfigMap = new java.util.HashMap();
			}
			DataSet model = DataSetUtil.readModel(Locator.getAbsolutePath(configFile), getLrmInstance().getResourceMap());
			if (model == null)
			{
				logger.warning("No interaction model in [" + configFile + "].");
				return;
			}
			if (model.contains(InteractionAttribute.interaction))
			{
				SequenceAttribute interactions = (SequenceAttribute)model.get(InteractionAttribute.interaction);
				for (int i = 0; i < interactions.size(); i++)
				{
					DataSet interactionDs = interactions.get(i);
					interactionToDsMap.put(interactionDs.getStringAt(InteractionAttribute.name, 0), interactionDs);
				}
			}
			if (model.contains(InteractionAttribute.interactor))
			{
				SequenceAttribute interactors = (SequenceAttribute)model.get(InteractionAttribute.interactor);
				for (int i = 0; i < interactors.size(); i++)
				{
					DataSet interactorDs = interactors.get(i);
					interactorConfigMap.put(interactorDs.getStringAt(InteractionAttribute.klass, 0), interactorDs);
				}
			}
		}

		/// <summary>
		/// The model of the named interaction, reading the model files the first time; null for a
		/// name no file lists.
		/// </summary>
		private DataSet getInteractionModel(System.String name)
		{
			if (interactionToDsMap == null)
			{
				createModel(configFileList);
			}
			return (DataSet)interactionToDsMap.get(name);
		}

		private DataSet getInteractorConfig(System.String klass)
		{
			return (DataSet)interactorConfigMap.get(klass);
		}
	}
}
