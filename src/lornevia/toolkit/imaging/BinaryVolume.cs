/*
 * Client-side proxy for a binary volume held by a remote imaging service. Every setter caches its
 * value in a field and then sends one typed message built with the nested Specific class. The
 * service's answers come back through constructReply and constructEvent, which turn numeric reply
 * and event codes into the nested reply and event classes. An export can arrive split over several
 * messages: ExportReply instances collect the parts into the proxy's shared payload buffer, and
 * only the part that completes the volume is dispatched. Queries and extent requests register a
 * listener with a token first and send the value addListener returns. The ordinal classes map
 * operations, modes, shrink factors, query policies and closest-point statuses to the integers
 * carried in messages.
 */
using System;
using System.Runtime;
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;

using com.ms.vjsharp.cor;

using lornevia.util;
using lornevia.toolkit.utility;



namespace lornevia.toolkit.imaging
{
/// <summary>
/// The base constructor receives type code 113. The class implements BinaryVolumeExporter, and its
/// source and modifier slots accept that same interface, so one BinaryVolume can feed another.
/// </summary>
public class BinaryVolume
		: Proxy, Topology.BinaryVolumeExporter
	{
		static private readonly String SCCS_ID = "@(#) $RCSfile" + ": $ " + "$Revision" + ": $";

		// PROTECTED REGION ID(code-gen-misc-class::BinaryVolume) ENABLED START

		// PROTECTED REGION END

		private Topology.BinaryVolumeExporter source = null;				/* input source */
        /// <summary>
        /// This is the second input slot. setInput picks between source and modifier by its bool
        /// flag. Both slots pass code 7 to the base call and differ on the wire only by the 1 or 0
        /// in the BV_CN_LABEL message.
        /// </summary>
        private Topology.BinaryVolumeExporter modifier = null;			/* boolean modifier */
        /// <summary>
        /// The operation and mode defaults are only cached here. The constructor shown sends no
        /// BV_SET_OP, so the service hears of either value only after setOperation or
        /// setIncrementalMode runs.
        /// </summary>
        [JavaFlags(4)]
        public BinaryVolume.OperationType bvop = BinaryVolume.OperationType.Copy;
        [JavaFlags(4)]
        public BinaryVolume.Mode mode = BinaryVolume.Mode.Static;
        #region Constructor
        // PROTECTED REGION ID(code-gen-constructor-doc-BinaryVolume) ENABLED START

		/// <summary>
		/// Creates a new <see cref="BinaryVolume">BinaryVolume</see> instance bound to the specified
		/// <see cref="ImagingConnection">ImagingConnection</see>.
		/// </summary>
		/// <param name="connection"><see cref="ImagingConnection">ImagingConnection</see> that provides access to a platform performing
		/// imaging operations on behalf of the application.
		/// </param>
        static public BinaryVolume newInstance(ImagingConnection connection) {
            return new BinaryVolume(connection);
        }
        // PROTECTED REGION END

        #region Package Constructors
        // PROTECTED REGION ID(code-gen-constructor-BinaryVolume) ENABLED START
		[JavaFlags(4)]
        public BinaryVolume(Connection connection):
			base(connection, 113) {
		
		}
		// PROTECTED REGION END
		#endregion
		#endregion


        #region Protected Methods
        // PROTECTED REGION ID(code-gen-protmethod-dbpy__UT) START

		/// <summary>
		/// Constructs the proxy's <see cref="Proxy.Reply">Proxy.Reply</see> for the specified reply type.
		/// </summary>
		/// <param name="type">numerican reply type identifier</param>
		/// <param name="message">unmarshalled reply contents</param>
		/// <returns>The constructed reply</returns>
		public override Proxy.Reply constructReply(int type, ReadBuffer message) {
			Proxy.Reply result;
			// Only the four reply codes answering this proxy's own requests are mapped: BV_REPLY
			// from export, BV_REPLYCLOSEST and BV_REPLYINSIDE from query, and BV_REPLY_EXTENTS
			// from queryExtents. Any other code yields null.
			switch (type) {
				case BinaryVolume.BV_REPLY:
					result = new BinaryVolume.ExportReply(this, message);
					break;
				case BinaryVolume.BV_REPLYCLOSEST:
					result = new BinaryVolume.QueryClosestReply(this, message);
					break;
				case BinaryVolume.BV_REPLYINSIDE:
					result = new BinaryVolume.QueryInsideReply(this, message);
					break;
				case BinaryVolume.BV_REPLY_EXTENTS:
					result = new BinaryVolume.ExtentsReply(this, message);
					break;
				default:
					result = null;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Constructs the proxy's <see cref="Proxy.Event">Proxy.Event</see> for the specified event type.
		/// </summary>
		/// <param name="type">numerican event type identifier</param>
		/// <param name="message">unmarshalled event contents</param>
		/// <returns>The constructed event</returns>
		public override Proxy.Event constructEvent(int type, ReadBuffer message) {
			Proxy.Event result;
			switch (type) {
			  case PRE_BVNEW:
				result = new BinaryVolume.NewEvent(this, message);
				break;
			  default:
				// Every type other than PRE_BVNEW, PRE_BVCAPTURED included, is parsed as a
				// CaptureEvent, so any other event code reaching here is read as six bounding-box
				// ints.
				result = new BinaryVolume.CaptureEvent(this, message);
				break;
			}
			return result;
		}
		// PROTECTED REGION END
		#endregion


		#region Public Mutators
		private const int BV_CN_LABEL = 607;
		/// <summary>
		/// Sets the source of the input.  See <see cref="setModifier">setModifier</see> for details.
		/// </summary>
		/// <param name="val">source</param>
		/// <returns>source</returns>
		private Topology.BinaryVolumeExporter setInput(Topology.BinaryVolumeExporter val, bool isSource) {
			// Picks the slot being replaced. setSource and setModifier both route through here and
			// store the returned value themselves.
			Topology.BinaryVolumeExporter prev = isSource ? this.source : this.modifier;
			// Reassigning the same exporter, or null over null, does nothing: there is no base
			// rewiring and no label message.
			if (val == prev) {
				return val;
			}
			// Base rewiring runs even when val is null, which detaches the previous input. The
			// casts require every exporter passed in to be a Proxy; otherwise an
			// InvalidCastException is thrown before any message is sent.
			this.setInput((Proxy)prev, (Proxy)val, 7);
			// PROTECTED REGION ID(code-gen-mutator-setModifier-head) ENABLED START
			if (val != null) {
				// Only a non-null input is labelled. The message carries the new input's handle,
				// then 1 for the source slot or 0 for the modifier slot; for example,
				// setModifier(v) sends v.handle and then 0.
				new BinaryVolume.Specific(this, BV_CN_LABEL).pack(((Proxy)val).handle).pack(isSource ? 1 : 0).send();
			}
			// PROTECTED REGION END
			return val;
		}

		/// <summary>
		/// Sets the source of the input.  See <see cref="setModifier">setModifier</see> for details.
		/// </summary>
		/// <param name="value">source</param>
		public virtual void setSource(Topology.BinaryVolumeExporter value) {
			// setInput always returns its argument, so the cache follows the call even when the
			// early return skipped all messaging.
			this.source = this.setInput(value, true);
		}


		/// <summary>
		/// Gets the source of the input.  See <see cref="setModifier">setModifier</see> for details.
		/// </summary>
		/// <returns>source</returns>
		public virtual Topology.BinaryVolumeExporter getSource() {
			return this.source;
		}


		/// <summary>
		/// Sets the modifier to the input's binary volume.  The modifier can either be another <see cref="BinaryVolume">BinaryVolume</see> described by
		/// another <see cref="Topology.CutSurfaceExporter">Topology.CutSurfaceExporter</see> or may be specified as a bounding <see cref="Topology.SurfaceExporter">Topology.SurfaceExporter</see>
		/// representing a grid boundary within which the binary volume will be exported.  When no modifier is specified the source (or	
		/// <c>null</c> input) is assumed.  The modifier (or source) is marked/cut according to the volume's operation and mode.  
		/// <para>
		/// <table border="1">
		/// <tr><th>type of modifier</th><th>operation</th><td>behavior</td></tr> 
		/// <tr><th>no modifier</th><th>incremental</th><td>copies the input/separator</td>
		/// <tr><th>no modifier</th><th>complement</th><td>ignored</td>
		/// <tr><th>no modifier</th><th>add</th><td>modifies the input/separator; copied again if input/separator is updated</td>
		/// <tr><th>no modifier</th><th>minus</th><td>ignored</td>
		/// <tr><th>no modifier</th><th>dilate</th><td>dilates the input/separator</td>
		/// <tr><th>no modifier</th><th>erode</th><td>erodes the input/separator</td>
		/// <tr><th>no modifier</th><th>noop</th><td>ignored</td></tr>
		/// <tr><th>surface modifier</th><th>incremental</th><td>modifies incrementally, clearing all foreground voxels prior to exporting interior first</td></tr>
		/// <tr><th>surface modifier</th><th>complement</th><td>ignored</td></tr>
		/// <tr><th>surface modifier</th><th>add</th><td>output is an extension of the first input (via the setInput method) to the interior voxels of the surface modifier</td>
		/// <tr><th>surface modifier</th><th>minus</th><td>output is an modification of the first input (via the setInput method) to the exterior voxels of the surface modifier</td>
		/// <tr><th>surface modifier</th><th>dilate</th><td>dilates the input by exporting all voxels that are either marked or lie in the interior of the surface modifier</td>
		/// <tr><th>surface modifier</th><th>erode</th><td>erodes the input by exporting all voxels that are marked and lie inside the surface modifier</td>
		/// <tr><th>surface modifier</th><th>noop</th><td>ignored</td>
		/// <tr><th>volume modifier</th><th>incremental</th><td>modifies incrementally, clearing all foreground voxels prior to exporting interior first</td>
		/// <tr><th>volume modifier</th><th>complement</th><td>clears (or exports background) of the first input (via the setInput method) at positions of the modifier's marked voxels</td>
		/// <tr><th>volume modifier</th><th>add</th><td>copies (or exports foreground) of the first input (via the setInput method) at positions of the modifier's marked voxels</td>
		/// <tr><th>volume modifier</th><th>minus</th><td>clears (or exports background) of the first input (via the setInput method) at positions of the modifier's unmarked voxels</td>
		/// <tr><th>volume modifier</th><th>dilate</th><td>dilates the input by marked voxels before copying (or exporting foreground) of the first input, respectively (via the setInput method)</td>
		/// <tr><th>volume modifier</th><th>erode</th><td>erodes the input by marked voxels before copying (or exporting foreground) of the first input, respectively (via the setInput method)</td>
		/// <tr><th>volume modifier</th><th>noop</th><td>ignored</td></tr></table>
		/// </para>
		/// </summary>
		/// <param name="value">model</param>
		public virtual void setModifier(Topology.BinaryVolumeExporter value) {
			// Same path as setSource, with the slot flag false.
			this.modifier = this.setInput(value, false);
		}


		/// <summary>
		/// Gets the model to the input's model.  See <see cref="setModifier">setModifier</see> for details.
		/// </summary>
		/// <returns>model</returns>
		public virtual Topology.BinaryVolumeExporter getModifier() {
			return this.modifier;
		}


		private void setOpMode() {
			// Operation and mode always travel together in one BV_SET_OP message, so changing
			// either one resends the cached value of the other. For example, setOperation(Add)
			// under the default mode sends Add's value 3 together with Static's value.
			new BinaryVolume.Specific(this, BV_SET_OP).pack(bvop.value).pack(mode.value).send();
		}

		/// <summary>
		/// Sets the binary volume's operation enumerant.  Operations define the behavior of how the source (input) and/or modifier are exported.  
		/// See <see cref="setModifier">setModifier</see> for details.
		/// <para>NOTE: the operation is ignored prior after setSource (modifiers and other inputs) is specified -- inputs are exported unmodified as long
		/// as the operation is one of noop, incremental, add, or minus.</para>
		/// </summary>
		/// <param name="operation">one of noop, incremental, complement, add, minus, dilate, erode</param>
		public virtual void setOperation(BinaryVolume.OperationType operation) {
			// The field is assigned before setOpMode reads it. A null operation throws inside
			// setOpMode with the field already changed.
			this.bvop = operation;
			this.setOpMode();
		}

		/// <summary>
		/// Gets the binary volume's operation enumerant.  See <see cref="setOperation">setOperation</see> for details.
		/// </summary>
		/// <returns>one of noop, incremental, complement, add, minus, dilate, erode</returns>
		public virtual BinaryVolume.OperationType getOperation() {
			return this.bvop;
		}

		/// <summary>
		/// Sets the binary volume's mode enumerant.  Modes define the behavior of multiple updates to the volume voxels via the binary operation and modifier.
		/// See <see cref="setOperation">setOperation</see> for details.  By default the binary volume's mode is <see cref="BinaryVolume.Mode.Static">static</see>.
		/// When the mode is switched from <see cref="BinaryVolume.Mode.Static">Static</see> to <see cref="BinaryVolume.Mode.Modify"> BinaryVolume.Mode.Modify</see>,
		/// an update is triggered that ensures that the output is the result of the last modification made between modes.
		/// </summary>
		/// <param name="mode"><see cref="BinaryVolume.Static">static</see> or of <see cref="BinaryVolume.Modify">modify</see></param>
		public virtual void setIncrementalMode(BinaryVolume.Mode mode) {
			// Same ordering as setOperation: the new mode is cached first, then sent together with
			// the cached operation.
			this.mode = mode;
			this.setOpMode();
		}

		/// <summary>
		/// Gets the binary volume's mode enumerant.  Modes define the behavior of multiple updates to the volume voxels via the binary operation and modifier.
		/// See <see cref="setOperation">setOperation</see> for details.
		/// </summary>
		/// <returns><see cref="BinaryVolume.Static">static</see> or of <see cref="BinaryVolume.Modify">modify</see></returns>
		public virtual BinaryVolume.Mode getIncrementalMode() {
			return this.mode;
		}

		private const int BV_SET_SHRINK = 608;
		/// <summary>
		/// The default ByOne is cached only. The service receives a factor only when setFactor
		/// runs.
		/// </summary>
		[JavaFlags(0)]
		public BinaryVolume.Shrink shrink = BinaryVolume.Shrink.ByOne;
		/// <summary>
		/// Gets the amount by which to shrink each dimension.
		/// See <see cref="BinaryVolume.setFactor">setFactor</see> for details.
		/// </summary>
		/// <returns>The factor to by which each dimension of the binary volume is divided. Default is <see cref="BinaryVolume.Shrink.ByOne">BinaryVolume.Shrink.ByOne</see>.  </returns>	
		public virtual BinaryVolume.Shrink getFactor() {
			return this.shrink;
		}

		/// <summary>
		/// Sets the amount by which to shrink each dimension, thereby reducing the size of the data exported. If this value is not set the default size
		/// is 1x.
		/// BINARY This has been added for the synthetic concussion project because using BIHs
		/// caused a lot of blockiness and a lack of smooth outcomes
		/// </summary>
		/// <param name="shrink">An enum of type <see cref="BinaryVolume.Shrink.ByHalf">BinaryVolume.Shrink.ByHalf</see> or <see cref="BinaryVolume.Shrink.ByOne">BinaryVolume.Shrink.ByOne</see>.</param>
		public virtual void setFactor(BinaryVolume.Shrink shrink) {
			this.shrink = shrink;
			// Sends the Ordinal value of the factor. ByOne and ByHalf are built without an
			// explicit value, so their numbers come from Ordinal's own assignment.
			new BinaryVolume.Specific(this, BV_SET_SHRINK).pack(shrink.value).send();
		}

		private const int BV_LOAD = 600;
		private static readonly int size_bvLoad = 0;
		/// <summary>
		/// This method allows the direct loading of a binary volume into the data - this is
		/// synchronous as the method returns when the data is loaded.
		/// This was brought in for the concussion project and generally shouldn't be used
		/// (setSource with ObjVector might be a better idea).
		/// </summary>
		/// <param name="data">The binary volume.</param>
		public virtual void load(sbyte[] data) {
			// Sends the whole array in one BV_LOAD message: its length, 0, its length again, 0,
			// then the bytes. A null array throws at data.Length before any message is built.
			// Nothing about the data is kept on this proxy.
			new BinaryVolume.Specific(this, BV_LOAD).pack(data.Length).pack(0).pack(data.Length).pack(0).pack(data).send();
		}

		private const int BV_VECTOR = 602;
		/// <summary>
		/// The default row and column directions are the x and y unit axes, which pass the
		/// perpendicularity test in setVector.
		/// </summary>
		private Vector rowDirection = new Vector(1, 0, 0);
		private Vector colDirection = new Vector(0, 1, 0);
		/// <summary>
		/// Tolerance on the absolute scalar product of the row and column vectors as given, before
		/// they are normalized.
		/// </summary>
		private const double EPSILON = 0.000001;
		/// <summary>
		/// Sets the row and column directions of the binary volume.  Both directions are normalized before
		/// they are stored.  This method throws an arithmetic exception if the row and column directions
		/// are not perpendicular to each other.  The method sends a message
		/// to update the orientation of the volume.
		/// </summary>
		/// <param name="bpRow">Direction in the row (horizontal) direction.</param>
		/// <param name="bpCol">Direction in the column (vertical) direction.  The parameter must be perpendicular to the row direction.</param>
		/// <seealso cref="getVector">getVector</seealso>
		public virtual void setVector(Vector bpRow, Vector bpCol) {
			// The check runs before normalization and before any field changes, so a rejected pair
			// leaves the previous directions in place and sends nothing.
			if (Math.Abs(Vector.scalarproduct(bpRow, bpCol)) > EPSILON) {
				throw new java.lang.ArithmeticException("vectors are not perpendicular");
			}
			// The caller's Vector objects are stored as given, not copied, and normalize is then
			// called on the stored references.
			this.rowDirection = bpRow;
			this.colDirection = bpCol;
			this.rowDirection.normalize();
			this.colDirection.normalize();

			// Sends six components: row x, y, z, then column x, y, z, all read after
			// normalization.
			new BinaryVolume.Specific(this, BV_VECTOR).pack(this.rowDirection.x()).pack(rowDirection.y()).pack(rowDirection.z()).
				pack(colDirection.x()).pack(colDirection.y()).pack(colDirection.z()).send();
		}


		/// <summary>
		/// Gets the row and column directions of the binary volume.  
		/// See <see cref="setVector">setVector</see> for details.  
		/// </summary>
		/// <returns>a pair of vectors ordered in the row and column direction.</returns>
		/// <seealso cref="setVector">setVector</seealso>
		public virtual Vector[] getVector() {
			// The array holds the two stored instances, in row then column order, not the clones
			// that getRowVector and getColVector hand out.
			return new Vector[]{ rowDirection, colDirection };
		}

		/// <summary>
		/// Gets (a copy of) the binary volume's row direction vector.  The vector witll be a unit length.
		/// </summary>
		/// <returns>a copy of the row vector</returns>
		public virtual Vector getRowVector() {
			return (Vector)this.rowDirection.MemberwiseClone();
		}

		/// <summary>
		/// Gets (a copy of) the binary volume's column direction vector.  The vector witll be a unit length.
		/// </summary>
		/// <returns>a copy of the column vector</returns>
		public virtual Vector getColVector() {
			return (Vector)this.colDirection.MemberwiseClone();
		}

		private const int BV_POSITION = 603;
		private void position(Vector[] points) {
			// Message layout is the point count, four padding bytes, then x, y and z of each point
			// in order. An empty array sends a count of 0 and no coordinates.
			Proxy.Specific msg = new BinaryVolume.Specific(this, BV_POSITION);
			msg.pack(points.Length).pad(4);
			for (int i = 0; i < points.Length; i++) {
				msg.pack(points[i].x()).pack(points[i].y()).pack(points[i].z());
			}
			msg.send();
		}

		private const int BV_SET_EXTENTS = 971;
		/// <summary>
		/// The cached box starts as a degenerate box at the origin until setBoundingBox replaces
		/// it.
		/// </summary>
		private Extents boundingBox = new Extents(new Vector(0, 0, 0), new Vector(0, 0, 0));
		/// <summary>
		/// Gets an estimate of the bounding box of volume.
		/// </summary>
		/// <returns>estimate of the volume's bounding box.</returns>
		public virtual Extents getBoundingBox() {
			// Returns a clone of the cache. The cache holds the caller's original, unrounded
			// corners, not the integers that were sent.
			return (Extents)this.boundingBox.MemberwiseClone();
		}

		/// <summary>
		/// Sets an estimate of the bounding box of the volume.  This
		/// method takes the minimum and maximum corners[of the box as a <see cref="Extents">Extents</see> and the exact
		/// box extents may not be obtained.  They are rounded to
		/// the nearest integer in each dimension and swapped if the minima are greater than the maxima.
		/// </summary>
		/// <param name="box">pair of bounding box corners.</param>
		public virtual void setBoundingBox(Extents box) {
			// The clone is cached before rounding, so getBoundingBox reports the caller's values
			// rather than the rounded, swapped ones.
			this.boundingBox = (Extents)box.MemberwiseClone();
			Vector minCorner = box.getCorner();
			Vector maxCorner = box.getOtherCorner();
			// java.lang.Math.round rounds halves upward, so 2.5 becomes 3 and -1.5 becomes -1. The
			// long result is then cast to int.
			int xmin = (int)java.lang.Math.round(minCorner.x());
			int xmax = (int)java.lang.Math.round(maxCorner.x());
			int ymin = (int)java.lang.Math.round(minCorner.y());
			int ymax = (int)java.lang.Math.round(maxCorner.y());
			int zmin = (int)java.lang.Math.round(minCorner.z());
			int zmax = (int)java.lang.Math.round(maxCorner.z());
			// ensure the coordinates are oriented properly.
			if (xmin > xmax) { int swap = xmin; xmin = xmax; xmax = swap; }
			if (ymin > ymax) { int swap = ymin; ymin = ymax; ymax = swap; }
			if (zmin > zmax) { int swap = zmin; zmin = zmax; zmax = swap; }

			// Sent as min/max pairs per axis (xmin, xmax, ymin, ymax, zmin, zmax), the same order
			// in which ExtentsReply reads its fields.
			new BinaryVolume.Specific(this, BV_SET_EXTENTS).pack(xmin).pack(xmax).pack(ymin).pack(ymax).pack(zmin).pack(zmax).send();
		}


        #endregion
        #region Public Accessors
        private const int BV_QUERY_EXTENTS = 973;
        /// <summary>
        /// This reply code must match the constructReply case that builds ExtentsReply.
        /// </summary>
        private const int BV_REPLY_EXTENTS = 185;
        /// <summary>
		/// Queries for an exact estimate of the bounding box of the volume.
		/// </summary>
		/// <param name="token">user-specified token to associated with the request</param>
		/// <returns><see cref="utility.AsyncResult">AsyncResult</see> returned synchronously.</returns>
		public virtual AsyncResult queryExtents(object token) {
			// The AsyncReply is registered as the listener for this request and returned at once,
			// before the service answers. The extents arrive later as a BV_REPLY_EXTENTS message.
			utility.AsyncReply result = new utility.AsyncReply(this);
			// The value addListener returns for this listener and token is the request's only
			// field.
			new BinaryVolume.Specific(this, BV_QUERY_EXTENTS).pack(this.addListener(result, token)).send();
			return result;
		}

		private const int BV_GET = 604;
        /// <summary>
		/// Exports the binary volume using the <see cref="Proxy.Listener">Proxy.Listener</see> specified.  Should the volume exporter has not yet exported any
		/// data, the listener is added to list of those awaiting completion during the next update.
        ///
		/// Once the listener is notified, the volume data may be through the <see cref="BinaryVolume.getData">BinaryVolume.getData</see> method.
		/// </summary>
		/// <param name="listener">
		/// An <see cref="Proxy.Listener">Proxy.Listener</see> that is called once <see cref="BinaryVolume.getData">BinaryVolume.getData()</see> may be legally called.</param>
		/// <param name="token">object containing the user-specified data to be return when the <see cref="BinaryVolume.getData">BinaryVolume.getData()</see> is called.</param>
		public virtual void export(Proxy.Listener listener, object token) {
			// Same pattern as queryExtents, but the caller supplies the listener. The answer comes
			// back as one or more BV_REPLY messages, which ExportReply assembles.
			new BinaryVolume.Specific(this, BV_GET).pack(this.addListener(listener, token)).send();
		}


		private const int BV_REPLY = 180;
		/// <summary>
		/// Assembly buffer for a multi-part export, shared by every ExportReply of this proxy. A
		/// part with offset 0 creates it, and the completing part takes it and clears this field.
		/// Only one export can be in assembly at a time: a new offset-0 part replaces any
		/// unfinished buffer.
		/// </summary>
		private java.nio.ByteBuffer payload;

		private class Specific : Proxy.Specific {
			/// <summary>
			/// Binds each outgoing message to me() and a message type. The setters chain pack calls
			/// on it and finish with send.
			/// </summary>
			public Specific(BinaryVolume volume, int type) : base(volume.me(), type) {
			}
		}

		/// <summary>
		/// The class of messages replied by a <see cref="BinaryVolume">BinaryVolume</see> in response to a
		/// <see cref="BinaryVolume.queryExtents(Object)">BinaryVolume.queryExtents</see> command issued by the client application.  
		/// This class contains the extents of the volume as minimum and maximum integer coordinates.
		/// </summary>
		public class ExtentsReply : Proxy.Reply {
			/// <summary>
			/// These zero defaults are overwritten in the constructor.
			/// </summary>
			public readonly int xmin = 0;
			public readonly int xmax = 0;
			public readonly int ymin = 0;
			public readonly int ymax = 0;
			public readonly int zmin = 0;
			public readonly int zmax = 0;

			[JavaFlags(4)]
			public ExtentsReply(Proxy source, ReadBuffer message):base(source, message) {
				// The first int is skipped, as in the other replies here; the six extents follow.
				message.skipInt();
				xmin = message.getInt();
				xmax = message.getInt();
				ymin = message.getInt();
				ymax = message.getInt();
				zmin = message.getInt();
				zmax = message.getInt();
			}
		}
		/// <summary>
		/// The class of messages replied by a <see cref="BinaryVolume">BinaryVolume</see> in response to a
		/// <see cref="BinaryVolume.export(Proxy.Listener, Object)">BinaryVolume.export</see> command issued by the client application.  
		/// This class contains the data for the exported volume and may be processed by an
		/// <see cref="AsyncBinaryVolumeListener">AsyncBinaryVolumeListener</see>
		/// or through a callback to a registered <see cref="Proxy.Listener">Proxy.Listener</see>.
		/// </summary>
		public sealed class ExportReply  : Proxy.Reply
		{
			/// <summary>
			/// Non-null only on the reply that completed an export; earlier parts leave it null.
			/// </summary>
			private readonly java.nio.ByteBuffer bitvol;   /* ephemeral */

			public ExportReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				message.skipInt();                 /* version */
				int nTotal = message.getInt();     /* total size */
				int nOffset = message.getInt();    /* current offset */
				int nCount = message.getInt();    /* entries of this message */

				// The owning proxy, whose payload field carries the partial buffer from one part
				// to the next.
				BinaryVolume vol = (BinaryVolume)this.proxy;
				// PROTECTED REGION ID(code-gen-constructor-ExportReply) ENABLED START
				// The message header consists of four integers: version, total size, current
				//  offset, and count.  The count tells us how many bytes are used in this
				//  particular message and the total size is the accumulated number of 
				//  bytes in all messages when all parts are received.  This allows presizing
				//  the total buffer apriori and copying the blocks of data as they are received.
				if (nTotal < 0 || nOffset < 0 || nCount < 0 || nOffset > nTotal || nCount > nTotal - nOffset) {
					// Rejects negative fields and parts that run past the total. nCount is
					// compared with nTotal - nOffset rather than summing, so a large offset plus
					// count cannot overflow past the check. With total 10000 and offset 8192, a
					// count of 1808 passes and 1809 throws.
					throw new java.lang.IllegalArgumentException("invalid export reply header");
				}
				// An offset of 0 always starts a fresh little-endian buffer sized to the full
				// total. With 10000 bytes sent as parts of 4096, 4096 and 1808, only the first
				// part allocates.
				if(nOffset == 0) {
					vol.payload = java.nio.ByteBuffer.allocate(nTotal).order(java.nio.ByteOrder.LITTLE_ENDIAN);
				}
				// A later part needs the buffer from an earlier offset-0 part, the same total, and
				// enough room left for its bytes. A part that arrives with no pending buffer, for
				// example after the previous export completed, throws here.
				if (vol.payload == null || vol.payload.capacity() != nTotal || vol.payload.remaining() < nCount) {
					throw new java.lang.IllegalStateException("export reply does not match the pending volume");
				}

				
				// Need to adjust the return byte buffer to only the relevant portion
				// of the byte buffer returned from the reply -- the rest is padding.
				java.nio.ByteBuffer slice = message.detach().slice();
				// Limits the slice to nCount bytes so the padding after the data is not copied.
				slice.limit(nCount);
				// put appends at the buffer's current position and advances it. Parts are
				// therefore laid down in arrival order, and nOffset is used only in the checks
				// above.
				vol.payload.put(slice);

				// Completion test. In the 10000-byte example, the third part (8192 + 1808)
				// completes the buffer. A total of 0 sent with offset 0 and count 0 completes on
				// its first message with an empty buffer.
				if (nTotal == nOffset +nCount) {
					this.bitvol = vol.payload;
					// Clearing the shared field lets the next export start clean and makes any
					// stray later part fail the state check.
					vol.payload = null;
					// flip sets the limit to the bytes written and the position to 0, so readers
					// start at the first byte.
					this.bitvol.flip();
				} else {
					// Intermediate parts keep no buffer, and dispatch then drops them.
					this.bitvol = null;
				}
				// PROTECTED REGION END
			}
			
			// PROTECTED REGION ID(code-gen-misc-class::ExportReply) ENABLED START
			/// <summary>
			/// This prevents a dispatch of the target unless the constructor
			/// noted the end of a family of messages.
			/// </summary>
			public override void dispatch() {
				// Listeners are called only for the completing part.
				if (bitvol == null) return;

				base.dispatch();
			}
			
			/// <summary>
			/// Unpacks the content of the reply.  Data is organized in little-endian order as follows:
			/// <dl>
			/// <dt><strong>int</strong></dt>
			/// <dd>version -- ignored</dd>
			/// <dt><strong>int</strong></dt>
			/// <dd>total number of entries</dd>
			/// <dt><strong>int</strong></dt>
			/// <dd>current offset -- ignored</dd>
			/// <dt><strong>int</strong></dt>
			/// <dd>current count -- ignored</dd>
			/// <dt><strong>int[]</strong></dt>
			/// <dd>pixel data</dd>
			/// </dl></summary>
			/// <returns>data unpacked from the message</returns>
			public sbyte[] getData() {
				// Returns the buffer's whole backing array, nTotal bytes long and not a copy. On
				// an intermediate reply bitvol is null and this call throws.
				return this.bitvol.array();
			}
			
			/// <summary>
			/// Creates an instance of <see cref="BinaryVolumeBulk">BinaryVolumeBulk</see>, a subclass of
			/// <see cref="BinaryVolume">BinaryVolume</see>.  That class binds the data contained in this
			/// reply to several useful iterators.  All iterators are bound to the same instance of
			/// the underlying BinaryVolume.
			/// 
			/// <p>This method allows access to the <see cref="lornevia.toolkit.util.DataOutputBuffer#newBulkInstance">newBulkInstance</see> method useful
			/// for a typical use case in which the original data is substantially
			/// larger than a single message payload.</p>
			/// </summary>
			/// <returns>An instance of <see cref="BinaryVolumeBulk">BinaryVolumeBulk</see> - i.e. new
			/// data buffer that may be passed around and used exclusively of the Imaging Service.
			/// Such a buffer is not affected by new <see cref="Proxy.ExportEvent">Proxy.ExportEvent</see> messages.
			/// </returns>
			public BinaryVolumeBulk newBulkInstance() {
				// Hands over the reply's own buffer object. Like getData, it needs the completing
				// reply.
				return new BinaryVolumeBulk(this.bitvol);
			}
			// PROTECTED REGION END
		}

		public sealed class OperationType : lornevia.toolkit.utility.Ordinal {
			/// <summary>
			/// The registry must be declared before the enumerants: static fields initialize in
			/// textual order, and each constructor below registers itself in this vector.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();

			/// <summary>
			/// These explicit values are what setOpMode sends, and lookup maps an integer back to
			/// its instance.
			/// </summary>
			public static readonly OperationType Noop = new OperationType("Noop", 0);
			public static readonly OperationType Copy = new OperationType("Copy", 1);
			public static readonly OperationType Complement = new OperationType("Complement", 2);
			public static readonly OperationType Add = new OperationType("Add", 3);
			public static readonly OperationType Minus = new OperationType("Minus", 4);
			public static readonly OperationType Dilate = new OperationType("Dilate", 5);
			public static readonly OperationType Erode = new OperationType("Erode", 6);
			
			public static readonly OperationType Intersect = new OperationType("Intersect", 7);
			/// <summary>
			/// lookup also resolves 7 and 127 to these two instances.
			/// </summary>
			public static readonly OperationType None = new OperationType("None", 127);

			private OperationType(String name, int value) : base(name, value, ordinals) { }
			
			/// <summary>
			/// Gets the instance of the enumerant class corresponding to the integer value.
			/// </summary>
			/// <param name="value">integer value</param>
			/// <returns>instance of the enumerant class</returns>
			public  static OperationType lookup(int value) {
				// Searches only this class's registry. The result for an unregistered value
				// depends on Ordinal.lookup.
				return (OperationType)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);
			}
		}
		/// <summary>
		/// BinaryVolume.Mode sets the incremental mode for a binary volume object.  Incremental modes control how objects are exported when the
		/// internal pipeline has updated -- the produced volume can either be a new export representing only the last change from the previous
		/// or an incremental change from the previous pipeline update.  For example, iterative modification of the volume's boolean modifiers
		/// and operations may produce an output whose values are not the same as they would be, had <code>incremental</code> been selected.
		/// </summary>
		public sealed class Mode : lornevia.toolkit.utility.Ordinal {
        	/// <summary>
        	/// A separate registry from OperationType's, so Mode.lookup resolves only Mode
        	/// instances.
        	/// </summary>
        	private static java.util.Vector ordinals = new java.util.Vector();

            /// <summary>
		    /// Indicates that the binary volume export behavior will export only those surfaces produced in the last pipeline
		    /// update.  Such behavior takes precedence of any source and modification by the previous state.
		    /// </summary>
            public static readonly Mode Static = new Mode("Static");

            /// <summary>
		    /// Indicates that the binary volume export will export incremental changes made to it during the pipeline update, thereby
		    /// producing the same contents as would be expected if the volume were to have been modified prior to its last update.
		    /// </summary>
            public static readonly Mode Modify = new Mode("Modify");

			/// <summary>
			/// No explicit value is passed, so the number setOpMode sends for each mode comes from
			/// Ordinal's own assignment.
			/// </summary>
			private Mode(String name) : base(name, ordinals) { }

			/// <summary>
			/// Gets the instance of the enumerant class corresponding to the integer value.
			/// </summary>
			/// <param name="value">integer value</param>
			/// <returns>instance of the enumerant class</returns>
			public  static Mode lookup(int value) {
				return (Mode)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);
			}		
		}

		public sealed class Shrink : lornevia.toolkit.utility.Ordinal {

        	private static java.util.Vector ordinals = new java.util.Vector();

			/// <summary>
			/// As with Mode, the wire values come from Ordinal and not from the names One and Half.
			/// </summary>
			public static readonly Shrink ByOne = new Shrink("One");
			public static readonly Shrink ByHalf= new Shrink("Half");

			private Shrink(String name) : base(name, ordinals) { }

			/// <summary>
			/// Gets the instance of the enumerant class corresponding to the integer value.
			/// </summary>
			/// <param name="value">integer value</param>
			/// <returns>instance of the enumerant class</returns>
			public static Shrink lookup(int value) {
				return (Shrink)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);
			}		
		}

		private const int BV_SET_OP = 605;

        /// <summary>
        /// These request codes double as QueryPolicy values, so query sends the chosen policy's
        /// value directly as the message type.
        /// </summary>
        private const int BV_QUERY_CLOSEST = 601;
		private const int BV_QUERY_INSIDE = 970;

		/// <summary>
		/// This class represents an instance of values passed to the query
		/// method.
		/// </summary>
        [JavaFlags(57)]
        public sealed class QueryPolicy : lornevia.toolkit.utility.Ordinal {
        	private static java.util.Vector ordinals = new java.util.Vector();

			/// <summary>
			/// Policy values are message codes (601 and 970), not small indices.
			/// </summary>
			public static readonly QueryPolicy Closest = new QueryPolicy("Closest", BV_QUERY_CLOSEST);
			public static readonly QueryPolicy Inside = new QueryPolicy("Inside", BV_QUERY_INSIDE);

			private QueryPolicy(String name, int value) : base(name, value, ordinals) { }

			/// <summary>
			/// Gets the instance of the enumerant class corresponding to the integer value.
			/// </summary>
			/// <param name="value">integer value</param>
			/// <returns>instance of the enumerant class</returns>
			public static QueryPolicy lookup(int value) {
				return (QueryPolicy)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);
			}		
		}
		
		private const int BV_REPLYCLOSEST = 181;
		/// <summary>
		/// constructReply builds QueryClosestReply for 181 and QueryInsideReply for 184.
		/// </summary>
		private const int BV_REPLYINSIDE = 184;
        /// <summary>
		/// Like a <see cref="PickProxy">PickProxy</see>, the volume proxy  supports queries to
		/// measurement points.  Queries may resolve points either to their closest match within
		/// the volume or else to an exact match  using the inside semantics.  Query policies are attached to
		/// each point passed to the query method enabling flexibility in making queries to arbitrary positions of the
		/// data set.
		/// 
		/// <p>The reply contains an array of coordinates corresponding to the input points passed to the query method using the
		/// specified policy.  The reply to the close policy may be queried for a variety of status codes to handle
		/// different corner cases of the input.</p>
		/// </summary>
		public abstract class QueryReply : Proxy.Reply {
			/// <summary>
			/// Parallel to status: index i of each array describes the same queried point.
			/// </summary>
			[JavaFlags(4)]
            public lornevia.toolkit.utility.Coordinate[] points;
			[JavaFlags(4)]
            public int[] status;
            public readonly BinaryVolume.QueryPolicy policy = null;

            [JavaFlags(0)]
			public QueryReply(BinaryVolume.QueryPolicy policy, Proxy source, ReadBuffer message):
					base(source, message)
			{
				this.policy = policy;
				message.skipInt();
				// After the skipped first int comes a count, then all coordinates, then all
				// statuses as shorts; points and statuses are not interleaved. A negative count
				// makes the array allocation throw.
				int arraySize = message.getInt();
				// Both arrays share one length, which the index checks below rely on.
				this.points = new lornevia.toolkit.utility.Coordinate[arraySize];
				this.status = new int[arraySize];
				for (int i = 0; i < arraySize; i++) {
					this.points[i] = lornevia.toolkit.utility.Coordinate.unpack(message);
				}
				for (int i = 0; i < arraySize; i++) {
					// Each status is read as a short and widened to int for ClosestStatus.lookup.
					this.status[i] = message.getShort();
				}
			}
			
			/// <summary>
			/// Returns the number of points underlying the points/status pair.
			/// </summary>
			/// <returns>count of points</returns>
			public virtual int getCount() {
				return this.points.Length;
			}
			
			
			/// <summary>
			/// Returns the boundary-resolved point consistent with the policy.
			/// </summary>
			/// <param name="index">index into the coordinate pair</param>
			/// <returns>input or boundary point based upon resolution</returns>
			public virtual lornevia.toolkit.utility.Coordinate getCoordinate(int index) {
				// Checks against status.Length, which equals points.Length by construction. An
				// out-of-range index throws ArrayIndexOutOfBoundsException before the array is
				// touched.
				if (index < 0 || index >= this.status.Length) {
					throw new java.lang.ArrayIndexOutOfBoundsException("index out of range");
				}		                                        
				return this.points[index];
			}
			
			
			/// <summary>
			/// Gets the status for the specified point.
			/// </summary>
			/// <param name="index">index into the coordinate pair</param>
			/// <returns>enumerated status at the index</returns>
			public virtual BinaryVolume.ClosestStatus getStatus(int index) {
				if (index < 0 || index >= this.status.Length) {
					throw new java.lang.ArrayIndexOutOfBoundsException("index out of range");
				}	
				// The raw short is mapped through ClosestStatus.lookup on every call. Inside
				// replies carry statuses too and also go through here.
				return BinaryVolume.ClosestStatus.lookup(this.status[index]);
			}

		}
		
		/// <summary>
		/// This class represents the result returned by a query for insideness, useful
		/// for calculating whether or not a point lies within a grid or bounded volume.
		/// </summary>
		public sealed class QueryInsideReply : BinaryVolume.QueryReply {
			[JavaFlags(16)]
            public readonly bool[] inside;
			
			[JavaFlags(0)]
			public QueryInsideReply(Proxy source, ReadBuffer message): base(BinaryVolume.QueryPolicy.Inside, source, message)
			{
				// Runs after the base constructor has consumed the count, coordinates and
				// statuses, so one int per point follows them. Any non-zero int means inside.
				int arraySize = this.points.Length;
				this.inside = new bool[arraySize];
				for (int i = 0; i < this.points.Length; i++) {
					inside[i] = message.getInt() != 0;
				}
			}
			
			/// <summary>
			/// Tests whether or not the point indexed by the specified argument in the
			/// test lies inside of the binary volume.
			///
			/// </summary>
			/// <param name="index">index into the input positions specified in the
			/// query.
			/// </param>
			/// <returns><c>true</c> when the point lies fully
			/// inside the binary volume.
			/// </returns>
			public bool isInside(int index) {
				// The index is checked against status.Length, which is the same length as inside.
				if (index < 0 || index >= this.status.Length) {
					throw new java.lang.ArrayIndexOutOfBoundsException("index out of range");
				}	
				return this.inside[index];
			}
		}
		/// <summary>
		/// This class represents the result returned by the  close policy when
		/// resolving points to their closest boundary.
		///
		/// </summary>
		public sealed class QueryClosestReply : BinaryVolume.QueryReply {
			/// <summary>
			/// Adds nothing to QueryReply; the policy it passes fixes this reply as Closest.
			/// </summary>
			[JavaFlags(0)]
			public QueryClosestReply(Proxy source, ReadBuffer message): base(BinaryVolume.QueryPolicy.Closest, source, message)
			{
			}
		}
		/// <summary>
		/// A closest status describes more information about the closest
		/// point to the input.  Erroneous or marginal status values tell the client that the
		/// returned closest point does not meet the interpretation that clone coordinate
		/// lies along the actual boundary of the mesh.  Marginal cases may arise when a point
		/// does not lie uniquely escape or is too far from the boundary.  Erroneous conditions
		/// cross when the closest point solver requires too much time and thus aborts the iteration
		/// or when the boundary cannot be found altogether.
		/// </summary>
		public sealed class ClosestStatus : lornevia.toolkit.utility.Ordinal {
        	private static java.util.Vector ordinals = new java.util.Vector();

			/// <summary>
			/// Indicates no problems occurred in resolving the resulting point's position to the
			/// boundary.
			///
			/// </summary>
			public static readonly ClosestStatus Okay = new ClosestStatus("Okay");
			
			
			/// <summary>
			/// Indicates when the client publishes a point without closest resolution.  By
			/// far lies outside of the bounding box, therefore a closest point cannot
			/// be found.
			///
			/// </summary>
			public static readonly ClosestStatus NotFound = new ClosestStatus("NotFound");
			
			
			/// <summary>
			/// Indicates that the resolution point did not converge to an exact resolver.  The
			/// returned pair represents the closest possible result.
			///
			/// </summary>
			public static readonly ClosestStatus NoPath = new ClosestStatus("NoPath");
			
			
			/// <summary>
			/// Indicates that the closest result is ambiguous.  The closest point resolver
			/// did not find a unique solution because of computational errors or inconsistencies
			/// in the calculation.
			///
			/// </summary>
			public static readonly ClosestStatus Unresolved = new ClosestStatus("Unresolved");

			/// <summary>
			/// Values are assigned by Ordinal. The shorts stored in QueryReply.status must use
			/// those same numbers for getStatus to resolve them.
			/// </summary>
			private ClosestStatus(String name) : base(name, ordinals) { }

			/// <summary>
			/// Gets the instance of the enumerant class corresponding to the integer value.
			/// </summary>
			/// <param name="value">integer value</param>
			/// <returns>instance of the enumerant class</returns>
			public static ClosestStatus lookup(int value) {
				return (ClosestStatus)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);
			}		
		}

		
		
		/// <summary>
		/// Queries an acquisition for specific measurements about its data.  Though some queries
		/// perform calculations on the state of the pipeline, queries are processed out of
		/// band.  Queries return results synchronously with the data and available pipeline state (which may differ
		/// from that processed by the imaging kernel.
		/// </summary>
		/// <param name="policy">one of the supported query policies</param>
		/// <param name="points">array of points to be injected into the query</param>
		/// <param name="listener">callback for asynchronous processing</param>
		/// <param name="token">user defined, to be returned in the <code>AsyncResult</code> subclass</param>
		public virtual void query(BinaryVolume.QueryPolicy policy, double tolerance, lornevia.toolkit.utility.Coordinate[] points, Proxy.Listener listener, object token) {
			// The policy's value is the message type, so Closest sends 601 and Inside sends 970. A
			// null policy throws before the listener is registered; a null points array throws
			// only after addListener has run.
			Proxy.Specific msg = new BinaryVolume.Specific(this, policy.value);
			// The header is the listener value, the point count, then tolerance as a double. An
			// empty array sends a count of 0 and no points.
			msg.pack(this.addListener(listener, token)).pack(points.Length).pack(tolerance);
			for (int i = 0; i < points.Length; i++) {
				// Each point contributes its x, y and z fields followed by its handle.
				msg.pack(points[i].x).pack(points[i].y).pack(points[i].z).pack(points[i].handle);
			}
			msg.send();
		}		
		#endregion

		#region Event API 

		private const int PRE_BVCAPTURED = 82;
		/// <summary>
		/// Listeners register per event code with the base class; each code pairs with the add and
		/// remove methods below.
		/// </summary>
		private const int PRE_BVNEW = 41;

		public virtual void addCaptureListener(Proxy.Listener listener) {
			addEventListener(PRE_BVCAPTURED, listener);
		}

		public virtual void removeCaptureListener(Proxy.Listener listener) {
			removeEventListener(PRE_BVCAPTURED, listener);
		}

		public virtual void addNewListener(Proxy.Listener listener) {
			addEventListener(PRE_BVNEW, listener);
		}

		public virtual void removeNewListener(Proxy.Listener listener) {
			removeEventListener(PRE_BVNEW, listener);
		}

        public sealed class NewEvent : Proxy.Event {
            private readonly int sourceHandle;

            public NewEvent(Proxy source, ReadBuffer message) : base(source, message) {
                // The body is a single int, kept as a raw handle rather than resolved to a proxy.
                this.sourceHandle = message.getInt();
            }

            public int getSourceHandle() {
                return this.sourceHandle;
            }
        }

        public sealed class CaptureEvent : Proxy.Event {
            private readonly lornevia.toolkit.utility.Vector minimum;
            private readonly lornevia.toolkit.utility.Vector maximum;

            public CaptureEvent(Proxy source, ReadBuffer message) : base(source, message) {
                // Read order is all minima, then all maxima (xmin, ymin, zmin, xmax, ymax, zmax).
                // ExtentsReply instead reads min/max pairs per axis.
                int xmin = message.getInt();
                int ymin = message.getInt();
                int zmin = message.getInt();
                int xmax = message.getInt();
                int ymax = message.getInt();
                int zmax = message.getInt();
                
                /* Note the Imaging Service sends a pair of integers bounding box, but the
                 * Vector class handles doubles.  For private consumption, we'd rather keep the
                 * pair nicely aligned with the actual Vectors doubles in the Java implementation. */
                this.minimum = new Vector(xmin, ymin, zmin);
                this.maximum = new Vector(xmax, ymax, zmax);
            }
			public lornevia.toolkit.utility.Extents getBoundingBox() {
				// Builds a new Extents on every call around the same two stored Vectors.
				return new Extents(this.minimum, this.maximum);
			}
			
			public lornevia.toolkit.utility.Vector getMinimum() {
				// Returns the stored Vector itself, not a clone; getMaximum does the same.
				return this.minimum;
			}
			
			public lornevia.toolkit.utility.Vector getMaximum() {
				return this.maximum;
			}        
        }
		#endregion
    }
}
