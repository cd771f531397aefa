using lornevia.data.model;

namespace lornevia.data.dicom
{
	public partial class SoftcopyPresentation
	{
		public partial class Provider
		{
			/// <summary>
			/// The tag of an overlay plane attribute in the given repeating group: an attribute
			/// of group 0x6000 moves to that group, any other keeps its tag.
			/// </summary>
			public virtual int convertOverlayPlaneTag(int tag, int group)
			{
				return (tag & unchecked((int) 0xFF000000)) == 0x60000000 ? (group << 16) | (tag & 0xFFFF) : tag;
			}

			/// <summary>
			/// The presentation states below the root node that reference the image.
			/// </summary>
			public virtual java.util.List findStates(DataNode image, DataNode rootNode)
			{
				java.util.ArrayList states = new java.util.ArrayList();
				if (image != null && rootNode != null)
					findStates(image, rootNode, states);
				return states;
			}

			private void findStates(DataNode image, DataNode node, java.util.ArrayList states)
			{
				if (isDerivedFrom(node, Dicom.PresentationState))
				{
					if (hasReference(node, image))
						states.add(node);
					return;
				}
				for (int i = 0; i < node.children().size(); i++)
					findStates(image, (DataNode) node.children().get(i), states);
			}
		}
	}
}
