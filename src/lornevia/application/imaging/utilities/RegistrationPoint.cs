/*
 * Marks one 3D point on every image of a viewer's first data view, using a marker graphic and a
 * numbered text label per image. The images, their presentations and the per-image graphics and
 * texts are parallel arrays sharing one index. Each graphic and text sits in a type-4 graphic
 * annotation on that image's presentation. Whenever the point or an image's position or
 * orientation changes, each marker is shown only where the point lies within one pixel size of
 * that image's plane. Colours report state: yellow inactive, red active, green paired.
 */
using System;

namespace lornevia.application.imaging.utilities
{
	public class RegistrationPoint
	{
		/// <summary>
		/// Shared by all instances and bound once when the class is initialised; used to tag newly
		/// created annotations.
		/// </summary>
		private static readonly lornevia.core.ContextAspectFactory contextAspect = (lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext");
		private static readonly int inactiveColour = Colour.colour(java.awt.Color.yellow);
		private static readonly int activeColour = Colour.colour(java.awt.Color.red);
		private static readonly int pairedColour = Colour.colour(java.awt.Color.green);
		private readonly string markerImage;
		/// <summary>
		/// Parallel to images and presentations: index i holds the marker and label drawn on image
		/// i.
		/// </summary>
		public lornevia.data.model.DataSet[] graphics;
		public lornevia.data.model.DataSet[] texts;
		private lornevia.toolkit.utility.Vector point;
		private readonly lornevia.imaging.viewer.Viewer viewer;
		private lornevia.data.model.DataSet[] images;
		private lornevia.data.model.DataSet[] presentations;
		private java.lang.Integer pointId;
		private bool paired;
		private lornevia.data.model.StateChangeListener imageChanged;
		private const double defaultEpsilon = 0.0001;

		public RegistrationPoint(lornevia.imaging.viewer.Viewer viewer)
			: this(viewer, "seedMarker.png")
		{
		}

		public RegistrationPoint(lornevia.imaging.viewer.Viewer viewer, string markerImage)
		{
			this.point = null;
			this.paired = false;
			this.imageChanged = new ImageChangeListener(this);
			lornevia.application.imaging.utilities.SeedMarkers.init();
			this.markerImage = markerImage;
			this.viewer = viewer;
			this.images = this.getAllImages();
			this.presentations = this.getAllPresentations();
			// The sizes come from the same data view length that getAllPresentations uses, so each
			// index is valid in all four arrays.
			this.graphics = new lornevia.data.model.DataSet[this.images.Length];
			this.texts = new lornevia.data.model.DataSet[this.images.Length];
			for (int index = 0; index < this.images.Length; index++)
			{
				this.graphics[index] = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Graphic);
				this.graphics[index].beginUpdate();
				this.graphics[index].setAt(536940624, 0, markerImage);
				this.graphics[index].setAt(536940628, 0, 0.0);
				this.graphics[index].set(7340068, "N");
				this.graphics[index].setAt(536940629, 0, inactiveColour);
				this.graphics[index].endUpdate();
				this.texts[index] = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Text);
				this.texts[index].beginUpdate();
				// Labels start with empty text and are not attached here; setId or addGraphics
				// attaches them.
				this.texts[index].setAt(7340038, 0, "");
				this.texts[index].setAt(536940672, 0, "TOPRIGHT");
				this.texts[index].setAt(536940707, 0, inactiveColour);
				this.texts[index].setAt(536940709, 0, 0);
				this.texts[index].setAt(537350196, 0, 7);
				this.texts[index].endUpdate();
				// Only the marker is attached now; the image listener lets later geometry changes
				// move or hide it.
				lornevia.data.model.DataSet annotation = this.getRegistrationGraphicAnnotation(this.presentations[index], true);
				annotation.add(7340041, this.graphics[index]);
				this.images[index].addListener(this.imageChanged);
			}
		}

		/// <summary>
		/// Detaches this point from each image. If the annotation holds more than one graphic, only
		/// this point's text and graphic are removed so other points remain. Otherwise the
		/// annotation itself is removed, and the whole annotation sequence goes if it is the only
		/// one. Afterwards graphics and texts are empty, so the loops in activate, deactivate,
		/// setId and updatePointLocation do nothing, and hasGraphic returns false.
		/// </summary>
		public virtual void dispose()
		{
			for (int index = 0; index < this.graphics.Length; index++)
			{
				this.images[index].removeListener(this.imageChanged);
				lornevia.data.model.DataSet annotation = this.getRegistrationGraphicAnnotation(this.presentations[index], false);
				if (annotation != null)
				{
					if (annotation.contains(7340041) && annotation.sizeOf(7340041) > 1)
					{
						annotation.remove(7340040, this.texts[index]);
						annotation.remove(7340041, this.graphics[index]);
					}
					else if (this.presentations[index].sizeOf(7340033) == 1)
					{
						this.presentations[index].remove(7340033);
					}
					else
					{
						this.presentations[index].remove(7340033, annotation);
					}
				}
			}
			this.graphics = new lornevia.data.model.DataSet[0];
			this.texts = new lornevia.data.model.DataSet[0];
		}

		/// <summary>
		/// Colours the marker and label red on every image, whatever the paired state.
		/// </summary>
		public virtual void activate()
		{
			for (int index = 0; index < this.graphics.Length; index++)
			{
				this.graphics[index].setAt(536940629, 0, activeColour);
				this.texts[index].setAt(536940707, 0, activeColour);
			}
		}

		public virtual void deactivate()
		{
			int colour = !this.paired ? inactiveColour : pairedColour;
			for (int index = 0; index < this.graphics.Length; index++)
			{
				this.graphics[index].setAt(536940629, 0, colour);
				this.texts[index].setAt(536940707, 0, colour);
			}
		}

		/// <summary>
		/// Reattaches markers wherever the annotation no longer holds this point's graphic. Fresh
		/// copies replace the stored graphic and text, so hasGraphic then matches the copies. The
		/// position is refreshed when a point is set.
		/// </summary>
		public virtual void addGraphics()
		{
			for (int index = 0; index < this.images.Length; index++)
			{
				lornevia.data.model.DataSet annotation = this.getRegistrationGraphicAnnotation(this.presentations[index], true);
				if (!annotation.contains(7340041, this.graphics[index]))
				{
					this.graphics[index] = (lornevia.data.model.DataSet)this.graphics[index].copy();
					this.texts[index] = (lornevia.data.model.DataSet)this.texts[index].copy();
					annotation.add(7340041, this.graphics[index]);
					annotation.add(7340040, this.texts[index]);
				}
			}
			if (this.point != null)
			{
				this.updatePointLocation();
			}
		}

		public virtual lornevia.imaging.viewer.Viewer getViewer()
		{
			return this.viewer;
		}

		public virtual lornevia.toolkit.utility.Vector getPoint()
		{
			return this.point;
		}

		public virtual void setPoint(lornevia.toolkit.utility.Vector point)
		{
			this.point = point;
			this.updatePointLocation();
		}

		/// <summary>
		/// The 2D image coordinate is given z 0 and converted to patient space before storing,
		/// which also repositions the markers.
		/// </summary>
		public virtual void setPoint(lornevia.data.model.DataSet image, java.awt.geom.Point2D imgpoint)
		{
			this.setPoint(lornevia.imaging.ImageTransform.imageToPatient(image, new lornevia.toolkit.utility.Vector(imgpoint.getX(), imgpoint.getY(), 0.0), true));
		}

		public virtual double[] getPointArray()
		{
			return lornevia.toolkit.utility.Vector.toArray(this.point);
		}

		/// <summary>
		/// id must not be null, since intValue is called on it. The id goes on both graphic and
		/// text and becomes the label text; the label is attached if its annotation lacks it.
		/// </summary>
		public virtual void setId(java.lang.Integer id)
		{
			this.pointId = id;
			for (int index = 0; index < this.graphics.Length; index++)
			{
				this.graphics[index].setAt(536940699, 0, id.intValue());
				this.texts[index].beginUpdate();
				this.texts[index].setAt(536940699, 0, id.intValue());
				this.texts[index].setAt(7340038, 0, id.ToString());
				this.texts[index].endUpdate();
				lornevia.data.model.DataSet annotation = this.getRegistrationGraphicAnnotation(this.presentations[index], true);
				if (!annotation.contains(7340040, this.texts[index]))
				{
					annotation.add(7340040, this.texts[index]);
				}
			}
		}

		public virtual java.lang.Integer getId()
		{
			return this.pointId;
		}

		/// <summary>
		/// Calling deactivate applies the new colour at once, which also ends a red active state.
		/// </summary>
		public virtual void setPaired(bool isPaired)
		{
			this.paired = isPaired;
			this.deactivate();
		}

		public virtual bool isPaired()
		{
			return this.paired;
		}

		/// <summary>
		/// Projects the patient-space point into this image, keeps only its x and y as floats, and
		/// places both marker and label there with their visibility flags set to Y.
		/// </summary>
		private void showPoint(int index)
		{
			lornevia.toolkit.utility.Vector imagePoint = lornevia.imaging.ImageTransform.patientToImage(this.images[index], this.point, true);
			float[] location = new float[] { (float)imagePoint.get(0), (float)imagePoint.get(1) };
			this.graphics[index].beginUpdate();
			this.graphics[index].set(7340066, location);
			this.graphics[index].setAt(536940624, 0, this.markerImage);
			this.graphics[index].setAt(537350164, 0, "Y");
			this.graphics[index].endUpdate();
			this.texts[index].beginUpdate();
			this.texts[index].setAt(537350192, 0, "Y");
			this.texts[index].set(7340052, location);
			this.texts[index].endUpdate();
		}

		/// <summary>
		/// Clears the same visibility flags showPoint sets; the stored location is left as it was.
		/// </summary>
		private void hidePoint(int index)
		{
			this.graphics[index].setAt(537350164, 0, "N");
			this.texts[index].setAt(537350192, 0, "N");
		}

		/// <summary>
		/// For each image, the plane normal is the cross product of the row and column directions
		/// in its orientation. The distance is taken from the point to the plane through its
		/// position. Example: position (0,0,10) and directions (1,0,0) and (0,1,0) give normal
		/// (0,0,1). Point (5,5,10.3) is then 0.3 away and shows at pixel size 0.5, while (5,5,11),
		/// at 1.0, is hidden. Does nothing while no point is set.
		/// </summary>
		public virtual void updatePointLocation()
		{
			if (this.point != null)
			{
				for (int index = 0; index < this.graphics.Length; index++)
				{
					double[] position = (double[])this.images[index].get(2097202).toArray();
					double[] orientation = (double[])this.images[index].get(2097207).toArray();
					lornevia.toolkit.utility.Vector rowDirection = new lornevia.toolkit.utility.Vector(orientation[0], orientation[1], orientation[2]);
					lornevia.toolkit.utility.Vector columnDirection = new lornevia.toolkit.utility.Vector(orientation[3], orientation[4], orientation[5]);
					lornevia.toolkit.utility.Vector normal = rowDirection.vectorproduct(columnDirection);
					lornevia.toolkit.utility.Vector origin = new lornevia.toolkit.utility.Vector(position[0], position[1], position[2]);
					lornevia.toolkit.utility.Vector offset = this.point.subtract(origin);
					double distance = Math.Abs(lornevia.toolkit.utility.Vector.scalarproduct(offset, normal));
					// The tolerance is the image's first pixel size value.
					if (this.closeEnough(distance, 0.0, lornevia.imaging.ImageTransform.imagePixelSize(this.images[index])[0]))
					{
						this.showPoint(index);
					}
					else
					{
						this.hidePoint(index);
					}
				}
			}
		}

		public virtual bool hasGraphic(lornevia.data.model.DataSet graphic)
		{
			for (int index = 0; index < this.graphics.Length; index++)
			{
				if (graphic == this.graphics[index])
				{
					return true;
				}
			}
			return false;
		}

		private lornevia.data.model.DataSet[] getAllImages()
		{
			lornevia.data.DataView dataView = this.getFirstDataView(this.viewer);
			int count = dataView.length(0);
			lornevia.data.model.DataSet[] result = new lornevia.data.model.DataSet[count];
			for (int index = 0; index < count; index++)
			{
				result[index] = dataView.image(new lornevia.data.DataPoint(index));
			}
			return result;
		}

		private lornevia.data.model.DataSet[] getAllPresentations()
		{
			lornevia.data.DataView dataView = this.getFirstDataView(this.viewer);
			int count = dataView.length(0);
			lornevia.data.model.DataSet[] result = new lornevia.data.model.DataSet[count];
			for (int index = 0; index < count; index++)
			{
				result[index] = dataView.presentation(new lornevia.data.DataPoint(index));
			}
			return result;
		}

		/// <summary>
		/// Picks the data view on the viewer's DATA port. It uses the pin named on the first
		/// Renderer node of the viewer model, or the port's first pin when that name is empty or
		/// absent.
		/// </summary>
		private lornevia.data.DataView getFirstDataView(lornevia.imaging.viewer.Viewer viewer)
		{
			lornevia.data.model.DataSet renderer = (lornevia.data.model.DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
			string pinName = renderer.getStringAt(1074221570, 0, "");
			lornevia.core.Port dataPort = viewer.port("#DataPort");
			if (pinName.Equals(""))
			{
				return (lornevia.data.DataView)((lornevia.core.Pin)dataPort.pins().get(0)).wire();
			}
			return (lornevia.data.DataView)dataPort.pin(pinName).wire();
		}

		private bool closeEnough(double v1, double v2)
		{
			return this.closeEnough(v1, v2, defaultEpsilon);
		}

		/// <summary>
		/// Inclusive bound: a difference exactly equal to epsilon counts as close.
		/// </summary>
		private bool closeEnough(double v1, double v2, double epsilon)
		{
			return Math.Abs(v2 - v1) <= epsilon;
		}

		/// <summary>
		/// Returns the first annotation on the presentation whose private annotation type is 4. If
		/// there is none and create is true, a new one is made, marked 4 in both its context aspect
		/// and its private attribute so later lookups find it, and appended. With create false it
		/// returns null.
		/// </summary>
		private lornevia.data.model.DataSet getRegistrationGraphicAnnotation(lornevia.data.model.DataSet presentation, bool create)
		{
			lornevia.data.model.DataSet annotation = null;
			if (presentation.contains(7340033) && presentation.sizeOf(7340033) > 0)
			{
				lornevia.data.model.DataSet[] annotations = (lornevia.data.model.DataSet[])presentation.get(7340033).toArray();
				for (int index = 0; index < annotations.Length; index++)
				{
					int annotationType = annotations[index].getIntAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, 0);
					if (annotationType == 4)
					{
						annotation = annotations[index];
						break;
					}
				}
			}
			if (annotation == null)
			{
				if (create)
				{
					annotation = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
					annotation.aspects(contextAspect).set(700, new java.lang.Integer(4));
					annotation.setAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, 4);
					presentation.add(7340033, annotation);
				}
			}
			return annotation;
		}

		/// <summary>
		/// Recomputes marker placement only when a non-recurrent event changes one of the two image
		/// attributes that updatePointLocation reads as position and orientation.
		/// </summary>
		public class ImageChangeListener : lornevia.data.model.StateChangeListener
		{
			private RegistrationPoint owner;

			public virtual void occurred(object source, lornevia.data.model.StateChangeEvent @event)
			{
				if (@event.isRecurrent())
				{
					return;
				}
				bool geometryChanged = false;
				for (int index = 0; index < @event.size(); index++)
				{
					lornevia.data.model.StateChange change = @event.get(index);
					if (change is lornevia.data.model.AttributeStateChange)
					{
						int tag = ((lornevia.data.model.AttributeStateChange)change).definition().getTag();
						if (tag == 2097202 || tag == 2097207)
						{
							geometryChanged = true;
							break;
						}
					}
				}
				if (geometryChanged)
				{
					this.owner.updatePointLocation();
				}
			}

			public ImageChangeListener(RegistrationPoint owner)
			{
				this.owner = owner;
			}
		}
	}
}
