using java.util;
using lornevia.data.model;
using Composite = lornevia.imaging.protocol.PresentationEngine.Model.Composite;
using Rectangle = java.awt.Rectangle;

namespace lornevia.imaging.protocol
{
	public abstract partial class CoreManager
	{
		/// <summary>
		/// Maps each component of the model's content (pairs of cell name and component name) to
		/// its cell, keeping only cells of the current layout; components that lost their cell are
		/// taken off the site.
		/// </summary>
		private void reconcileContent()
		{
			HashMap mapping = new HashMap(10);
			Set cells = new HashSet();
			if (layoutEngine != null && layoutEngine.getOutline() != null)
			{
				cells.addAll(Arrays.asList(layoutEngine.getOutline().getCellNames()));
			}
			if (model != null && model.contains(Composite.content))
			{
				string[] content = (string[]) model.get(Composite.content).toArray();
				for (int i = 0; i + 1 < content.Length; i += 2)
				{
					if (cells.contains(content[i]))
					{
						mapping.put(content[i + 1], content[i]);
					}
				}
			}
			object[] previous = contentToCellMap.keySet().toArray();
			for (int i = 0; i < previous.Length; i++)
			{
				if (!mapping.containsKey(previous[i]))
				{
					removeChild((string) previous[i]);
				}
			}
			contentToCellMap = mapping;
		}

		public partial class ModelChangeListener
		{
			/// <summary>
			/// A new layout rebuilds the cells, new content is placed again, and new members are
			/// added.
			/// </summary>
			public virtual void occurred(object source, StateChangeEvent @event)
			{
				for (int i = 0; i < @event.size(); i++)
				{
					StateChange sc = @event.get(i);
					if (!(sc is AttributeStateChange) || sc.transition() == StateTransition.Relayed)
					{
						continue;
					}
					int tag = ((AttributeStateChange) sc).tag();
					if (tag == Composite.layout)
					{
						this.owner.setLayout(this.owner.model.getStringAt(Composite.layout, 0, "1x1"));
					}
					else if (tag == Composite.content)
					{
						this.owner.reconcileContent();
						this.owner.regenerate();
					}
					else if (tag == Composite.member && this.owner.model.contains(Composite.member))
					{
						DataAttribute members = this.owner.model.get(Composite.member);
						for (int m = 0; m < members.size(); m++)
						{
							this.owner.addMember((string) members.getAt(m));
						}
					}
				}
			}
		}
	}
}
