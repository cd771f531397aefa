namespace lornevia.data
{
	using System;

	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.util;

	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.toolkit.utility;
	
	
	public class VolumeSequence : ImageSequence, Context
	{
		/**
		 * Creates a volume generated from a set of images that are registered within a series
		 * node.  We assume that all images have the same orientation (the first image
		 * dictates the orientation for all subsequent images, and any that are not colinear
		 * with it are ignored).  If the second image has a different orientation from the
		 * first, the first image's orientation is kept when the third agrees with it;
		 * otherwise the orientation of the second image is used.
		 *
		 * The ordering of the volume is defined by effectively sorting the image planes in
		 * ascending order using the displacement of each origin from the first.  Where
		 * there the distance between two origins is the same (to within a small epsilon)
		 * the second one is dropped.
		 * &nbsp;
		 * @param	series to build list of images from
		 * &nbsp;
		 * @throws   IllegalArgumentException if series is null or not a series node
		 * @throws   IllegalArgumentException if the first member of the series is not an image
		 */
		public VolumeSequence(lornevia.data.model.DataNode series)
		{
			// A null series, or a node whose name is not Dicom.Series, is rejected before anything
			// is read.
			if ( series == null || !series.name().Equals(Dicom.Series) )
			{
				throw new java.lang.IllegalArgumentException();
			}
			java.util.List all = series.children();
			images = new java.util.ArrayList(all.size());
			
			// check contents of the series - if we have an array of arrays, expand them
			if ( all.size() == 0)
			{
				// might be good to throw an exception here but we don't know yet
				// if someone wants to use this volume or if it's just about putting
				// together a citation
				return;
			}
			
			// Only the first child is checked for being an image; later children are cast without
			// a name check.
			DataNode n = (DataNode) all.@get(0);
			if ( !n.name().Equals(Dicom.Image) )
			{
				throw new java.lang.IllegalArgumentException();
			}
			
			// When the first image has children, every image is treated as compound and replaced
			// by its first child; images with no children are skipped.
			if ( n.children().size() > 0)
			{
				// unpack compound images
				java.util.List old = all;
				all = new java.util.ArrayList(old.size());
				java.util.Iterator it = old.iterator();
				while ( it.hasNext() )
				{
					n = (DataNode) it.next();
					if ( n.children().size() == 0)
					{
						continue;
					}
					all.add(n.children().@get(0));
				}
			}
			
			// calculate the plane normal from the first image
			Vector normal = this.normal((DataNode) all.@get(0));

			// check if first two have different normals and see if the third is in
			// agreement with either of the first two
			if ( all.size() > 2)
			{
				// If the second normal disagrees with the first and the third also disagrees with
				// the first, the second normal wins; with only two images the first always wins.
				Vector n2 = this.normal((DataNode) all.@get(1));
				if ( !colinear(normal, n2) )
				{
					if ( !colinear(normal, this.normal((DataNode) all.@get(2))) )
					{
						normal = n2;
					}
				}
			}
			// Origin is the location of the first image that passes the orientation filter, so
			// that image always has offset zero.
			Vector origin = null;
			java.util.Iterator it2 = all.iterator();
			while ( it2.hasNext() )
			{
				// drop orientation mismatches
				n = (DataNode) it2.next();
				Vector next = this.normal(n);
				if ( !colinear(normal, next) )
				{
					continue;
				}
				images.add(n);
				
				// set origin to location of first image
				Vector pos = location(n);
				if ( origin == null)
				{
					origin = pos;
				}
				
				// the aspect for each image is set to the scalar offset from
				// the origin along the tracking vector.
				offset(n, origin.subtract(pos).scalarproduct(normal));
			}
			
			// sort; we have already partially sorted where we have all had the same length
			// tracking vector pointing the same way :-)
			java.util.Collections.sort(images, new OffsetComparator(this));
			
			// now run through the aggregate looking for display position duplicates: if we find
			// one, discard the image and move on
			double prev = System.Double.MaxValue;
			// Starting prev at Double.MaxValue keeps the first image. An image is dropped when it
			// is within Eps (0.05) of the last kept offset, so a run of close offsets collapses to
			// its first.
			java.util.Iterator i = images.iterator();
			while (i.hasNext())
			{
				DataNode img = (DataNode) i.next();
				double next = offset(img);
				if ( System.Math.Abs(next - prev) < Eps)
				{
					i.remove();
				}
				else
				{
					prev = next;
				}
				
				// remove our aspect
                img.remove(this);
			}
		}
		
		/// <summary>
		/// Read-only view over the same list, so callers cannot reorder or drop members.
		/// </summary>
		public virtual java.util.Collection members()
		{
			return java.util.Collections.unmodifiableList(images);
		}

		/// <summary>
		/// Only parallel unit vectors count: a normal pointing the opposite way gives a scalar
		/// product near -1 and is treated as a mismatch.
		/// </summary>
		private bool colinear(Vector n1, Vector n2)
		{
			return System.Math.Abs(n1.scalarproduct(n2) - 1.0) < Eps;
		}

		private Vector normal(DataNode image)
		{
			DataAttribute iop = image.get(Dicom.ImageOrientationPatient);
			if (iop != null && iop.size() >= 6)
			{
				DataAttribute att = iop;
				// The first three values are the row direction and the next three the column
				// direction; their cross product, made unit length, is the slice normal.
				double[] iopArray = (double[]) att.toArray(new double[6]);
				return Vector.vectorproduct(
						new Vector(iopArray[0], iopArray[1], iopArray[2]),
						new Vector(iopArray[3], iopArray[4], iopArray[5])).unit();
			}
			else
			{
				// z-axis is our best guess
				return new Vector(0.0, 0.0, 1.0);
			}
		}

		private Vector location(DataNode image)
		{
			DataAttribute att = image.get(Dicom.ImagePositionPatient);
			if (att != null && att.size() >= 3)
			{
				double[] ippArray = (double[]) att.toArray(new double[3]);
				return new Vector(ippArray[0], ippArray[1], ippArray[2]);
			}
			else
			{
				// origin
				return new Vector(0.0, 0.0, 0.0);
			}
		}
		
		private void offset(DataNode node, double val)
		{
            node.setAspect(this, ordinal, new java.lang.Double(val));
		}
		
		private double offset(DataNode node)
		{
			// Throws if the aspect was never set or has already been removed.
			return ((java.lang.Double)node.getAspect(this, ordinal)).doubleValue();
		}
		

		public class OffsetComparator : java.util.Comparator
		{
			public virtual int compare(object o1, object o2)
			{
				DataNode d1 = (DataNode) o1;
				DataNode d2 = (DataNode) o2;
				double ret = sequence.offset(d1) - sequence.offset(d2);
				// Offsets within Eps compare as equal, so this ordering is not strictly transitive
				// for chains of close values.
				return (System.Math.Abs(ret) < VolumeSequence.Eps) ? 0 : ((ret < 0)? -1: 1);
			}
			
			public OffsetComparator(VolumeSequence sequence)
			{
				this.sequence = sequence;
			}

					
			private  VolumeSequence sequence;
			
		}
		
		
		/// <summary>
		/// Tolerance shared by the normal test, the sort and duplicate removal; for normals it is
		/// unitless, for offsets it is in millimetres.
		/// </summary>
		private static double Eps = 0.05;   // distance between displays in mm
		
		/// <summary>
		/// A single ordinal is shared by all instances; each sequence keys its aspect by itself as
		/// the owner.
		/// </summary>
		private static int ordinal = AspectRegistry.getOrdinalForName("SequenceOrdinalAspect");

		private java.util.List images;
	}
}
