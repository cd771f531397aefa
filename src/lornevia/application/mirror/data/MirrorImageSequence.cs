/*
 * Builds a flat, read-only list of image nodes from either a series node or a collection of nodes.
 * Each child that has children contributes those children, and a childless child counts as an
 * image itself. Constructors given a presentation state list keep only images that some
 * presentation state's graphic annotation references. Those given a non-null comparator sort the
 * list once, at construction. members returns an unmodifiable view over that list.
 */
using System;
using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.mirror.data
{
	public class MirrorImageSequence:ImageSequence
	{
		private java.util.List images;
		
		public MirrorImageSequence(DataNode series)
		{
			images = new java.util.ArrayList();
			// Only two levels are walked: a child's children are added whole, without looking
			// further down.
			for (java.util.Iterator i = series.children().iterator(); i.hasNext(); )
			{
				DataNode study = (DataNode) i.next();
				if (study.children().size() > 0)
				{
					images.addAll(study.children());
				}
				else
				{
					images.add(study);
				}
			}
		}
		
        /// <summary>
        /// presentationStateList must be non-null whenever at least one image is checked, because
        /// hasAnnotations calls size() on it.
        /// </summary>
        public MirrorImageSequence(DataNode series, java.util.List presentationStateList, java.util.Comparator comparator)
        {
            images = new java.util.ArrayList();

            for (java.util.Iterator i = series.children().iterator(); i.hasNext(); )
            {
                DataNode study = (DataNode)i.next();

                if (study.children().size() > 0)
                {
                    for (java.util.Iterator j = study.children().iterator(); j.hasNext(); )
                    {
                        DataNode image = (DataNode)j.next();

                        if (hasAnnotations(image, presentationStateList))
                            images.add(image);
                    }
                }
                else if (hasAnnotations(study, presentationStateList))
                {
                    images.add(study);
                }                
            }

            // With a null comparator, images stay in the order the series children were visited.
            if (comparator != null)
            {
                java.util.Collections.sort(images, comparator);
            }
        }// MirrorImageSequence

        public MirrorImageSequence(java.util.Collection inputImages, java.util.Comparator comparator)
        {
            // Copies the collection, so sorting never reorders the caller's collection.
            images = new java.util.ArrayList(inputImages);

            if (comparator != null)
            {
                java.util.Collections.sort(images, comparator);
            }
        }

        /// <summary>
        /// Applies the same filter as the series-node constructor, but iterates the given
        /// collection instead of a series node's children.
        /// </summary>
        public MirrorImageSequence(java.util.Collection inputImages, java.util.List presentationStateList, java.util.Comparator comparator)
        {
            images = new java.util.ArrayList();
            for (java.util.Iterator i = inputImages.iterator(); i.hasNext(); )
            {
                DataNode study = (DataNode)i.next();
                if (study.children().size() > 0)
                {
                    for (java.util.Iterator j = study.children().iterator(); j.hasNext(); )
                    {
                        DataNode image = (DataNode)j.next();

                        if (hasAnnotations(image, presentationStateList))
                            images.add(image);
                    }
                }
                else if (hasAnnotations(study, presentationStateList))
                {
                    images.add(study);
                }
            }

            if (comparator != null)
            {
                java.util.Collections.sort(images, comparator);
            }
        }// MirrorImageSequence

        virtual public java.util.Collection members()
		{
			// Callers cannot modify the list through this view; the list is fully built and sorted
			// before any caller can see it.
			return java.util.Collections.unmodifiableList(images);
		}

        /// <summary>
        /// Returns true at the first referenced image item, under any annotation item of any
        /// presentation state, whose UID equals the image's SOP instance UID. Example: the image
        /// UID "1.2.3" and a state whose second annotation item references "1.2.3" return true at j
        /// = 1. Missing UIDs read as "", so an image without one matches a reference that also
        /// lacks one.
        /// </summary>
        private bool hasAnnotations(DataNode image, java.util.List presentationStateList)
        {
            System.String sopInstanceUID = image.getStringAt(0x00080018, 0, "");
            int i;
            for (i = 0; i < presentationStateList.size(); i++)
            {
                DataNode graphicImageDataSet = (DataNode)presentationStateList.get(i);
                // Presentation states without the annotation sequence are skipped.
                if (graphicImageDataSet.contains(0x00700001))
                {
                    int j;
                    for (j = 0; j < (graphicImageDataSet.sizeOf(0x00700001)); j++)
                    {
                        DataSet graphicAnnotationSQ = graphicImageDataSet.getDataSetAt(0x00700001, j);
                        if (graphicAnnotationSQ.contains(0x00081140))
                        {
                            int k;
                            for (k = 0; k < (graphicAnnotationSQ.sizeOf(0x00081140)); k++)
                            {
                                DataSet referencedImageSQ = graphicAnnotationSQ.getDataSetAt(0x00081140, k);
                                System.String referencedImageUID = referencedImageSQ.getStringAt(0x00081155, 0, "");
                                if (referencedImageUID.Equals(sopInstanceUID))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
	}
}
