/*
 * Keeps the planar stack's in-plane orientation and three Y/N options, and rebuilds each image's
 * plane from the geometry. validateChange reports tags whose dependent state really changed when
 * geometrySet is the source. updateImage recomputes a slice's plane through the subclass's
 * getImagePlane when plane-related tags arrive, and can snap it to the nearest axial, sagittal or
 * coronal plane. updateProperty sets the options and adds tags so that the next image update
 * redoes the plane.
 */
namespace lornevia.imaging.planner
{
	using System;
	using DataNode = lornevia.data.model.DataNode;
	using DataSentry = lornevia.data.model.DataSentry;
	using DataSet = lornevia.data.model.DataSet;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using Vector = lornevia.toolkit.utility.Vector;
	
	
	public abstract class PlanarPlanner:BasePlanner
	{
		/// <summary>
		/// 2D in-plane direction read from geometrySet, with each missing component defaulting to
		/// defaultOrientation (0, 1).
		/// </summary>
		public Vector orientation;
		
		private Vector defaultOrientation;
		
		private const System.String AUTO_CENTRE = "#autoCentre";
		private bool autoCentre;
		
		private const System.String NORMALIZE_PLANE = "#normalizePlane";
		private bool normalizedPlane;
		
		private const System.String FEET_FIRST = "#feetFirst";
		private bool feetFirst;
		
		public PlanarPlanner()
		{
			orientation = Vector.Zero;
			defaultOrientation = new Vector(0, 1);
			autoCentre = true;
			normalizedPlane = false;
			feetFirst = true;
		}
		
		public abstract Plane getImagePlane(int index);
		public abstract Vector getImageCentre(int index);
		
		public override java.util.List validateChange(StateChangeEvent e)
		{
			java.util.List changed = base.validateChange(e);
			for (int i = 0; i < e.size(); i++)
			{
				if (!(e.get(i) is lornevia.data.model.AttributeStateChange))
					continue;
				int tag = ((lornevia.data.model.AttributeStateChange) e.get(i)).tag();
				// Only changes that came from geometrySet are checked. A tag is added only when
				// re-reading it changed the planner's own state.
				if ((System.Object) modelSentry.origin() == (System.Object) geometrySet)
				{
					if (tag == 1074222637)
					{
						if (validateOrientation())
							changed.add(new java.lang.Integer(tag));
					}
					else if (tag == 2621456)
					{
						if (validateRows())
							changed.add(new java.lang.Integer(tag));
					}
				}
			}
			return changed;
		}
		
		private bool validateOrientation()
		{
			bool changed = false;
			Vector oldOrientation = new Vector(orientation);
			orientation = new Vector(geometrySet.getDoubleAt(1074222637, 0, defaultOrientation.x()), geometrySet.getDoubleAt(1074222637, 1, defaultOrientation.y()));
			// Besides returning whether the orientation differs, this replaces the orientation
			// field as a side effect.
			changed = !orientation.equals(oldOrientation);
			return changed;
		}
		
		public override void  initModel(DataSet model)
		{
			base.initModel(model);
			validateOrientation();
		}
		
		public override bool validateGeometrySet()
		{
			bool retVal = false;
			// The orientation is always reloaded, whether or not the base check reports a change.
			bool baseChanged = base.validateGeometrySet();
			if (validateOrientation() || baseChanged)
				retVal = true;
			return retVal;
		}
		
		public override void  updateImage(int index, java.util.List tags)
		{
			DataNode image = getImage(index);
			if (image == null)
				return ;
			DataSentry dataSentry = new DataSentry(image);
			// The finally block closes the sentry's update bracket even if an update throws.
			dataSentry.beginUpdate();
			try
			{
			base.updateImage(index, tags);
			bool changed = false;
			if (tags.contains(new java.lang.Integer(2621456)))
				image.setAt(2621456, 0, rows);
			if (tags.contains(new java.lang.Integer(537350408)) || tags.contains(new java.lang.Integer(537350422)) || tags.contains(new java.lang.Integer(537350423)) || tags.contains(new java.lang.Integer(537350424)) || tags.contains(new java.lang.Integer(1074222637)) || tags.contains(new java.lang.Integer(1074222635)) || tags.contains(new java.lang.Integer(1074222634)))
				changed = true;
			
			if (changed)
			{
				Plane aPlane = getImagePlane(index);
				Vector upvect = aPlane.upvect;
				if (normalizedPlane)
				{
					aPlane = Plane.normalizePlane(aPlane, getStandardPlane(aPlane));
					// Snapping swapped the in-plane axes when the up vector turned by more than 45
					// degrees, so rows and columns are written swapped to match.
					if (System.Math.Abs(upvect.scalarproduct(aPlane.upvect)) < System.Math.Cos(System.Math.PI / 4))
					{
						image.setAt(2621457, 0, rows);
						image.setAt(2621456, 0, columns);
					}
				}
				
				DataSet imagePlaneSet = getImageBasePlane(image);
				imagePlaneSet.set(537350422, Vector.toArray(aPlane.centre));
				imagePlaneSet.set(537350423, Vector.toArray(aPlane.normal));
				imagePlaneSet.set(537350424, Vector.toArray(aPlane.upvect));
			}
			
			}
			finally
			{
				dataSentry.endUpdate();
			}
		}
		
		public override void  updateProperty(DataSet property, java.util.List tags)
		{
			base.updateProperty(property, tags);
			System.String tag = property.getStringAt(1074221056, 0, "");
			// The value counts as true when it starts with Y in any case; a missing value reads as
			// "Y".
			bool value = property.getStringAt(1074221060, 0, "Y").ToUpper().StartsWith("Y");
			if (System.String.Equals(tag, AUTO_CENTRE))
				this.autoCentre = value;
			else if (System.String.Equals(tag, NORMALIZE_PLANE))
			{
				this.normalizedPlane = value;
				// This tag is in updateImage's trigger list, so adding it makes the next image
				// update recompute the plane.
				tags.add(new java.lang.Integer(537350424));
			}
			else if (System.String.Equals(tag, FEET_FIRST))
			{
				this.feetFirst = value;
				tags.add(new java.lang.Integer(537350423));
			}
		}
		
		public virtual bool rotateAutoCentre()
		{
			return autoCentre;
		}
		
		private Plane getStandardPlane(Plane plane)
		{
			// feetFirst flips the sign of the axial and coronal normals.
			Plane axial = new Plane(Vector.Zero, new Vector(0, ((feetFirst)?1:- 1), 0), new Vector(0, 0, - 1));
			Plane sagittal = new Plane(Vector.Zero, new Vector(- 1, 0, 0), new Vector(0, 0, - 1));
			Plane coronal = new Plane(Vector.Zero, new Vector(0, 0, ((feetFirst)?1:- 1)), new Vector(0, 1, 0));
			double axialDot = plane.normal.scalarproduct(axial.normal);
			double sagittalDot = plane.normal.scalarproduct(sagittal.normal);
			double coronalDot = plane.normal.scalarproduct(coronal.normal);
			Plane result;
			// Picks the candidate whose normal is most nearly parallel to the plane's, ignoring
			// sign. A tie with sagittal picks sagittal, and an axial-coronal tie picks coronal.
			// For example, normal (0.1, 0.9, 0.4) scores 0.9 axial, 0.1 sagittal and 0.4 coronal,
			// so axial is chosen.
			if (System.Math.Abs(axialDot) > System.Math.Abs(coronalDot))
			{
				if (System.Math.Abs(axialDot) > System.Math.Abs(sagittalDot))
					result = axial;
				else 
					result = sagittal;
			}
			else
			{
				if (System.Math.Abs(coronalDot) > System.Math.Abs(sagittalDot))
					result = coronal;
				else 
					result = sagittal;
			}
			return result;
		}
	}
}
