using System;
using System.Collections;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.mirror.data.utilities;
using lornevia.application.ui;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
namespace lornevia.application.mirror.data
{

	/// <summary> Utility class that manages the selection of partitions with a "series" axis.
	/// </summary>
	public sealed class Series : Partition
	{
		/// <summary>Auxilliary control parameters for this series.  Used to store information that
		/// may be read from the data model if appropriate (series not present initially),
		/// to manipulate series images.  Also supports combined PET/CT series in PET/CT view.
		/// </summary>
		public class Aspects
		{
			
			/// <summary>
			/// Keys for per-node aspects set through setAspect/getAspect; each index names one
			/// slot, so values must stay distinct.
			/// </summary>
			public const int link = 0;
			public const int phase = 1;
			public const int presentationSeries = 2;
			public const int imageSeries = 3;
			public const int saved = 4;
			public const int view = 5;
			public const int linkInfo = 6;
			public const int selected = 7;
		}
		
		/// <summary> The save status enumeration.</summary>
		/// <remarks>Because this type is used in a common predicate,
		/// makes sure that the set values remain consecutive, and
		/// with 0 as not saved.
		/// </remarks>
		public class SaveStatus
		{
			
			/// <summary>
			/// Zero must remain notSaved and the values consecutive, because a shared predicate
			/// depends on that ordering.
			/// </summary>
			public const int notSaved = 0;
			public const int saved = 1;
			public const int saveInProgress = 2;
		}
		
		public const string USE_ANNOTATED_IMAGES_PREFERENCE = "UseOnlyAnnotatedImages";
		public const bool USE_ANNOTATED_IMAGES_DEFAULT = false;

		public lornevia.data.model.DataNode dataNode;
		public MirrorImageSequence rawSequence;
		public bool useOnlyAnnotatedImages;
		/// <summary>
		/// Filled from the presentation series children that carry tag 537350410, and added to by
		/// addMPRPresentationState.
		/// </summary>
		private java.util.ArrayList mprPresentationStates;
		
		/// <summary> Constructor that takes a Study node, and creates an
		/// "unordered" series.  The Episode image sequence is obtained from
		/// disjunction of the image children of the series node which have
		/// type IMAGE, while the Presentation image sequence is created from
		/// disjunction of the children of the series node which have type
		/// PRESENTATION_STATE.  This is necessary because the Episode image
		/// sequence may not correspond to the Presentation image sequence if
		/// the active subset of images are changed by the user.
		/// 
		/// </summary>
		public Series(MirrorContext context, ReviewOrder reviewOrder, DataNode node, DataNode prSeriesNode, DataEntity[] rtStructSeriesArray, java.util.Comparator comparator) : base(context)
		{
			
			// Create a dummy series array to fulfill the contract of the returnValue
			seriesList = new java.util.ArrayList(1);
			// The list always holds just this series, so code that expects a list of series can
			// treat a lone series the same way.
			seriesList.add(this);
			
			// Read once at construction; changing the preference later does not rebuild the
			// sequences of an existing series.
			useOnlyAnnotatedImages = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(MirrorContext)), USE_ANNOTATED_IMAGES_PREFERENCE, USE_ANNOTATED_IMAGES_DEFAULT);
			
			dataNode = node;
			// Must run before the phases are split and the sequences built, so images missing
			// attributes get them first.
			fetchMissingAttributes();
			
			// Create the mpr presentation list
			mprPresentationStates = new java.util.ArrayList();

			// Create the presentation image sequence via connection
			// Register the two series with each other
			java.util.List psList;
			if (prSeriesNode != null)
			{
				// Links image series and presentation series both ways, so either node can reach
				// the other through its aspect.
				node.setAspect(mirrorContext, Aspects.presentationSeries, prSeriesNode);
				prSeriesNode.setAspect(mirrorContext, Aspects.imageSeries, node);
				
				psList = prSeriesNode.children();
				for (int i = 0; i < psList.size(); i++)
				{
					lornevia.data.model.DataNode ps = (DataNode)psList.get(i);
					// Only presentation states carrying this tag are kept as MPR presentation
					// states.
					if (ps.contains(537350410))
					{
						mprPresentationStates.add(ps);
					}
				}
			}
			else
			{
				// A null list means no presentation states; the sequences and bundles below are
				// built without them.
				psList = null;
			}

            java.util.ArrayList rtStructList = null;
            // Every entry is cast to DataNode, and the children of all such series are merged into
            // one list; with an empty array the list stays null.
            if (rtStructSeriesArray.Length > 0)
            {
                rtStructList = new java.util.ArrayList();
                for (int i = 0; i < rtStructSeriesArray.Length; i++)
                {
                    DataNode seriesNode = (DataNode)rtStructSeriesArray[i];
                    rtStructList.addAll(seriesNode.children());
                }
            }

			// Create the series view
			// Find the number of phases in the series.
			var ph = new PhaseSplitter(node);
			int phases = ph.getPhaseCount();
			// One data view per phase. With zero phases the array is empty and setCurrentView(0)
			// later stores no phase aspect.
			dataViews = new DataView[phases];

			// Create the multi-phase view.
			for (int i = 0; i < phases; i++)
			{
				ImageSequence seq;
				
				if (useOnlyAnnotatedImages)
				{
					// With annotated-only on, the presentation states also shape the sequence, not
					// only the default phase images.
					seq = new MirrorImageSequence(ph.getPhaseImages(i), psList, comparator);
				}
				else
				{
					seq = new MirrorImageSequence(ph.getPhaseImages(i), comparator);
				}

				dataViews[i] = new MirrorImageBundle(seq, psList, rtStructList, comparator);
				// Review order offset is the phase index times that phase's length: with 20 images
				// per phase, phase 2 starts at 40.
				reviewOrder.assign(seq, i * dataViews[i].length(0));
			}


			// Create the raw series view
			if (useOnlyAnnotatedImages)
			{
				// The raw sequence spans every image of the node, not one phase; the null
				// comparator gives it no sorter.
				rawSequence = new MirrorImageSequence(node, psList, null);
			}
			else
			{
				rawSequence = new MirrorImageSequence(node);
			}
			
			// Set the current phase to the first phase (index 0).
			setCurrentView(0);

			// Create the mpr presentation list
			if (prSeriesNode != null)
			{
				// This loop reads the same children as the earlier one, so the list is emptied
				// first and each matching state appears once.
				mprPresentationStates.clear();
				psList = prSeriesNode.children();
				for (int i = 0; i < psList.size(); i++)
				{
					DataNode ps = (DataNode)psList.get(i);
					if (ps.contains(537350410))
					{
						mprPresentationStates.add(ps);
					}
				}
			}
		}

        /// <returns> The node corresponding to the study containing this series.
        /// </returns>
        public override lornevia.data.model.DataNode node()
        {
            return dataNode;
        }
        /// <param name="index">A nonnegative integer specifying the index of the image
        /// bundle or episode to make the current view.
        /// </param>
        public override void setCurrentView(int index)
        {
            // Indexes out of range are dropped with no error, and the stored phase stays as it
            // was.
            if (index >= 0 && index < dataViews.Length)
            {
                node().setAspect(mirrorContext, Aspects.phase, new java.lang.Integer(index));

                // If we have more than one view, broadcast the event.
                if (getViewCount() > 1)
                {
                    Partition part = mirrorContext.getPartition(node());
                    // Checking the current view first stops setCurrentView on the partition from
                    // calling back without end when it leads here again.
                    if (part != null && part.getCurrentView() != index)
                    {
                        part.setCurrentView(index);
                    }
                }
            }
        }

        /// <returns> The current phase index.  Always returns a nonnegative value.
        /// </returns>
        override public int getCurrentView()
        {
            // Throws if no phase aspect has been stored, for example when the series has no
            // phases.
            int phase = ((java.lang.Integer)node().getAspect(mirrorContext, Aspects.phase)).intValue();
            return phase;
        }

		/// <returns> The series image sequence.
		/// </returns>
		public ImageSequence imageSequence()
		{
			return rawSequence;
		}
		
		/// <param name="comparator">A comparison function to sort the Presentation members with.
		/// </param>
	    public override void setComparator(java.util.Comparator comparator)
		{
			for (int i = 0; i < dataViews.Length; i++)
			{
				((MirrorImageBundle)dataViews[i]).setSorter(comparator);
			}
		}

        /// <summary> Test for the series series has equals phases, can be used to verify whether a
        /// series contains a dynamic sequence.
        /// 
        /// </summary>
        /// <returns>Returns true if every View of the series (Phase of Image series) contains the same number of views,
        /// otherwire false
        /// 
        /// </returns>
        public bool equalPhases()
        {
            bool returnValue = true;
            // With no views the result is true; one phase is compared only with itself and is also
            // equal.
            if (dataViews.Length > 0)
            {
                lornevia.data.DataView firstView = dataViews[0];
                int phaseLength = firstView.length(0);
                for (int i = 1; i < dataViews.Length; i++)
                {
                    if (dataViews[i].length(0) != phaseLength)
                    {
                        returnValue = false;
                        break;
                    }
                }
            }
            return returnValue;
        }

        /// <summary> Add a DataSet MPR Presentation State to the list of MPR Presentation States</summary>
        /// <param name="ps">Presentation State to add
        /// 
        /// </param>
        public void addMPRPresentationState(lornevia.data.model.DataSet ps)
        {
            mprPresentationStates.add(ps);
        }

        /// <summary> Removes a DataSet Presentation State from the list of MPR Presentation States</summary>
        /// <param name="ps">Presentation State to remove.
        /// 
        /// </param>
        public void removeMPRPresentationState(lornevia.data.model.DataSet ps)
        {
            mprPresentationStates.remove(ps);
        }

        /// <summary> Removes all Data sets from the list of MPR Presentation States</summary>
        public void removeAllMPRPresentationStates()
        {
            mprPresentationStates.clear();
        }

        /// <returns> A list of DataSet MPR Presentation States
        /// </returns>
        public java.util.List getMPRPresentationStates()
        {
            // Callers get a read-only view over the live list, so later adds and removes show
            // through.
            return java.util.Collections.unmodifiableList(mprPresentationStates);
        }

        /// <summary> Fetches some attributes using brute force technique.
        /// 
        /// </summary>
        /// <invariant>  series != null;
        /// </invariant>
        private void fetchMissingAttributes()
        {
			// Outside run mode no attributes are fetched at all.
			if (!MirrorContext.getRunMode())
			{
				return;
			}

            // Takes the series to have at least one image; an empty series throws here.
            lornevia.data.model.DataNode image0 = (lornevia.data.model.DataNode)dataNode.children().get(0);

            // Fetch attributes from the first image of the series
            // We used to fetch attributes from the first image for all series, however
            // this is inconsistent with the behavior of the series sorting and must result
            // in a backwards incomptaible change in presenation of the spatial geometries
            // so we've limited it to the PET which we've found to be universally affected.
            if (mirrorContext.getPetMatcher().isMatch(image0))
            {
                // The returned attribute is not stored; only the fetch itself takes place here,
                // and only for PET images.
                DataModelUtil.getAttributeFromImageOrP10(image0, 2621521);
            }

            int[] petCTSeriesFetchTags =
            {
				2621696,
				2621697,
				2621698,
				524310,
				2097207,
				2621488,
				2621444,
				2621456,
				2621457,
				2621699
			};

            // Each listed tag found on the first image is copied to every image lacking it.
            fetchAttributesFromImage(image0, petCTSeriesFetchTags);

            java.util.Iterator images = dataNode.children().iterator();
            while (images.hasNext())
            {
                lornevia.data.model.DataNode image = (lornevia.data.model.DataNode)images.next();
                // Unlike the tags above, this tag is looked up per image, because each image may
                // have its own value.
                if (!image.contains(2097202))
                {
                    lornevia.data.model.DataAttribute att = DataModelUtil.getAttributeFromImageOrP10(image, 2097202);
                    // A null or empty attribute is skipped, so an image is never given an empty
                    // value.
                    if (att != null && att.size() > 0)
                    {
                        image.set(att);
                    }
                }
            }
        }

        /// <summary> Fetches the listed attributes from the image and puts them in all the images of the series if
        /// they do not already have them.
        /// </summary>
        /// <param name="image0">
        /// </param>
        /// <param name="tags">
        /// </param>
        private void fetchAttributesFromImage(lornevia.data.model.DataNode image0, int[] tags)
        {
            // The check uses a copy taken before the fetch; if the fetch added the tag to image0
            // itself, that image still passes and gets the value copied in.
            lornevia.data.model.DataNode im0Copy = (lornevia.data.model.DataNode)image0.copy();
            lornevia.data.model.DataAttribute[] attributes = lornevia.application.data.utilities.DataModelUtil.getAttributeFromImageOrP10(image0, tags);
            for (int tagIndex = 0; tagIndex < tags.Length; tagIndex++)
            {
                lornevia.data.model.DataAttribute attribute = attributes[tagIndex];

                // Skip if first image doesn't have the attribute content or the tag does not exist.
                if (!im0Copy.contains(tags[tagIndex]) && attribute != null && attribute.size() > 0)
                {
                    java.util.Iterator children = dataNode.children().iterator();
                    while (children.hasNext())
                    {
                        lornevia.data.model.DataNode childImage = (lornevia.data.model.DataNode)children.next();
                        // Try for the image in the series, otherwise fetch from the P10
                        if (!childImage.contains(tags[tagIndex]))
                        {
                            // Each image gets its own copy, so later edits to one image's
                            // attribute do not reach the others.
                            childImage.set((lornevia.data.model.DataAttribute)attribute.copy());
                        }
                    }
                }
            }
        }

        /* (non-Javadoc)
        * @see java.lang.Object#toString()
        */
        public override System.String ToString()
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder(GetType().FullName);
            var returnValue = str.Append(':').Append(dataNode.getStringAt(524384, 0, "")).Append('[').Append(dataNode.children().size()).Append(']').ToString();
            return returnValue;
        }
	}
}
