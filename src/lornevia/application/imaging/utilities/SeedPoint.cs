/*
 * Marks one 3D seed point on up to three reformat images shown in a viewer. The constructor
 * collects those images from the viewer's data port, along with their presentation states, base
 * planes and cells. It then attaches one marker graphic to each presentation's graphic annotation.
 * Whenever the point is set or a reformat image changes, updateSeedLocation tests the point's
 * distance from each image's base plane. It then calls showSeed or hideSeed for that slot. dispose
 * detaches the graphics and listeners and clears every slot.
 */
using System;

namespace lornevia.application.imaging.utilities
{
	public class SeedPoint
	{
		public const int triangleHalfWidth = 3;
		
		private const Double defaultEpsilon = 0.0001;
		private readonly String markerImage;
		private readonly lornevia.imaging.viewer.Viewer viewer;
		public lornevia.data.model.DataSet[] graphic = new lornevia.data.model.DataSet[3];
		private lornevia.toolkit.utility.Vector point;
		private lornevia.data.model.DataSet[] reformatImages = new lornevia.data.model.DataNode[3];
		private lornevia.data.model.DataSet[] reformatPlanes = new lornevia.data.model.DataSet[3];
		private lornevia.data.model.DataSet[] reformatStates = new lornevia.data.model.DataSet[3];
		private lornevia.imaging.viewer.Viewer.Cell[] cells = new lornevia.imaging.viewer.Viewer.Cell[3];
		private const String REFORMAT = "REFORMAT";
		private lornevia.data.model.StateChangeListener imageChanged;
		
		/// <summary>
		/// Recomputes seed placement on any state change of a reformat image; the constructor
		/// registers it on each selected image.
		/// </summary>
		public class SeedPointImageChanged : lornevia.data.model.StateChangeListener
		{
			private void InitBlock(SeedPoint enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private SeedPoint enclosingInstance;
			virtual public void  occurred(Object source, lornevia.data.model.StateChangeEvent e)
			{
				enclosingInstance.updateSeedLocation();
			}
			public SeedPointImageChanged(SeedPoint enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
		}
		public SeedPoint(lornevia.imaging.viewer.Viewer viewer):this(viewer, "seedMarker.png")
		{
		}
		public SeedPoint(lornevia.imaging.viewer.Viewer viewer, String markerImage)
		{
			imageChanged = new SeedPointImageChanged(this);
			SeedMarkers.init();
			this.markerImage = markerImage;
			this.viewer = viewer;
			lornevia.data.model.DataSet[] images = GetAllImages();
			lornevia.data.model.DataSet[] presentations = GetAllPresentations();
			int count = 0;
			// images and presentations come from the same data view in the same index order, so
			// images[i] pairs with presentations[i].
			for (int i = 0; i < images.Length; i++)
			{
				lornevia.data.model.DataSet render3d = (lornevia.data.model.DataSet)images[i].select(".//volume:Render3D")[0];
				if (render3d != null)
				{
					String type = render3d.getStringAt(537350473, 0, "");
					// Only images whose Render3D string equals REFORMAT, ignoring case, fill a
					// slot; count is the next free slot.
					if (String.Equals(type, REFORMAT, StringComparison.OrdinalIgnoreCase))
					{
						reformatImages[count] = images[i];
						reformatStates[count] = presentations[i];
						reformatPlanes[count] = lornevia.application.data.utilities.Render3dModel.getBasePlane(images[i]);
						cells[count] = GetCell(images[i]);
						reformatImages[count].addListener(imageChanged);
						count++;
					}
				}
			}
			// Each of the three slots is read here, so the viewer must supply three reformat
			// images.
			for (int i = 0; i < 3; i++)
			{
				graphic[i] = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Graphic);
				graphic[i].setAt(536940624, 0, markerImage);
				graphic[i].setAt(536940628, 0, 0.0);
				graphic[i].set(7340068, "N");
				lornevia.data.model.DataSet gannotations = null;
				// Reuses the first existing graphic annotation of the presentation, or creates one
				// and adds it, so the marker always has a parent.
				if (reformatStates[i].contains(7340033) && reformatStates[i].sizeOf(7340033) > 0)
					gannotations = (lornevia.data.model.DataSet) reformatStates[i].getAt(7340033, 0);
				else
				{
					gannotations = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
					reformatStates[i].add(7340033, gannotations);
				}
				gannotations.add(7340041, graphic[i]);
			}
			if (point != null)
				updateSeedLocation();
		}
		
		public virtual void  dispose()
		{
			// The graphic[i] null check makes a second dispose skip slots already cleared.
			for (int i = 0; i < 3; i++)
			{
				if (graphic[i] != null)
				{
					lornevia.data.model.DataSet graphicAnnotation = null;
					if (reformatStates[i].contains(7340033))
						graphicAnnotation = (lornevia.data.model.DataSet) reformatStates[i].getAt(7340033, 0, null);
					if (graphicAnnotation != null)
						graphicAnnotation.remove(7340041, graphic[i]);
					graphic[i] = null;
					reformatImages[i].removeListener(imageChanged);
					reformatImages[i] = null;
					reformatStates[i] = null;
					reformatPlanes[i] = null;
					cells[i] = null;
				}
			}
		}
		
		public virtual void  activate()
		{
		}
		
		public virtual void  deactivate()
		{
		}
		
		public virtual lornevia.imaging.viewer.Viewer getViewer()
		{
			return viewer;
		}
		
		public virtual lornevia.toolkit.utility.Vector getPoint()
		{
			return point;
		}
		
		public virtual void  setPoint(lornevia.toolkit.utility.Vector point)
		{
			// Setting the point immediately re-evaluates visibility in all three slots.
			this.point = point;
			updateSeedLocation();
		}
		
		public virtual void  setPoint(lornevia.data.model.DataSet image, java.awt.geom.Point2D imgpoint)
		{
			// The 2D image point gets z = 0 before conversion to patient coordinates.
			setPoint(lornevia.imaging.ImageTransform.imageToPatient(image, new lornevia.toolkit.utility.Vector(imgpoint.getX(), imgpoint.getY(), 0.0), true));
		}
		
		public virtual double[] getPointArray()
		{
			return lornevia.toolkit.utility.Vector.toArray(point);
		}
		
		private void  showSeed(int index)
		{
			// Maps the patient-space point into this reformat image's 2D coordinates; only x and y
			// are stored on the graphic.
			lornevia.toolkit.utility.Vector imgPoint = lornevia.imaging.ImageTransform.patientToImage(reformatImages[index], point, true);
			float[] points = null;
			points = new float[]{(float) imgPoint.get(0), (float) imgPoint.get(1)};
			graphic[index].set(7340066, points);
			graphic[index].setAt(536940624, 0, markerImage);
			// Sets the flag that hideSeed replaces with N.
			graphic[index].setAt(537350164, 0, "Y");
		}
		
		private void  hideSeed(int index)
		{
			graphic[index].setAt(537350164, 0, "N");
		}
		
		private void  updateSeedLocation()
		{
			// With no point set, no slot changes.
			if (point != null)
				for (int i = 0; i < 3; i++)
				{
					// Distance is |(point − R) · u| with u normalized, so the length of the vector
					// at the second tag does not matter. Example: R = (0,0,0), u = (0,0,2) →
					// (0,0,1), point (5,5,0.3) gives 0.3. With a first pixel size of 0.5 the seed
					// shows; with 0.2 it hides.
					lornevia.toolkit.utility.Vector R = new lornevia.toolkit.utility.Vector((Double[])reformatPlanes[i].get(537350422).toArray());
					lornevia.toolkit.utility.Vector u = new lornevia.toolkit.utility.Vector((Double[])reformatPlanes[i].get(537350423).toArray());
					u.normalize();
					lornevia.toolkit.utility.Vector RP = point.subtract(R);
					Double distance = System.Math.Abs(lornevia.toolkit.utility.Vector.scalarproduct(RP, u));
					if (closeEnough(distance, 0.0, lornevia.imaging.ImageTransform.imagePixelSize(reformatImages[i])[0]))
						showSeed(i);
					else
						hideSeed(i);
				}
		}
		
		public virtual bool hasGraphic(lornevia.data.model.DataSet graphic)
		{
			// Compares by reference, not by content.
			return graphic == this.graphic[0] || graphic == this.graphic[1] || graphic == this.graphic[2];
		}
		
		private lornevia.data.model.DataSet[] GetAllImages()
		{
			// Reads only the first pin of the viewer's data port.
			lornevia.data.DataView dataView = (lornevia.data.DataView) ((lornevia.core.Pin) viewer.port("#DataPort").pins().get(0)).wire();
			
			int dataLength = dataView.length(0);
			
			lornevia.data.model.DataSet[] images = new lornevia.data.model.DataSet[dataLength];
			for (int i = 0; i < dataLength; i++)
				images[i] = dataView.image(new lornevia.data.DataPoint(i));
			return images;
		}
		
		private lornevia.data.model.DataSet[] GetAllPresentations()
		{
			lornevia.data.DataView dataView = (lornevia.data.DataView) ((lornevia.core.Pin) viewer.port("#DataPort").pins().get(0)).wire();
			
			int dataLength = dataView.length(0);
			
			lornevia.data.model.DataSet[] images = new lornevia.data.model.DataSet[dataLength];
			for (int i = 0; i < dataLength; i++)
				images[i] = dataView.presentation(new lornevia.data.DataPoint(i));
			return images;
		}
		
		/// <summary>
		/// Matches by reference between the image and the image of each cell's data point; returns
		/// null when no cell shows it.
		/// </summary>
		private lornevia.imaging.viewer.Viewer.Cell GetCell(lornevia.data.model.DataSet image)
		{
			lornevia.data.DataView dataView = (lornevia.data.DataView) ((lornevia.core.Pin) viewer.port("#DataPort").pins().get(0)).wire();
			
			for (int i = 0; i < viewer.cellCount(); i++)
			{
				lornevia.imaging.viewer.Viewer.Cell cell = viewer.cell(i);
				lornevia.data.DataPoint dp = cell.getDataPoint();
				if (image == dataView.image(dp))
					return cell;
			}
			return null;
		}
		
		private bool closeEnough(Double v1, Double v2)
		{
			return closeEnough(v1, v2, defaultEpsilon);
		}
		
		/// <summary>
		/// Inclusive: a difference exactly equal to epsilon counts as close.
		/// </summary>
		private bool closeEnough(Double v1, Double v2, Double epsilon)
		{
			return System.Math.Abs(v2 - v1) <= epsilon;
		}
	}
}
