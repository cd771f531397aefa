/*
 * Splits the images of a series into phases, each phase a list of images, and serves them by
 * index. The constructor does all the work, in a fixed order. First, each child that has children
 * of its own becomes a phase of those sub-nodes. Next, images lacking a full position or
 * orientation are gathered into a single phase. Finally, the remaining images are sorted by
 * ImageComparator and dealt into further phases by slice location. getPhaseCount and
 * getPhaseImages only read the result.
 */
using java.lang;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;

namespace lornevia.application.mirror.data.utilities
{
    public class PhaseSplitter
    {
        /// <summary>
        /// Slice locations differing by less than this count as the same location; a difference of
        /// exactly 0.001 does not.
        /// </summary>
        private const double EPSILON = 0.001;

        private readonly Logger logger;

        /// <summary>
        /// Each element is an ArrayList of DataNode: stereo phases come first, then the single
        /// multiframe phase if there is one, then the sorted phases.
        /// </summary>
        private readonly ArrayList phases;

        public PhaseSplitter(DataNode series)
        {
            logger = Log.getLogger(this);
            var list = new ArrayList(series.children());
            phases = new ArrayList();
            // A series without children yields zero phases, so getPhaseCount returns 0 and
            // getPhaseImages returns null for every index.
            if (list.size() == 0)
            {
                return;
            }

            var stereoList = new ArrayList();
            Iterator iter = list.iterator();
            while (iter.hasNext())
            {
                var childDataNode = (DataNode) iter.next();
                // A child with its own children is removed from the working list, so none of its
                // nodes take part in sorting.
                if (childDataNode.children().size() > 0)
                {
                    iter.remove();
                    stereoList.add(childDataNode);
                }
            }
            Iterator stereoIter = stereoList.iterator();
            while (stereoIter.hasNext())
            {
                var stereodDataNode = (DataNode) stereoIter.next();
                phases.add(new ArrayList(stereodDataNode.children()));
            }

            var multiframeList = new ArrayList();
            Iterator iter2 = list.iterator();
            while (iter2.hasNext())
            {
                var childDataSet = (DataNode) iter2.next();
                // Images with fewer than 3 position values or 6 orientation values are moved out
                // before sorting, so getSliceLocation is only applied to images that have both.
                if ((childDataSet.sizeOf(Dicom.ImagePositionPatient, 0) < 3) ||
                    (childDataSet.sizeOf(Dicom.ImageOrientationPatient, 0) < 6))
                {
                    iter2.remove();
                    multiframeList.add(childDataSet);
                }
            }
            if (multiframeList.size() > 0)
            {
                phases.add(multiframeList);
            }

            // When every child went to a stereo or multiframe phase, no sorted phase is built.
            if (list.size() <= 0) return;
            Collections.sort(list, new ImageComparator(this));
            DataNode previousImage;
            // Index of the first sorted phase; the stereo and multiframe phases sit below it.
            var firstSortedPhase = phases.size();
            var phaseIndex = firstSortedPhase;
            // The first sorted image opens the first sorted phase and sets the reference location.
            var currentLocation = getSliceLocation(previousImage = (DataNode) list.get(0));
            var currentList = new ArrayList();
            currentList.add(previousImage);
            phases.add(currentList);
            // Phases can end up of different lengths: for locations 0,0,0,5 the phases are
            // [0,5],[0],[0], since only location 0 had three images.
            for (var i = 1; i < list.size(); ++i)
            {
                DataNode thisImage = (DataNode) list.get(i);
                double thisLocation = getSliceLocation(thisImage);
                // The same location as the run's first image moves the image to the next phase,
                // adding a phase when needed; a new location starts again at the first sorted phase and becomes
                // the reference. For locations 0,0,5,5 phases are [0,5],[0,5].
                if (closeEnough(thisLocation, currentLocation))
                {
                    ++phaseIndex;
                    if (phaseIndex < phases.size())
                    {
                        currentList = (ArrayList) phases.get(phaseIndex);
                    }
                    else
                    {
                        currentList = new ArrayList();
                        phases.add(currentList);
                    }
                }
                else
                {
                    phaseIndex = firstSortedPhase;
                    // The first sorted phase follows any stereo and multiframe phases, so sorted
                    // images stay out of those lists.
                    currentList = (ArrayList) phases.get(phaseIndex);
                    currentLocation = thisLocation;
                }
                currentList.add(thisImage);
            }
        }

        public virtual int getPhaseCount()
        {
            int count = phases.size();
            return count;
        }

        /// <summary>
        /// Returns a read-only view of the phase list rather than the list itself; an index below
        /// zero, or at or past the phase count, gives null.
        /// </summary>
        public virtual Collection getPhaseImages(int index)
        {
            int phaseCount = phases.size();
            Collection phase;
            if ((phaseCount != 0) && (index >= 0) && (index < phaseCount))
            {
                var phaseList = (ArrayList) phases.get(index);
                phase = Collections.unmodifiableCollection(phaseList);
            }
            else
            {
                phase = null;
            }
            return phase;
        }

        public virtual double getSliceLocation(DataSet image)
        {
            // Takes the scalar product of the first vector from patientposition with the vector
            // product of the second and third, giving the single number that closeEnough compares.
            lornevia.toolkit.utility.Vector[] vectors = new ImageCalculator(image).patientposition();
            double location = vectors[1].vectorproduct(vectors[2]).scalarproduct(vectors[0]);
            return location;
        }

        private bool closeEnough(double a, double b)
        {
            bool rs;
            // The comparison is strict: 0.0 and 0.0009 are close enough, while 0.0 and 0.002 are
            // not.
            if (Math.abs(a - b) < EPSILON)
            {
                rs = true;
            }
            else
            {
                rs = false;
            }
            return rs;
        }


        // Inner classes

        private class ImageComparator : Comparator
        {
            private readonly lornevia.application.data.comparators.ComparatorPosition positionComparator;
            private readonly lornevia.application.data.comparators.ComparatorAttributeInteger
                instanceComparator;

            private readonly lornevia.application.data.comparators.ComparatorAttributeInteger
                frameComparator;

            private readonly lornevia.application.data.comparators.ComparatorAttributeString
                sopInstanceComparator;

            private PhaseSplitter splitter;

            public ImageComparator(PhaseSplitter phaseSplitter)
            {
                splitter = phaseSplitter;
                positionComparator = new lornevia.application.data.comparators.ComparatorPosition();
                instanceComparator =
                    new lornevia.application.data.comparators.ComparatorAttributeInteger(Dicom.InstanceNumber, 0);
                frameComparator = new lornevia.application.data.comparators.ComparatorAttributeInteger(
                    536940668,
                    0);
                sopInstanceComparator = new lornevia.application.data.comparators.ComparatorAttributeString(
                    Dicom.SopInstanceUid, 0);
            }


            /// <summary>
            /// Orders by position, then instance number, then the attribute with tag 536940668 on
            /// frame nodes, then SOP instance UID; each later key is consulted only when all
            /// earlier ones tie.
            /// </summary>
            public virtual int compare(object o1, object o2)
            {
                var childDataNode1 = (DataNode) o1;

                var childDataNode2 = (DataNode) o2;

                DataNode frame1 = null;

                DataNode frame2 = null;

                // A node named Dicom.Frame is compared through its parent image for position,
                // instance number and SOP UID, while the frame node itself is kept for the frame
                // key.
                if (Dicom.Frame.Equals(childDataNode1.name()))
                {
                    frame1 = childDataNode1;
                    childDataNode1 = childDataNode1.getParent();
                }
                if (Dicom.Frame.Equals(childDataNode2.name()))
                {
                    frame2 = childDataNode2;
                    childDataNode2 = childDataNode2.getParent();
                }
                int i = positionComparator.compare(childDataNode1, childDataNode2);
                if (i == 0)
                {
                    i = instanceComparator.compare(childDataNode1, childDataNode2);
                }
                if (i == 0)
                {
                    // For a node that is not a frame, frame1 or frame2 stays null and is passed on
                    // as null.
                    i = frameComparator.compare(frame1, frame2);
                }
                if (i == 0)
                {
                    i = sopInstanceComparator.compare(childDataNode1, childDataNode2);
                }
                int _compare = i;
                return _compare;
            }
        }
    }
}
