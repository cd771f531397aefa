using lornevia.toolkit.utility;
using System;

namespace lornevia.toolkit.imaging
{
    /// <summary>
    /// Proxy for 2D seeded region growing. Every command is a fire-and-forget message built by the
    /// nested Specific and sent at once; only queryCommands expects a reply, routed back through
    /// constructReply.
    /// </summary>
    public sealed class Seed2 : Proxy, Topology.BinaryExporter
    {
        /// <summary>
        /// Connect 6 or 26.
        /// 
        /// Purpose: Control whether Seed uses a connect 4 or 8 in 2D, 
        /// and connect 6 or 26 in 3D.
        /// 
        /// There is no API access to this command.
        /// </summary>
        private const int SEED2_4CONNECT = 0x0;

        /// <summary>
        /// Input on which Seed will run.
        /// 
        /// Format:
        /// 
        /// typedef struct {
        ///  Sppservertag     tag; 
        ///  Sppserverobject  input_handle;
        /// } Seed2i;
        /// </summary>
        private int input;

        /// <summary>
        /// Purpose: Access to the seeding delta priority.
        /// 
        /// STRUCT seed2_delta_priority {
        ///  sLONG                 tag;
        ///  sLONG                 delta;
        /// } Seed2delta_priority;
        /// </summary>
        private const int SEED2_DELTA_PRIORITY = 0x33e;

        /// <summary>
        /// Send new seeds to server.
        /// 
        /// Purpose: new specification of seeds.
        /// 
        /// Format:
        /// 
        /// typedef struct {
        ///    sLONG             cmd;
        ///    sLONG             connect
        ///    sLONG             tolerance
        ///    sLONG             num_seeds
        ///    followed by Seed2xyz records
        /// } Seed2set;
        /// </summary>
        private const int SEED2_SET = 0x33f;

        /// <summary>
        /// Purpose: change the policy used for updating the 
        /// seed component.
        /// 
        /// typedef struct {
        /// sLONG       tag;
        /// SEED2PolicyUpdateValue new_policy;
        /// } Seed2Policy;
        /// </summary>
        private const int SEED2_SET_POLICY = 0x341;

        /// <summary>
        /// Client-side copy of the last value sent. It is never read back from the server, so it
        /// starts at zero and only changes through setDeltaPriority.
        /// </summary>
        private int deltaPriority;

        /// <summary>
        /// Purpose: Query the commands applied by the server.
        /// </summary>
        private const int SEED2_GET_MIGRATE = 0x343;

        private const int SEED2_REPLY_LIST = 0xe1;

        private const int SEED2_REPLY_POLICY = 0xe2;

        private const int SEED2_REPLY_MIGRATE = 0xe3;

        /// <summary>
        /// Notification that seeding has completed,
        /// with its last command.
        /// </summary>
        private const int PRE_SEED2FINISH = 0x6a;

        public static Seed2 newInstance(ImagingConnection connection)
        {
            return new Seed2(connection);
        }

        /// <summary>
        /// The 0x88 passed to the base is this proxy's server object type. Replies and events for
        /// this object are decoded by the constructReply and constructEvent overrides below.
        /// </summary>
        public Seed2(Connection connection)
            : base(connection, 0x88)
        {
            deltaPriority = 0;
            // Policy defaults to Reseed here without sending anything, so the client copy and the
            // server can differ until setUpdatePolicy sends a different value.
            policy = UpdatePolicy.Reseed;
        }

        public void setInput(Topology.BinaryExporter input)
        {
            // setInput swaps the stored handle for the new proxy's handle. The cast throws
            // InvalidCastException if the exporter given is not also a Proxy.
            this.input = setInput(this.input, (Proxy)input, 17);
        }

        /// <summary>
        /// Get current input
        /// </summary>
        /// <returns>_input</returns>
        public Topology.BinaryExporter getInput()
        {
            // Resolves the stored handle back to its proxy object rather than keeping a direct
            // reference.
            return (Topology.BinaryExporter)fromHandle(input);
        }

        public void setDeltaPriority(int deltaPriority)
        {
            this.deltaPriority = deltaPriority;
            // The field is set before sending, so the getter reports the new value even though no
            // acknowledgement comes back.
            new Specific(this, SEED2_DELTA_PRIORITY).pack(deltaPriority).send();
        }

        public int getDeltaPriority()
        {
            return deltaPriority;
        }

        /// <summary>
        /// Include seeds.
        /// </summary>
        public void include(int tolerance, Vector[] seeds)
        {
            // Each SEED2_SET message carries the operation, a zero connectivity, the tolerance,
            // the seed count and then the seeds. A null seeds array throws in pack before anything
            // is sent.
            new Specific(this, SEED2_SET).pack(Operation.Include, tolerance,
                        seeds).send();
        }

        /// <summary>
        /// Exclude seeds.
        /// </summary>
        public void exclude(int tolerance, Vector[] seeds)
        {
            new Specific(this, SEED2_SET).pack(Operation.Exclude,
                    tolerance, seeds).send();
        }

        public void largest(int tolerance, Vector[] seeds)
        {
            new Specific(this, SEED2_SET).pack(Operation.Largest,
                    tolerance, seeds).send();
        }

        public void resetToEmpty()
        {
            // Commands that take no seeds still send a full record: tolerance 0 and a count of 0
            // from the shared empty array.
            new Specific(this, SEED2_SET).pack(Operation.None, 0, Seed2.empty).send();
        }

        public void resetToFull()
        {
            new Specific(this, SEED2_SET).pack(Operation.All, 0, Seed2.empty).send();
        }

        public void undo()
        {
            new Specific(this, SEED2_SET).pack(Operation.Undo, 0, Seed2.empty).send();
        }

        public Seed2.UpdatePolicy getUpdatePolicy()
        {
            return policy;
        }

        public void setUpdatePolicy(Seed2.UpdatePolicy policy)
        {
            // Setting the current value sends no message. Because the constructor never sends the
            // default, setting Reseed first never reaches the server.
            if (this.policy == policy)
            {
                return;
            }

            this.policy = policy;
            new Specific(this, SEED2_SET_POLICY).pack(policy.value).send();
        }

        public void queryCommands(Proxy.Listener listener, object token)
        {
            // addListener returns a token that the server echoes back, so the SeedReply is
            // delivered to this listener.
            new Specific(this, SEED2_GET_MIGRATE).pack(addListener(listener, token)).send();
        }

        public override Proxy.Reply constructReply(int type, ReadBuffer message)
        {
            // Only migrate replies are decoded here. REPLY_LIST and REPLY_POLICY yield null and
            // are not handled by this proxy.
            if (type != SEED2_REPLY_MIGRATE)
            {
                return null;
            }

            return new SeedReply(this, message);
        }// constructReply

        public override Proxy.Event constructEvent(int type, ReadBuffer message)
        {
            if (type != PRE_SEED2FINISH)
            {
                return null;
            }

            return new FinishEvent(this, message);
        }// constructEvent

        public void addFinishListener(Proxy.Listener listener)
        {
            addEventListener(PRE_SEED2FINISH, listener);
        }// addFinishListener

        public void removeFinishListener(Proxy.Listener listener)
        {
            removeEventListener(PRE_SEED2FINISH, listener);
        }// removeFinishListener

        private class Specific : Proxy.Specific
        {
            public Specific(Seed2 gr, int type) : base(gr.me(), type)
            {
            }

            public virtual Proxy.Specific pack(Seed2.Operation cmd, int tolerance,
                    Vector[] seeds)
            {
                pack(cmd.value);
                // Connectivity is always sent as 0, the same value as SEED2_4CONNECT. The class
                // gives no way to choose the other mode.
                pack(0); /* connectivity */
                pack(tolerance);
                pack(seeds.Length);

                // The seeds must follow the count with nothing in between, because the server
                // reads exactly seeds.Length records.
                for (int i = 0; i < seeds.Length; ++i)
                {
                    pack(seeds[i]);
                }
                return this;
            }// pack
        }// Specific

        /// <summary>
        /// Operation requested by a Seed2 set command.
        /// </summary>
        public class Operation : Ordinal
        {
            private static readonly java.util.Vector ordinals = new java.util.Vector();

            public static readonly Operation None = new Operation("NONE", 0);

            public static readonly Operation All = new Operation("ALL", 1);

            public static readonly Operation Include = new Operation("INCLUDE", 2);

            public static readonly Operation Exclude = new Operation("EXCLUDE", 3);

            public static readonly Operation Largest = new Operation("LARGEST", 4);

            /// <summary>
            /// Values 5 and 6 are not defined. lookup on an unknown code returns whatever
            /// Ordinal.lookup gives for a missing value.
            /// </summary>
            public static readonly Operation Undo = new Operation("UNDO", 7);

            private Operation(String name, int value)
                : base(name, value, ordinals)
            {
            }

            /// <summary>
            /// Purpose: Like Enum. Lookup
            /// </summary>
            /// <returns>the Operation with the given value.</returns>
            public static Operation lookup(int value)
            {
                return (Operation)lookup(value, ordinals);
            }
        }

        public class UpdatePolicy : Ordinal
        {
            private static readonly java.util.Vector ordinals = new java.util.Vector();

            public static readonly UpdatePolicy Revert = new UpdatePolicy("REVERT", 0);

            public static readonly UpdatePolicy Reseed = new UpdatePolicy("RESEED", 1);

            public static readonly UpdatePolicy Ignore = new UpdatePolicy("IGNORE", 2);

            private UpdatePolicy(String name, int value)
                : base(name, value, ordinals)
            {
            }
        }

        /// <summary>
        /// Purpose: Reply listing the commands applied by the Seed process.
        /// </summary>
        public class SeedReply : Proxy.Reply
        {
            /// <summary>
            /// The decode order must match the server layout: one skipped int, the command count,
            /// then the commands one after another.
            /// </summary>
            public readonly SeedReply.Command[] commands;

            /// <summary>
            /// Purpose: Store reply commands.
            /// </summary>
            public SeedReply(Proxy source, ReadBuffer message)
                : base(source, message)
            {
                /**
                * unused
                */
                message.skipInt();

                /**
                * number of commands
                */
                int count = message.getInt();

                // A negative count from the server makes this allocation throw OverflowException.
                commands = new SeedReply.Command[count];

                for (int i = 0; i < commands.Length; ++i)
                {
                    commands[i] = new SeedReply.Command(message);
                }
            } // SeedReply

            /// <summary>
            /// A Command is an element of the server's reply
            /// </summary>
            public class Command
            {
                public readonly Seed2.Operation operation;

                public readonly int tolerance;

                /// <summary>
                /// List of 3D coordinates and success flags
                /// </summary>
                public readonly SeedReply.Seed[] seeds;

                public Command(ReadBuffer message)
                {
                    // Each command record reads operation, skipped connectivity, tolerance and
                    // seed count, in the same order that pack writes them.
                    operation = Seed2.Operation.lookup(message.getInt());

                    message.skipInt();      /* connectivity */

                    tolerance = message.getInt();

                    int count = message.getInt();

                    seeds = new SeedReply.Seed[count];

                    for (int i = 0; i < seeds.Length; ++i)
                    {
                        seeds[i] = new SeedReply.Seed(message);
                    }
                } // Command
            }

            /// <summary>
            /// A Seed is the 3D position and whether or not it was 
            /// succesfully added.
            /// </summary>
            public class Seed
            {
                public readonly Vector location;
                public readonly bool success;

                public Seed(ReadBuffer message)
                {
                    location = Vector.unpack(message);
                    success = message.getInt() != 0;
                    // Skips the trailing padding int after the success flag. Without it, every
                    // later seed would be misread.
                    message.skipInt();
                } // Seed
            }
        }

        public sealed class FinishEvent : Proxy.Event
        {
            /// <summary>
            /// Purpose: to store the last command processed by Seeds.
            /// </summary>
            public readonly Seed2.Operation last;

            public FinishEvent(Proxy source, ReadBuffer message)
                : base(source, message)
            {
                // Holds only the last operation code. The seeds are not included and must be
                // fetched with queryCommands.
                this.last = Seed2.Operation.lookup(message.getInt());
            } // FinishEvent
        }

        public Seed2.UpdatePolicy policy;
        /// <summary>
        /// Shared zero-length array, so seedless commands avoid allocating a new array each time.
        /// </summary>
        private static readonly Vector[] empty = new Vector[0];
    }
}
