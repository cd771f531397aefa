/*
 * Flips and rotates the displayed images by editing the spatial transformation data of their
 * presentations. On "#start", `setupPresentationAspects` pairs each presentation with the image at
 * the same index. It creates a default displayed area selection and spatial transformation where
 * these are missing, and it collects one GeomTrafo per distinct area or transformation. Each
 * "#start" or "#continue" then applies the requested flip or turn to every collected GeomTrafo.
 * "#stop" empties the list, so "#continue" and "#stop" rely on a list built by an earlier
 * "#start".
 */
using System;
using java.util;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using GeomTrafo = lornevia.imaging.GeomTrafo;

namespace lornevia.application.imaging.interactors
{
	public class SpatialTransformation : KernelInteractor
	{
        [JavaFlags(0)]
        public ArrayList m_activeGT;

        [JavaFlags(4)]
        override public bool action(string mode, string phase)
        {
            Event e = getEvent();
            if (e == null)
                return false;

            if (String.Equals(phase, "#start", StringComparison.CurrentCultureIgnoreCase)
                || String.Equals(phase, "#continue", StringComparison.CurrentCultureIgnoreCase))
            {

                if (String.Equals(phase, "#start", StringComparison.CurrentCultureIgnoreCase))
                {
                    setupPresentationAspects();
                }

                if (String.Equals(mode, "flip", StringComparison.CurrentCultureIgnoreCase))
                {
                    flip();
                }
                else if (String.Equals(mode, "flipHorizontal", StringComparison.CurrentCultureIgnoreCase))
                {
                    // A turn of 180 followed by a flip gives the mirror on the other axis.
                    rotate(180);
                    flip();
                }
                else if (String.Equals(mode, "rotate", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Clockwise is 90, and counter-clockwise is done as a turn of 270.
                    rotate(90);
                }
                else if (String.Equals(mode, "rotateCounterClockwise", StringComparison.CurrentCultureIgnoreCase))
                {
                    rotate(270);
                }
            }

            if (String.Equals(phase, "#stop", StringComparison.CurrentCultureIgnoreCase))
            {
                m_activeGT.clear();
            }

            return false;
        }
		
		public virtual void  flip()
		{
			GeomTrafo currentGT = null;
			for (int i = 0; i < m_activeGT.size(); i++)
			{
				currentGT = (GeomTrafo) m_activeGT.get(i);
				currentGT.flip();
			}
		}
		
		/// <summary>
		/// Passes `delta` unchanged to every active GeomTrafo.
		/// </summary>
		public virtual void  rotate(int delta)
		{
			GeomTrafo currentGT = null;
			for (int i = 0; i < m_activeGT.size(); i++)
			{
				currentGT = (GeomTrafo) m_activeGT.get(i);
				currentGT.turn(delta);
			}
		}
		
		public virtual bool  setupPresentationAspects()
		{
			DataSet[] pres = presentations();
			DataSet[] img = images();
			m_activeGT = new ArrayList();
			
			for (int ipres = 0; ipres < pres.Length; ipres++)
			{
				DataSet presentation = pres[ipres];
				// The images array is indexed by presentation index, so both arrays must line up.
				// A pair with either side null is skipped.
				DataSet image = img[ipres];
				
				if (image == null || presentation == null)
                    continue;

				if (!presentation.contains(Dicom.DisplayedAreaSelection))
				{
					DataSet displayed = lornevia.core.ContextBroker.infospace().createDataSet(Dicom.DisplayedAreaSelection);
					// A missing area selection defaults to scale to fit, using the image's column
					// and row counts (0x100 each when absent) next to a fixed {1, 1}.
					int[] zoom = new int[]{image.getIntAt(Dicom.ColumnCount, 0, 0x100), image.getIntAt(Dicom.RowCount, 0, 0x100)};
					displayed.set(Dicom.PresentationSizeMode, new String("SCALE TO FIT".ToCharArray()));
					displayed.set(7340114, new int[]{1, 1});
					displayed.set(7340115, zoom);
					presentation.set(7340122, displayed);
				}
				
				for (int area = 0; area < ((SequenceAttribute) presentation.get(Dicom.DisplayedAreaSelection)).size(); area++)
				{
					DataSet displayedArea = ((SequenceAttribute) presentation.get(Dicom.DisplayedAreaSelection)).get(area);
					DataSet spatialTransformation = null;
					if (presentation.contains(536940650))
					{
						// An existing spatial transformation is read per displayed area; if the
						// sequence has fewer items than areas, the area is skipped.
						spatialTransformation = presentation.getDataSetAt(536940650, area, null);
						if (spatialTransformation == null)
							continue;
					}
					else
					{
						spatialTransformation = lornevia.core.ContextBroker.infospace().createDataSet(Dicom.SpatialTransformation);
						if (spatialTransformation == null)
							continue;

						spatialTransformation.set(Dicom.HorizontalFlip, new String("N".ToCharArray()));
						spatialTransformation.setAt(Dicom.Rotation, 0, 0);
						
						// A newly created transformation is stored on the presentation. With two
						// areas and no transformation, area 0 creates one; area 1 then finds the
						// tag present but no item at index 1, so it is skipped.
						presentation.set(536940650, spatialTransformation);
					}

					GeomTrafo newGT = new GeomTrafo(displayedArea, spatialTransformation);
					
					bool isDuplicateGT = false;
					GeomTrafo existing = null;
					for (int gtIndex = 0; gtIndex < m_activeGT.size(); gtIndex++)
					{
						existing = (GeomTrafo) m_activeGT.get(gtIndex);
						// Matching is by reference on either the transformation or the displayed
						// area. A transformation shared by several presentations is therefore
						// flipped or turned only once per action.
						if (existing.getSpatialTransformation() != null && existing.getSpatialTransformation() == spatialTransformation || existing.getDisplayedArea() != null && existing.getDisplayedArea() == displayedArea)
						{
							isDuplicateGT = true;
							break;
						}
					}
					if (!isDuplicateGT)
					{
						m_activeGT.add(newGT);
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// String constants equal to the mode names compared in `action`. The private constructor
		/// prevents instances.
		/// </summary>
		private class MODE
		{
			public const string flip = "flip";
			public const string flipHorizontal = "flipHorizontal";
			public const string rotate = "rotate";
			public const string rotateCounterClockwise = "rotateCounterClockwise";

			private MODE()
			{
			}
		}
	}
}
