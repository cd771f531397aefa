using System;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;

namespace lornevia.c4.utilities
{
    /// <summary>
    /// Represents the result of an asynchronous call that has yet to complete.
    /// </summary>
    public class SimpleResult : AsyncResultBase
    {
        private Object identity;
        private Object state;

        /// <summary>
        /// Constructs a result with no identity.
        /// </summary>
        public SimpleResult() : this(null)
        {
        }

        /// <summary>
        /// Constructs a result with an identity provided only for debugging
        /// purposes.
        /// </summary>
        public SimpleResult(Object identity) : base()
        {
            // The identity is kept only for getIdentity(). It plays no part in completion.
            this.identity = identity;
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(bool state)
        {
            // The state is stored before complete() is called so that anyone notified on
            // completion sees the new value. A second call replaces the state.
            this.state = new java.lang.Boolean(state);
            complete();
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(sbyte state)
        {
            this.state = new java.lang.Byte(state);
            complete();
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(char state)
        {
            this.state = new Character(state);
            complete();
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(double state)
        {
            this.state = new java.lang.Double(state);
            complete();
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(float state)
        {
            this.state = new Float(state);
            complete();
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(int state)
        {
            this.state = new java.lang.Integer(state);
            complete();
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(long state)
        {
            this.state = new java.lang.Long(state);
            complete();
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(short state)
        {
            this.state = new Short(state);
            complete();
        }

        /// <summary>
        /// Sets this result's state to a completed result with a given state.
        /// This function is idempotent.  Once called, this method completes the
        /// result by calling complete().
        /// </summary>
        public virtual void complete(Object state)
        {
            // A null Object still completes the result, but getState() then stays null, the same
            // as for an incomplete result.
            this.state = state;
            complete();
        }

        /// <summary>
        /// Returns the identity associated with this result.  The identity may
        /// be null if no identity was provided in the constructor.
        /// 
        /// @return the identity provided in the constructor.
        /// </summary>
        public override Object getIdentity()
        {
            return identity;
        }

        /// <summary>
        /// Returns the state.  If the parent has not called complete(...), the
        /// state will be null.
        /// 
        /// @return the state provided in a call to complete(Object), or null if
        /// not complete.
        /// </summary>
        public override Object getState()
        {
            // This returns whatever was last stored, or null before any complete(...) call.
            return this.state;
        }
    } //class SimpleResult
} //namespace lornevia.c4.utilities
