/*
 * Lays out parallel planar slices about the base-plane centre, spaced by sliceSeparation, plus a
 * virtual centre-line image at index -1. In normal-expanse mode, which is on by default and
 * toggled through a "#normalExpanse" property, the separation is one scalar measured along the
 * in-plane direction perpendicular to orientation. Otherwise it is a two-dimensional in-plane
 * vector. ParallelModelMutator edits this geometry in response to drags.
 */
namespace lornevia.imaging.planner {
	using global::System;
	
	public class ParallelPlanner : PlanarPlanner {
		
		/// <summary>
		/// The virtual image at index -1, created at most once and reset to null when cleared.
		/// </summary>
		private global::lornevia.data.model.DataNode centreLine;
		
		private const string prefix = "#parallel";
		
		private const string NORMAL_EXPANSE = "#normalExpanse";
		
		/// <summary>
		/// Starts true; it changes only through updateProperty.
		/// </summary>
		private bool normalExpanse;
		
		public ParallelPlanner() {
			this.centreLine = null;
			this.normalExpanse = true;
			this.mutator = new ParallelModelMutator(this);
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void createVirtualImages() {
			#region javacode
			// Creates the centre line only once, detaches it from any parent, registers it in
			// dataView with a null value, and records one virtual image.
			if (this.centreLine == null) {
				int
					index = -1;
				this.centreLine = this.createImage(index);
				this.centreLine.setParent(null);
				this.dataView.put(this.centreLine, null);
				this.virtualImages = 1;
			}
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void clearVirtualImages() {
			#region javacode
			if (this.centreLine != null) {
				this.centreLine.setParent(null);
				this.dataView.remove(this.centreLine);
				this.centreLine = null;
			}
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void updateVirtualImages(global::java.util.List
			                                         tags) {
			#region javacode
			// The centre line is updated only when an image exists at index -1.
			int
				index = -1;
			global::lornevia.data.model.DataNode
				image = this.getImage(index);
			if (image == null) {
				return ;
			}
			this.updateImage(index, tags);
			#endregion
		}
		
		/// <summary>
		/// Example with five slices: slice 2 is the odd count's middle and gives
		/// "#parallel.centre". The centre line gives "#parallel.virtual", or
		/// "#parallel.virtual.end" when there is only one slice.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override string getGraphicTemplate(int
			                                          slice) {
			#region javacode
			global::System.Text.StringBuilder
				template = new global::System.Text.StringBuilder(prefix);
			if (slice == -1) {
				template.Append(ImageClass.Virtual);
				if (this.numberOfSlices == 1) {
					template.Append(ImageClass.End);
				}
			}
			if (this.gotCurrent() && (slice == this.currentSlice)) {
				template.Append(ImageClass.Current);
			}
			if ((this.numberOfSlices % 2 == 1) && (slice == (this.numberOfSlices - 1) / 2)) {
				template.Append(ImageClass.Centre);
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
		
		/// <summary>
		/// Every slice shares the base plane's normal. Its up vector is the orientation mapped into
		/// space, crossed with that normal and normalized.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override Plane getImagePlane(int
			                                    index) {
			#region javacode
			global::lornevia.toolkit.utility.Vector
				planeCentre = this.getImageCentre(index);
			Plane
				basePlane = this.getBasePlane();
			global::lornevia.toolkit.utility.Vector
				normal = basePlane.normal;
			global::lornevia.toolkit.utility.Vector
				dummyVector = basePlane.vectorToSpace(this.orientation.x(), this.orientation.y());
			global::lornevia.toolkit.utility.Vector
				upvect = dummyVector.vectorproduct(normal).unit();
			Plane
				imagePlane = new Plane(planeCentre, upvect, normal);
			return imagePlane;
			#endregion
		}
		
		/// <summary>
		/// Index -1 returns the base centre; other slices are spaced symmetrically about it.
		/// Example: five slices put index 0 at −2·sliceSep and index 4 at +2·sliceSep. In
		/// normal-expanse mode sliceSep is (s·oy, −s·ox)/|o| for scalar separation s.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override global::lornevia.toolkit.utility.Vector getImageCentre(int
			                                                                       index) {
			#region javacode
			Plane
				basePlane = this.getBasePlane();
			global::lornevia.toolkit.utility.Vector
				sliceSep;
			global::lornevia.toolkit.utility.Vector
				shift;
			global::lornevia.toolkit.utility.Vector
				centre;
			if (index == -1) {
				centre = basePlane.centre;
			}
			else {
				if (this.normalExpanseOnly()) {
					sliceSep = new global::lornevia.toolkit.utility.Vector(this.sliceSeparation.x() * this.orientation.y() / this.orientation.magnitude(), -this.sliceSeparation.x() * this.orientation.x() / this.orientation.magnitude());
				}
				else {
					sliceSep = this.sliceSeparation;
				}
				shift = sliceSep.scale(((this.numberOfSlices - 1) * 0.5) - index).scale(-1);
				centre = basePlane.pointToSpace(shift.x(), shift.y());
			}
			return centre;
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool validateSliceSeparation() {
			#region javacode
			// In normal-expanse mode only x is read, y is forced to 0, and changes of 0.0001 or
			// less do not count.
			if (this.normalExpanseOnly()) {
				double
					oldSliceSeparation = this.sliceSeparation.x();
				this.sliceSeparation = new global::lornevia.toolkit.utility.Vector(this.geometrySet.getDoubleAt(1074222635, 0, 0), 0);
				return (global::System.Math.Abs(this.sliceSeparation.x() - oldSliceSeparation) > 0.0001);
			}
			else {
				return base.validateSliceSeparation();
			}
			#endregion
		}
		
		/// <summary>
		/// Only the property named "#normalExpanse" toggles the mode. A value starting with "Y" in
		/// any case, or a missing value, means true, and a real change adds the slice-separation
		/// tag so that separation is validated again.
		/// </summary>
		[global::com.ms.vjsharp.cor.JavaFlags(4)]
		public override void updateProperty(global::lornevia.data.model.DataSet
			                                    property, global::java.util.List
			                                              tags) {
			#region javacode
			base.updateProperty(property, tags);
			string
				n = property.getStringAt(1074221056, 0, "");
			string
				v = property.getStringAt(1074221060, 0, "Y");
			bool
				b = v.ToUpper().StartsWith("Y");
			if (n.Equals(NORMAL_EXPANSE) && b != this.normalExpanse) {
				this.normalExpanse = b;
				tags.add(new global::java.lang.Integer(1074222635));
			}
			#endregion
		}
		
		[global::com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual bool normalExpanseOnly() {
			#region javacode
			return this.normalExpanse;
			#endregion
		}
	}
}
