using System;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;

namespace lornevia.c4.utilities
{
    /// <summary>
    /// Represents the result of an asynchronous call that has yet to complete.
    /// Methods are provided to construct a Result from an AsyncResult, and to
    /// await the completion of the asynchronous call to which this result is
    /// associated.  Various methods are offered that will "resolve" the result
    /// by converting it to a given synchronous primitive.
    /// 
    /// Note that any method that waits for the inner result to complete and
    /// does not time out can throw an exception that clients should be prepared
    /// to handle.  A particular exception that is thrown by a call is said to
    /// have "escaped" the call.
    /// </summary>
    public class Result : AsyncResultBase
    {
        /// <summary>
        /// Wraps an AsyncResult and becomes complete when the inner result does. State and identity
        /// are always read from the inner result.
        /// </summary>
        private static Postmaster postmaster = new Postmaster();
        private readonly Logger logger;
        private readonly AsyncResult inner;
        private readonly AsyncResult.Listener innerListener;

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.
        /// 
        /// @param inner
        /// </summary>
        public static Result getResult(AsyncResult inner)
        {
            return new Result(inner);
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult and wait for it
        /// to complete.  The inner result may be complete, in which case this
        /// method will return immediately.  Otherwise it will not return until
        /// the inner AsyncResult has completed.  If the result is a failure
        /// then this call will throw an IllegalStateException.
        /// 
        /// @param inner
        /// @exception IllegalStateException Thrown if the call fails, that is
        /// if the state of the inner result is an InvokeFailure.
        /// </summary>
        public static Result getCompletedResult(AsyncResult inner)
        {
            // Blocks until the inner result completes, then turns a stored InvokeFailure into a
            // thrown IllegalStateException whose cause is the rebuilt exception. The InvokeFailure
            // is checked only after the wait, when the state is final.
            Result result = new Result(inner);
            result.waitForCompletion();
            if (inner.getState() is InvokeFailure)
            {
                // getException() is called twice, so the message text and the cause are two
                // separately rebuilt instances.
                String ex = ((InvokeFailure)inner.getState()).getException().ToString();
                String msg = new StringBuffer().append("Inner result threw exception "
                ).append(ex).ToString();
                throw new IllegalStateException(msg,
                        ((InvokeFailure)inner.getState()).getException());
            }
            return result;
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable state, or this method will
        /// throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as an Object.
        /// </summary>
        public static Object resolve(AsyncResult inner)
        {
            // The resolve helpers all go through getCompletedResult. Each one blocks, and an
            // InvokeFailure state throws before any conversion is tried.
            return getCompletedResult(inner).getState();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable boolean state, or this
        /// method will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as a boolean.
        /// </summary>
        public static bool resolveAsBoolean(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateBoolean();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable byte state, or this
        /// method will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as a byte.
        /// </summary>
        public static sbyte resolveAsByte(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateByte();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable char state, or this method
        /// will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as a char.
        /// </summary>
        public static char resolveAsChar(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateChar();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable double state, or this
        /// method will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as a double.
        /// </summary>
        public static double resolveAsDouble(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateDouble();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable float state, or this
        /// method will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as a float.
        /// </summary>
        public static float resolveAsFloat(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateFloat();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable int state, or this method
        /// will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as an int.
        /// </summary>
        public static int resolveAsInt(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateInt();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable long state, or this method
        /// will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as a long.
        /// </summary>
        public static long resolveAsLong(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateLong();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable short state, or this method
        /// will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as a short.
        /// </summary>
        public static short resolveAsShort(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateShort();
        }

        /// <summary>
        /// Construct a Result object from an inner AsyncResult.  The
        /// inner AsyncResult must have a resolvable string state, or this
        /// method will throw an IllegalStateException
        /// 
        /// @param inner The inner AsyncResult to resolve.
        /// @return The final state of the result, as a string.
        /// </summary>
        public static String resolveAsString(AsyncResult inner)
        {
            return getCompletedResult(inner).getStateString();
        }

        /// <summary>
        /// Construct a Result based on some other result.  It will delegate
        /// everything to the inner result until the inner result is complete.
        /// At that point, this result will transition to the complete state.
        /// Note that a Result is not immutable, since its state can change from
        /// incomplete to complete.
        /// </summary>
        public Result(AsyncResult inner)
        {

            // The listener is created before the null check. A null inner argument is rejected
            // before anything is registered with it.
            innerListener = new Result.CompletionListener(this);
            if (inner == null)
            {
                throw new IllegalArgumentException("Cannot create a Result with a null inner result.");
            }
            this.logger = new Logger((ObjectImpl.getClass(this)).getName());
            this.inner = inner;
            // Registration is the last step so that logger and inner are set before the listener
            // can call doComplete().
            this.inner.notify(this.innerListener);
        }

        /// <summary>
        /// Forcing completion is an illegal operation since the underlying
        /// AsyncResult will get completed this way.
        /// 
        /// @exception IllegalStateException Throws an IllegalStateException since forcing
        /// completion is illegal.
        /// </summary>
        protected internal override void complete()
        {
            // Completion may only come from the inner result through the listener. Callers cannot
            // mark this result done early.
            throw new IllegalStateException("Cannot force completion of a Result.");
        }

        /// <summary>
        /// Blocks until this result completes. On the toolkit's thread the postmaster is pumped
        /// meanwhile, so results completed by posted jobs can finish; elsewhere it waits on this
        /// object's monitor, which complete() pulses.
        /// </summary>
        public virtual void waitForCompletion()
        {
            while (!isComplete())
            {
                postmaster.yield();
                lock (this)
                {
                    if (!isComplete())
                    {
                        System.Threading.Monitor.Wait(this, 10);
                    }
                }
            }
        }

        /// <summary>
        /// The only path to the base completion, since the public complete() always throws.
        /// </summary>
        private void doComplete()
        {
            base.complete();
        }

        /// <summary>
        /// Return the state of this result as a boolean.  The method will throw
        /// an IllegalStateException if this result is not completed, or no
        /// state is available.
        /// 
        /// @return the boolean state of this result.
        /// </summary>
        public virtual bool getStateBoolean()
        {
            // The typed getters read the inner state directly and do not wait. On an incomplete
            // inner result the state is usually null, which gives the "no state" exception. A
            // wrong boxed type fails inside Platform.unbox*.
            Object state = this.inner.getState();
            if (state == null)
            {
                throw new IllegalStateException("getStateBoolean(): result has no state.");
            }

            return Platform.unboxBoolean(state);
        }

        /// <summary>
        /// Return the state of this result as a byte.  The method will throw an
        /// IllegalStateException if this result is not completed, or no state
        /// is available.
        /// 
        /// @return the byte state of this result.
        /// </summary>
        public virtual sbyte getStateByte()
        {
            Object state = this.inner.getState();
            if (state == null)
            {
                throw new IllegalStateException("getStateByte(): result has no state.");
            }

            return Platform.unboxByte(state);
        }

        /// <summary>
        /// Return the state of this result as a char.  The method will throw an
        /// IllegalStateException if this result is not completed, or no state
        /// is available.
        /// 
        /// @return the char state of this result.
        /// </summary>
        public virtual char getStateChar()
        {
            Object state = this.inner.getState();
            if (state == null)
            {
                throw new IllegalStateException("getStateChar(): result has no state.");
            }

            return Platform.unboxChar(state);
        }

        /// <summary>
        /// Return the state of this result as a double.  The method will throw
        /// an IllegalStateException if this result is not completed, or no
        /// state is available.
        /// 
        /// @return the double state of this result.
        /// </summary>
        public virtual double getStateDouble()
        {
            Object state = this.inner.getState();
            if (state == null)
            {
                throw new IllegalStateException("getStateDouble(): result has no state.");
            }

            return Platform.unboxDouble(state);
        }

        /// <summary>
        /// Return the state of this result as a float.  The method will throw
        /// an IllegalStateException if this result is not completed, or no
        /// state is available.
        /// 
        /// @return the float state of this result.
        /// </summary>
        public virtual float getStateFloat()
        {
            Object state = this.inner.getState();
            if (state == null)
            {
                throw new IllegalStateException("getStateFloat(): result has no state.");
            }

            return Platform.unboxFloat(state);
        }

        /// <summary>
        /// Return the state of this result as an int.  The method will throw an
        /// IllegalStateException if this result is not completed, or no state
        /// is available.
        /// 
        /// @return the int state of this result.
        /// </summary>
        public virtual int getStateInt()
        {
            Object state = this.inner.getState();
            if (state == null)
            {
                throw new IllegalStateException("getStateInt(): result has no state.");
            }

            return Platform.unboxInt(state);
        }

        /// <summary>
        /// Return the state of this result as a long.  The method will throw an
        /// IllegalStateException if this result is not completed, or no state
        /// is available.
        /// 
        /// @return the long state of this result.
        /// </summary>
        public virtual long getStateLong()
        {
            Object state = this.inner.getState();
            if (state == null)
            {
                throw new IllegalStateException("getStateLong(): result has no state.");
            }

            return Platform.unboxLong(state);
        }

        /// <summary>
        /// Return the state of this result as a short.  The method will throw
        /// an IllegalStateException if this result is not completed, or no
        /// state is available.
        /// 
        /// @return the short state of this result.
        /// </summary>
        public virtual short getStateShort()
        {
            Object state = this.inner.getState();
            if (state == null)
            {
                throw new IllegalStateException("getStateShort(): result has no state.");
            }

            return Platform.unboxShort(state);
        }

        /// <summary>
        /// Return the state of this result as a String.  The method will throw
        /// a ClassCastException if the state is not a String.
        /// 
        /// @return the String state of this result.
        /// </summary>
        public virtual String getStateString()
        {
            // Unlike the numeric getters, a null state is returned as null here rather than
            // rejected. Any non-String state throws ClassCastException.
            Object state = this.inner.getState();
            if (state is String || state == null)
            {
                return (String)state;
            }
            else
            {
                throw new ClassCastException("getStateString(): result is not a String.");
            }
        }

        /// <summary>
        /// Returns the identity of the inner result.  See AsyncResult#getIdentity()
        /// for more details.
        /// 
        /// @return the identity of the inner result.
        /// </summary>
        public override Object getIdentity()
        {
            return this.inner.getIdentity();
        }

        /// <summary>
        /// Returns the state of the underlying result.  If the underlying
        /// result is complete, the state will be as defined by the
        /// documentation there.  If the underlying result is still incomplete,
        /// then the state of this Result will be null.
        /// 
        /// @return If the underlying result is complete, then the underlying
        /// result's state, as defined by its documentation.  Otherwise, null.
        /// </summary>
        public override Object getState()
        {
            return this.inner.getState();
        }

        /// <summary>
        /// Inner listener class for if the inner result becomes complete.
        /// </summary>
        [JavaInterfaces("1;lornevia/c4/AsyncResult+Listener;")]
        [JavaFlags(32)]
        [InnerAttribute()]
        public class CompletionListener : AsyncResult.Listener
        {
            /// <summary>
            /// A back reference to the owning Result, set once by the constructor.
            /// </summary>
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private Result owner;

            /// <summary>
            /// Called by the inner result when it completes. It forwards to the owner's private
            /// doComplete().
            /// </summary>
            public virtual void complete(AsyncResult result)
            {
                owner.doComplete();
            }

            public CompletionListener(Result owner)
                : base()
            {
                this.owner = owner;
                if (owner == null)
                {
                    // Touching the null owner through getClass makes construction fail at once
                    // instead of at completion time.
                    ObjectImpl.getClass(owner);
                }
            }
        }
    } //class Result
} //namespace lornevia.c4.utilities
