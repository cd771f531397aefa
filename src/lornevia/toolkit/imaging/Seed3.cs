using System;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
    /// <summary>
    /// Proxy for 3D seeded region growing. Message tags are written as literals (960–963 out, 290
    /// reply, 160 event) and match the constants in ToServerMessages, ToClient and
    /// PRE_SEED3COMPUTE, so a change must be made in both places.
    /// </summary>
    public sealed class Seed3 : Proxy, Topology.BinaryVolumeExporter
    {
        /**
         * Private data.
         */

        private Proxy inputBV;
        /// <summary>
        /// Never assigned after the constructor. SetSeeds also always sends 0 for vfExtHan.
        /// </summary>
        private Proxy inputVF;
        private int deltaPriority;

        private const int connectRule = 0;
        public int policy;


        /// <summary>
        /// Tag PRE_SEED3COMPUTE to get notified when a computation begins.
        /// 
        /// Format - When a computation begins.
        /// 
        /// typedef struct {
        /// sLONG current_pass;
        /// sLONG total_passes;
        /// } Seed3EventCompute;
        /// </summary>
        private const int PRE_SEED3COMPUTE = 0xa0;

        public static Seed3 newInstance(ImagingConnection connection)
        {
            return new Seed3(connection);
        }// newInstance

        public Seed3(Connection connection)
            : base(connection, 146)
        {
            /**
            * Constructor for Seed3 class.
            * inputs are nulled,
            * policy defaults to Reseed.
            */

            this.inputBV = null;
            this.inputVF = null;
            this.deltaPriority = 0;
            // Defaults to Reseed without sending a message, the same as Seed2.
            this.policy = UpdatePolicy.Reseed;

        }// Seed3

        /// <summary>
        /// Set the BinaryVolume to be segmented by Seed3.
        /// </summary>
        public void setInputBinaryVolume(Topology.BinaryVolumeExporter val)
        {
            // Passing the same proxy again returns early and sends nothing.
            if (val == this.inputBV)
            {
                return;
            }

            // The cast throws if val is not a Proxy. Null passes the cast and is handed on to
            // setInput.
            this.inputBV = setInput(this.inputBV, (Proxy)val, 7);
        }// setInputBinaryVolume

        public Topology.BinaryVolumeExporter getInputBinaryVolume()
        {
            // Returns the stored proxy directly. Seed2 stores a handle instead.
            return (Topology.BinaryVolumeExporter)this.inputBV;
        }// getinputBinaryVolume

        public void setDeltaPriority(int deltaPriority)
        {
            this.deltaPriority = deltaPriority;
            new Specific(this, ToServerMessages.DELTA_PRIORITY).pack(deltaPriority).send();

        }// setDeltaPriority

        public int getDeltaPriority()
        {
            return this.deltaPriority;
        }// getDeltaPriority

        public void addInclusiveSeeds(int tolerance, Vector[] seeds)
        {
            // A linkSize of 0 is the same value the shorter SetSeeds constructors use.
            this.addInclusiveSeeds(tolerance, 0, seeds);
        }// addInclusiveSeeds

        public void addInclusiveSeeds(int tolerance, int linkSize, Vector[] seeds)
        {
            // The 32-byte SetSeeds header declares the counts, then the seed arrays follow. The
            // counts must equal the array lengths, or the server reads the wrong number of points.
            new Specific(this, ToServerMessages.SET_SEEDS).pack(new SetSeeds(OperationType.AddInclusiveSeeds, tolerance, linkSize,
                seeds.Length)).pack(seeds).send();
        }// addInclusiveSeeds

        public void addExclusiveSeeds(int tolerance, Vector[] seeds)
        {
            // The three-argument SetSeeds with cmd 4 routes the count into numExclusivePoints. For
            // example, 5 seeds gives inclusive 0 and exclusive 5.
            new Specific(this, ToServerMessages.SET_SEEDS).pack(new SetSeeds(OperationType.AddExclusiveSeeds, tolerance, seeds.Length)).pack(seeds).send();
        }// addExclusiveSeeds

        public void addAutoDisarticulation(int tolerance, Vector[] inclusiveSeeds, Vector[] exclusiveSeeds)
        {

            // Inclusive seeds are packed before exclusive seeds, matching the header order of
            // num_inclusive then num_exclusive.
            new Specific(this, ToServerMessages.SET_SEEDS).pack(new SetSeeds(OperationType.AutoDisarticulate, tolerance, 0, inclusiveSeeds.Length, exclusiveSeeds.Length)).pack(inclusiveSeeds).pack(exclusiveSeeds).send();
        }// addAutoDisarticulation

        public void selectLargest(int tolerance, Vector[] seeds)
        {
            // A null array falls back to the seedless form, which sends both counts as 0. The
            // other seed methods throw on null.
            if (seeds == null)
            {
                this.selectLargest();
                return;
            }

            new Specific(this, ToServerMessages.SET_SEEDS).pack(new SetSeeds(OperationType.SelectLargest, tolerance, seeds.Length)).pack(seeds).send();
        }// selectLargest

        public void selectLargest()
        {
            // The seedless form also drops the tolerance and sends 0.
            new Seed3.Specific(this, ToServerMessages.SET_SEEDS).pack(new SetSeeds(OperationType.SelectLargest)).send();
        }// selectLargest(

        public void resetToEmpty()
        {
            new Specific(this, ToServerMessages.SET_SEEDS).pack(new SetSeeds(OperationType.ResetToEmpty)).send();
        }// resetToEmpty

        public void resetToFull()
        {
            new Specific(this, ToServerMessages.SET_SEEDS).pack(new SetSeeds(OperationType.ResetToFull)).send();
        }// resetToFull

        public void undo()
        {
            new Specific(this, ToServerMessages.SET_SEEDS).pack(new SetSeeds(OperationType.Undo)).send();
        }// undo

        public int getUpdatePolicy()
        {
            return this.policy;
        }// getUpdatePolicy

        /// <summary>
        /// Format:
        /// typedef struct {
        /// sLONG tag;
        /// ServerTag new_policy;
        /// }Seed3SetPolicy
        /// </summary>
        public void setUpdatePolicy(int value)
        {
            // Values other than 0 and 1 are silently ignored. Unlike Seed2, an unchanged value is
            // still sent.
            if (value != Seed3.UpdatePolicy.Reseed && value != Seed3.UpdatePolicy.Revert)
            {
                return;
            }

            this.policy = value;
            new Specific(this, ToServerMessages.SET_POLICY).pack(this.policy).send();
        }// setUpdatePolicy

        public void querySeeds(Proxy.Listener callback, Object calldata)
        {
            new Specific(this, ToServerMessages.GET_MIGRATE).pack(addListener(callback, calldata)).send();
        }

        public override Proxy.Reply constructReply(int type, ReadBuffer message)
        {
            // 290 is ToClient.REPLY_MIGRATE, and 160 below is PRE_SEED3COMPUTE.
            if (type != ToClient.REPLY_MIGRATE)
            {
                return null;
            }

            return new SeedReply(this, message);
        }// constructReply

        public override Proxy.Event constructEvent(int type, ReadBuffer message)
        {
            if (type != PRE_SEED3COMPUTE)
            {
                return null;
            }

            return new ComputeEvent(this, message);
        }// constructEvent

        public void addComputeListener(Proxy.Listener listener)
        {
            this.addEventListener(PRE_SEED3COMPUTE, listener);
        }// addComputListener

        public void removeComputeListener(Proxy.Listener listener)
        {
            this.removeEventListener(PRE_SEED3COMPUTE, listener);
        }// removeComputeListener

        /// <summary>
        /// Message builder that binds to the proxy's own handle. Its pack overload writes a whole
        /// SetSeeds header in one call.
        /// </summary>
        private class Specific : Proxy.Specific
        {
            public Specific(Seed3 gs, int type)
                : base(gs.me(), type)
            {

            }// Specific

            public virtual Seed3.Specific pack(SetSeeds sSeeds)
            {
                return sSeeds.pack(this);

            }// pack
        }// Specific

        /// <summary>
        /// These constants mirror the literal tags used in the methods above.
        /// </summary>
        private sealed class ToServerMessages
        {
            /**
             * Message tags sent to the server.
             *
             * Format of DELTA_PRIORITY:
             *
             * typedef struct {
             *  sLONG tag;
             *  sLONG value;
             * } Seed3Delta;
             */
            private const int TO_SERVER_BASE = 960;
            public const int DELTA_PRIORITY = 960;
            public const int SET_SEEDS = 961;
            public const int SET_POLICY = 962;
            public const int GET_MIGRATE = 963;
        }// ToServerMessages

        public sealed class OperationType
        {
            /**
             * Purpose: Describes seed component computation requested.
             *
             * Format:
             *
             * typedef struct {
             *   sLONG command
             *   sLONG connect
             *   sLONG tolerance
             *  sLONG linkSize
             *   sLONG num_inclusive
             *   sLONG num_exclusive
             *   sLONG vfExtHan
             *  sLONG eight_byte_align      Should always be here
             * } Seed3routine;
             *
             * followed by 0 or 2 seed arrays of the form
             *
             * typedef struct {
             * sLONG xvoxel;
             *    sLONG yvoxel;
             *    sLONG zvoxel;
             *  sLONG eight_byte_align      Should always be here
             * } Seed3Point
             */
            private const int OPERATION_TYPE_BASE = 0;
            public const int ResetToEmpty = 0;
            public const int ResetToFull = 1;
            public const int Undo = 2;
            public const int AddInclusiveSeeds = 3;
            public const int AddExclusiveSeeds = 4;
            public const int SelectLargest = 5;
            public const int AutoDisarticulate = 6;
            public const int Cut = 7;
        }// OperationType

        public sealed class UpdatePolicy
        {
            public const int Revert = 0;
            public const int Reseed = 1;
        }// UpdatePolicy

        private sealed class ToClient
        {
            public const int REPLY_MIGRATE = 290;
        }// ToClient

        /// <summary>
        /// In-memory form of the Seed3routine header: eight ints, 32 bytes in all. The last is
        /// padding that keeps the layout aligned to 8 bytes.
        /// </summary>
        private sealed class SetSeeds
        {
            public int command;
            public int connect;
            public int tolerance;
            public int linkSize;
            public int numInclusivePoints;
            public int numExclusivePoints;
            public int vfExtHan;
            public int force8Align;

            public SetSeeds(int cmd)
            {
                this.command = cmd;
                this.connect = 0;
                this.tolerance = 0;
                this.linkSize = 0;
                this.numInclusivePoints = 0;
                this.numExclusivePoints = 0;
                this.vfExtHan = 0;
                this.force8Align = 0;
            }// SetSeeds

            public SetSeeds(int cmd, int tolerance, int numSeeds)
                : this(cmd, tolerance, 0, numSeeds)
            {
            }// SetSeeds

            public SetSeeds(int cmd, int tolerance, int linkSize, int numSeeds)
                : this(cmd, tolerance, linkSize, ((cmd == OperationType.AddExclusiveSeeds) ? 0 : numSeeds), (cmd != OperationType.AddExclusiveSeeds) ? 0 : numSeeds)
            {
            }// SetSeeds

            public SetSeeds(int cmd, int tolerance, int linkSize, int numInclusiveSeeds, int numExclusiveSeeds)
            {
                this.command = cmd;
                this.tolerance = tolerance;
                this.linkSize = linkSize;
                this.numInclusivePoints = numInclusiveSeeds;
                this.numExclusivePoints = numExclusiveSeeds;
                this.connect = 0;
                this.vfExtHan = 0;
                this.force8Align = 0;
            }// SetSeeds

            /// <summary>
            /// The write order must match the Seed3routine field order. Reordering these lines
            /// corrupts every command.
            /// </summary>
            public Specific pack(Seed3.Specific message)
            {
                message.pack(this.command);
                message.pack(this.connect);
                message.pack(this.tolerance);
                message.pack(this.linkSize);
                message.pack(this.numInclusivePoints);
                message.pack(this.numExclusivePoints);
                message.pack(this.vfExtHan);
                message.pack(this.force8Align);
                return message;
            }
        }// SetSeeds

        /// <summary>
        /// SeedReply is received on Seed3.querySeeds() and describes what seeds
        /// precipitated what commands and their success.
        /// </summary>
        public class SeedReply : Proxy.Reply
        {
            /**
            * Indentifies current status of the server based on
            * any received commands.
            */
            public Seed3.SeedReply.ReplyStatus status;

            /**
            * Contains each command and the seeds that were involved in that
            * command.
            */
            public Seed3.SeedReply.SeededPoints[] seeds;

            /// <summary>
            /// The layout is a padding int, the status, the result count and another padding int,
            /// then the per-command records.
            /// </summary>
            public SeedReply(Proxy source, ReadBuffer message)
                : base(source, message)
            {
                /**
                * Skips an int sent from server.  Used only to
                * orient message buffer to the 8 byte alignment
                * used in computing environment.
                */
                message.skipInt();

                // A status value other than 0 or 1 is resolved by Ordinal.lookup, whose result for
                // an unknown code is not determined here.
                this.status = Seed3.SeedReply.ReplyStatus.lookup(message.getInt());

                /**
                * How many commands to expect.
                */
                int numResults = message.getInt();

                /**
                * Skip an int sent from server.  Used only to
                * orient message buffer to the 8 byte alignment
                * used in computing environment.
                */
                message.skipInt();

                /**
                * Set the seeds to the number of commands received.
                */
                if (numResults >= 0)
                {
                    this.seeds = new Seed3.SeedReply.SeededPoints[numResults];
                } 
                else
                {
                    throw new java.lang.NegativeArraySizeException();
                }

                for (int i = 0; i < this.seeds.Length; i++)
                {
                    /**
                    * Instantiate a SeededPoints containing a command and individual
                    * SeededPoints or 3D coordinates.
                    */
                    this.seeds[i] = new Seed3.SeedReply.SeededPoints(message);
                }
            }// SeedReply

            /// <summary>
            /// The names-only constructor leaves the values to Ordinal. Okay and Busy are expected
            /// to be 0 and 1 in declaration order.
            /// </summary>
            public sealed class ReplyStatus : Ordinal
            {
                private static java.util.Vector ordinals = new java.util.Vector();

                /**
                 * Purpose: reveal the current status of the server.
                 * The most recent command may have indicated the server was Busy.
                 */
                public static readonly Seed3.SeedReply.ReplyStatus Okay = new Seed3.SeedReply.ReplyStatus("OK");
                public static readonly Seed3.SeedReply.ReplyStatus Busy = new Seed3.SeedReply.ReplyStatus("BUSY");

                private ReplyStatus(String name)
                    : base(name, Seed3.SeedReply.ReplyStatus.ordinals)
                {

                }// ReplyStatus

                /// <summary>
                /// Purpose: Lookup a enum value like Enum class in later JDK releases.
                /// </summary>
                public static ReplyStatus lookup(int value)
                {
                    return (ReplyStatus)Ordinal.lookup(value, Seed3.SeedReply.ReplyStatus.ordinals);
                }// lookup

            }// ReplyStatus

            public sealed class SeededPoints
            {
                public Seed3.SeedReply.SeededPoints.SeedListCommand sCommand;

                public Seed3.SeedReply.SeededPoints.SeededPoint[] sPoints;

                public SeededPoints(ReadBuffer message)
                {
                    /**
                    * Build command
                    */
                    this.sCommand = Seed3.SeedReply.SeededPoints.SeedListCommand.unpack(message);

                    /**
                    * Create seeds array the total number of seeds returned
                    * from the computing server.
                    */
                    int numTotalSeeds = this.sCommand.num_incl_seeds + this.sCommand.num_excl_seeds;
                    // The sum is in unchecked int arithmetic, so it can wrap. A negative total is
                    // rejected before the allocation.
                    if (numTotalSeeds >= 0)
                    {
                        this.sPoints = new Seed3.SeedReply.SeededPoints.SeededPoint[numTotalSeeds];
                    }
                    else
                    {
                        throw new java.lang.NegativeArraySizeException();
                    }

                    /**
                    * Build 3D points to go with command.
                    */
                    for (int i = 0; i < this.sCommand.num_incl_seeds + this.sCommand.num_excl_seeds; i++)
                    {
                        // Inclusive and exclusive points arrive as one run and are not told apart
                        // here. The first num_incl_seeds entries come from the inclusive array.
                        this.sPoints[i] = Seed3.SeedReply.SeededPoints.SeededPoint.unpack(message);
                    }
                }// SeededPoints

                /// <summary>
                /// Returns only the points with a nonzero success flag, in the order they were
                /// received. For example, flags 1,0,1 give 2 vectors. If every flag is 0, an empty
                /// array is returned.
                /// </summary>
                public Vector[] getSeeds()
                {
                    int successful = this.getSuccessfulCount();
                    // getSuccessfulCount is never negative, so this else branch cannot be reached.
                    if (successful >= 0)
                    {
                        Vector[] v = new Vector[successful];
                        int count = 0;
                        for (int i = 0; i < this.sPoints.Length; i++)
                        {
                            if (this.sPoints[i].success != 0)
                            {
                                v[count] = new Vector(this.sPoints[i].x, this.sPoints[i].y, this.sPoints[i].z);
                                count++;
                            }
                        }
                        return v;
                    }
                    else
                    {
                        throw new java.lang.NegativeArraySizeException();
                    }
                }

                public int getSuccessfulCount()
                {
                    int count = 0;
                    for (int i = 0; i < this.sPoints.Length; i++)
                    {
                        if (this.sPoints[i].success != 0)
                        {
                            count++;
                        }
                    }
                    return count;
                }// getSuccessfulCount

                /// <summary>
                /// Return associated operation for seeds. comes from 
                /// server reply indicating what command generated it.
                /// </summary>
                /// <returns>
                /// associated operation code with seeds returned:
                /// ResetToEmpty = 0;
                /// ResetToFull = 1;
                /// Undo = 2;
                /// AddInclusiveSeeds = 3;
                /// AddExclusiveSeeds = 4;
                /// SelectLargest = 5;
                /// AutoDisarticulate = 6;
                /// Cut = 7;
                /// </returns>
                public int getOperation()
                {
                    return this.sCommand.command;
                }// getOperation

                public sealed class SeedListCommand
                {
                    /**
                     * Seed3OperationType
                     * enum {
                     * RESET_TO_EMPTY = 0,
                     * RESET_TO_FULL = 1,
                     * UNDO = 2,
                     * ADD_INCLUSIVE_SEEDS = 3,
                     * ADD_EXCLUSIVE_SEEDS = 4,
                     * SELECT_LARGEST = 5,
                     * AUTO_DISARTICULATE = 6,
                     * CUT = 7
                     * }
                     */
                    public readonly int command;
                    /**
                    * Seed3ConnectMode
                    * enum {
                    * Connect_6 = 0,
                    * Connect_26 = 1
                    * }
                    */

                    public readonly int connectRule;

                    /**
                        * How close connected a voxel might be to other voxels and still
                        * be included in the component.
                        */
                    public readonly int tolerance;

                    public readonly int linkSize;

                    /**
                        * Number of inclusive seeds.  Use with type to summate
                        * the number of 3D points that will follow the command.
                        */
                    public readonly int num_incl_seeds;

                    /**
                     *Number of exclusive seeds.  Use with type to summate
                     * the number of 3D points that will follow the command.
                     */
                    public readonly int num_excl_seeds;

                    public SeedListCommand(int command, int connectRule, int tolerance, int linkSize, int num_incl_seeds, int num_excl_seeds)
                    {
                        /**
                            * Constructor for building a list of seeds, means which command
                            * resulted in the seeds that follow.
                            */
                        this.command = command;
                        this.connectRule = connectRule;
                        this.tolerance = tolerance;
                        this.linkSize = linkSize;
                        this.num_incl_seeds = num_incl_seeds;
                        this.num_excl_seeds = num_excl_seeds;
                    }// SeedListCommand

                    public static Seed3.SeedReply.SeededPoints.SeedListCommand unpack
                            (ReadBuffer message)
                    {
                        /**
                         * Unpack components of an SeedListCommand message.
                         */
                        int command = message.getInt();
                        // Unlike Seed2, the reply header is six ints with connectivity and
                        // linkSize kept, and no vfExtHan or padding.
                        int connectRule = message.getInt();
                        int tolerance = message.getInt();
                        int linkSize = message.getInt();
                        int num_inc = message.getInt();
                        int num_exc = message.getInt();
                        return new Seed3.SeedReply.SeededPoints.SeedListCommand
                            (command, connectRule, tolerance, linkSize, num_inc, num_exc);
                    }// unpack
                }

                public sealed class SeededPoint
                {
                    /// <SUMMARY>
                    /// Format:
                    /// 
                    /// typedef struct {
                    ///    double x, y, z;
                    ///  sLONG success; 
                    ///  sLONG eight_byte_align
                    /// }
                    /// </SUMMARY>
                    public readonly double x;
                    public readonly double y;
                    
                    public readonly double z;
                    public readonly int success;

                    public SeededPoint(double x, double y, double z, int success)
                    {
                        /**
                            * Constructor for building 3D points.
                            */
                        this.x = x;
                        this.y = y;
                        this.z = z;
                        this.success = success;
                    }

                    /// <summary>
                    /// Each point takes 32 bytes: three doubles, the success int and a padding int.
                    /// </summary>
                    public static Seed3.SeedReply.SeededPoints.SeededPoint unpack(ReadBuffer message)
                    {
                        /**
                                * Receive the doubles passed back as components for 3D point,
                               * then skip the padding int.
                               */
                        double x = message.getDouble();
                        double y = message.getDouble();
                        double z = message.getDouble();
                        int success = message.getInt();
                        // Skips the alignment int so that the next point starts on its 32-byte
                        // boundary.
                        message.skipInt();
                        return new Seed3.SeedReply.SeededPoints.SeededPoint(x, y, z, success);
                    }// unpack
                }// SeededPoint

            }// SeededPoints
        }// SeedReply

        public sealed class ComputeEvent : Proxy.Event
        {
            /// <summary>
            /// Purpose: seeding progress.
            /// Format:
            /// 
            /// typedef struct {
            /// sLONG current_pass;
            /// sLONG total_passes;
            /// }Seed3EventComputeEvent;
            /// </summary>
            public readonly int current_pass;
            public readonly int total_passes;

            public ComputeEvent(Proxy source, ReadBuffer message)
                : base(source, message)
            {
                this.current_pass = message.getInt();

                this.total_passes = message.getInt();
            }//ComputeEvent

            public bool isComplete()
            {
                // Completion is detected only by equal counts. For example, pass 3 of 3 counts as
                // complete.
                return this.current_pass == this.total_passes;
            }// isComplete
        }// ComputeEvent
    }
}
