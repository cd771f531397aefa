using System;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.c4.utilities
{
    /// <summary>
    /// A SimpleResult that is finished as soon as it is built. Each constructor stores the identity
    /// through the base constructor and then completes with the boxed state, so getState() is never
    /// null afterwards unless a null Object state is passed. A caller can hand this straight to
    /// code that waits on an AsyncResult and never block.
    /// </summary>
    public class CompletedResult : SimpleResult
    {
        /// <summary>
        /// Constructs a completed result with neither an identity nor a state.
        /// </summary>
        public CompletedResult() : this(null)
        {
        }

        /// <summary>
        /// Constructs a completed result with a boolean state and no identity.
        /// </summary>
        public CompletedResult(bool state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with a boolean state.
        /// </summary>
        public CompletedResult(Object identity, bool state) : 
            base(identity)
        {
            // Completion runs last so the identity is already set when completion takes effect.
            complete(state);
        }

        /// <summary>
        /// Constructs a completed result with a byte state and no identity.
        /// </summary>
        public CompletedResult(sbyte state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with a byte state.
        /// </summary>
        public CompletedResult(Object identity, sbyte state) : 
            base(identity)
        {
            // The sbyte state is boxed as a java.lang.Byte by SimpleResult.complete(sbyte).
            complete(state);
        }

        /// <summary>
        /// Constructs a completed result with a char state and no identity.
        /// </summary>
        public CompletedResult(char state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with a char state.
        /// </summary>
        public CompletedResult(Object identity, char state) : 
            base(identity)
        {
            // The char state is boxed as a Character.
            complete(state);
        }

        /// <summary>
        /// Constructs a completed result with a double state and no identity.
        /// </summary>
        public CompletedResult(double state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with a double state.
        /// </summary>
        public CompletedResult(Object identity, double state) : 
            base(identity)
        {
            // The double state is boxed as a java.lang.Double.
            complete(state);
        }

        /// <summary>
        /// Constructs a completed result with a float state and no identity.
        /// </summary>
        public CompletedResult(float state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with a float state.
        /// </summary>
        public CompletedResult(Object identity, float state) : 
            base(identity)
        {
            // The float state is boxed as a Float.
            complete(state);
        }

        /// <summary>
        /// Constructs a completed result with an int state and no identity.
        /// </summary>
        public CompletedResult(int state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with an int state.
        /// </summary>
        public CompletedResult(Object identity, int state) : 
            base(identity)
        {
            // The int state is boxed as a java.lang.Integer.
            complete(state);
        }

        /// <summary>
        /// Constructs a completed result with a long state and no identity.
        /// </summary>
        public CompletedResult(long state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with an long state.
        /// </summary>
        public CompletedResult(Object identity, long state) : 
            base(identity)
        {
            // The long state is boxed as a java.lang.Long.
            complete(state);
        }

        /// <summary>
        /// Constructs a completed result with a short state and no identity.
        /// </summary>
        public CompletedResult(short state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with a short state.
        /// </summary>
        public CompletedResult(Object identity, short state) : 
            base(identity)
        {
            // The short state is boxed as a Short.
            complete(state);
        }

        /// <summary>
        /// Constructs a completed result with a state and no identity.
        /// </summary>
        public CompletedResult(Object state) : this(null, state)
        {
        }

        /// <summary>
        /// Constructs a completed result with state.  The state must be a
        /// Boolean, a Byte, a Character, a Double, a Float, an Integer, a Long,
        /// or a Short.
        /// </summary>
        public CompletedResult(Object identity, Object state) : 
            base(identity)
        {
            // The Object state is stored as given, with no type check, so a null state still
            // completes the result.
            complete(state);
        }
    } //class CompletedResult
} //namespace lornevia.c4.utilities
