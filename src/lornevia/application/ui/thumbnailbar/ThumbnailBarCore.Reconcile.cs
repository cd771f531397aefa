using System;
using java.lang;
using java.util;
using lornevia.application.data;
using lornevia.application.data.comparators;
using lornevia.application.data.utilities;
using lornevia.data.model;

namespace lornevia.application.ui.thumbnailbar
{
    public partial class ThumbnailBarCore
	{
    private ReconcileAbsorber reconcileAbsorber;

	/// <summary>
	/// Rebuilds the bar from the input: thumbnails from the input images, their pins, the groups,
	/// then the outputs' thumbnail pins and the initial selection.
	/// </summary>
	private void doReconcileThumbnails()
    {
		reconciling = true;
		try
        {
			deleteThumbnails();
			ArrayList images = reconcileInputImages();
			createThumbnails(images);
			attachThumbnails();
			groupThumbnails();
			updateOutputModels();
			updateSelectedThumbnails();
			updateThumbnailsSelection();
		}
        finally
        {
			reconciling = false;
		}
		reconcileDisplay();
	}

	/// <summary>
	/// The comparator class that the model names, or null when it names none or one that can't be
	/// made.
	/// </summary>
	private Comparator getModelComparator()
    {
		string klass = (getModel() == null) ? null : getModel().getStringAt(DataDictionary.Attributes.comparatorClass, 0, null);
		if (klass == null || klass.Length == 0)
        {
			return null;
		}
		try
        {
			return (Comparator)java.lang.Class.forName(klass).newInstance();
		}
        catch (java.lang.Exception e)
        {
			logger.error("Comparator [" + klass + "] could not be made: " + e);
			return null;
		}
	}

	/// <summary>
	/// Thumbnails and groups follow the model's comparator applied to their first images, or the
	/// series date and time when it names none.
	/// </summary>
	private void setThumbnailComparator()
    {
		Comparator images = getModelComparator();
		comparator = (images == null) ? thumbnailDateTimeComparator : new ComparatorDate(images);
		for (int i = 0; i < thumbnailGroups.size(); i++)
        {
			((ThumbnailGroup)thumbnailGroups.get(i)).setComparator(comparator);
		}
		sortThumbnailGroups();
	}

	/// <summary>
	/// The images of the outputs follow the model's comparator, or the default order when it names
	/// none; reconcileOutput hands it to each output.
	/// </summary>
	private void setImageComparator()
    {
		Comparator images = getModelComparator();
		imageComparator = (images == null) ? new ComparatorDefault() : images;
	}

	/// <summary>
	/// Applies the automatic window and level to the presentation of an image drawn by a viewer,
	/// unless the model turns it off.
	/// </summary>
	public virtual void applyAutoWL(DataNode image, DataNode presentation)
    {
		if (DataSetUtil.getBoolean(getModel(), ThumbnailBar.Model.applyAutoWindow, true))
        {
			lornevia.util.AutoWindowLevel.apply(image, presentation);
		}
	}
	}
}
