using lornevia.c4;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System;
using System.ComponentModel;

namespace lornevia.application.plugin
{
    /// <summary>
    /// Base for plug-in services. It keeps a local context that mirrors the host's context, plus
    /// fixed attributes from setContext. Subclasses see every change to the local context through
    /// contextAttributeChanged.
    /// </summary>
    [JavaInterfaces("1;lornevia/c4/Service;")]
	public abstract class ServiceBase : Service
	{
		/// <summary>
		/// The local context. It holds two kinds of entries: fixed ones from setContext, which only
		/// setContext clears, and plain ones copied from the host context, which are cleared each
		/// time the host context is re-read.
		/// </summary>
		[JavaFlags(4)]public lornevia.c4.utilities.Context context;
		[JavaFlags(4)]public Host host;
		/// <summary>
		/// The host context this service listens to at the moment. It is null when there is no
		/// host. It is tracked so the listener can be removed from the old context before a new one
		/// is taken up.
		/// </summary>
		[JavaFlags(4)]public Context hostContext;
		/// <summary>
		/// One completed result with no value, shared by every method and listener that has nothing
		/// to return, so no new result object is made per call.
		/// </summary>
		[JavaFlags(4)]public AsyncResult voidResult;

		/// <summary>
		/// The three listeners are made once and kept. The same instances can then be passed to
		/// removeListener later; a new instance would not match the one that was added.
		/// </summary>
		private readonly Context.Listener localContextListener;
		private readonly Host.Listener hostListener;
		private readonly Context.Listener hostContextListener;

		public ServiceBase()
			:
			base()
		{
			// The listeners are built before the context exists. The local listener must be ready
			// before addListener on the last line of the constructor.
			localContextListener = new ServiceBase.LocalContextListenerImpl(this);
			hostListener = new ServiceBase.HostListenerImpl(this);
			hostContextListener = new ServiceBase.HostContextListenerImpl(this);
			context = new lornevia.c4.utilities.Context();
			host = null;
			hostContext = null;
			// This needs "this", so it is created here and not at the field declaration.
			voidResult = new lornevia.c4.utilities.CompletedResult(this, null);
			// This is added last, after every field is set, so a change event cannot reach a
			// half-built service.
			context.addListener(localContextListener);
		}

		public abstract AsyncResult getName();

		/// <summary>
		/// A hook for subclasses. It is called for every change to the local context, whether it
		/// comes from the host or from setContext. The base does nothing.
		/// </summary>
		[JavaFlags(4)]
		public virtual void contextAttributeChanged(string attribute, string value)
		{
		}

        /// <summary>
        /// Moves the host listener from the old host to the new one, then re-reads the host
        /// context. Passing null detaches the service and clears the mirrored attributes. Setting
        /// the same host again removes and re-adds the listener, which keeps one registration.
        /// </summary>
        public virtual AsyncResult setHost(Host host)
		{
			if (this.host != null)
			{
				this.host.removeListener(hostListener);
			}
			this.host = host;
			if (this.host != null)
			{
				this.host.addListener(hostListener);
			}
			// This must come after this.host is set, because hostContextChanged reads the host
			// field to find the new context.
			hostContextChanged();
			return voidResult;
		}

		/// <summary>
		/// Returns the current host, which may be null, wrapped in an already-completed result.
		/// </summary>
		public virtual AsyncResult getHost()
		{
			return new lornevia.c4.utilities.CompletedResult(this, host);
		}

		/// <summary>
		/// Replaces all fixed attributes with a snapshot of the given context's values taken now.
		/// Later changes to that context are not followed, because no listener is added to it. Null
		/// leaves no fixed attributes.
		/// </summary>
		public virtual AsyncResult setContext(Context context)
		{
			// Both plain and fixed entries are cleared so that attributes from an earlier call do
			// not linger.
			this.context.clear();
			this.context.clearFixed();
			if (context != null)
			{
				// The attribute list and each value are resolved at once, so this call waits on
				// the given context's results.
				string[] attributes = (string[])lornevia.c4.utilities.Result.resolve(context.attributes());
				for (int i = 0; i < attributes.Length; i++)
				{
					string value = lornevia.c4.utilities.Result.resolveAsString(context.get(attributes[i]));
					this.context.putFixed(attributes[i], value);
				}
			}
			// The host attributes are copied again because clear() above removed them. Without
			// this the local context would hold only the fixed entries until the host changed.
			hostContextChanged();
			return voidResult;
		}

		public virtual AsyncResult getContext()
		{
			return new lornevia.c4.utilities.CompletedResult(this, context);
		}

		/// <summary>
		/// This is the path from the local context listener to the subclass hook. It is kept
		/// private so the listener, not subclasses, decides when the hook runs.
		/// </summary>
		private void localContextAttributeChanged(string attribute, string value)
		{
			contextAttributeChanged(attribute, value);
		}
		/// <summary>
		/// Drops the old host context, clears the plain local entries, and copies every attribute
		/// of the current host's context. It then listens for later changes. It runs on setHost, on
		/// setContext, and whenever the host reports a context change.
		/// </summary>
		private void hostContextChanged()
		{
			// The listener must come off the old context first. Otherwise a context that was
			// replaced would keep pushing changes into this service.
			if (hostContext != null)
			{
				hostContext.removeListener(hostContextListener);
			}
			context.clear();
			// A host that returns a null context leaves hostContext null. Nothing is listened to
			// until the next change.
			hostContext = (host != null) ? (Context)lornevia.c4.utilities.Result.resolve(host.getContext()) : null;
			if (hostContext != null)
			{
				string[] attributes = (string[])lornevia.c4.utilities.Result.resolve(hostContext.attributes());
				for (int i = 0; i < attributes.Length; i++)
				{
					string attribute = attributes[i];
					string value = lornevia.c4.utilities.Result.resolveAsString(hostContext.get(attributes[i]));
					// Each attribute goes through the same method the listener uses, so the first
					// copy and later updates are written the same way.
					hostContextAttributeChanged(attribute, value);
				}
				// The listener is added only after the first copy, so a change event cannot arrive
				// while the copy loop is still running.
				hostContext.addListener(hostContextListener);
			}
		}

		/// <summary>
		/// Writes a host value as a plain entry with put, not putFixed, so the next clear() removes
		/// it.
		/// </summary>
		private void hostContextAttributeChanged(string attribute, string value)
		{
			context.put(attribute, value);
		}

		/// <summary>Creates and returns a copy of this <code>Object</code>. The precise meaning
		/// of "copy" may depend on the class of the object. The general
		/// intent is that, for any object <tt>x</tt>, the expression:
		/// <blockquote>
		/// <pre>
		/// x.clone() != x</pre></blockquote>
		/// will be true, and that the expression:
		/// <blockquote>
		/// <pre>
		/// x.clone().getClass() == x.getClass()</pre></blockquote>
		/// will be <tt>true</tt>, but these are not absolute requirements.
		/// While it is typically the case that:
		/// <blockquote>
		/// <pre>
		/// x.clone().equals(x)</pre></blockquote>
		/// will be <tt>true</tt>, this is not an absolute requirement.
		/// <p>
		/// By convention, the returned object should be obtained by calling
		/// <tt>super.clone</tt>.  If a class and all of its superclasses (except
		/// <tt>Object</tt>) obey this convention, it will be the case that
		/// <tt>x.clone().getClass() == x.getClass()</tt>.
		/// <p>
		/// By convention, the object returned by this method should be independent
		/// of this object (which is being cloned).  To achieve this independence,
		/// it may be necessary to modify one or more fields of the object returned
		/// by <tt>super.clone</tt> before returning it.  Typically, this means
		/// copying any mutable objects that comprise the internal "deep structure"
		/// of the object being cloned and replacing the references to these
		/// objects with references to the copies.  If a class contains only
		/// primitive fields or references to immutable objects, then it is usually
		/// the case that no fields in the object returned by <tt>super.clone</tt>
		/// need to be modified.
		/// 
		/// </summary>
		/// <returning>     a clone of this instance.
		/// </returning>
		/// <exception cref="java.lang.CloneNotSupportedException - if the object's class">    does not
		/// support the <code>Cloneable</code> interface. Subclasses
		/// that override the <code>clone</code> method can also
		/// throw this exception to indicate that an instance cannot
		/// be cloned.
		/// 
		/// </exception>
		/// <seealso cref="java.lang.Cloneable">
		/// </seealso>
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		/// <summary>Returns a string representation of the object. In general, the
		/// <code>toString</code> method returns a string that
		/// "textually represents" this object. The result should
		/// be a concise but informative representation that is easy for a
		/// person to read.
		/// It is recommended that all subclasses override this method.
		/// <p>
		/// The <code>toString</code> method for class <code>Object</code>
		/// returns a string consisting of the name of the class of which the
		/// object is an instance, the at-sign character `<code>@</code>', and
		/// the unsigned hexadecimal representation of the hash code of the
		/// object. In other words, this method returns a string equal to the
		/// value of:
		/// <blockquote>
		/// <pre>
		/// getClass().getName() + '@' + Integer.toHexString(hashCode())
		/// </pre></blockquote>
		/// 
		/// </summary>
		/// <returning>     a string representation of the object.
		/// </returning>
		[JavaFlags(4227073)]
		public override String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		/// <summary>
		/// Passes changes in the service's own local context to the subclass hook.
		/// </summary>
		[JavaInterfaces("1;lornevia/c4/Context+Listener;"), JavaFlags(32), InnerAttribute]
 
		public class LocalContextListenerImpl : lornevia.c4.Context.Listener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private readonly ServiceBase owner;
			

			/// <summary>
			/// The context argument is ignored. This listener is only ever added to the service's
			/// own context.
			/// </summary>
			public virtual AsyncResult attributeChanged(Context context, string attribute, string value)
			{
				owner.localContextAttributeChanged(attribute, value);
				return owner.voidResult;
			}

			public LocalContextListenerImpl(ServiceBase enclosingInstance)
			{
				owner = enclosingInstance;
				if (enclosingInstance == null)
					ObjectImpl.getClass(enclosingInstance);
			}

			/// <summary>Creates and returns a copy of this <code>Object</code>. The precise meaning
			/// of "copy" may depend on the class of the object. The general
			/// intent is that, for any object <tt>x</tt>, the expression:
			/// <blockquote>
			/// <pre>
			/// x.clone() != x</pre></blockquote>
			/// will be true, and that the expression:
			/// <blockquote>
			/// <pre>
			/// x.clone().getClass() == x.getClass()</pre></blockquote>
			/// will be <tt>true</tt>, but these are not absolute requirements.
			/// While it is typically the case that:
			/// <blockquote>
			/// <pre>
			/// x.clone().equals(x)</pre></blockquote>
			/// will be <tt>true</tt>, this is not an absolute requirement.
			/// <p>
			/// By convention, the returned object should be obtained by calling
			/// <tt>super.clone</tt>.  If a class and all of its superclasses (except
			/// <tt>Object</tt>) obey this convention, it will be the case that
			/// <tt>x.clone().getClass() == x.getClass()</tt>.
			/// <p>
			/// By convention, the object returned by this method should be independent
			/// of this object (which is being cloned).  To achieve this independence,
			/// it may be necessary to modify one or more fields of the object returned
			/// by <tt>super.clone</tt> before returning it.  Typically, this means
			/// copying any mutable objects that comprise the internal "deep structure"
			/// of the object being cloned and replacing the references to these
			/// objects with references to the copies.  If a class contains only
			/// primitive fields or references to immutable objects, then it is usually
			/// the case that no fields in the object returned by <tt>super.clone</tt>
			/// need to be modified.
			/// 
			/// </summary>
			/// <returning>     a clone of this instance.
			/// </returning>
			/// <exception cref="java.lang.CloneNotSupportedException - if the object's class">    does not
			/// support the <code>Cloneable</code> interface. Subclasses
			/// that override the <code>clone</code> method can also
			/// throw this exception to indicate that an instance cannot
			/// be cloned.
			/// 
			/// </exception>
			/// <seealso cref="java.lang.Cloneable">
			/// </seealso>
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>Returns a string representation of the object. In general, the
			/// <code>toString</code> method returns a string that
			/// "textually represents" this object. The result should
			/// be a concise but informative representation that is easy for a
			/// person to read.
			/// It is recommended that all subclasses override this method.
			/// <p>
			/// The <code>toString</code> method for class <code>Object</code>
			/// returns a string consisting of the name of the class of which the
			/// object is an instance, the at-sign character `<code>@</code>', and
			/// the unsigned hexadecimal representation of the hash code of the
			/// object. In other words, this method returns a string equal to the
			/// value of:
			/// <blockquote>
			/// <pre>
			/// getClass().getName() + '@' + Integer.toHexString(hashCode())
			/// </pre></blockquote>
			/// 
			/// </summary>
			/// <returning>     a string representation of the object.
			/// </returning>
			[JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

         }

		/// <summary>
		/// Asks the owner to re-read the whole host context when the host reports that its context
		/// changed.
		/// </summary>
		[JavaInterfaces("1;lornevia/c4/Host+Listener;"), JavaFlags(32), InnerAttribute]
		public class HostListenerImpl : lornevia.c4.Host.Listener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private readonly ServiceBase owner;
			

			/// <summary>
			/// The host argument is ignored. The owner re-reads from its current host field.
			/// </summary>
			public virtual AsyncResult contextChanged(Host host)
			{
				owner.hostContextChanged();
				return owner.voidResult;
			}

			public HostListenerImpl(ServiceBase enclosingInstance)
			{
				owner = enclosingInstance;
				if (enclosingInstance == null)
					ObjectImpl.getClass(enclosingInstance);
			}

			/// <summary>Creates and returns a copy of this <code>Object</code>. The precise meaning
			/// of "copy" may depend on the class of the object. The general
			/// intent is that, for any object <tt>x</tt>, the expression:
			/// <blockquote>
			/// <pre>
			/// x.clone() != x</pre></blockquote>
			/// will be true, and that the expression:
			/// <blockquote>
			/// <pre>
			/// x.clone().getClass() == x.getClass()</pre></blockquote>
			/// will be <tt>true</tt>, but these are not absolute requirements.
			/// While it is typically the case that:
			/// <blockquote>
			/// <pre>
			/// x.clone().equals(x)</pre></blockquote>
			/// will be <tt>true</tt>, this is not an absolute requirement.
			/// <p>
			/// By convention, the returned object should be obtained by calling
			/// <tt>super.clone</tt>.  If a class and all of its superclasses (except
			/// <tt>Object</tt>) obey this convention, it will be the case that
			/// <tt>x.clone().getClass() == x.getClass()</tt>.
			/// <p>
			/// By convention, the object returned by this method should be independent
			/// of this object (which is being cloned).  To achieve this independence,
			/// it may be necessary to modify one or more fields of the object returned
			/// by <tt>super.clone</tt> before returning it.  Typically, this means
			/// copying any mutable objects that comprise the internal "deep structure"
			/// of the object being cloned and replacing the references to these
			/// objects with references to the copies.  If a class contains only
			/// primitive fields or references to immutable objects, then it is usually
			/// the case that no fields in the object returned by <tt>super.clone</tt>
			/// need to be modified.
			/// 
			/// </summary>
			/// <returning>     a clone of this instance.
			/// </returning>
			/// <exception cref="java.lang.CloneNotSupportedException - if the object's class">    does not
			/// support the <code>Cloneable</code> interface. Subclasses
			/// that override the <code>clone</code> method can also
			/// throw this exception to indicate that an instance cannot
			/// be cloned.
			/// 
			/// </exception>
			/// <seealso cref="java.lang.Cloneable">
			/// </seealso>
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>Returns a string representation of the object. In general, the
			/// <code>toString</code> method returns a string that
			/// "textually represents" this object. The result should
			/// be a concise but informative representation that is easy for a
			/// person to read.
			/// It is recommended that all subclasses override this method.
			/// <p>
			/// The <code>toString</code> method for class <code>Object</code>
			/// returns a string consisting of the name of the class of which the
			/// object is an instance, the at-sign character `<code>@</code>', and
			/// the unsigned hexadecimal representation of the hash code of the
			/// object. In other words, this method returns a string equal to the
			/// value of:
			/// <blockquote>
			/// <pre>
			/// getClass().getName() + '@' + Integer.toHexString(hashCode())
			/// </pre></blockquote>
			/// 
			/// </summary>
			/// <returning>     a string representation of the object.
			/// </returning>
			[JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

         }

		/// <summary>
		/// Copies single attribute changes from the host context into the local context.
		/// </summary>
		[JavaInterfaces("1;lornevia/c4/Context+Listener;"), JavaFlags(32), InnerAttribute]
		public class HostContextListenerImpl : lornevia.c4.Context.Listener
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private readonly ServiceBase owner;
			

			/// <summary>
			/// Only the attribute and value are passed on. The source context is not checked
			/// against the owner's current hostContext.
			/// </summary>
			public virtual AsyncResult attributeChanged(Context context, string attribute, string value)
			{
				owner.hostContextAttributeChanged(attribute, value);
				return owner.voidResult;
			}

			public HostContextListenerImpl(ServiceBase enclosingInstance)
			{
				owner = enclosingInstance;
				if (enclosingInstance == null)
					ObjectImpl.getClass(enclosingInstance);
			}

			/// <summary>Creates and returns a copy of this <code>Object</code>. The precise meaning
			/// of "copy" may depend on the class of the object. The general
			/// intent is that, for any object <tt>x</tt>, the expression:
			/// <blockquote>
			/// <pre>
			/// x.clone() != x</pre></blockquote>
			/// will be true, and that the expression:
			/// <blockquote>
			/// <pre>
			/// x.clone().getClass() == x.getClass()</pre></blockquote>
			/// will be <tt>true</tt>, but these are not absolute requirements.
			/// While it is typically the case that:
			/// <blockquote>
			/// <pre>
			/// x.clone().equals(x)</pre></blockquote>
			/// will be <tt>true</tt>, this is not an absolute requirement.
			/// <p>
			/// By convention, the returned object should be obtained by calling
			/// <tt>super.clone</tt>.  If a class and all of its superclasses (except
			/// <tt>Object</tt>) obey this convention, it will be the case that
			/// <tt>x.clone().getClass() == x.getClass()</tt>.
			/// <p>
			/// By convention, the object returned by this method should be independent
			/// of this object (which is being cloned).  To achieve this independence,
			/// it may be necessary to modify one or more fields of the object returned
			/// by <tt>super.clone</tt> before returning it.  Typically, this means
			/// copying any mutable objects that comprise the internal "deep structure"
			/// of the object being cloned and replacing the references to these
			/// objects with references to the copies.  If a class contains only
			/// primitive fields or references to immutable objects, then it is usually
			/// the case that no fields in the object returned by <tt>super.clone</tt>
			/// need to be modified.
			/// 
			/// </summary>
			/// <returning>     a clone of this instance.
			/// </returning>
			/// <exception cref="java.lang.CloneNotSupportedException - if the object's class">    does not
			/// support the <code>Cloneable</code> interface. Subclasses
			/// that override the <code>clone</code> method can also
			/// throw this exception to indicate that an instance cannot
			/// be cloned.
			/// 
			/// </exception>
			/// <seealso cref="java.lang.Cloneable">
			/// </seealso>
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>Returns a string representation of the object. In general, the
			/// <code>toString</code> method returns a string that
			/// "textually represents" this object. The result should
			/// be a concise but informative representation that is easy for a
			/// person to read.
			/// It is recommended that all subclasses override this method.
			/// <p>
			/// The <code>toString</code> method for class <code>Object</code>
			/// returns a string consisting of the name of the class of which the
			/// object is an instance, the at-sign character `<code>@</code>', and
			/// the unsigned hexadecimal representation of the hash code of the
			/// object. In other words, this method returns a string equal to the
			/// value of:
			/// <blockquote>
			/// <pre>
			/// getClass().getName() + '@' + Integer.toHexString(hashCode())
			/// </pre></blockquote>
			/// 
			/// </summary>
			/// <returning>     a string representation of the object.
			/// </returning>
			[JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
