using lornevia.data.model;

namespace lornevia.application.services.interactionmgr
{
	public partial class Interaction
	{
		/// <summary>
		/// Enabling sets the values that the enable entries name in the interactor's model.
		/// </summary>
		public virtual void enable()
		{
			isEnabled = true;
			apply(enableInteractionInstructions);
		}

		public virtual void disable()
		{
			isEnabled = false;
			apply(disableInteractionInstructions);
		}

		private void getEnableInstructions()
		{
			readInstructions(InteractionMgr.InteractionAttribute.enable, enableInteractionInstructions);
		}

		private void getDisableInstructions()
		{
			readInstructions(InteractionMgr.InteractionAttribute.disable, disableInteractionInstructions);
		}

		/// <summary>
		/// Each entry of the model's enable or disable list is an xpath into the interactor's model
		/// and the value to set there.
		/// </summary>
		private void readInstructions(int tag, java.util.HashMap instructions)
		{
			if (!interactionModel.contains(tag))
			{
				return;
			}
			SequenceAttribute entries = (SequenceAttribute)interactionModel.get(tag);
			for (int i = 0; i < entries.size(); i++)
			{
				DataSet entry = entries.get(i);
				instructions.put(entry.getStringAt(InteractionMgr.InteractionAttribute.xpath, 0), entry.getStringAt(InteractionMgr.InteractionAttribute.value, 0));
			}
		}

		private void apply(java.util.HashMap instructions)
		{
			DataEntity model = interactor.getModel();
			if (model == null)
			{
				return;
			}
			java.util.Iterator iterator = instructions.keySet().iterator();
			while (iterator.hasNext())
			{
				System.String xpath = (System.String)iterator.next();
				DataEntity[] targets = model.select(xpath);
				for (int i = 0; targets != null && i < targets.Length; i++)
				{
					if (targets[i] is DataAttribute)
					{
						// the value replaces what the attribute held
						DataAttribute attribute = (DataAttribute)targets[i];
						attribute.remove(0, attribute.size());
						DataReader.readAttributeValue(attribute, (System.String)instructions.get(xpath));
					}
				}
			}
		}
	}
}
