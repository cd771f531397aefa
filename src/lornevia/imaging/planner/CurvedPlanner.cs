/*
 * Plans a stack of images whose graphics follow a spline curve. The interpolation type, order and
 * control points live in a "volume:Curve" data set stored under tag 537350840 of the model's
 * geometry set, and each image gets its own set of that kind. initModel finds or creates the
 * model's curve set and caches the type and order. validateChange sends attribute changes on that
 * set or on the geometry set to validate methods; these refresh cached fields, report whether
 * anything changed, and the changed tags are collected. updateImage uses those tags to rewrite an
 * image's curve type, order, shifted control points and base plane.
 */
namespace lornevia.imaging.planner {
	using global::System;
	
	public class CurvedPlanner : BasePlanner {
		
		/// <summary>
		/// Every template starts with this prefix; getGraphicTemplate compares lengths with it to
		/// tell whether any image class was appended.
		/// </summary>
		private const string prefix = "#curved";
		
		/// <summary>
		/// Starts at 0, so the first validateInterpOrder reports a change unless the stored order
		/// is also 0. updateImage clamps this field in place: to 1–3 for B-splines, and to 1 or 3
		/// for cardinal splines.
		/// </summary>
		private int splineOrder;
		
		private global::lornevia.toolkit.imaging.Spline3D.Type splineType;
		
		[global::com.ms.vjsharp.cor.JavaFlags(0)]
		public bool degeneratedCurve;
		
		/// <summary>
		/// Control points last read by validateCurvePoints, kept only so the next call can detect a
		/// difference.
		/// </summary>
		private global::lornevia.toolkit.utility.Vector[] curve;
		
		/// <summary>
		/// Samples per control-point interval in getInterpCurvePoints; order 1 uses one sample per
		/// interval instead.
		/// </summary>
		private const int OVERSAMPLE = 10;
		
		public CurvedPlanner() {
			this.splineType = global::lornevia.toolkit.imaging.Spline3D.Type.BSpline;
			this.degeneratedCurve = false;
			// Starting empty means the first validateCurvePoints reports a change as soon as the
			// curve set holds any valid points.
			this.curve = new global::lornevia.toolkit.utility.Vector[0];
			this.mutator = new CurvedModelMutator(this);
		}
		
		/// <summary>
		/// Adds a curve set to a newly created image only when its geometry has none, seeding it
		/// with the current type string and order. Control points are left for updateImage to fill.
		/// A null image from the base class is returned unchanged.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override global::lornevia.data.model.DataNode createImage(int index) {
			#region javacode
			CurvedPlanner
				_this = this;
			global::lornevia.data.model.DataNode
				image = base.createImage(index);
			if (image == null) {
				return null;
			}
			global::lornevia.data.model.DataSet
				imageCurve = _this.getImageCurve(image);
			if (imageCurve == null) {
				imageCurve = global::lornevia.core.ContextBroker.infospace().createDataSet("volume:Curve");
				imageCurve.add(537350688, ((_this.splineType == global::lornevia.toolkit.imaging.Spline3D.Type.BSpline) ? SplineType.BSpline : SplineType.Cardinal));
				imageCurve.add(537350690, _this.splineOrder);
				global::lornevia.data.model.DataSet
					imageGeometry = _this.getImageGeometry(image);
				imageGeometry.set((537350840), imageCurve);
			}
			return image;
			#endregion
		}
		
		/// <summary>
		/// Appends every image class that applies, in the order reference, current, end. Example:
		/// with five slices and reference slice 0, slice 0 gives "#curved.reference.end", and slice
		/// 2, if not current, gives "#curved.regular".
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override string getGraphicTemplate(int slice) {
			#region javacode
			global::System.Text.StringBuilder
				template = new global::System.Text.StringBuilder(prefix);
			if (slice == this.referenceSlice) {
				template.Append(ImageClass.Reference);
			}
			if (this.gotCurrent() && (slice == this.currentSlice)) {
				template.Append(ImageClass.Current);
			}
			if ((slice == 0) || (slice == this.numberOfSlices - 1)) {
				template.Append(ImageClass.End);
			}
			if (template.Length == prefix.Length) {
				template.Append(ImageClass.Regular);
			}
			return template.ToString();
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void initModel(global::lornevia.data.model.DataSet model) {
			#region javacode
			CurvedPlanner
				_this = this;
			base.initModel(model);
			_this.validateReference();
			// An existing curve set is reused; a new empty one is created and added only when none
			// is cached, so curveSet is non-null from here on.
			if (this.geometrySet.contains(537350840)) {
				this.curveSet = this.geometrySet.getDataSetAt(537350840, 0);
			}
			if (this.curveSet == null) {
				this.curveSet = global::lornevia.core.ContextBroker.infospace().createDataSet("volume:Curve");
				this.geometrySet.add(537350840, this.curveSet);
			}
			// Type and order are read only after curveSet is set, because both validators
			// dereference it. An empty new set falls back to B-spline and order 2.
			_this.validateInterpType();
			_this.validateInterpOrder();
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void resetModel() {
			#region javacode
			base.resetModel();
			// Clearing the cache makes the next initModel create a fresh curve set when the new
			// geometry has no curve entry, instead of keeping the old model's set.
			this.curveSet = null;
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override global::java.util.List validateChange(global::lornevia.data.model.StateChangeEvent
			                                                      e) {
			#region javacode
			CurvedPlanner
				_this = this;
			global::java.util.List
				tags = base.validateChange(e);
			global::lornevia.data.model.DataSet
				owner = ((global::lornevia.data.model.DataSentry) (this.modelSentry)).origin();
			for (int c = 0; c < e.size(); c++) {
				if (e.get(c) is global::lornevia.data.model.AttributeStateChange) {
					int
						tag = ((global::lornevia.data.model.AttributeStateChange) e.get(c)).tag();
					if (owner == this.curveSet) {
						if (tag == 537350689) {
							if (_this.validateCurvePoints()) {
								tags.add(new global::java.lang.Integer(tag));
							}
						}
						else if (tag == 537350690) {
							if (_this.validateInterpOrder()) {
								tags.add(new global::java.lang.Integer(tag));
							}
						}
						else if (tag == 537350688) {
							if (_this.validateInterpType()) {
								tags.add(new global::java.lang.Integer(tag));
							}
						}
					}
					else if (owner == this.geometrySet) {
						// Replacing the whole curve set also reports the point, order and type
						// tags, so updateImage rewrites all three for every image.
						if (tag == 537350840) {
							if (_this.validateCurveSet()) {
								tags.add(new global::java.lang.Integer(tag));
								tags.add(new global::java.lang.Integer(537350689));
								tags.add(new global::java.lang.Integer(537350690));
								tags.add(new global::java.lang.Integer(537350688));
							}
						}
						else if (tag == 1074222638) {
							if (_this.validateReference()) {
								tags.add(new global::java.lang.Integer(tag));
							}
						}
					}
				}
			}
			return tags;
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool validateNumber() {
			#region javacode
			CurvedPlanner
				_this = this;
			bool
				baseChanged = base.validateNumber();
			// validateReference is on the left of || so it always runs, re-clamping the reference
			// slice against the count that base.validateNumber may have just changed.
			return (_this.validateReference() || baseChanged);
			#endregion
		}
		
		/// <summary>
		/// Clamps the stored reference slice into 0..numberOfSlices-1 and writes the clamped value
		/// back when it differs. Example: with 10 slices, a stored 12 becomes 9 and 9 is written
		/// back; a missing value reads as -1, becomes 0, and 0 is written. Returns whether the
		/// cached reference moved.
		/// </summary>
		private bool validateReference() {
			#region javacode
			int
				oldReference = this.referenceSlice;
			int
				newReference = this.geometrySet.getIntAt(1074222638, 0, -1);
			if (newReference < 0) {
				this.referenceSlice = 0;
			}
			else if (newReference >= this.numberOfSlices) {
				this.referenceSlice = this.numberOfSlices - 1;
			}
			else {
				this.referenceSlice = newReference;
			}
			if (this.referenceSlice != newReference) {
				this.geometrySet.setAt(1074222638, 0, this.referenceSlice);
			}
			return (this.referenceSlice != oldReference);
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool validateGeometrySet() {
			#region javacode
			CurvedPlanner
				_this = this;
			// The non-short-circuit | makes the curve-set validation run even when the base
			// validation already reports a change.
			return (base.validateGeometrySet() | _this.validateCurveSet());
			#endregion
		}
		
		private bool validateCurveSet() {
			#region javacode
			CurvedPlanner
				_this = this;
			global::lornevia.data.model.DataSet
				oldCurve = this.curveSet;
			// When the geometry set has no curve entry, the previously cached curveSet is kept.
			if (this.geometrySet.contains(537350840)) {
				this.curveSet = this.geometrySet.getDataSetAt(537350840, 0);
			}
			// This returns true when a new, non-null curve set appears. The order and type are
			// always re-read.
			return (((this.curveSet != oldCurve) && (this.curveSet != null)) | _this.validateInterpOrder() | _this.validateInterpType());
			#endregion
		}
		
		private bool validateInterpOrder() {
			#region javacode
			int
				oldOrder = this.splineOrder;
			// A missing order falls back to 2; the cast requires the stored value to be a
			// java.lang.Integer.
			this.splineOrder = ((global::java.lang.Integer) (this.curveSet.getAt(537350690, 0, new global::java.lang.Integer(2)))).intValue();
			return (this.splineOrder != oldOrder);
			#endregion
		}
		
		private bool validateInterpType() {
			#region javacode
			global::lornevia.toolkit.imaging.Spline3D.Type
				oldType = this.splineType;
			string
				stringType = ((string) (this.curveSet.getAt(537350688, 0, "BSPLINE")));
			// Any string other than "BSPLINE" (compared case-insensitively) selects a cardinal
			// spline; a missing value counts as B-spline.
			this.splineType = (global::com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(stringType, "BSPLINE")) ? global::lornevia.toolkit.imaging.Spline3D.Type.BSpline : global::lornevia.toolkit.imaging.Spline3D.Type.CardinalSpline;
			return (this.splineType != oldType);
			#endregion
		}
		
		private bool validateCurvePoints() {
			#region javacode
			global::lornevia.toolkit.utility.Vector[]
				oldCurve;
			// The old points are copied before curve is replaced, so the comparison below can use
			// them.
			oldCurve = new global::lornevia.toolkit.utility.Vector[this.curve.Length];
			for (int i = 0; i < this.curve.Length; i++) {
				oldCurve[i] = this.curve[i];
			}
			this.curve = this.getCurvePoints();
			// A change in count is reported without comparing points; otherwise the first unequal
			// pair ends the scan with true.
			if (oldCurve.Length != this.curve.Length) {
				return true;
			}
			else {
				for (int j = 0; j < this.curve.Length; j++) {
					if (!oldCurve[j].equals(this.curve[j])) {
						return true;
					}
				}
				return false;
			}
			#endregion
		}
		
		/// <summary>
		/// Rewrites one image's curve set and base plane according to the changed tags. All writes
		/// sit between beginUpdate and endUpdate on a sentry for that image, and an index with no
		/// image is ignored.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void updateImage(int index, global::java.util.List tags) {
			#region javacode
			CurvedPlanner
				_this = this;
			global::lornevia.data.model.DataNode
				image = this.getImage(index);
			if (image == null) {
				return;
			}
			global::lornevia.data.model.DataSentry
				imageSentry = new global::lornevia.data.model.DataSentry(image);
			imageSentry.beginUpdate();
			base.updateImage(index, tags);
			global::lornevia.data.model.DataSet
				imageCurve = _this.getImageCurve(image);
			bool
				doCurveTransform = false;
			bool
				doBasePlane = false;
			// Type or order changes write the type string and clamp the order. Example: a B-spline
			// of order 5 becomes 3 and order 0 becomes 1; a cardinal spline of order 2 becomes 3,
			// while order 1 stays 1.
			if (tags.contains(new global::java.lang.Integer(537350690)) || tags.contains(new global::java.lang.Integer(537350688))) {
				imageCurve.set((537350688), ((this.splineType == global::lornevia.toolkit.imaging.Spline3D.Type.BSpline) ? SplineType.BSpline : SplineType.Cardinal));
				if (this.splineOrder < 1) {
					this.splineOrder = 1;
				}
				if (this.splineType == global::lornevia.toolkit.imaging.Spline3D.Type.BSpline) {
					if (this.splineOrder > 3) {
						this.splineOrder = 3;
					}
				}
				else {
					if (this.splineOrder != 1) {
						this.splineOrder = 3;
					}
				}
				imageCurve.set((537350690), new global::java.lang.Integer(this.splineOrder));
			}
			// Tag 537350402 forces both the control points and the base plane to be rewritten.
			if (tags.contains(new global::java.lang.Integer(537350402))) {
				doCurveTransform = true;
				doBasePlane = true;
			}
			// Changes to the slice count (1074222634), the reference slice (1074222638), the
			// base-plane centre, normal or up vector, or tag 537350408 set doBasePlane.
			// doBasePlane also causes the points to be rebuilt below.
			if (tags.contains(new global::java.lang.Integer(537350408)) || tags.contains(new global::java.lang.Integer(537350422)) || tags.contains(new global::java.lang.Integer(537350423)) || tags.contains(new global::java.lang.Integer(537350424)) || tags.contains(new global::java.lang.Integer(1074222634)) || tags.contains(new global::java.lang.Integer(1074222638))) {
				doBasePlane = true;
			}
			// A new curve set repeats the type and order write with the same clamping, and forces
			// the points to be transformed.
			if (tags.contains(new global::java.lang.Integer(537350840))) {
				doCurveTransform = true;
				imageCurve.set((537350688), ((this.splineType == global::lornevia.toolkit.imaging.Spline3D.Type.BSpline) ? SplineType.BSpline : SplineType.Cardinal));
				if (this.splineOrder < 1) {
					this.splineOrder = 1;
				}
				if (this.splineType == global::lornevia.toolkit.imaging.Spline3D.Type.BSpline) {
					if (this.splineOrder > 3) {
						this.splineOrder = 3;
					}
				}
				else {
					if (this.splineOrder != 1) {
						this.splineOrder = 3;
					}
				}
				imageCurve.set((537350690), new global::java.lang.Integer(this.splineOrder));
			}
			// Changes to the points (537350689) or the slice separation (1074222635) rebuild only
			// the curve.
			if (tags.contains(new global::java.lang.Integer(537350689)) || tags.contains(new global::java.lang.Integer(1074222635))) {
				doCurveTransform = true;
			}
			Plane
				basePlane = this.getBasePlane();
			if (doCurveTransform || doBasePlane) {
				// A missing points entry removes the image's points, and a null entry stores null.
				// Otherwise the model points are shifted and then projected.
				if (this.curveSet.contains(537350689)) {
					if (!this.curveSet.get(537350689).isDBNull()) {
						global::lornevia.toolkit.utility.Vector[]
							points = global::lornevia.toolkit.utility.Vector.toVector((double[]) this.curveSet.get(537350689).toArray());
						if ((points.Length == 2) && this.degeneratedCurve && !points[0].equals(points[1])) {
							points[1] = points[0];
						}
						// Each image shifts the model curve by its offset from the reference
						// slice: x runs along upvect × normal and y along upvect. Example: index
						// 3, reference 1 and separation (2, 0.5) give (4, 1), so shift = 4·across
						// + 1·upvect; the reference image itself is not shifted.
						int
							slices = index - this.referenceSlice;
						global::lornevia.toolkit.utility.Vector
							separation = this.sliceSeparation.scale(slices);
						global::lornevia.toolkit.utility.Vector
							upvect = basePlane.upvect;
						global::lornevia.toolkit.utility.Vector
							across = basePlane.upvect.vectorproduct(basePlane.normal).unit();
						global::lornevia.toolkit.utility.Vector
							shift = across.scale(separation.x()).add(upvect.scale(separation.y()));
						for (int i = 0, n = points.Length; i < n; i++) {
							points[i] = points[i].add(shift);
						}
						// The shifted points are projected onto the base plane and stored as a
						// flat array of coordinates.
						imageCurve.set((537350689), global::lornevia.toolkit.utility.Vector.toArray(basePlane.projections(points, true)));
					}
					else {
						imageCurve.set((537350689), null);
					}
				}
				else {
					imageCurve.remove((537350689));
				}
			}
			// The centre, normal and up vector are written inside one nested update on the image's
			// base-plane set.
			if (doBasePlane) {
				global::lornevia.data.model.DataSet
					imageBasePlane = this.getImageBasePlane(image);
				imageBasePlane.beginUpdate();
				imageBasePlane.set((537350422), global::lornevia.toolkit.utility.Vector.toArray(basePlane.centre));
				imageBasePlane.set((537350423), global::lornevia.toolkit.utility.Vector.toArray(basePlane.normal));
				imageBasePlane.set((537350424), global::lornevia.toolkit.utility.Vector.toArray(basePlane.upvect));
				imageBasePlane.endUpdate();
			}
			imageSentry.endUpdate();
			#endregion
		}
		
		/// <summary>
		/// Returns null when the image has no geometry set or no entry under 537350840.
		/// </summary>
		private global::lornevia.data.model.DataSet getImageCurve(global::lornevia.data.model.DataSet image) {
			#region javacode
			global::lornevia.data.model.DataSet
				geometry = this.getImageGeometry(image);
			global::lornevia.data.model.DataSet
				curveSet = null;
			if (geometry != null) {
				curveSet = geometry.getDataSetAt(537350840, 0, null);
			}
			return curveSet;
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual global::lornevia.toolkit.utility.Vector[] getCurvePoints() {
			#region javacode
			double[]
				array;
			if (this.curveSet != null && this.curveSet.contains(537350689)) {
				array = (double[]) this.curveSet.get(537350689).toArray();
				// A missing entry, an empty array or a length that is not a multiple of three
				// yields an empty array rather than a partial list of points.
				if ((array.Length > 0) && (array.Length % 3 == 0)) {
					return global::lornevia.toolkit.utility.Vector.toVector(array);
				}
			}
			return new global::lornevia.toolkit.utility.Vector[0];
			#endregion
		}
		
		/// <summary>
		/// Samples the fitted spline; fewer than two control points give an empty result. Example:
		/// four points (12 doubles) at order 3 give (4−1)·10+1 = 31 parameters 0, 0.1, …, 3.0; at
		/// order 1 they give 4 parameters 0, 1, 2, 3.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual global::lornevia.toolkit.utility.Vector[] getInterpCurvePoints() {
			#region javacode
			if (this.curveSet == null) {
				return new global::lornevia.toolkit.utility.Vector[0];
			}
			else {
				double[]
					control = global::lornevia.toolkit.utility.Vector.toArray(this.getCurvePoints());
				if ((control.Length >= (2 * 3)) && (control.Length % 3 == 0)) {
					float
						oversample = OVERSAMPLE;
					if (this.splineOrder == 1) {
						oversample = 1;
					}
					global::lornevia.toolkit.imaging.Spline3D
						spline = this.getSpline(global::lornevia.toolkit.utility.Vector.toVector(control));
					int
						count = (control.Length / 3 - 1) * global::com.ms.vjsharp.util.Utilities.floatToInt(oversample) + 1;
					float[]
						t = new float[count];
					for (int i = 0; i < count; i++) {
						t[i] = i / oversample;
					}
					return global::lornevia.toolkit.utility.Coordinate.toVector(spline.getPoints(t));
				}
				else {
					return new global::lornevia.toolkit.utility.Vector[0];
				}
			}
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual global::lornevia.toolkit.imaging.Spline3D getSpline(global::lornevia.toolkit.utility.Vector[] points) {
			#region javacode
			return getSpline(points, this.splineType, this.splineOrder);
			#endregion
		}
		
		/// <summary>
		/// Builds a three-dimensional spline with zero tension for the given type and order, and
		/// fits it to the points tagged with the Image coordinate alias. The instance overload
		/// passes in the cached type and order.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(12)]
		public static global::lornevia.toolkit.imaging.Spline3D getSpline(global::lornevia.toolkit.utility.Vector[] points, global::lornevia.toolkit.imaging.Spline3D.Type type, int order) {
			#region javacode
			global::lornevia.toolkit.imaging.Spline3D
				spline = new global::lornevia.toolkit.imaging.Spline3D();
			spline.setType(type);
			spline.setDimension(3);
			spline.setOrder(order);
			spline.setTension(0);
			spline.fitPoints(global::lornevia.toolkit.utility.Coordinate.fromVector(points, global::lornevia.toolkit.utility.CoordinateAlias.Image.value));
			return spline;
			#endregion
		}
		
		/// <summary>
		/// <p>
		/// Spline types that can be used in this planner.
		/// </p>
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class SplineType {
			
			/// <summary>
			/// This value and Cardinal are the strings written into image curve sets;
			/// validateInterpType tests only for this one and treats anything else as cardinal.
			/// </summary>
			public const string BSpline = "BSPLINE";
			
			public const string Cardinal = "CARDINALSPLINE";
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227077)]
			[global::com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public new object MemberwiseClone() {
				global::com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[global::com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString() {
				return global::com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
