namespace lornevia.imaging.viewer
{
public abstract partial class KernelInteractor
{
	/// <summary> The images or presentations that the viewer shows in the given cell: one per
	/// activation of the cell, from the data view its pin carries.</summary>
	private lornevia.data.model.DataNode[] activeDataObjects(Viewer.Cell cell, int type)
	{
		java.util.ArrayList nodes = new java.util.ArrayList();
		Viewer viewer = (cell == null) ? null : cell.getViewer();
		if (viewer != null)
		{
			for (java.util.Iterator it = viewer.activations(); it.hasNext(); )
			{
				Viewer.Activation activation = (Viewer.Activation) it.next();
				if (activation.cell() != cell || activation.pin() == null)
					continue;
				lornevia.data.DataView view = activation.pin().wire() as lornevia.data.DataView;
				if (view == null)
					continue;
				lornevia.data.model.DataNode node = (type == ACTIVE_IMAGES) ? view.image(activation.point()) : view.presentation(activation.point());
				if (node != null)
					nodes.add(node);
			}
		}
		return (lornevia.data.model.DataNode[]) nodes.toArray(new lornevia.data.model.DataNode[nodes.size()]);
	}

	/// <summary> The step a multi-step mode runs next: the one its nextStep attribute names, else
	/// the one the run queue holds (advancing the queue when it has not started yet).</summary>
	private lornevia.data.model.DataSet getNextStep(lornevia.data.model.DataSet mode)
	{
		System.String name;
		if (mode.contains(Model.Mode.nextStep))
		{
			name = mode.getStringAt(Model.Mode.nextStep, 0, null);
		}
		else
		{
			name = (System.String) mode.aspects(context).get(InteractorContext.NEXT_STEP);
			if (name == null)
				name = advanceStepRunQueue(mode);
		}
		if (name == null || !mode.contains(Model.Mode.step))
			return null;
		name = name.Trim();
		lornevia.data.model.DataSet[] steps = (lornevia.data.model.DataSet[]) mode.get(Model.Mode.step).toArray();
		for (int i = 0; i < steps.Length; i++)
		{
			if (steps[i] != null && name.Equals(steps[i].getStringAt(Model.Step.name, 0, "")))
				return steps[i];
		}
		return null;
	}

	/// <summary> Builds the step queue of a mode: the items of its step expression, separated by
	/// commas outside parentheses (so a repeating group such as "(s1,s2)*" stays one item), or
	/// else the names of its steps in order.</summary>
	private void  setupSteps(lornevia.data.model.DataSet mode)
	{
		java.util.ArrayList tokens = new java.util.ArrayList();
		System.String expression = mode.getStringAt(Model.Mode.stepExpression, 0, null);
		if (expression != null)
		{
			int depth = 0;
			int begin = 0;
			for (int i = 0; i <= expression.Length; i++)
			{
				if (i == expression.Length || (expression[i] == SEPERATOR[0] && depth == 0))
				{
					System.String item = expression.Substring(begin, i - begin).Trim();
					if (item.Length > 0)
						tokens.add(item);
					begin = i + 1;
				}
				else if (expression[i] == GROUP_START[0])
					depth++;
				else if (expression[i] == GROUP_END[0])
					depth--;
			}
		}
		else if (mode.contains(Model.Mode.step))
		{
			lornevia.data.model.DataSet[] steps = (lornevia.data.model.DataSet[]) mode.get(Model.Mode.step).toArray();
			for (int i = 0; i < steps.Length; i++)
			{
				System.String name = steps[i] == null ? null : steps[i].getStringAt(Model.Step.name, 0, null);
				if (name != null)
					tokens.add(name);
			}
		}
		if (tokens.size() > 0)
			mode.aspects(context).set(InteractorContext.STEP_QUEUE, tokens);
	}

	public partial class ReconfigureHandler
	{
		/// <summary> Rebuilds the event bindings of every phase of the modes and steps of the
		/// model; a mode also restarts its step sequence.</summary>
		public virtual object handle(lornevia.data.model.DataEntity entity, object relay, java.util.List path)
		{
			if (!(entity is lornevia.data.model.DataSet))
				return null;
			lornevia.data.model.DataSet ds = (lornevia.data.model.DataSet) entity;
			bool mode = string.Equals(ds.name(), Model.Mode.Name, System.StringComparison.OrdinalIgnoreCase);
			if (!mode && !string.Equals(ds.name(), Model.Step.Name, System.StringComparison.OrdinalIgnoreCase))
				return null;
			if (ds.contains(Model.Mode.phase))
			{
				lornevia.data.model.DataSet[] phases = (lornevia.data.model.DataSet[]) ds.get(Model.Mode.phase).toArray();
				for (int i = 0; i < phases.Length; i++)
				{
					if (phases[i] != null)
						outer.configureEvents(ds, phases[i]);
				}
			}
			if (mode)
			{
				outer.resetMultiStepMode(ds);
				ds.aspects(outer.context).remove(InteractorContext.STEP_QUEUE);
			}
			return null;
		}
	}
}
}
