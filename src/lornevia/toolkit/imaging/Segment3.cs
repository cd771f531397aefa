namespace lornevia.toolkit.imaging
{

    using lornevia.toolkit.utility;

    /// <summary>
    /// Minimum path cost vessel segmentation.
    /// </summary>
    sealed public class Segment3 : Proxy, Topology.StackExporter
    {
	public static Segment3 newInstance(ImagingConnection connection) {
		Segment3 val = new Segment3(connection);
		return(val);
	}

        private sealed class ToServerMessages
        {
		/// <summary>
		/// Message codes are the base plus one, two, and so on. The base value itself is not used
		/// as a message code.
		/// </summary>
		private const int TO_SERVER_BASE	= 600100;

		public const int DELTA_PRIORITY	= 600101;
		public const int SET_SEEDS		= 600102;
		public const int SET_PARAM		= 600103;
		public const int QUERY_INFO		= 600104;
        }

        private sealed class Param
        {
		/// <summary>
		/// Parameter ids are sent as the first int of each SET_PARAM message and are numbered from
		/// the base plus one.
		/// </summary>
		private const int SEG3_PARAM_BASE	= 100;

		public const int SEG3_MIN_MEMBERSHIP	= 101;
		public const int SEG3_MIN_INTENSITY	= 102;
		public const int SEG3_DISTANCE_MEASUREMENT = 103;
		public const int SEG3_PATHLENGTH_WEIGHT = 104;
		public const int SEG3_EUCLIDEANX_WEIGHT = 105;
		public const int SEG3_EUCLIDEANY_WEIGHT = 106;
		public const int SEG3_EUCLIDEANZ_WEIGHT = 107;
		public const int SEG3_DILATION	= 108;
		public const int SEG3_MAX_VOL		= 109;
		public const int SEG3_NEIGHBOURHOOD	= 110;
        }

        sealed public class DistanceMeasurement : Ordinal
        {
            public static readonly Segment3.DistanceMeasurement PathLength = new DistanceMeasurement("PathLength", 0);
            public static readonly Segment3.DistanceMeasurement Euclidean = new DistanceMeasurement("Euclidean", 1);
            public static readonly Segment3.DistanceMeasurement None = new DistanceMeasurement("None", 2);

            private DistanceMeasurement (string name, int value) : base (name, value)
            {
            }
        }

        /// <summary>Parameters specifying the voxel-voxel connectivity in a 3D segmentation</summary>
        sealed public class Neighbours : Ordinal
        {
            public static readonly Segment3.Neighbours FiveEightFive = new Neighbours("FiveEightFive", 0);
            public static readonly Segment3.Neighbours NineEightNine = new Neighbours("NineEightNine", 1);

            private Neighbours (string name, int value) : base (name, value)
            {
            }
        }

        private sealed class FromServerReply
        {
		private const int REPLY_BASE = 600200;

		public const int REPLY_INFO = 600201;
        }

        /// <summary>Encapsulates an info reply received from a connected
        /// Segment3 server.</summary>
        public sealed class InfoReply : Proxy.Reply
        {
		public readonly int ss;		// Slice stack exporter task id
		public readonly int pvx;	// Pixel transformer exporter task id
		public readonly int bv;		// Binary volume exporter task id

            /// <summary>Abstraction of an info reply received from a connected
            /// Segment3 server.</summary>
		public InfoReply (Proxy source, ReadBuffer message) : base (source, message)
		{
		    // The first int of the reply body is skipped. The three task ids after it must be read
		    // in the order ss, pvx, bv to match the reply layout.
		    message.skipInt();
		    ss = message.getInt();
		    pvx = message.getInt();
		    bv = message.getInt();
		}
        }

        private sealed class FromServerEvent
        {
		private const int EVENT_BASE = 600300;

		public const int COMPUTE_FINISH	= 600301;
		public const int COMPUTE_PROGRESS	= 600302;
        }

        /// <summary>Encapsulates a finish event received from a connected
        /// Segment3 server.</summary>
        public sealed class FinishEvent : Proxy.Event
        {
            /// <summary>Abstraction of a finish event received from a connected
            /// Segment3 server.</summary>
            public FinishEvent (Proxy source, ReadBuffer message) : base (source, message)
            {
            }
        }

        /// <summary>Encapsulates a computation progress update event received from a 
        /// connected Segment3 server.</summary>
        public sealed class ComputeProgressEvent : Proxy.Event
        {
            public readonly int totalPasses;
            public readonly int currentPass;
            public readonly int percentageVoxelsProcessed;
            
            /// <summary>Abstraction of a progress event received from a connected
            /// Segment3 server.</summary>
            public ComputeProgressEvent (Proxy source, ReadBuffer message) : base (source, message)
            {
                    // The fields are read in message order: total passes, then current pass, then
                    // percentage. Reordering these reads would swap the values.
                    totalPasses = message.getInt();
                    currentPass = message.getInt();
                    percentageVoxelsProcessed = message.getInt();
            }
        }

        private sealed class AsyncError
        {
		private const int SEG3_ERR_BASE		= 600400;

		public const int SEG3_ERR_BAD_PARAM 	= 600401;
		public const int SEG3_ERR_INTERNAL 	= 600402;
		public const int SEG3_ERR_BAD_STACK 	= 600403;
		public const int SEG3_ERR_BAD_FORMAT	= 600404;
		public const int SEG3_ERR_LIB_LOAD 	= 600405;
		public const int SEG3_ERR_BAD_REQUEST	= 600406;
        }

        /// <summary>Encapsulates an internal error reported by a connected
        /// Segment3 server.</summary>
        public sealed class InternalError : Proxy.BaseError
        {
		/// <summary>
		/// These codes are numbered from the base plus one.
		/// </summary>
		private const int SEG3_ERROR_BASE		= 200;
		public const int SEG3_DATA_ERROR		= 201;
		public const int SEG3_PARAM_ERROR		= 202;
		public const int SEG3_NO_VALID_SEEDS		= 203;
		public const int SEG3_NO_LICENSE		= 204;
		public const int SEG3_GEN_ERROR		= 205;

            /// <summary>Abstraction of an internal error reported by a connected
            /// Segment3 server.</summary>
            public InternalError (Proxy source, ReadBuffer message) : base (source, message)
            {
            }

            public override string specific()
            {
                return "... Internal error";
            }
        }

        /// <summary>Encapsulates a "bad parameter" error reported by a connected
        /// Segment3 server.</summary>
        public sealed class BadParamError : Proxy.BaseError
        {
            /// <summary>Abstraction of a "bad parameter" error reported by a 
            /// connected Segment3 server.</summary>
            public BadParamError (Proxy source, ReadBuffer message) : base (source, message)
            {
            }

            public override string specific()
            {
                return "... Bad parameter error";
            }
        }

        /// <summary>Encapsulates a "bad stack" error reported by a connected
        /// Segment3 server.</summary>
        public sealed class BadStackError : Proxy.BaseError
        {
            /// <summary>Abstraction of a "bad stack" error reported by a connected
            /// Segment3 server.</summary>
            public BadStackError (Proxy source, ReadBuffer message) : base (source, message)
            {
            }

            public override string specific()
            {
                return "... Bad stack error";
            }
        }

        /// <summary>Encapsulates a "bad format" error reported by a connected
        /// Segment3 server.</summary>
        public sealed class BadFormatError : Proxy.BaseError
        {
            /// <summary>Abstraction of a "bad format" error reported by a connected
            /// Segment3 server.</summary>
            public BadFormatError (Proxy source, ReadBuffer message) : base (source, message)
            {
            }

            public override string specific()
            {
                return "... Bad format error <" + format() + ">";
            }

	    /// <summary>The specific format violation accuring in the BadFormatError.</summary>
            public int format()
            {
                // The format code is the minor error number that came with the error.
                return getMinor();
            }
        }

        /// <summary>Encapsulates a "library load" error reported by a connected
        /// Segment3 server.</summary>
        public sealed class LibraryLoadError : Proxy.BaseError
        {
            /// <summary>Abstraction of a "library load" error reported by a connected
            /// Segment3 server.</summary>
            public LibraryLoadError (Proxy source, ReadBuffer message) : base (source, message)
            {
            }

            public override string specific()
            {
                return "... Library load error";
            }
        }

        /// <summary>Encapsulates a "bad request" error reported by a connected
        /// Segment3 server.</summary>
        public sealed class BadRequestError : Proxy.BaseError
        {
            /// <summary>Abstraction of a "bad request" error reported by a connected
            /// Segment3 server.</summary>
            public BadRequestError (Proxy source, ReadBuffer message) : base (source, message)
            {
            }

            public override string specific()
            {
                return "... Bad request error";
            }
        }

        sealed private class Specific : Proxy.Specific
        {
            /// <summary>
            /// The message is addressed through agent.me(), and the type is one of the
            /// ToServerMessages codes.
            /// </summary>
            public Specific (Segment3 agent, int type) : base (agent.me(), type)
            {
            }
        }

	private Topology.StackExporter ss = null;
	private Topology.BinaryVolumeExporter bv = null;
	private Topology.PixelTableExporter pvx = null;
	/// <summary>
	/// The defaults below are what the getters report until a setter is called. Nothing is sent to
	/// the server for them until then.
	/// </summary>
	private int deltaPriority = 0;
	/// <summary>
	/// This field is public, so it can be replaced without sending anything to the server. setSeeds
	/// is the path that also sends the seeds.
	/// </summary>
	public lornevia.toolkit.utility.Vector[] seeds = new lornevia.toolkit.utility.Vector[0];
	/// <summary>
	/// The value -1 is the default for the thresholds, the path length weight and the maximum
	/// volume; for maximum volume it means unlimited.
	/// </summary>
	private int minMembership = -1;
	private int minIntensity = -1;
	private Segment3.DistanceMeasurement distanceMeas = Segment3.DistanceMeasurement.None;
	private Segment3.Neighbours neighbourhood = Segment3.Neighbours.FiveEightFive;
	private double pathLengthWeight = -1;
	private Vector euclideanWeight = new Vector(0, 0, 0);
	private double maxVol = -1;

	/// <summary>
	/// The base is constructed with 600, and every message, reply, event and error code in this
	/// class lies in the 600xxx range.
	/// </summary>
	public Segment3(lornevia.toolkit.Connection connection)
		: base(connection, 600)
	{
	}

	/// <summary>
	/// Converts a double to an int for the integer slot of outgoing messages. NaN becomes 0, values
	/// at or beyond the int range clamp to int.MaxValue or int.MinValue, and anything else
	/// truncates toward zero, so 3.7 gives 3, -2.9 gives -2 and 1e12 gives int.MaxValue.
	/// </summary>
	private static int doubleToInt (double value)
	{
		// NaN has to be tested first because it compares false against both bounds and would
		// otherwise fall through to the cast.
		if (double.IsNaN (value))
			return(0);
		if (value >= int.MaxValue)
			return(int.MaxValue);
		if (value <= int.MinValue)
			return(int.MinValue);
		return((int) value);
	}

	/// <summary>Sets the (Topology) stack exporter input for this object.</summary>
        /// <param name="val">a Topology.StackExporter object (provided by a
        /// connected Topology server) which corresponds to slice stack (typically,
        /// a Topology.Filter2InputSS type proxy in a previously established
        /// threshold level set segmentation pipeline for a 3D DSA study.</param>
	public void setSliceStack(Topology.StackExporter val)
	{
		// Passing the input that is already held does nothing, so no setInput call and no message
		// to the server happen. The comparison is by reference.
		if (val == ss)
			return;

		// setInput receives the previous and the new input and returns the one that is now held.
		// The integer argument differs for each input kind: the slice stack, binary volume and
		// pixel transformer setters each use their own.
		ss = (Topology.StackExporter ) setInput ((Proxy) ss, (Proxy) val, 14);
	}

	/// <summary>Gets the (Topology) stack exporter input for this object.</summary>
        /// <returns> a Topology.StackExporter object (provided by a
        /// connected Topology server) which corresponds to slice stack.</returns>
        public Topology.StackExporter getSliceStack()
	{
	        Topology.StackExporter ss1 = ss;
	        return(ss1);
	}

	/// <summary>Sets the (Topology) binary volume exporter input for this object.</summary>
        /// <param name="val">a Topology.BinaryVolumeExporter object (provided by a connected 
        /// Topology server) which corresponds to binary base volume
        /// (e.g. a Topology.Filter2OutputBV type proxy in a previously
        /// set threshold level set segmentation pipeline.</param>
	public void setBinaryVolume(Topology.BinaryVolumeExporter val)
	{
		// Passing the binary volume already held does nothing, compared by reference.
		if (val == bv)
			return;

		bv = (Topology.BinaryVolumeExporter ) setInput ((Proxy) bv, (Proxy) val, 7);
	}

	/// <summary>Gets the (Topology) binary volume exporter input for this object.</summary>
        /// <returns> a Topology.BinaryVolumeExporter object (provided by a connected 
        /// Topology server) which corresponds to binary base volume.</returns>
        public Topology.BinaryVolumeExporter getBinaryVolume()
	{
	        Topology.BinaryVolumeExporter bv1 = bv;
	        return(bv1);
	}

	/// <summary>Sets the pixel value transformation object to be used to prepare
        /// a Segment3 cost function nonlinear transformation
        /// function for path length distance measurement.</summary>
        /// <param name="val">a Topology.PixelTableExporter object (provided by a connected
        /// Topology server) which corresponds to a lookup table (typically,
        /// a nonlinear vesselness enhancement mapping) for which a new set of
        /// transformed pixel values shall be constructed.</param>
	public void setPixelValueTransformer(Topology.PixelTableExporter val)
	{
		// Passing the transformer already held does nothing, compared by reference.
		if (val == pvx)
			return;

		pvx = (Topology.PixelTableExporter ) setInput ((Proxy) pvx, (Proxy) val, 4);
	}

	/// <summary>Gets the pixel value transformation object to be used to prepare
        /// a Segment3 cost function nonlinear transformation function for path length
        /// distance measurement.</summary>
        /// <returns> a Topology.PixelTableExporter object (provided by a connected
        /// Topology server) which corresponds to a lookup table (typically,
        /// a nonlinear vesselness enhancement mapping) for which a new set of
        /// transformed pixel values was constructed.</returns>
        public Topology.PixelTableExporter getPixelValueTransformer()
	{
	        Topology.PixelTableExporter pvx1 = pvx;
	        return(pvx1);
	}

	/// <summary>Specifies the priority granularity for the threshold level set processing.</summary>
        /// <param name="deltaPriority">an integer specifying the priority granularity
        /// for threshold level set processing.</param>
	public void setDeltaPriority (int deltaPriority)
	{
		// The value is stored locally before it is sent, so the getter reflects it whether or not
		// the server accepts it.
		this.deltaPriority = deltaPriority;

		Specific m = new Specific(this, (int)ToServerMessages.DELTA_PRIORITY);
		m.pack (deltaPriority).send();
	}

	/// <summary>Returns the priority granularity for the threshold level set processing.</summary>
        /// <returns> an integer corresponding to the current value of the priority granularity
        /// for threshold level set processing.</returns>
        public int getDeltaPriority ()
	{
	        int deltaPriority1 = deltaPriority;
	        return(deltaPriority1);
	}

	///   This method sets the vector seeds to be used to seed the threshold level
	/// set propagation.
	/// @param seeds A vector of seed points.<br><b>Note</b>: Currently two
	/// seeds are required to compute a geodesic path.
	public void setSeeds (Vector [] seeds)
	{
		// A null argument is treated as "no seeds", so the server still receives a SET_SEEDS
		// message with a count of 0 and an empty coordinate list.
		if (seeds == null)
			seeds = new Vector [0];

		// The array is cloned so that later reassignment of slots in the caller's array does not
		// change the stored seeds; the Vector elements themselves are shared, not copied.
		this.seeds = (Vector []) seeds.Clone();
		// Coordinates are flattened as x,y,z per seed, so two seeds produce six ints laid out as
		// x0,y0,z0,x1,y1,z1.
		int[] seeds2 = new int [ seeds.Length * 3 ];
		int j = 0;

		for (int i = 0; i < seeds.Length; i++) {
			// Seed coordinates are sent as truncated integers, so a seed at (10.9, 4.2, -0.5)
			// travels as (10, 4, 0).
			seeds2 [j] = doubleToInt (seeds [i].x());
			seeds2 [j + 1] = doubleToInt (seeds [i].y());
			seeds2 [j + 2] = doubleToInt (seeds [i].z());

			j += 3;
		}

		Specific m = new Specific(this, (int)ToServerMessages.SET_SEEDS);
		// The seed count goes before the flattened coordinates, and the coordinate array is always
		// three times that count.
		m.pack (seeds.Length).pack (seeds2).send();
	}

	/// <summary>Returns the vector seeds mean to be used to seed the threshold level
        /// set propagation.</summary>
        /// <returns> a Vector array of seed points.</returns>
	public Vector [] getSeeds ()
	{
	        // The stored array itself is returned, not a copy.
	        lornevia.toolkit.utility.Vector[] seeds1 = seeds;
	        return(seeds1);
	}

	/// <summary>Used to set the minimum vesselness membership of voxels in a connected
        /// vessel tree to  be permitted by the minimum path cost traceback process.</summary>
        /// <param name="value">an integer corresponding to the minimum fraction of
        /// the <em>maximum membership</em> that is required for a voxel
        /// to be included in a found (connected) vessel tree.</param>
	public void setMinMembership (int value)
	{
		minMembership = value;

		Specific m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		// Every SET_PARAM message carries a parameter id, an int form and a double form of the
		// value, in that order. For integer parameters both forms hold the same number.
		m.pack (Param.SEG3_MIN_MEMBERSHIP).pack (value).pack ((double) value).send();
	}

	/// <summary>Returns the minimum vesselness membership of voxel in a connected
        /// vessel tree to be permitted by the minimum path cost traceback process.</summary>
        /// <returns> an integer corresponding to the minimum fraction of
        /// <em>maximum membership</em> that is required for a voxel
        /// to be included in a found (connected) vessel tree.</returns>
        public int getMinMembership ()
	{
	        int minMembership1 = minMembership;
	        return(minMembership1);
	}

	/// <summary>Used to set the minimum vesselness intensity (i.e., minimum pixel value)of voxels in a connected
        /// vessel tree to  be permitted by the minimum path cost traceback process.</summary>
        /// <param name="value">an integer corresponding to the minimum pixel value
        /// that is required for a voxel to be included in a found (connected) vessel tree.</param>
        public void setMinIntensity (int value)
	{
		minIntensity = value;

		Specific m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		m.pack (Param.SEG3_MIN_INTENSITY).pack (value).pack ((double) value).send();
	}

	/// <summary>Gets the minimum vesselness intensity (i.e., minimum pixel value) of voxels in a connected
        /// vessel tree to  be permitted by the minimum path cost traceback process.</summary>
        /// <returns> an integer corresponding to the minimum pixel value
        /// that is required for a voxel to be included in a found (connected) vessel tree.</returns>
        public int getMinIntensity ()
	{
	        int minIntensity1 = minIntensity;
	        return(minIntensity1);
	}

	/// <summary>Sets the parameter specifying the type of path-cost function
        /// (e.g., Euclidean, Path Length, or None)  <b>Note:</b> nonlinear
        /// path length and cost function plus Euclidean will be included in
        /// future releases.</summary>
        /// <param name="value">an integer corresponding to the type of path-cost function employed in computing a
        /// minimum path cost tree.</param>
        public void setDistanceMeasurement (Segment3.DistanceMeasurement value)
	{
		distanceMeas = value;

		Specific m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		// The enum's integer value is sent in both the int slot and the double slot.
		m.pack (Param.SEG3_DISTANCE_MEASUREMENT).pack (value.value).pack((double) value.value).send();
	}

	/// <summary>Gets the parameter specifying the type of path-cost function
        /// (e.g., Euclidean, Path Length, or None)  <b>Note:</b> nonlinear
        /// path length and cost function plus Euclidean will be included in
        /// future releases.</summary>
        /// <returns> an integer corresponding to the type of path-cost function employed in computing a
        /// minimum path cost tree.</returns>
        public Segment3.DistanceMeasurement getDistanceMeasurement ()
	{
	        lornevia.toolkit.imaging.Segment3.DistanceMeasurement distanceMeas1 = distanceMeas;
	        return(distanceMeas1);
	}

	/// <summary>Specifies the voxel-voxel connectivity in a 3D image (e.g.,
        /// 6-neighbourhood (6 cardinal neighbouring voxels) or
        /// 26-neighbourhood (where the full 3x3x3 neighbourhood is considered)).
	/// </summary>
        /// <param name="value">an integer corresponding to the voxel-voxel connectivity
        /// parameter setting.</param>
        public void setNeighbourhood (Segment3.Neighbours value)
	{
		neighbourhood = value;

		Specific m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		m.pack (Param.SEG3_NEIGHBOURHOOD).pack (value.value).pack ((double) value.value).send();
	}

	/// <summary>Gets the voxel-voxel connectivity in a 3D image (e.g.,
        /// 6-neighbourhood (6 cardinal neighbouring voxels) or
        /// 26-neighbourhood (where the full 3x3x3 neighbourhood is considered)).
	/// </summary>
        /// <returns> an integer corresponding to the voxel-voxel connectivity
        /// parameter setting.</returns>
        public Segment3.Neighbours getNeighbourhood ()
	{
	        lornevia.toolkit.imaging.Segment3.Neighbours neighbourhood1 = neighbourhood;
	        return(neighbourhood1);
	}

        /// <summary>Sets the weighting coefficient for the contribution of path length to
        /// the minimum path cost computation.</summary>
        /// <param name="value">a double corresponding to the weighting coefficient for the path length
        /// contribution to the minimum path cost computation.</param>
	public void setPathLengthWeight (double value)
	{
		pathLengthWeight = value;

		Specific m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		// For double parameters the int slot holds the clamped, truncated value, so a weight of
		// 0.75 is sent as 0 plus 0.75.
		m.pack (Param.SEG3_PATHLENGTH_WEIGHT).pack (doubleToInt (value)).pack (value).send();
	}

	/// <summary>Gets the weighting coefficient for the contribution of path length to
        /// the minimum path cost computation.</summary>
        /// <returns> a double corresponding to the weighting coefficient for thepath length
        /// contribution to the minimum path cost computation.</returns>
        public double getPathLengthWeight ()
	{
	        double pathLengthWeight1 = pathLengthWeight;
	        return(pathLengthWeight1);
	}

	/// <summary>Sets the weighting coefficient for the contribution of 
        /// Euclidean distance to the minimum path cost computation.</summary>
        /// <param name="v">a Vector containing the weighting coefficient for the Euclidean
        /// distance contribution to the minimum path cost computation.</param>
        public void setEuclideanWeight (Vector v)
	{
		// A copy is stored so that later changes to the caller's Vector do not alter the recorded
		// weight. The getter also hands out a copy.
		euclideanWeight = (Vector) v.MemberwiseClone();

		// Each axis goes in its own SET_PARAM message with its own parameter id, and each message
		// needs a fresh Specific. The x, y and z weights therefore arrive as three separate
		// updates.
		Specific m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		m.pack (Param.SEG3_EUCLIDEANX_WEIGHT).pack (doubleToInt (v.x())).pack (v.x()).send();
		m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		m.pack (Param.SEG3_EUCLIDEANY_WEIGHT).pack (doubleToInt (v.y())).pack (v.y()).send();
		m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		m.pack (Param.SEG3_EUCLIDEANZ_WEIGHT).pack (doubleToInt (v.z())).pack (v.z()).send();
	}

	/// <summary>Gets the weighting coefficient for the contribution of 
        /// Euclidean distance to the minimum path cost computation.</summary>
        /// <returns> a Vector containing the weighting coefficient for the Euclidean
        /// distance contribution to the minimum path cost computation.</returns>
        public Vector getEuclideanWeight ()
	{
		Vector tmp = (Vector) euclideanWeight.MemberwiseClone();

		return(tmp);
	}

	/// <summary>Sets the maximum volume to which a connected vessel tree should be limited.</summary>
        /// <param name="value">a double corresponding to the maximum volume to which a
        /// minimum path cost tree should be restricted. The traceback will be
        /// stopped when this maximum volume threshold is reached. A -1 value
        /// is used to specify infinite volume (and should be used in conjunction with other
        /// mechanisms which limit the spatial extent of the final traceback as a safety
        /// precaution to avoid network swamping.</param>
        public void setMaximumVolume (double value)
	{
		maxVol = value;

		Specific m = new Specific(this, (int)ToServerMessages.SET_PARAM);
		// The -1 "infinite volume" value is sent unchanged, as -1 in the int slot and -1.0 in the
		// double slot.
		m.pack (Param.SEG3_MAX_VOL).pack (doubleToInt (value)).pack (value).send();
	}

	/// <summary>Gets the maximum volume to which a connected vessel tree should be limited.</summary>
        /// <returns> a double corresponding to the maximum volume to which a
        /// minimum path cost tree should be restricted. The traceback will be
        /// stopped when this maximum volume threshold is reached. A -1 value
        /// is used to specify infinite volume (and should be used in conjunction with other
        /// mechanisms which limit the spatial extent of the final traceback as a safety
        /// precaution to avoid network swamping.</returns>
        public double getMaximumVolume ()
	{
	        double maxVol1 = maxVol;
	        return(maxVol1);
	}

	public override Proxy.Reply constructReply (int type, ReadBuffer message)
	{
		// Only REPLY_INFO is recognised; any other reply type yields null.
		switch (type) {
		    case (int)FromServerReply.REPLY_INFO:
			return(new InfoReply (this, message));
		}
		return(null);
	}

	public override Proxy.Event constructEvent (int type, ReadBuffer message)
	{
		// Only the finish and progress events are recognised; any other event type yields null.
		switch (type) {
		    case (int)FromServerEvent.COMPUTE_FINISH:
		        return(new FinishEvent (this, message));
		            case (int)FromServerEvent.COMPUTE_PROGRESS:
		        return(new ComputeProgressEvent (this, message));
		}
		return(null);
	}

        /// <summary>Adds the specified finish listener to receive finish events from this
        /// connected module.</summary>
        /// <param name="listener">the specified finish listener.</param>
	public void addFinishListener (Proxy.Listener listener)
	{
		// Finish listeners are registered under the COMPUTE_FINISH event code, so they receive
		// only FinishEvent instances built in constructEvent.
		addEventListener ((int)FromServerEvent.COMPUTE_FINISH, listener);
	}

        /// <summary>Removes the specified finish listener so that it no longer
        /// receives finish events from this connected module.</summary>
        /// <param name="listener">the specified finish listener.</param>
	public void removeFinishListener (Proxy.Listener listener)
	{
		removeEventListener ((int)FromServerEvent.COMPUTE_FINISH, listener);
	}

        /// <summary>Adds the specified progress listener to receive progress update events from this
        /// connected module.</summary>
        /// <param name="listener">the specified progress listener.</param>
	public void addComputeProgressListener (Proxy.Listener listener)
	{
		// Progress listeners are registered under the COMPUTE_PROGRESS event code.
		addEventListener ((int)FromServerEvent.COMPUTE_PROGRESS, listener);
	}

        /// <summary>Removes the specified progress listener so that it no longer
        /// receives progress update events from this connected module.</summary>
        /// <param name="listener">the specified progress listener.</param>
	public void removeComputeProgressListener (Proxy.Listener listener)
	{
		removeEventListener ((int)FromServerEvent.COMPUTE_PROGRESS, listener);
	}

	public override Proxy.Error constructError (int major, int minor, ReadBuffer message)
	{
		// Only the six AsyncError major codes are mapped to specific types here. Any other major
		// code, together with its minor code, is passed to the base class.
		if (major == (int)AsyncError.SEG3_ERR_BAD_PARAM) {
			return(new BadParamError (this, message));
		} else if (major == (int)AsyncError.SEG3_ERR_INTERNAL) {
			return(new InternalError (this, message));
		} else if (major == (int)AsyncError.SEG3_ERR_BAD_STACK) {
			return(new BadStackError (this, message));
		} else if (major == (int)AsyncError.SEG3_ERR_BAD_FORMAT) {
			return(new BadFormatError (this, message));
		} else if (major == (int)AsyncError.SEG3_ERR_LIB_LOAD) {
			return(new LibraryLoadError (this, message));
		} else if (major == (int)AsyncError.SEG3_ERR_BAD_REQUEST) {
			return(new BadRequestError (this, message));
		}
		return(base.constructError (major, minor, message));
	}
    }
}
