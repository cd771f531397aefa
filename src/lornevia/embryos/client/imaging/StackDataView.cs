/*
 * Mirrors an input view's images as transient bulk images and keeps the stack's geometry, so an
 * image from elsewhere can be matched to its nearest slice. Refilling runs through UpdateAbsorber,
 * whose execute calls populate. populate records origin, stackLength and accending, and bestMatch
 * and next use them to turn a base-plane offset into an input index through findBestMatchIndex.
 * input2inner then maps that index to this view's own image. cipher encodes current images with a
 * ParentSeriesEncipher that reads one tag from the image's parent node.
 */
using System;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.net.client;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.embryos.client.imaging
{
	public class StackDataView : TransientBulkDataView
	{
		public sealed class Model
		{
			public const int property = 1074221063;
				public sealed class Property
				{
					public static readonly String Name = "name";
					public const int name = 1074221056;
					public const String ReuseInputContent = "#ReuseInputContent";
				}
		}
		private lornevia.net.client.ImageEncipher encipher;
		/// <summary>
		/// The items of the render query of an image: its series, read from the parent, and its SOP
		/// instance.
		/// </summary>
		private const String Items = "<codec><item name=\"id\" tag=\"0020000E\"/><item name=\"sop\" tag=\"00080018\"/></codec>";
		public StackDataView()
		{
			// absorber is an inherited field; the UpdateAbsorber set here calls populate when
			// executed.
			this.encipher = new ParentSeriesEncipher(this, new java.io.StringReader(Items));
			this.absorber = new UpdateAbsorber(this);
		}
		/// <summary>
		/// Fills the view with the images of the input, each with its transient bulk and the
		/// input's presentation of it (what is drawn on the image shown is the input's), and takes
		/// the geometry of the stack: the position of its first slice, its length to the last and
		/// whether it runs along the normal of the slices.
		/// </summary>
		private void populate()
		{
			beginUpdate();
			// endUpdate sits in finally, so the begin/end pair stays balanced even if reading an
			// input image throws.
			try
			{
				clearDataView();
				// Geometry is reset first, so a null or empty input leaves origin null and makes
				// bestMatch and next return null.
				origin = null;
				stackLength = 0;
				accending = true;
				if (inputDv != null && inputDv.length(0) > 0)
				{
					for (int i = 0; i < inputDv.length(0); i++)
					{
						DataNode image = inputDv.image(new DataPoint(i));
						updateImage(image);
						put(image, inputDv.presentation(image));
					}
					Vector[] first = new ImageCalculator(inputDv.image(new DataPoint(0))).patientposition();
					Vector[] last = new ImageCalculator(inputDv.image(new DataPoint(inputDv.length(0) - 1))).patientposition();
					Vector span = Vector.subtract(last[0], first[0]);
					origin = first[0];
					stackLength = span.magnitude();
					// The stack ascends when the last slice lies where the first slice's normal
					// (row × column) points. With the first slice at z = 0, the last at z = 100,
					// row (1,0,0) and column (0,1,0), the normal is (0,0,1) and the dot product
					// 100, so the flag is true. A single slice gives a zero span, length 0 and
					// true.
					accending = span.scalarproduct(Vector.vectorproduct(first[1], first[2])) >= 0;
				}
			}
			finally
			{
				endUpdate();
			}
		}
		public override void updateImage(DataNode image) {
			base.updateImage(image);
			// Stores attribute 2625619 (1 passed as default) as a java Float under aspect key
			// 1074597890 for this view, narrowing it from double.
			image.aspects(this).@set(
				1074597890,
				new java.lang.Float(image.getDoubleAt(2625619, 0, 1)));
		}
		public override lornevia.data.model.DataSet bestMatch(DataSet image)
		{
			StackDataView view = this;
			DataSet match = null;
			if (origin != null)
			{
				// Offset of the image's base plane from the first slice along the plane normal,
				// negated for a descending stack so that it grows towards later input slices.
				double offset = PlaneUtils.offset(origin, PlaneUtils.baseplane(image)).doubleValue();
				if (!accending)
				{
					offset = - offset;
				}
				int index = view.findBestMatchIndex(offset);
				if (index >= 0)
				{
					match = view.input2inner(index);
				}
			}
			DataSet result = match;
			return result;
		}
		private int findBestMatchIndex(double offset)
		{
			int result ;
			// Gives -1 for no input, clamps offsets at or before the first slice to 0 and at or
			// past stackLength to the last index, and otherwise searches around an estimate.
			if (inputDv == null || inputDv.length(0) == 0)
			{
				result = -1;
			}
			else if (offset <= 0)
			{
				result = 0;
			}
			else if (offset >= stackLength)
			{
				result = inputDv.length(0) - 1;
			}
			else if (inputDv.length(0) == 1)
			{
				result = 0;
			}
			else
			{
				DataSet first = inputDv.image(new DataPoint(0));
			  Vector[] firstPosition = new ImageCalculator(first).patientposition();
				DataSet second = inputDv.image(new DataPoint(1));
				Vector[] secondPosition = new ImageCalculator(second).patientposition();
			  double distance = 0;
				// Spacing comes from the first two slices only, so the estimate assumes even
				// spacing; the two walks below correct it.
				double spacing = Vector.subtract(secondPosition[0], firstPosition[0]).magnitude();
				int estimate=
					System.Math.Min(System.Math.Abs(com.ms.vjsharp.util.Utilities.doubleToInt(offset / spacing)), inputDv
							.length(0) - 1);
				int index = estimate;
				while (index >= 0)
				{
					DataSet slice = inputDv.image(new DataPoint(index));
          Vector[] slicePosition = new ImageCalculator(slice).patientposition();
					distance = Vector.subtract(slicePosition[0], firstPosition[0]).magnitude();
					if (offset >= distance)
					  {
						break;
					  }
				  index--;
				}
				if (index == -1)
				{
					index = 0;
				}
				// Walks forward to the first slice at least offset away; since offset is below
				// stackLength, which is the last slice's distance, the walk stops by the last
				// index.
				while (index < inputDv.length(0))
				{
					DataSet candidate = inputDv.image(new DataPoint(index));
				  Vector[] candidatePosition = new ImageCalculator(candidate).patientposition();
					distance = Vector.subtract(candidatePosition[0], firstPosition[0]).magnitude();
					if (offset <= distance)
					{
						break;
					}
				  index++;
				}
				if (index == 0)
				{
					result = 0;
				}
				else
				{
					DataSet previous = inputDv.image(new DataPoint(index - 1));
          Vector[] previousPosition = new ImageCalculator(previous).patientposition();
					double previousDistance = Vector.subtract(previousPosition[0], firstPosition[0]).magnitude();
					// Picks the nearer of index and index - 1, with ties going to index - 1. With
					// slices at 0, 5, 10 and 15 and offset 12, the estimate is 2 and the back-walk
					// stops there (10 ≤ 12). The forward walk stops at 3 (15 ≥ 12), and 3 against
					// 2 picks index 2.
					result = (System.Math.Abs(offset - distance) < System.Math.Abs(offset - previousDistance)) ? index : index - 1;
				}
			} 
			return result;
		}
		private DataSet input2inner(int index)
		{
			DataSet input = inputDv.image(new DataPoint(index));
			// The input image's string attribute 524312 is the key into this view's own images; a
			// null input image gives null.
			return (input == null) ? null : image(input.getStringAt(524312, 0));
		}
		public override DataSet next(DataSet image, bool forward)
		{
			DataSet match = null;
			if (origin != null)
			{
				double offset = PlaneUtils.offset(origin, PlaneUtils.baseplane(image)).doubleValue();
				if (!accending)
				{
					offset = - offset;
				}
				int index = findBestMatchIndex(offset);
				if (index >= 0)
				{
					// Forward means the next input index; at either end of the stack the result is
					// null, with no wrapping.
					if (forward && index < inputDv.length(0) - 1)
					{
						match = input2inner(index + 1);
					}
					else if (!forward && index > 0)
					{
						match = input2inner(index - 1);
					}
				}
			}
			return match;
		}
		public override string cipher(DataSet image)
		{
			string result ;
			// Only images current for this view are encoded; any other image gets null.
			if (current(image))
			{
				result = (string) ((((object)encipher.encode((object)image))));
			}
			else
			{
				result = null;
			}
			return result;
		}
		private static DataAttribute attribute(DataSet set, int tag)
		{
			return (set == null) ? null : set.@get(tag);
		}
		private static DataSet parent(DataSet image)
		{
			// The cast throws InvalidCastException for a DataSet that is not a DataNode.
			return ((DataNode) image).getParent();
		}
		public class ParentSeriesEncipher : lornevia.net.client.ImageEncipher {
			private StackDataView view;
			public override DataAttribute get(DataSet source, int tag)
			{
				int code = tag;
				DataAttribute result ;
				// Only tag 2097166 is read from the source's parent node, through attribute, which
				// gives null for a null parent; every other tag uses the base lookup.
				if (code != 2097166)
				{
					result = base.get(source, tag);
				}
				else
				{
					result = attribute(parent(source), tag);
				}
				return result;
			}
			public ParentSeriesEncipher(StackDataView view, java.io.Reader reader) :
				base(reader)
			{
				this.view = view;
			}
		}
		private lornevia.toolkit.utility.Vector origin;
		private double stackLength;
		private bool accending;
		private static Logger logger()
		{
			return Logger.getLogger(java.lang.Class.FromType(typeof(StackDataView)));
		}
		private class UpdateAbsorber : TransientBulkDataView.Absorber
		{
			private StackDataView view;
			public override void execute()
			{
				// Executing the absorber rebuilds the whole view and its stack geometry.
				view.populate();
			}
			public UpdateAbsorber(StackDataView view) :
				base(view)
			{
				this.view = view;
			}
		}
	}
}
