/*
 * Turns a slice-planning edit into a change on the planner: applyChange stores the points, images
 * and mode string, reads the slice index from the reference image's aspects, checks the edit with
 * validateAction and then dispatches on the mode. An "init number" edit must come before a
 * "number" edit, because only it records the initialIndex and initialNumber that validation of
 * "number" checks. Subclasses supply sliceDistance and numberOfSlices, and getAngle and getMatrix
 * give the rotation between two direction vectors.
 */
using java.lang;
using System;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.utility;

namespace lornevia.imaging.planner
{
	public abstract class BaseModelMutator : lornevia.imaging.planner.ModelMutator
	{
		/// <summary>
		/// Mode names that applyChange and validateAction compare against, ignoring case.
		/// </summary>
		public sealed class Mode
		{
			public Mode():base()
			{
			}

			public const System.String InitNumber = "init number";
			public const System.String Number = "number";
			public const System.String Current = "current";
			public const System.String Distance = "distance";

			new public System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				
				return base.MemberwiseClone();
			}
			
			public override System.String ToString()
			{
				return ObjectImpl.jloToString((System.Object) this);
			}
		}

		public BasePlanner planner;
		public lornevia.data.model.DataSet baseImage = null;
		public lornevia.data.model.DataSet referenceImage = null;
		public lornevia.data.model.DataSet graphic = null;
		public string currentMode = "";
		/// <summary>
		/// Slice index of the reference image; it stays -1 until applyChange reads it, and becomes
		/// Int32.MinValue when the aspects lack the index entry.
		/// </summary>
		public int index = -1;
		public int initialIndex = -1;
		public int initialNumber = -1;
		public bool flipped = false;
		public lornevia.toolkit.utility.Vector startPoint = lornevia.toolkit.utility.Vector.Zero;
		public lornevia.toolkit.utility.Vector[] points;
		
		public BaseModelMutator(BasePlanner imagePlanner)
		{
			this.planner = null;
			baseImage = null;
			referenceImage = null;
			graphic = null;
			currentMode = "";
			index = -1;
			initialIndex = -1;
			initialNumber = -1;
			flipped = false;
			startPoint = lornevia.toolkit.utility.Vector.Zero;
			// An empty array rather than null, so the Length checks in validateAction work if it
			// is called before any points arrive.
			points = new lornevia.toolkit.utility.Vector[0];
			this.planner = imagePlanner;
		}
		
		public virtual void  applyChange(lornevia.toolkit.utility.Vector[] points, lornevia.data.model.DataSet @base, lornevia.data.model.DataSet reference, lornevia.data.model.DataSet graphic, System.String hint)
		{
			this.points = points;
			this.baseImage = @base;
			this.referenceImage = reference;
			this.currentMode = hint;
			
			// With no reference image, or no aspects for this planner, index keeps its previous
			// value.
			if (referenceImage != null)
			{
				lornevia.data.model.DataSet.ContextAspects temp_aspects = referenceImage.aspects(this.planner);
				if (temp_aspects != null)
				{
					if (temp_aspects.contains(1074598112))
						index = ((java.lang.Integer) temp_aspects.get(1074598112)).intValue();
					else
						index = Int32.MinValue;
				}
			}
			this.graphic = graphic;
			// Validation runs after every field is set, because it reads index, graphic and the
			// planner's slice count; a rejected edit throws before any mode action, with the
			// fields already overwritten.
			bool valid = validateAction();
			if (!valid)
				throw new java.lang.IllegalStateException();
			
			// Records the state that a later "number" edit is checked against: marking slice 0 of
			// 20 stores initialIndex 0 and initialNumber 20.
			if (StringImpl.equalsIgnoreCase(currentMode, "init number"))
			{
				initialIndex = index;
				initialNumber = this.planner.numberOfSlices;
				startPoint = points[0];
				flipped = false;
			}
			else if (StringImpl.equalsIgnoreCase(hint, "distance"))
				sliceDistance();
			else if (StringImpl.equalsIgnoreCase(hint, "number"))
				numberOfSlices();
			else if (StringImpl.equalsIgnoreCase(hint, "current"))
				currentSlice(index);
		}
		
		private void  currentSlice(int index)
		{
			// An index of -1 passes validation for "current" but writes nothing here.
			if (this.planner.gotCurrent() && index != - 1)
				this.planner.geometrySet.setAt(1074222636, 0, index);
		}
		
		public abstract void  sliceDistance();
		
		public abstract void  numberOfSlices();
		
		public virtual bool validateAction()
		{
			// Distance edits need at least two points and an end slice: with 20 slices, index 0 or
			// 19.
			if (points.Length > 1 && StringImpl.equalsIgnoreCase(currentMode, "distance"))
			{
				if (index == 0 || index == this.planner.numberOfSlices - 1)
					return true;
			}
			
			if (points.Length > 0)
			{
				if (StringImpl.equalsIgnoreCase(currentMode, "number") && isMarker())
				{
					if (initialIndex == 0 || initialIndex == initialNumber - 1)
						return true;
				}
				if (StringImpl.equalsIgnoreCase(currentMode, "init number") && isMarker())
				{
					if (index == 0 || index == this.planner.numberOfSlices - 1)
						return true;
				}
				// Int32.MinValue, set when the index entry is missing, fails the lower bound, so
				// such a current edit is rejected.
				if (StringImpl.equalsIgnoreCase(currentMode, "current") && !isMarker() && index >= - 1 && index < this.planner.numberOfSlices)
					return true;
			}
			
			return false;
		}
		
		public virtual bool isMarker()
		{
			// graphic must be set before this runs, since validateAction calls it for "number",
			// "init number" and "current" edits that have points.
			return graphic.contains(536940624);
		}
		
		/// <summary>
		/// Returns the unsigned angle in degrees, 0 to 180. The dot product and the cross-product
		/// length both scale with the vector lengths, so atan2 needs no normalising: for (1,0,0)
		/// and (0,1,0) it is atan2(1, 0), which is 90 degrees.
		/// </summary>
		public static double getAngle(lornevia.toolkit.utility.Vector V1, lornevia.toolkit.utility.Vector V2)
		{
			if (V1.isZero() || V2.isZero())
				throw new java.lang.ArithmeticException("Vector is zero.");

			double cosAngle = V1.scalarproduct(V2);
			double sinAngle = V1.vectorproduct(V2).magnitude();
			double result = 57.29577951308232 * java.lang.Math.atan2(sinAngle, cosAngle); // convert to degrees
			return result;
		}
		
		/// <summary>
		/// The rotation that turns the direction of V1 onto that of V2 about their common normal;
		/// parallel or opposite directions give no rotation.
		/// </summary>
		public static lornevia.toolkit.utility.Matrix getMatrix(lornevia.toolkit.utility.Vector V1, lornevia.toolkit.utility.Vector V2)
		{
			// Zero input vectors also give a zero axis, so they return identity here instead of
			// reaching getAngle's exception.
			lornevia.toolkit.utility.Vector axis = V1.vectorproduct(V2);
			if (axis.isZero())
				return lornevia.toolkit.utility.Matrix.identity();
			return new lornevia.toolkit.utility.Matrix(axis, getAngle(V1, V2));
		}
		
		public virtual double[] getPixelSpacing(lornevia.data.model.DataSet image)
		{
			return lornevia.imaging.ImagingUtility.getPixelSpacing(image, null);
		}
		
		new public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			
			return base.MemberwiseClone();
		}
		
		public override System.String ToString()
		{
			return ObjectImpl.jloToString((System.Object) this);
		}
	}
}
