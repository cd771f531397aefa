/*
 * Builds a stack of parallel reformatted planes from an input image view and lets a viewer step
 * through it one lock step at a time. When the input view or its images change, the update
 * absorber runs generate. generate copies the sentry model into a new ParallelPlanner, sizes its
 * stack geometry from the input bounds, and pulls the planner's images into this view. updateImage
 * fills each image from the first input image, sets its position and orientation, and files it in
 * sortedMap under its offset from origin, snapped to the lockStep grid. bestMatch and next look
 * slices up in that map, and track queues the next few slices in the stepping direction so the
 * cache can promote them one at a time.
 */
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.planner;
using lornevia.net.client;
using lornevia.toolkit.utility;
using lornevia.util;

using Double = java.lang.Double;
using Iterator = java.util.Iterator;
using LinkedList = java.util.LinkedList;
using TreeMap = java.util.TreeMap;

namespace lornevia.embryos.client.imaging
{
	public class LockStepMpr:TransientBulkDataView, Context
	{
		/// <summary>
		/// Each tag packs a DICOM group into the high 16 bits and an element into the low 16 bits.
		/// </summary>
		private const int PIXEL_DATA = 0x7FE00010;
		private const int IMAGE_INDEX = 0x00541330;
		private const int INSTANCE_NUMBER = 0x00200013;
		private const int SOP_INSTANCE_UID = 0x00080018;
		private const int IMAGE_ORIENTATION = 0x00200037;
		private const int IMAGE_POSITION = 0x00200032;
		private const int ROWS = 0x00280010;
		private const int COLUMNS = 0x00280011;
		private const int PIXEL_SPACING = 0x00280030;
		private const int RESCALE_SLOPE = 0x00281053;
		private const int SERIES_INSTANCE_UID = 0x0020000E;
		private const int STACK_GEOMETRY_UID = 0x20075108;
		private const int POINT0 = 0x20075116;
		private const int DIRECTION_X = 0x20075117;
		private const int DIRECTION_Y = 0x20075118;
		private const int STACK_GEOMETRY = 0x40075620;
		private const int DATA_SET_UID = 0x40075622;
		private const int ROTATE_STACK_LIMIT = 0x4007562A;
		private const int ROTATE_STACK_CAPACITY = 0x4007562B;
		
		private ParallelPlanner planner;
		
		/// <summary>
		/// Holds the distance between neighbouring slices and also the tolerance that
		/// OffsetComparator uses for map keys. It stays 0 until generate reads it from
		/// ROTATE_STACK_CAPACITY, which defaults to 10.
		/// </summary>
		private double lockStep;
		
		/// <summary>
		/// Maps each slice offset from origin to its image. OffsetComparator orders it, so any two
		/// keys within half a lock step of each other count as the same key.
		/// </summary>
		private TreeMap sortedMap;
		
		/// <summary>
		/// Holds the input bounds. generate derives the centre and span from entries 0 and 1.
		/// </summary>
		private Vector[] cx;
		
		/// <summary>
		/// generate clears this, and the first image passed to updateImage sets it again, so every
		/// offset in sortedMap is measured from that image's baseplane point.
		/// </summary>
		private Vector origin;
		
		private int lookAheadSlices;
		
		private DataSource.ChangeListener dataViewListener;
		
		private StateChangeListener imageListener;
		
		/// <summary>
		/// Holds the offset last passed to track. A new offset is compared with it to find the
		/// stepping direction.
		/// </summary>
		public Double last;
		
		public LinkedList lookAheadQueue;
		
		private Absorber scheduleAbsorber;
		
		/// <summary>
		/// The inherited absorber field gets the UpdateAbsorber, so postponing it later runs
		/// generate.
		/// </summary>
		public LockStepMpr():base()
		{
			this.lockStep = 0;
			this.lookAheadSlices = 3;
			this.dataViewListener = new LockStepMpr.DataViewChangeListener(this);
			this.imageListener = new LockStepMpr.ImageStateChangeListener(this);
			this.lookAheadQueue = new LinkedList();
			this.scheduleAbsorber = new LockStepMpr.ScheduleAbsorber(this);
			this.absorber = new LockStepMpr.UpdateAbsorber(this);
		}
		
		/// <summary>
		/// Adds or removes imageListener on every image currently in the view, then does the same
		/// for dataViewListener on the view itself. Input statistics are refreshed only when
		/// subscribing.
		/// </summary>
		public override void subscribe(DataView dv, bool subscribe)
		{
			for (int i = 0; i < dv.length(0); i++)
			{
				DataSet image = dv.image(new DataPoint(i));
				if (subscribe)
				{
					image.addListener(imageListener);
				}
				else
				{
					image.removeListener(imageListener);
				}
			}
			if (subscribe)
			{
				dv.addListener(dataViewListener);
				getInputStats();
			}
			else
			{
				dv.removeListener(dataViewListener);
			}
		}
		
		/// <summary>
		/// A reformat needs at least two input images, so with fewer, or with no sentry data set,
		/// the view is only cleared.
		/// </summary>
		private void  generate()
		{
			if (sentry.getDataSet() == null || this.inputDv == null || this.inputDv.length(0) < 2)
			{
				clearDataView();
				return ;
			}
			
			// A new planner is built on each run, so geometry from an earlier run is not reused.
			createPlanner();
			
			cx = PlaneUtils.getInputBounds(this.inputDv);
			// Resetting origin lets the first image updated below define it again for the new
			// volume.
			origin = null;
			
			Vector centre = cx[0].add(cx[1]).scale(0.5);
			Vector span = cx[0].subtract(cx[1]);
			
			DataNode imgX = this.inputDv.image(new DataPoint(0));
			DataNode sImgX = imgX;
			double[] pixelSpacing = ImagingUtility.getPixelSpacing(sImgX, new double[]{1, 1});
			
			// The first run may find no stack geometry in the copied model, so one is created and
			// stored there before its nested geometry is read.
			DataSet pGeometry = (DataSet) this.planner.getModel().getAt(STACK_GEOMETRY, 0, null);
			if (pGeometry == null)
			{
				pGeometry = ContextBroker.infospace().createDataSet("planner:StackGeometry");
				this.planner.getModel().set(STACK_GEOMETRY, pGeometry);
			}
			DataSet geometry = (DataSet) pGeometry.getAt(STACK_GEOMETRY_UID, 0, null);
			geometry.beginUpdate();
			geometry.set(POINT0, Vector.toArray(centre));
			PlaneUtils.fixPlannerOrientation(geometry, imgX);
			geometry.endUpdate();
			
			// lockStep has to be set before sortedMap is created, because the comparator reads it
			// on every comparison.
			lockStep = pGeometry.getDoubleAt(ROTATE_STACK_CAPACITY, 0, 10);
			sortedMap = new TreeMap(new OffsetComparator(this));
			Vector dirX = new Vector((double[]) geometry.get(DIRECTION_X).toArray());
			Vector dirY = new Vector((double[]) geometry.get(DIRECTION_Y).toArray());
			// Counts slices along the plane normal. For example, span·normal = 95 with lockStep 10
			// gives 9 + 1 = 10 steps.
			int numLockSteps = (int) (java.lang.Math.abs(span.scalarproduct(dirX.vectorproduct(dirY))) / this.lockStep) + 1;
			
			pGeometry.beginUpdate();
			pGeometry.setAt(ROTATE_STACK_LIMIT, 0, numLockSteps);
			pGeometry.set(PIXEL_SPACING, pixelSpacing);
			// Both extents are divided by the first spacing value only. For example, span·dirX =
			// -128.4 with spacing 0.5 rounds to -257, then to 257.
			int colMax = java.lang.Math.abs((int) java.lang.Math.round(span.scalarproduct(dirX) / pixelSpacing[0]));
			int rowMax = java.lang.Math.abs((int) java.lang.Math.round(span.scalarproduct(dirY) / pixelSpacing[0]));
			// colMax is stored as ROWS and rowMax as COLUMNS. updateImage reads ROWS into col and
			// COLUMNS into row, so each value goes back to the same direction.
			pGeometry.setAt(ROWS, 0, colMax);
			pGeometry.setAt(COLUMNS, 0, rowMax);
			pGeometry.endUpdate();
			
			DataView imageDv = (DataView) (this.planner).port("#ImagesPort").pin("#True").wire();
			// All images are updated and added inside one begin/end update pair.
			beginUpdate();
			
			Iterator content = imageDv.content().iterator();
			while (content.hasNext())
			{
				DataNode node = (DataNode) content.next();
				updateImage(node);
				put(node, null);
			}
			endUpdate();
		}
		
		/// <summary>
		/// Builds a Root, Patient, Study, Series chain in which each new node becomes the child of
		/// the one before, so series ends up as the Series leaf.
		/// </summary>
		private void  createPlanner()
		{
			this.planner = new ParallelPlanner();
			this.planner.setModel((DataSet)this.sentry.getDataSet().copy());
			DataNode series = null;
			string[] types = new string[]{Dicom.Root, Dicom.Patient, Dicom.Study, Dicom.Series};
			
			for (int i = 0, len = types.Length; i < len; i++)
			{
				DataNode node = (DataNode) ContextBroker.infospace().createDataSet(types[i]);
				node.setParent(series);
				series = node;
			}
			
			DataNode outer = series;
			DataNode inner = this.inputDv.image(new DataPoint(0));
			
			// With no first input image, the series port is left unconnected.
			if (inner == null)
				return ;
			
			DataNode to = outer;
			DataNode from = inner.getParent();
			// Walks up from the input image's parent and the new Series node together, so each
			// input level fills the matching new level.
			while (from != null)
			{
				shallowCopyAttributes(to, from);
				from = from.getParent();
				to = to.getParent();
			}
			
			planner.port("#SeriesPort").connect("series", outer);
		}
		
		/// <summary>
		/// Each attribute is passed to set as it is, with no call to copy.
		/// </summary>
		public static void  shallowCopyAttributes(DataSet to, DataSet from)
		{
			for (int i = 0; i < from.size(); i++)
			{
				to.set(from.getAt(i));
			}
		}
		
		/// <summary>
		/// Fills one planner image from the first input image, places it in space, and files it in
		/// sortedMap under its snapped offset.
		/// </summary>
		public override void  updateImage(DataNode image)
		{
			image.beginUpdate();
			if (!image.contains(PIXEL_DATA))
			{
				// A pixel data entry is created only once, so an image that is updated again keeps
				// the bulk it already has.
				image.set(PIXEL_DATA, new TransientBulk(TransientBulkDataView.cache()));
			}
			image.remove(DATA_SET_UID);
			
			DataNode src = this.inputDv.image(new DataPoint(0));
			
			// These tags are the image's own and are never taken from the source image.
			int[] retain = new int[]{PIXEL_DATA, IMAGE_INDEX, INSTANCE_NUMBER, SOP_INSTANCE_UID, IMAGE_ORIENTATION, IMAGE_POSITION, ROWS, COLUMNS, PIXEL_SPACING};
			
			int[] replace = new int[]{RESCALE_SLOPE // Rescale slope.
							};
			
			Iterator attrIter = src.iterator();
			while (attrIter.hasNext())
			{
				DataAttribute srcAttr = (DataAttribute) attrIter.next();
				if (srcAttr == null)
					continue;

				bool skip = false;
				for (int i = 0; i < retain.Length; i++)
				{
					if (srcAttr.tag() == retain[i])
					{
						skip = true;
						break;
					}
				}
				if (skip)
				{
					continue;
				}
				
				// Do this for replaced attributes as we don't want to alter static/shared image data.
				bool replaced = false;
				for (int i = 0; i < replace.Length && !replaced; i++)
				{
					if (srcAttr.tag() == replace[i])
					{
						replaced = true;
					}
				}
				if (replaced)
				{
					image.set((DataAttribute) srcAttr.copy());
				}
				else
				{
					image.set(srcAttr);
				}
			}
			
			DataSet sc = PlaneUtils.baseplane(image);
			
			Vector bp = new Vector((double[]) sc.get(POINT0).toArray());
			Vector dirX = new Vector((double[]) sc.get(DIRECTION_X).toArray());
			Vector dirY = new Vector((double[]) sc.get(DIRECTION_Y).toArray());
			// If either vector is zero, a fixed x/y orientation is used so that normalize gets a
			// non-zero vector.
			Vector normal = Vector.vectorproduct(dirY, dirX);
			if (normal.isZero() || dirY.isZero())
			{
				normal = new Vector(1, 0, 0);
				dirY = new Vector(0, 1, 0);
			}
			normal.normalize();
			dirY.normalize();
			
			int col = image.getIntAt(ROWS, 0, 256);
			int row = image.getIntAt(COLUMNS, 0, 256);
			double spacing = image.getDoubleAt(PIXEL_SPACING, 0, 1);
			// Moves the position from the plane centre back by half of each extent. For example,
			// spacing 1 and row 256 shift it by 127.5 along the normal.
			bp = bp.subtract(normal.scale(spacing * (row - 1) * 0.5));
			bp = bp.subtract(dirY.scale(spacing * (col - 1) * 0.5));
			image.set(IMAGE_ORIENTATION, new double[]{normal.x(), normal.y(), normal.z(), dirY.x(), dirY.y(), dirY.z()});
			image.set(IMAGE_POSITION, new double[]{bp.x(), bp.y(), bp.z()});
			
			if (this.variableRescaleSlope)
			{
				image.setAt(RESCALE_SLOPE, 0, this.maxRescaleSlope);
			}
			
			image.endUpdate();
			
			// Only the first image after generate sets origin.
			if (this.origin == null)
			{
				this.origin = new Vector((double[]) sc.get(POINT0).toArray());
			}
			
			Double key = PlaneUtils.offset(this.origin, sc);
			
			// Later keys are snapped to the grid starting at the first key. For example, with
			// first 0, lockStep 10 and key 23, divisions is 2, so the key becomes 20.
			Iterator iter = sortedMap.keySet().iterator();
			if (iter.hasNext())
			{
				double first = ((Double) iter.next()).doubleValue();
				long divisions = java.lang.Math.round((key.doubleValue() - first) / this.lockStep);
				key = new Double(first + divisions * this.lockStep);
			}		
			// A key within half a step of an existing key matches it, so put replaces that entry.
			sortedMap.put(key, image);
		}
		
		/// <summary>
		/// Returns true only when the view is not empty, the parent of its first image has the
		/// given series UID, and the DIRECTION_X vectors of both baseplanes are equal under
		/// Vector.equals.
		/// </summary>
		public virtual bool isMatchingPlane(DataSet baseplane, string seriesInstanceUid)
		{
			if (length(0) == 0)
				return false;
			
			string uid = image(new DataPoint(0)).getParent().getStringAt(SERIES_INSTANCE_UID, 0, "");
			if (!uid.Equals(seriesInstanceUid))
				return false;
			
			DataSet image_bp = PlaneUtils.baseplane(image(new DataPoint(0)));
			Vector bp_dirZ = new Vector((double[]) baseplane.get(DIRECTION_X).toArray());
			Vector image_bp_dirZ = new Vector((double[]) image_bp.get(DIRECTION_X).toArray());
			
			return bp_dirZ.equals(image_bp_dirZ);
		}
		
		/// <summary>
		/// Finds the slice nearest the given image. Stepping to it also updates the look-ahead
		/// queue through track.
		/// </summary>
		public override DataSet bestMatch(DataSet image)
		{
			Double offset = PlaneUtils.offset(this.origin, PlaneUtils.baseplane(image));
			DataSet match = findBestMatch(offset);
			if (match != null)
			{
				track(PlaneUtils.offset(this.origin, PlaneUtils.baseplane(match)));
			}
			return match;
		}
		
		/// <summary>
		/// Offsets outside the map are clamped to the first or last key, so any offset finds an
		/// edge slice. Inside that range, get matches within half a step.
		/// </summary>
		private DataSet findBestMatch(Double offset)
		{	
			// Clip to range.
			if (offset.compareTo((Double) sortedMap.firstKey()) < 0)
				offset = (Double) sortedMap.firstKey();
			else if (offset.compareTo((Double) sortedMap.lastKey()) > 0)
				offset = (Double) sortedMap.lastKey();
			
			return (DataSet)sortedMap.get(offset);
		}
		
		/// <summary>
		/// Returns null when the map has one entry or fewer, or when the step would leave the
		/// stack. For example, with keys 0, 10 and 20 and step 10, going forward from 20 gives
		/// matchKey(20, 10) = 1, so the result is null.
		/// </summary>
		public override DataSet next(DataSet image, bool forward)
		{
			// assume current === best
			DataSet next = null;
			if (sortedMap.size() > 1)
			{
				Double offset = PlaneUtils.offset(this.origin, PlaneUtils.baseplane(image));
				// The current slice may move forward only up to the second-to-last key, and
				// backward only down to the second key.
				Double minOffset = new Double(((Double) sortedMap.firstKey()).doubleValue() + this.lockStep);
				Double maxOffset = new Double(((Double) sortedMap.lastKey()).doubleValue() - this.lockStep);
				if (forward)
				{
					if (matchKey(offset, maxOffset, this.lockStep) <= 0)
					{
						offset = new Double(offset.doubleValue() + this.lockStep);
						// An offset still below the second key after the step jumps to it, so
						// starting before the stack lands inside it.
						if (matchKey(offset, minOffset, this.lockStep) < 0)
						{
							offset = minOffset;
						}
						next = findBestMatch(offset);
					}
				}
				else
				{
					if (matchKey(offset, minOffset, this.lockStep) >= 0)
					{
						offset = new Double(offset.doubleValue() - this.lockStep);
						if (matchKey(offset, maxOffset, this.lockStep) > 0)
						{
							offset = maxOffset;
						}
						next = findBestMatch(offset);
					}
				}
			}
			return next;
		}
		
		/// <summary>
		/// Cloning the array keeps callers from replacing its entries, but the Vector objects in it
		/// are shared.
		/// </summary>
		public virtual Vector[] bounds()
		{
			return (Vector[]) this.cx.Clone();
		}
		
		/// <summary>
		/// Queues up to lookAheadSlices images beyond offset in the direction of movement. A repeat
		/// of the same offset does nothing.
		/// </summary>
		private void  track(Double offset)
		{
			if (this.last == null)
			{
				this.last = offset;
			}
			
			if (this.last.Equals(offset))
				return ;
			
			int dir = offset.compareTo(this.last) < 0?- 1:1;
			this.last = offset;
			// Clearing the queue drops slices queued for an earlier position or direction before
			// the new ones are added.
			this.lookAheadQueue.clear();
			for (int i = 0; i < lookAheadSlices; i++)
			{
				// Each lookup uses the comparator's half-step tolerance, so keys slightly off the
				// grid still match.
				DataSet image = (DataSet) this.sortedMap.get(new Double(offset.doubleValue() + (i + 1) * dir * this.lockStep));
				if (image != null)
				{
					this.lookAheadQueue.addLast(image);
				}
			}
			this.scheduleAbsorber.postpone();
		}
		
		public override string cipher(DataSet image)
		{
			return null;
		}
		
		public override bool current(DataSet image)
		{
			return contains((DataNode) image);
		}
		
		/// <summary>
		/// Images are removed from the end so that index length(0) - 1 stays valid on each pass.
		/// </summary>
		private void  dispose()
		{
			sortedMap.clear();
			
			beginUpdate();
			while (length(0) > 0)
			{
				dispose(image(new DataPoint(length(0) - 1)));
			}
			endUpdate();
		}
		
		private void  dispose(DataNode image)
		{
			remove(image);
			image.setParent(null);
		}
		
		/// <summary>
		/// Returns 0 when key1 lies in the half-open window [key2 - step/2, key2 + step/2), and -1
		/// or 1 when it lies below or above. With step 10 and key2 20, 15 gives 0, 25 gives 1 and
		/// 14.9 gives -1.
		/// </summary>
		private static int matchKey(Double key1, Double key2, double step)
		{
			double k1 = key1.doubleValue();
			double k2a = key2.doubleValue() - (step / 2);
			double k2b = key2.doubleValue() + (step / 2);
			if (k1 >= k2a && k1 < k2b)
			{
				return 0;
			}
			else if (k1 < k2a)
			{
				return - 1;
			}
			else
			{
				return 1;
			}
		}
		
		private static Logger logger()
		{
			return Logger.getLogger(java.lang.Class.FromType(typeof(LockStepMpr)));
		}

		#region Nested types

		public sealed class Model
		{
			public sealed class Property
			{
				public const string LOCK_STEP = "#lockStep";
			}
		}
		
		
		/// <summary>
		/// When images are added to or removed from the input view, this attaches or detaches the
		/// image listener and schedules a new generate. Input statistics are refreshed once per
		/// event.
		/// </summary>
		public class DataViewChangeListener:DataSource.ChangeListener
		{
			private LockStepMpr enclosingInstance;
			
			public virtual void  occurred(DataSource sender, DataSource.ChangeEvent changeEvent)
			{
				for (int i = 0; i < changeEvent.size(); i++)
				{
					DataSource.Change c = changeEvent.get(i);
					DataSet image = c.node();
					if (((StateChange) c).transition() == StateTransition.Added)
					{
						image.addListener(enclosingInstance.imageListener);
						enclosingInstance.absorber.postpone();
					}
					else if (((StateChange) c).transition() == StateTransition.Removed)
					{
						image.removeListener(enclosingInstance.imageListener);
						enclosingInstance.absorber.postpone();
					}
				}
				
				enclosingInstance.getInputStats();
			}
			
			public DataViewChangeListener(LockStepMpr enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		
		public class ImageStateChangeListener:StateChangeListener
		{
			private LockStepMpr enclosingInstance;
			
			/// <summary>
			/// A changed attribute of an input image changes the volume, so the view is generated
			/// again, once per event.
			/// </summary>
			public virtual void  occurred(object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						enclosingInstance.absorber.postpone();
						break;
					}
				}
			}
			
			public ImageStateChangeListener(LockStepMpr enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		
		/// <summary>
		/// Orders sortedMap keys with matchKey, using the current lockStep as the window.
		/// </summary>
		public class OffsetComparator : java.util.Comparator
		{
			private LockStepMpr enclosingInstance;
			
			public virtual int compare(object o1, object o2)
			{
				return LockStepMpr.matchKey((Double) o1, (Double) o2, this.enclosingInstance.lockStep);
			}
			
			public OffsetComparator(LockStepMpr enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}

			private void  InitBlock(LockStepMpr enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}

		
		/// <summary>
		/// Runs generate when the inherited absorber fires, after a change listener has postponed
		/// it.
		/// </summary>
		private class UpdateAbsorber : TransientBulkDataView.Absorber
		{
			private LockStepMpr enclosingInstance;
			
			public override void  execute()
			{
				this.enclosingInstance.generate();
			}
			
			public UpdateAbsorber(LockStepMpr enclosingInstance) : base(enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}

		/// <summary>
		/// Promotes one queued look-ahead image in the cache on each run, and posts itself again
		/// while any images are left.
		/// </summary>
		private class ScheduleAbsorber : TransientBulkDataView.Absorber
		{
			private LockStepMpr enclosingInstance;
			
			public override void  execute()
			{
				// track may clear the queue between runs, so an empty queue ends the chain.
				if (this.enclosingInstance.lookAheadQueue.size() == 0) return;
				
				DataSet image = (DataSet) this.enclosingInstance.lookAheadQueue.removeFirst();
				
				if (image != null)
				{
					TransientBulkDataView.cache().promote(image);
				}
				
				if (this.enclosingInstance.lookAheadQueue.size() > 0)
				{
					postpone();
				}
			}
			
			public ScheduleAbsorber(LockStepMpr enclosingInstance) : base(enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		#endregion
	}
}
