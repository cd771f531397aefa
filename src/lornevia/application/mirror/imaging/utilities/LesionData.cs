/*
 * Tracks where a lesion graphic lies along the viewing normal of an MPR image and shows or hides
 * the graphic, its texts and its contour as the image moves. For MPR images, a LesionData stores
 * the projection of the graphic's position on the plane normal, attaches itself to the graphic as
 * an aspect keyed by the lesion manager, and listens to the image. When the image's position
 * attributes change, the listener recomputes visibility, and delete removes that listener.
 * scrollToLesion moves the base plane so the image reaches the graphic's location.
 */
using System;
using java.lang;
using java.util;

using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit.utility;
using lornevia.imaging;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.mirror.imaging.utilities
{

	public class LesionData
	{
		private ContextAspectFactory contextAspect;
		private DataSet graphic;
		private ArrayList textList;
		private DataNode image;
		private DataNode inputSeries;
		/// <summary>
		/// Signed distance of the graphic along the plane normal, as calculateLocation computes it;
		/// set only for MPR images or through setLocation.
		/// </summary>
		private double graphicLocation;
		private double[] position;
	
		private const double EPSILON = 0.0001;

		private StateChangeListener imageChanged;

		public LesionData(LesionManager lesionManager, DataNode image, DataSet graphic, 
			DataSet text)
		{
			imageChanged = new ImageChangedListener(this);

			// Stays null for non-MPR images, where initialize never reads the position.
			double[] imagePosition = null;
			textList = new ArrayList();
			if (ImageUtils.isMPRImage(image))
			{ 
				imagePosition = (double[])image.get(TagInfo.ImagePositionPatient).toArray();
			}
			initialize(lesionManager, image, graphic, text, imagePosition);
		}

		public LesionData(LesionManager lesionManager, DataNode image, DataSet graphic, 
			DataSet text, double[] imagePosition)
		{
			imageChanged = new ImageChangedListener(this);

			textList = new ArrayList();
			initialize(lesionManager, image, graphic, text, imagePosition);
		}

		private void initialize(LesionManager lesionManager, DataNode image, DataSet graphic, 
			DataSet text, double[] imagePosition)
		{
			contextAspect = (ContextAspectFactory) 
				ContextBroker.bindToObject("#ImagingContext");
			this.graphic = graphic;
			this.image = image;
			// The first text may be null; updateLesionVisibility skips null entries.
			textList.add(text);

			// Kept so the listener can tell when the image later takes its input from another
			// series.
			inputSeries = DataModelUtil.getSourceSeriesFromImage(image);

			if (ImageUtils.isMPRImage(image))
			{ 
				image.addListener(imageChanged);
				// Attaches this object to the graphic, using the lesion manager as the aspect key.
				graphic.setAspect(lesionManager, 0, this);
				position = imagePosition;
				graphicLocation = calculateLocation(image, position);
				updateLesionVisibility();
			}
		}

		public virtual void delete()
		{
			// Mirrors initialize, which adds the listener only for MPR images.
			if (ImageUtils.isMPRImage(image))
			{
				image.removeListener(imageChanged);
			}
		}

		private void  updateLesionVisibility()
		{
			double imageLocation = location(image);
			// The tolerance is the first pixel-size component capped at 5. With pixel size 0.7,
			// the image at 10.0 and the graphic at 10.5, the gap of 0.5 is below 0.7, so the
			// graphic, the texts and the contour are all marked "Y".
			double distance = java.lang.Math.min(5, 
				lornevia.imaging.ImageTransform.imagePixelSize(image)[0]);
			string visible = java.lang.Math.abs(imageLocation - graphicLocation) < distance ? 
				"Y" : "N";
			graphic.setAt(537350160, 0, visible);
			
			for (int i = 0; i < textList.size(); i++)
			{
				if (textList.get(i) != null)
					((DataSet) textList.get(i)).setAt(537350192, 0, visible);
			}
			DataSet contourGraphic = (DataSet) graphic.aspects(contextAspect).get(
				801);
			if (contourGraphic != null)
			{
				// Both contour flags are set inside one update bracket.
				contourGraphic.beginUpdate();
				contourGraphic.setAt(537350164, 0, visible);
				contourGraphic.setAt(537350160, 0, visible);
				contourGraphic.endUpdate();
			}
		}

		public virtual double getLocation() 
		{
			return graphicLocation;
		}
		
		public virtual void setLocation(double location) 
		{
			graphicLocation = location;
			updateLesionVisibility();
		}

		public virtual void addText(DataSet text) 
		{
			textList.add(text);
		}

		public virtual double[] getPosition() 
		{
			// Returns a copy so callers cannot change the stored position.
			if (position != null)
				return (double[])position.Clone();
			else
				return null;
		}

		/// <summary>
		/// Scrolls the image to make the object associated with the specified graphic visible
		/// and to display the object at the center of its home image.
		/// </summary>
		public virtual void scrollToLesion()
		{
			if (ImageUtils.isMPRImage(image))
			{ 
				double imageLocation = location(image);

				// Set the center of the basePlane so that the origin is at the point of
				// the basePlane closest to the selected object
				DataSet basePlane = (DataSet) image.select(".//volume:BasePlane")[0];
				double[] basePlaneOrigin = (double[])basePlane.get(537350422).toArray();
				double[] basePlaneNormal = (double[])basePlane.get(537350423).toArray();
				Vector position = new Vector(basePlaneOrigin[0], 
					basePlaneOrigin[1], basePlaneOrigin[2]);
				Vector normal = new Vector(basePlaneNormal[0],
					basePlaneNormal[1], basePlaneNormal[2]);
				normal.normalize();
				// Shifts the origin by the gap between graphic and image along the unit normal.
				// With the image at 10 and the graphic at 14, the origin moves 4 units along the
				// normal, which puts the image plane at the graphic.
				Vector centerPosition = position.add(normal.scale(graphicLocation - imageLocation));
				// Set the origin to the point of the base plane that is closest to the graphic.
				basePlane.set(537350422, Vector.toArray(centerPosition));
			}
		}

		private bool closeEnough(double v1, double v2) 
		{
			return closeEnough(v1, v2, EPSILON);
		}

		private bool closeEnough(double v1, double v2, double epsilon) 
		{
			return (java.lang.Math.abs(v2 - v1) <= epsilon);
		}

		public static double location(DataSet image) 
		{
			double[] position = (double[])image.get(2097202).toArray();
			return calculateLocation(image, position);
		}
		
		/// <summary>
		/// Projects the position onto the unit normal of the image's plane transform, reached
		/// through volume and frame of reference. A normal of (0,0,2) and a position of (3,4,12)
		/// give 12.
		/// </summary>
		public static double calculateLocation(DataSet image, double[] position) 
		{
			Vector positionVector = new Vector(position);
			DataSet volume = image.getDataSetAt(537350401, 0);
			DataSet frameOfReference = volume.getDataSetAt(537350402, 0);
			DataSet planeTransform = frameOfReference.getDataSetAt(537350408, 0);
			Vector normal = new Vector((double[])planeTransform.get(537350423).toArray());
			normal.normalize();
			return Vector.scalarproduct(normal, positionVector);
		}

		public class ImageChangedListener 
			: StateChangeListener
		{
			private LesionData owner;

			public ImageChangedListener(LesionData owner)
			{
				this.owner = owner;
			}

			public virtual void occurred(System.Object source, StateChangeEvent changeEvent)
			{
				// Recurrent events are ignored entirely.
				if (changeEvent.isRecurrent())
				{
					return ;
				}
				DataNode currentInputLesions = DataModelUtil.getSourceSeriesFromImage(owner.image);
				// This is a reference comparison. Once the image takes its input from another
				// series, the listener detaches itself and stops updating.
				if (currentInputLesions != owner.inputSeries)
				{
					owner.image.removeListener(owner.imageChanged);
					return ;
				}
				bool refresh = false;
				// One matching attribute change is enough, so visibility is recomputed at most
				// once per event.
				for (int i = 0; i < changeEvent.size(); i++)
				{
					StateChange change = changeEvent.get(i);
					if (change is AttributeStateChange)
					{
						int tag = ((AttributeStateChange) change).definition().getTag();
						if (tag == TagInfo.ImagePositionPatient || 
							tag == 2097207)
						{
							refresh = true;
							break;
						}
					}
				}
				if (refresh)
				{
					owner.updateLesionVisibility();
				}
			}
		}
	}
}
