using System;
using lornevia.application.imaging.interactors;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;

namespace lornevia.application.mirror.ui.lesioncontrols
{
	public partial class LesionControlsCore
	{
		public partial class InteractionSchemePortListener
		{
			/// <summary>
			/// Follows the connected interaction scheme's current interaction (kept in its
			/// configuration), which decides the current lesion's kind.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				enclosingInstance.interactionScheme = (InteractionScheme)pin.wire();
				if (enclosingInstance.interactionScheme == null)
					return;
				enclosingInstance.interactionScheme.getModel().getDataSetAt(InteractionScheme.Model.configuration, 0).addListener(enclosingInstance.interactionSchemeChanged);
				enclosingInstance.updateCurrentLesion();
			}

			public virtual void disconnected(Pin pin)
			{
				if (enclosingInstance.interactionScheme != null)
					enclosingInstance.interactionScheme.getModel().getDataSetAt(InteractionScheme.Model.configuration, 0).removeListener(enclosingInstance.interactionSchemeChanged);
				enclosingInstance.interactionScheme = null;
			}
		}

		public partial class ViewerChangeListener
		{
			/// <summary>
			/// A change of a viewer's selected cell makes that viewer, with the data view of the
			/// cell, the current one.
			/// </summary>
			public virtual void occurred(object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange && ((AttributeStateChange)e.get(i)).tag() == TAG_CELL_INDEX)
					{
						for (int j = 0; j < enclosingInstance.viewerList.size(); j++)
						{
							Viewer viewer = (Viewer)enclosingInstance.viewerList.get(j);
							if (viewer.getModel().select("./viewer:currency/viewer:Currency")[0] == source)
								enclosingInstance.updateCurrentViewer(viewer, ((DataSet)source).getIntAt(TAG_CELL_INDEX, 0, -1));
						}
					}
				}
			}
		}
	}
}
