namespace lornevia.application.mirror.ui.syncscroller
{
    /// <summary>
    /// LinkInfo for storing image linking information.
    /// </summary>
    public class LinkInfo
    {
        /// <returns> group index
        /// </returns>
        /// <summary>
        /// Get group index.
        /// </summary>
        public virtual int getGroupIndex()
        {
            return groupIndex;
        }

        /// <returns> the partition
        /// </returns>
        /// <summary>
        /// Get the partition.
        /// </summary>
        public virtual lornevia.application.mirror.data.Partition getPartition()
        {
            return partition;
        }

        /// <returns> view index
        /// </returns>
        /// <summary>
        /// Get view index.
        /// </summary>
        public virtual int getViewIndex()
        {
            return viewIndex;
        }

        private lornevia.application.mirror.data.Partition partition;
        private int groupIndex;
        private int viewIndex;
        private double sliceGap; // interslice gap

        private lornevia.application.imaging.utilities.Xform xform;
        private lornevia.application.imaging.utilities.Xform registrationXform;
        private double scrollDelta;

        private string notLinkedText;
        private bool outOfSync;
        private SyncScroller syncScroller;
        private java.util.Comparator locationComparator;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LinkInfo(SyncScroller syncScroller, int groupIndex, lornevia.application.mirror.data.Partition partition)
        {
            // The comparator must exist before getImageLocations runs below, because that method
            // sorts with it.
            locationComparator = new LocationComparator(this);
            this.syncScroller = syncScroller;
            this.groupIndex = groupIndex;
            this.partition = partition;
            viewIndex = partition.getCurrentView();
            registrationXform = null;
            xform = new lornevia.application.imaging.utilities.Xform();
            scrollDelta = 0;
            outOfSync = false;

            // Locations come from the view that is current at construction. scrollDelta is still 0
            // here, so these are raw slice locations.
            java.util.ArrayList imageLocations = getImageLocations(partition.review(viewIndex));

            // The gap is taken from the two lowest sorted locations and is assumed to hold for the
            // whole series. With fewer than three images it falls back to 1.0.
            if (imageLocations.size() > 2)
            {
                double loc1 = ((java.lang.Double)imageLocations.get(0)).doubleValue();
                double loc2 = ((java.lang.Double)imageLocations.get(1)).doubleValue();
                sliceGap = loc2 - loc1;
            }
            else
            {
                sliceGap = 1.0;
            }

            lornevia.util.LocaleResourceManager localeManager = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
            notLinkedText = localeManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.syncscroller.resources.UIsyncscrollerRes", "NotLinkedText");
        }

        /// <summary>
        /// Return image offset for given location in mm. If the location isn't close to an
        /// image location then store out of sync information in the partition.
        /// </summary>
        public virtual int getImageOffset(lornevia.imaging.viewer.Viewer viewer, double location)
        {
            // The first and last images of the viewer's data view give the range ends. Their order
            // decides whether locations increase or decrease along the series.
            lornevia.data.DataView dataView = syncScroller.getDataView(viewer);
            // With zero or one image there is nothing to choose between, so offset 0 is returned
            // and any out-of-sync label is left as it is.
            if (dataView.length(0) <= 1)
                return 0;

            lornevia.data.model.DataNode image1 = dataView.image(new lornevia.data.DataPoint(0));
            double imageLocation1 = getImageLocation(image1);
            lornevia.data.model.DataNode image2 = dataView.image(new lornevia.data.DataPoint(dataView.length(0) - 1));
            double imageLocation2 = getImageLocation(image2);

            // -1 means the location lies strictly inside the range, so the nearest slice is found
            // by the search below.
            int offset = -1;
            outOfSync = false;

            bool increasing = (imageLocation1 <= imageLocation2);

            // Outside the range the end image is still used, but it is flagged out of sync once
            // the location is half a gap or more past it. Example: first image at 100 with gap 5.
            // A location of 97.4 gives offset 0 and is out of sync, while 98 gives offset 0 and
            // stays linked.
            if (increasing)
            {
                if (location <= imageLocation1)
                {
                    offset = 0;
                    if (location < imageLocation1 - sliceGap/2)
                    {
                        outOfSync = true;
                    }
                }
                else if(location >= imageLocation2)
                {
                    offset = dataView.length(0) - 1;
                    if (location >= imageLocation2 + sliceGap / 2)
                    {
                        outOfSync = true;
                    }
                }
            }
            else  // decreasing
            {
                if (location >= imageLocation1)
                {
                    offset = 0;
                    if (location >= imageLocation1 + sliceGap / 2)
                    {
                        outOfSync = true;
                    }
                }
                else if (location <= imageLocation2)
                {
                    offset = dataView.length(0) - 1;
                    if (location < imageLocation2 - sliceGap / 2)
                    {
                        outOfSync = true;
                    }
                }
            }

            // This searches for the pair of neighbouring slices that brackets the location and
            // picks the nearer one. Example: slices at 100 and 105 with location 102.5 give equal
            // distances, and the earlier slice (i - 1) wins.
            if (offset < 0)
            {
                double prevLocation = imageLocation1;
                for (int i = 1; i < dataView.length(0); i++)
                {
                    lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(i));
                    double imageLocation = getImageLocation(image);

                    if ((increasing && location >= prevLocation && location <= imageLocation)
                    || (!increasing && location <= prevLocation && location >= imageLocation))
                    {
                        double prevDiff = System.Math.Abs(location - prevLocation);
                        double diff = System.Math.Abs(location - imageLocation);

                        if (prevDiff <= diff)
                            offset = i - 1;
                        else
                            offset = i;
                        break;
                    }

                    prevLocation = imageLocation;
                }
            }

            // The label is stored on whichever end image the location ran past, so at most one
            // image carries it. When back in sync, both ends are cleared.
            if (outOfSync)
            {
                if (offset == 0)
                    image1.setAt(SyncScroller.Model.outOfSync, 0, notLinkedText);
                else
                    image2.setAt(SyncScroller.Model.outOfSync, 0, notLinkedText);
            }
            else
            {
                if (image1.contains(SyncScroller.Model.outOfSync))
                    image1.remove(SyncScroller.Model.outOfSync);
                if (image2.contains(SyncScroller.Model.outOfSync))
                    image2.remove(SyncScroller.Model.outOfSync);
            }

            // If no bracketing pair was found, offset is still -1 here (for example when the
            // location is NaN). It is clamped to the first image.
            offset = System.Math.Max(offset, 0);
            return offset;
        }

        /// <summary>
        /// This clears the label from the current view's images and then asks the SyncScroller to
        /// clear it for the viewer. It only does anything if the last getImageOffset call set
        /// outOfSync.
        /// </summary>
        public virtual void removeNotLinkedText(lornevia.imaging.viewer.Viewer viewer)
        {
            if(outOfSync)
            {
                outOfSync = false;
                lornevia.data.DataView dataView = partition.review(viewIndex);
                // The loop stops at the first labelled image, because getImageOffset labels at
                // most one image.
                for (int i = 0; i < dataView.length(0); i++)
                {
                    lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(i));

                    if (image.contains(SyncScroller.Model.outOfSync))
                    {
                        image.setAt(SyncScroller.Model.outOfSync, 0, "");  // Xerces complains if we remove the "" attribute and try to read it again.
                        image.remove(SyncScroller.Model.outOfSync);
                        break;
                    }
                }
                syncScroller.removeNotLinkedText(viewer);
            }
        }

        /// <returns> image locations as an arraylist ordered by location
        /// </returns>
        /// <summary>
        /// Return image locations in mm (sorted).
        /// </summary>
        private java.util.ArrayList getImageLocations(lornevia.data.DataView dataView)
        {
            java.util.ArrayList locations = new java.util.ArrayList();

            for (int i = 0; i < dataView.length(0); i++)
            {
                lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(i));
                double location = lornevia.application.mirror.imaging.utilities.ImageUtils.getSliceLocation(image);

                locations.add(new java.lang.Double(location));
            }

            // The sort is ascending, whatever order the view stores its images in.
            java.util.Collections.sort(locations, locationComparator);

            return locations;
        }

        /// <returns> image location corrected by scroll delta in mm
        /// </returns>
        /// <summary>
        /// Return image location in mm.
        /// </summary>
        public virtual double getImageLocation(lornevia.data.model.DataNode image)
        {
            // Every location used for syncing is shifted by scrollDelta. This lets a translated
            // series line up with the others.
            double location = lornevia.application.mirror.imaging.utilities.ImageUtils.getSliceLocation(image) + scrollDelta;
            return location;
        }

        public virtual void setTranslation(double[] translation)
        {
            xform.setTranslation(translation);

            // Only a translation change moves scrollDelta. Rotation and scale changes leave it
            // untouched.
            calculateDelta();
        }

        /// <returns> the translation component of the transform
        /// </returns>
        /// <summary>
        /// Return the translation as a double array.
        /// </summary>
        public virtual double[] getTranslation()
        {
            return xform.getTranslation();
        }

        public virtual void setRotation(double[] rotation)
        {
            xform.setRotation(rotation);
        }

        /// <returns> the rotation component of the transform
        /// </returns>
        /// <summary>
        /// Return the rotation as a double array.
        /// </summary>
        public virtual double[] getRotation()
        {
            return xform.getRotation();
        }

        public virtual void setScale(double[] scale)
        {
            xform.setScaleXYZ(scale);
        }

        /// <returns> the scale component of the transform
        /// </returns>
        /// <summary>
        /// Return the scale as a double array.
        /// </summary>
        public virtual double[] getScale()
        {
            return xform.getScaleXYZ();
        }

        /// <returns> true if a registration xform is available
        /// </returns>
        /// <summary>
        /// Check to see if registration is available.
        /// </summary>
        public virtual bool isRegistrationAvailable()
        {
            // The registration getters below dereference registrationXform, so call them only
            // after this returns true.
            return !(registrationXform == null);
        }

        /// <summary>
        /// Store registration xform.
        /// </summary>
        public virtual void setRegistrationXform(double[] rotation, double[] translation, double[] scale)
        {
            registrationXform = new lornevia.application.imaging.utilities.Xform(rotation, translation, scale);
        }

        /// <returns> the translation component of the registration xform
        /// </returns>
        /// <summary>
        /// Get the registration translation.
        /// </summary>
        public virtual double[] getRegistrationTranslation()
        {
            return registrationXform.getTranslation();
        }

        /// <returns> the rotation component of the registration xform
        /// </returns>
        /// <summary>
        /// Get the registration rotation.
        /// </summary>
        public virtual double[] getRegistrationRotation()
        {
            return registrationXform.getRotation();
        }

        /// <returns> the scale component of the registration xform
        /// </returns>
        /// <summary>
        /// Get the registration scale.
        /// </summary>
        public virtual double[] getRegistrationScale()
        {
            return registrationXform.getScaleXYZ();
        }

        /// <summary>
        /// Use registration xform instead of the stored xform.
        /// </summary>
        public virtual void useRegistrationXform()
        {
            // Translation is set first through setTranslation, which recalculates scrollDelta from
            // the registration translation.
            setTranslation(getRegistrationTranslation());
            setRotation(getRegistrationRotation());
            setScale(getRegistrationScale());
        }

        /// <summary>
        /// Calculate scroll delta from the z component of the transformed origin of the registration coordinate system.
        /// </summary>
        private void calculateDelta()
        {
            // The stored translation is treated as a point and mapped into image coordinates using
            // the first image of the partition's review. Its z component becomes the shift along
            // the slice axis.
            lornevia.toolkit.utility.Vector originT = new lornevia.toolkit.utility.Vector(xform.getTranslation());

            // This uses partition.review() without the stored view index, so it may read a
            // different view than the constructor did.
            lornevia.data.model.DataNode image = partition.review().image(new lornevia.data.DataPoint(0));
            lornevia.toolkit.utility.Matrix patientToImage = lornevia.imaging.ImageTransform.patientToImageMatrix(image);

            lornevia.toolkit.utility.Vector transformedOriginV = lornevia.toolkit.utility.Vector.multiply(patientToImage, originT);

            scrollDelta = transformedOriginV.z();
        }

        /// <summary>
        /// This orders boxed locations in ascending numeric order, following
        /// java.lang.Double.compareTo.
        /// </summary>
        public class LocationComparator : java.util.Comparator
        {
            public virtual int compare(object o1, object o2)
            {
                java.lang.Double location1 = (java.lang.Double)o1;
                java.lang.Double location2 = (java.lang.Double)o2;
                return location1.compareTo(location2);
            }

            public LocationComparator(LinkInfo enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            private LinkInfo enclosingInstance;
        }
    }
}
