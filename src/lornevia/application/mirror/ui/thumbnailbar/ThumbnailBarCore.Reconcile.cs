using java.util;
using lornevia.data.model;
using DataDictionary = lornevia.application.data.DataDictionary;

namespace lornevia.application.mirror.ui.thumbnailbar
{
	public partial class ThumbnailBarCore
	{
		/// <summary>
		/// Rebuilds the bar from the input (posted through the reconcile absorber): thumbnails and
		/// groups afresh, the outputs rewired, the initial selection made, then the display told.
		/// </summary>
		private void doReconcileThumbnails()
		{
			if (reconciling)
			{
				reconcilePending = true;
				return;
			}
			reconciling = true;
			try
			{
				createThumbnails();
				reconcileOutputs();
				updateSelectedThumbnails();
				updateThumbnailsSelection();
			}
			finally
			{
				reconciling = false;
			}
			reconcileDisplay();
			if (reconcilePending)
			{
				reconcilePending = false;
				reconcileThumbnails();
			}
		}

		/// <summary>
		/// Thumbnails and groups are ordered by the series comparator the model names
		/// (comparatorClass), or by series date and time when it names none or one that can't be
		/// made; the groups are sorted again and the display told.
		/// </summary>
		private void setComparator()
		{
			string klass = (getModel() == null) ? null : getModel().getStringAt(DataDictionary.Attributes.comparatorClass, 0, null);
			Comparator series = null;
			if (klass != null && klass.Length > 0)
			{
				try
				{
					series = (Comparator)java.lang.Class.forName(klass).newInstance();
				}
				catch (java.lang.Exception e)
				{
					logger.error("Comparator [" + klass + "] could not be made: " + e);
				}
			}
			comparator = (series == null) ? thumbnailDateTimeComparator : new ThumbnailComparator(series);
			for (int i = 0; i < thumbnailGroups.size(); i++)
			{
				((ThumbnailGroup)thumbnailGroups.get(i)).setComparator(comparator);
			}
			sortThumbnailGroups();
			reconcileDisplay();
		}

		/// <summary>
		/// Applies the automatic window and level of an image to the presentation a thumbnail
		/// draws it with.
		/// </summary>
		public virtual void applyAutoWL(DataNode image, DataNode presentation)
		{
			lornevia.util.AutoWindowLevel.apply(image, presentation);
		}
	}
}
