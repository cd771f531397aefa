/*
 * An ImageBundle that derives each image by applying a list of presentation states and then, when
 * rtStructList is set, imports contours into the derived node. Setting a sorter also passes it on
 * to the inner collection.
 */
using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.mirror.data
{
	public partial class MirrorImageBundle:ImageBundle
	{
		private java.util.Comparator sorter;
		private java.util.ArrayList presentationStateList;
		private java.util.List rtStructList;

        public MirrorImageBundle(lornevia.data.ImageSequence sequence, java.util.List presentationStateList, java.util.Comparator sorter)
            : this(sequence, presentationStateList, null, sorter)
        {
        }
		
		public override DataNode derive(DataNode image)
		{
			// Presentation states are applied first so importContours can see both the source
			// image and the derived node; with a null rtStructList the derived node is returned as
			// is.
			lornevia.data.model.DataNode result = lornevia.data.dicom.SoftcopyPresentation.derive(image, presentationStateList);
			if (rtStructList != null)
			{
				lornevia.application.mirror.data.utilities.RTUtils.importContours(image, result, rtStructList);
			}
			return result;
		}
		
		virtual public void  setSorter(java.util.Comparator sorter)
		{
			this.sorter = sorter;
            // Keeps the stored field and the inner comparator in step.
            inner.setComparator(sorter);
		}
	}
}
