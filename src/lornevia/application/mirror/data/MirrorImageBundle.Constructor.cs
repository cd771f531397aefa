using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.mirror.data
{
	public partial class MirrorImageBundle
	{
		/// <summary>
		/// A bundle of the sequence's images whose displayed nodes take the given presentation
		/// states and, when a list of RT structure sets is given, their contours; the images are
		/// ordered by the sorter.
		/// </summary>
		public MirrorImageBundle(lornevia.data.ImageSequence sequence, java.util.List presentationStateList, java.util.List rtStructList, java.util.Comparator sorter)
			: base(sequence)
		{
			this.presentationStateList = presentationStateList == null ? null : new java.util.ArrayList(presentationStateList);
			this.rtStructList = rtStructList;
			setSorter(sorter);
		}
	}
}
