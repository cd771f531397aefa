namespace lornevia.c4.utilities {

	/// <summary>*
	/// Provides access to a dynamic set of variables, each uniquely identified by a attribute.
	/// The variables are typically used to represent a state for an application or service.
	/// &lt;p&gt;
	/// The &lt;code&gt;Context&lt;/code&gt; class provides support for two different types of variables.
	/// An &lt;em&gt;unfixed&lt;/em&gt; attribute is a variable that is directly initialized by executing
	/// methods on the class. Unfixed attributes are initialized when the objects are constructed
	/// either explicitly using the appropriative constructor method, or implicitly using the
	/// default constructor method. An unfixed attribute is fixed by executing the
	/// &lt;code&gt;putFixed&lt;/code&gt; method. A &lt;em&gt;fixed&lt;/em&gt;
	/// attribute is a variable that is initialized indirectly through sharing its ownership with
	/// another object, typically a service instance. When a service is run it is expected to directly
	/// initialize its context attributes and if they need to be communicated throughout the application
	/// it can then use the &lt;code&gt;Context&lt;/code&gt; object. The service can receive this object
	/// and can then initialize its fixed attributes (and even exposing
	/// new ones) that can then be shared with the wider application and beyond.
	/// &lt;p&gt;
	/// Note that this &lt;code&gt;Context&lt;/code&gt; class is similar to the
	/// {@link javax.naming.Context JNDI Context}, however the &lt;code&gt;Context&lt;/code&gt; class
	/// provides the ability to be notified when the attributes are changed which allows UI components
	/// to respond to these change in a straight forward manner.
	/// </summary>
	public class Context : lornevia.c4.Context {

		/// <summary>*
		/// Pending operations. When a client invokes an operation on the context but before the service
		/// has been started the context is not activated, all the operations are queued. Once the context
		/// is actuvate the queued operations are played back.
		/// </summary>
		private readonly System.Collections.ArrayList pending;
		/// <summary>*
		/// Fixed attribute map. Fixed attributes are initialised by a service rather than by a client, for
		/// example the Network IdProvider can assign a unique identifier to a connection that all clients
		/// should share. The IDP service would 'fix' this attribute using the &lt;code&gt;putFixed&lt;/code&gt;
		/// to communicate that its value to clients.
		/// </summary>
		private readonly System.Collections.Hashtable @fixed;
		/// <summary>*
		/// Variable attribute map. Variable attributes are initialised directly by clients.
		/// </summary>
		private readonly System.Collections.Hashtable variable;
		/// <summary>*
		/// Listeners. The list of objects that are listening for changes in this context. This is a
		/// synchronized list as the list can be manipulated by any thread.
		/// </summary>
		private readonly System.Collections.ArrayList listeners;
		/*
		* Result executed when a void operation has been completed.
		* @since C4-1.2
		*/
		private readonly AsyncResult voidResult;
		/*
		* Context activated. Set by the initialized() method when the context has been activated, which
		* indicates that client methods can be actioned rather than queued. The default value is false.
		* @since C4-1.0
		*/
		private bool activated;
		/*
		* Copy from another context. Manage the asynchronous copy of the attributes and the supporting
		* state.
		* @version 2001.0219
		* @since C4-1.1
		*/
		private CopyFrom copyFrom;
		/*
		* Create a &lt;code&gt;Context&lt;/code&gt; instance.
		* @since 1.0
		*/
		public Context()
			: this((lornevia.c4.Context)null, (string[])null, false) {
		}
		/*
		* Create a &lt;code&gt;Context&lt;/code&gt; instance based on a copy of another context. The attributes are
		* copied as fixed attributes. If the source context is &lt;code&gt;null&lt;/code&gt; or empty the new context
		* is initialized to be empty.
		* @param context The context to copy the attributes from. If the context is &lt;code&gt;null&lt;/code&gt; or
		*    is empty the new context is initialized to be empty.
		* @since C4-1.0
		*/
		public Context(lornevia.c4.Context context)
			: this(context, true) {
		}
		/*
		* Create a &lt;code&gt;Context&lt;/code&gt; instance based on a copy of another context. The attributes are
		* copied as fixed or unfixed attributes as specified. If the source context is
		* &lt;code&gt;null&lt;/code&gt; or empty the new context is initialized to be empty.
		* @param context The context to copy the attributes from. If the context is &lt;code&gt;null&lt;/code&gt; or
		*    is empty the new context is initialized to be empty.
		* @param fixed The &lt;code&gt;fixed&lt;/code&gt; attribute to initialize the new context copy with.
		* @since C4-1.0
		*/
		public Context(lornevia.c4.Context context, bool @fixed)
			: this(context, (string[])null, @fixed) {
		}
		/*
		* Create a &lt;code&gt;Context&lt;/code&gt; instance for a specified set of attributes from another context.
		* @param context The context to copy the attributes from. If the context is &lt;code&gt;null&lt;/code&gt; or
		*    is empty the new context is initialized to be empty.
		* @param attributes The list of attributes to copy from the source context. If this is &lt;code&gt;null&lt;/code&gt;
		*    all the attributes will be copied.
		* @param fixed The &lt;code&gt;fixed&lt;/code&gt; attribute to initialize the new context copy with.
		* @since C4-1.0
		*/
		public Context(lornevia.c4.Context context, System.String[] attributes, bool @fixed) {
			this.pending = new System.Collections.ArrayList();
			this.@fixed = new System.Collections.Hashtable();
			this.variable = new System.Collections.Hashtable();
			this.listeners = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList());
			this.voidResult = new CompletedResult(this, null);
			this.activated = false;
			// The copy starts at construction and calls initialized() when it finishes, so until
			// then every public operation below is queued rather than applied; a null source
			// activates at once.
			this.copyFrom = new Context.CopyFrom(this, context, attributes, @fixed);
		}
		/*
		* Return the hashcode for this context. The hashcode is calculated as the sum of the hashcodes
		* of the attribute names.
		* @since C4-1.0
		*/
		public override int GetHashCode() {
			int hashcode = 0;

			// Result.resolve waits on the asynchronous attributes() call; before activation the
			// name list comes from the queue, so the hash reflects only the names and not the
			// values.
			System.String[] attributes = (System.String[])Result.resolve(this.attributes());
			if (attributes != null) {
				for (int i = 0; (i < attributes.Length); i++) {
					// The sum is independent of order, so two contexts with the same names give
					// the same hash whatever order the maps enumerate in; integer overflow wraps.
					hashcode += attributes[i].GetHashCode();
				}
			}
			return hashcode;
		}
		/*
		* Add the value to a fixed attribute. This method will set the value for a specific attribute. If
		* the attribute does not exist it will be created. The value can be set to &lt;code&gt;null&lt;/code&gt;
		* to remove the attribute. If the attribute was already a variable it will be converted
		* to a fixed attribute.
		* @param attribute The attribute to initialize.
		* @param value The value for the attribute, which may be &lt;code&gt;null&lt;/code&gt;.
		* @since C4-1.0
		*/
		public virtual void putFixed(System.String attribute, System.String value) {

			if (!this.activated) {
				// The operation code matches the Pending constants; process() dispatches on the
				// literal values, so the numbers must stay in step.
				this.pending.Add(new Context.Pending(this, Context.Pending.PutFixed, attribute, value, null));
			}
			else this.putFixedWorker(attribute, value);
		}
		/*
		* Internal method for the putFixed() method, which processes this operation. It is expected
		* that the public method would queue until the context is activated.
		* @param attribute The attribute to initialize. This should not be &lt;code&gt;null&lt;/code&gt;.
		* @param value The value for the attribute, which may be &lt;code&gt;null&lt;/code&gt;.
		* @since C4-1.2
		*/
		private void putFixedWorker(System.String attribute, System.String value) {
			System.String initialvalue = null;
			if (this.variable.ContainsKey(attribute)) {
				initialvalue = ((System.String)this.variable[attribute]);
				this.variable.Remove(attribute);
			}
			// The fixed map is checked second, so if both maps held the name the fixed value is
			// the one compared against.
			if (this.@fixed.ContainsKey(attribute)) {
				initialvalue = ((System.String)this.@fixed[attribute]);
				this.@fixed.Remove(attribute);
			}

			if (value != null) {
				this.@fixed[attribute] = value;
			}

			// The event fires only when the visible value changes, comparing against whichever map
			// held it; setting null on an absent attribute raises nothing.
			if (!Context.same(initialvalue, value)) {
				this.raiseChangedEvent(attribute, value);
			}
		}
		/*
		* Report the list of attributes that have been fixed.
		* @return The list of fixed attributes. If no attributes exist an empty array is returned.
		* @since C4-1.0
		*/
		public virtual AsyncResult attributesFixed() {
			SimpleResult result = new SimpleResult(this);

			if (!this.activated) {
				this.pending.Add(new Context.Pending(this, Context.Pending.AttributesFixed, null, null, result));
			}
			else result.complete(this.attributesFixedWorker());

			return result;
		}
		/*
		* Internal method for the attributesFixed() method, which processes this operation. It is expected
		* that the public method would queue until the context is activated.
		* @return The list of fixed attributes.
		* @since C4-1.2
		*/
		private System.String[] attributesFixedWorker() {
			System.String[] result = new System.String[this.@fixed.Count];

			int count = 0;
			System.Collections.IEnumerator cursor = this.@fixed.Keys.GetEnumerator();
			while (cursor.MoveNext()) {
				System.String current = (System.String) cursor.Current;
				result[count++] = current;
			}

			return result;
		}
		/*
		* Clear all the fixed attributes. Once removed the attributes can no longer be queried or modified.
		* @since C4-1.0
		*/
		public virtual void clearFixed() {

			if (!this.activated) {
				this.pending.Add(new Context.Pending(this, Context.Pending.ClearFixed, null, null, null));
			}
			else this.clearFixedWorker();
		}
		/*
		* Internal method for the clearFixed() method, which processes this operation. It is expected
		* that the public method would queue until the context is activated.
		* @since C4-1.2
		*/
		private void clearFixedWorker() {
			// The names are copied before clearing so listeners are told of each removal after the
			// map is already empty, and a listener reading the context sees the new state.
			System.Collections.ICollection attributes = new System.Collections.ArrayList(this.@fixed.Keys);
			this.@fixed.Clear();

			System.Collections.IEnumerator cursor = attributes.GetEnumerator();
			while (cursor.MoveNext()) {
				System.String current = (System.String) cursor.Current;
				this.raiseChangedEvent(current, null);
			}
		}
		/*
		* Raise a notification to any listeneers attached to this context.
		* @param attribute The attribute that was changed.
		* @param value The new value of the attribute.
		* @since C4-1.2
		*/
		protected internal virtual void raiseChangedEvent(System.String attribute, System.String value) {
			// Listeners are called on a snapshot array so a listener may add or remove listeners
			// during the callback without upsetting this loop.
			System.Collections.ArrayList localcopy = this.listeners;
			lornevia.c4.Context.Listener[] listeners = (lornevia.c4.Context.Listener[])localcopy.ToArray(typeof(lornevia.c4.Context.Listener));
			for (int j = 0; (j < listeners.Length); j++) {
				listeners[j].attributeChanged(this, attribute, value);
			}
		}
		/*
		* Once the context is initialized, it is fully populated and ready for use. Once a context is
		* initialized any queued messages are played back. All calls to public methods after this point
		* are actioned without queuing.
		* @since C4-1.0
		*/
		private void initialized() {
			// Activation is set before the queue drains, so any call made from a listener or
			// result callback during replay is applied directly instead of being appended behind
			// the remaining items.
			this.activated = true;
			// Items are taken from the front one at a time so operations replay in the order they
			// were issued; an operation raised by a listener during replay runs immediately
			// because activated is already true.
			while (this.pending.Count > 0) {
				Context.Pending pending = (Context.Pending) this.pending[0];
				this.pending.RemoveAt(0);

				pending.process();
			}
		}
		/*
		* Add the value to an unfixed attribute. This method will set the value for a specific attribute.
		* If the attribute does not exist it will be created. The value can be set to &lt;code&gt;null&lt;/code&gt;
		* to remove an unfixed attribute.
		* @param attribute The attribute to initialize.
		* @param value The value for the attribute, which may be &lt;code&gt;null&lt;/code&gt;.
		* @since C4-1.0
		*/
		public virtual AsyncResult put(System.String attribute, System.String value) {
			SimpleResult result = new SimpleResult(this);

			if (!this.activated) {
				this.pending.Add(new Context.Pending(this, Context.Pending.Put, attribute, value, result));
			}
			else {
				this.putWorker(attribute, value);
				result.complete();
			}

			return result;
		}
		/*
		* Internal method for the put() method, which processes this operation. It is expected that the
		* public method would queue until the context is activated.
		* @param attribute The attribute to initialize; this must not be &lt;code&gt;null&lt;/code&gt;.
		* @param value The value for the attribute, which may be &lt;code&gt;null&lt;/code&gt;.
		* @since C4-1.2
		*/
		private void putWorker(System.String attribute, System.String value) {
			// A fixed attribute cannot be overwritten or removed through put; the call still
			// completes its result with no change and no event.
			if (!this.@fixed.ContainsKey(attribute)) {
				System.String initialvalue = null;
				if (this.variable.ContainsKey(attribute)) {
					initialvalue = ((System.String)this.variable[attribute]);
					this.variable.Remove(attribute);
				}

				if (value != null) {
					this.variable[attribute] = value;
				}

				if (!Context.same(initialvalue, value)) {
					this.raiseChangedEvent(attribute, value);
				}
			}
		}
		/*
		* Returns the value of a variable or fixed attribute.
		* @param attribute The attribute to initialize; this must not be &lt;code&gt;null&lt;/code&gt;.
		* @return The value of the specified attribute. If the attribute doesn't exist in the context
		*    a &lt;code&gt;null&lt;/code&gt; is returned.
		* @since C4-1.0
		*/
		public virtual AsyncResult get(System.String attribute) {
			SimpleResult result = new SimpleResult(this);

			if (!this.activated) {
				this.pending.Add(new Context.Pending(this, Context.Pending.Get, attribute, null, result));
			}
			else result.complete(this.getWorker(attribute));

			return result;
		}
		/*
		* Internal method for the get() method, which processes this operation. It is expected that the
		* public method would queue until the context is activated.
		* @param attribute The attribute to initialize; this must not be &lt;code&gt;null&lt;/code&gt;.
		* @return The value of the specified attribute. If the attribute doesn't exist in the context
		*    a &lt;code&gt;null&lt;/code&gt; is returned.
		* @since C4-1.2
		*/
		private System.String getWorker(System.String attribute) {
			System.String result = null;

			// Checked before the variable map, so a variable entry of the same name wins;
			// putFixedWorker removes any variable entry, so both maps do not normally hold the
			// same name.
			if (this.@fixed.ContainsKey(attribute)) {
				result = ((System.String)this.@fixed[attribute]);
			}

			if (this.variable.ContainsKey(attribute)) {
				result = ((System.String)this.variable[attribute]);
			}

			return result;
		}
		/*
		* Report the list of attributes in the context.
		* @return The list of attributes. If no attributes exist an empty array is returned.
		* @since C4-1.0
		*/
		public virtual AsyncResult attributes() {
			SimpleResult result = new SimpleResult(this);

			if (!this.activated) {
				this.pending.Add(new Context.Pending(this, Context.Pending.Attributes, null, null, result));
			}
			else result.complete(this.attributesWorker());

			return result;
		}
		/*
		* Internal method for the attributes() method, which processes this operation. It is expected
		* that the public method would queue until the context is activated.
		* @return The list of attributes. If no attributes exist an empty array is returned.
		* @since C4-1.2
		*/
		private System.String[] attributesWorker() {
			// The array is sized to both counts together; fixed names come first, then variable
			// names, and an empty context gives a zero-length array.
			System.String[] result = new System.String[this.@fixed.Count + this.variable.Count];

			int count = 0;
			System.Collections.IEnumerator attributecursor = this.@fixed.Keys.GetEnumerator();
			while (attributecursor.MoveNext()) {
				System.String current = (System.String) attributecursor.Current;
				result[count++] = current;
			}

			System.Collections.IEnumerator valuecursor = this.variable.Keys.GetEnumerator();
			while (valuecursor.MoveNext()) {
				System.String current = (System.String) valuecursor.Current;
				result[count++] = current;
			}

			return result;
		}
		/*
		* Clear the context by removing all variable attributes. All references to variable attributes
		* held in the context will be removed.
		* @since C4-1.0
		*/
		public virtual AsyncResult clear() {
			SimpleResult result = new SimpleResult(this);

			if (!this.activated) {
				this.pending.Add(new Context.Pending(this, Context.Pending.Clear, null, null, result));
			}
			else {
				this.clearWorker();
				result.complete();
			}

			return result;
		}
		/*
		* Internal method for the clear() method, which processes this operation. It is expected
		* that the public method would queue until the context is activated.
		* @since C4-1.2
		*/
		private void clearWorker() {
			// Copied first so the map can be cleared before events are raised; each removed name
			// produces one event with a null value.
			System.Collections.ICollection attributes = new System.Collections.ArrayList(this.variable.Keys);
			this.variable.Clear();

			System.Collections.IEnumerator cursor = attributes.GetEnumerator();
			while (cursor.MoveNext()) {
				System.String current = (System.String) cursor.Current;
				this.raiseChangedEvent(current, null);
			}
		}
		/*
		* Add a listneer to this context that will be notified every time an attribute is changed.
		* @param listener The listener to add to this context.
		* @since C4-1.0
		*/
		public virtual AsyncResult addListener(lornevia.c4.Context.Listener listener) {
			// A listener already present is not added again, so each listener is notified once per
			// change.
			if (!this.listeners.Contains(listener)) {
				this.listeners.Add(listener);
			}

			// The shared completed result is returned because listener changes are applied
			// immediately and never queued.
			return this.voidResult;
		}
		/*
		* Remove a listneer from this context so that it is no longer notified when attributes are changed.
		* @param listener The listener to remove from this context.
		* @since C4-1.0
		*/
		public virtual AsyncResult removeListener(lornevia.c4.Context.Listener listener) {
			if (this.listeners.Contains(listener)) {
				this.listeners.Remove(listener);
			}

			return this.voidResult;
		}
		/*
		* Test whether two contexts are the same.
		* @param context One of the contexts to test against the other.
		* @param context The other context, which may be &lt;code&gt;null&lt;/code&gt;.
		* @since C4-1.1
		*/
		public static AsyncResult same(lornevia.c4.Context context1, lornevia.c4.Context context2) {
			// The comparison runs as a chain of asynchronous steps: names then values of the first
			// context, then names then values of the second, then compare().
			AsyncResult result = new Context.CompareResult(context1, context2);

			return result;
		}
		/*
		* Test whether two attribute values are the same. This test if they are both &lt;code&gt;null&lt;/code&gt;,
		* or both the same attribute value.
		* @param value1 The value to test against.
		* @param value2 The value to test.
		* @return Indicates whether the attribute values are the same.
		* @since C4-1.0
		*/
		public static bool same(System.String value1, System.String value2) {

			// Two nulls count as the same, and a null never equals a non-null value.
			return ((value1 == null && value2 == null) || (value1 != null && value2 != null && value1.Equals(value2)));
		}
		/*
		* Asynchronous copy of the attributes of another context into a &lt;code&gt;Context&lt;/code&gt; object.
		* @since C4-1.1
		*/
		private class CopyFrom {
			/*
			* Context being copied from. The context may be &lt;code&gt;null&lt;/code&gt; in which case no work
			* is done.
			* @since C4-1.1
			*/
			private lornevia.c4.Context context;
			/*
			* List of attributes to copy. The attributes may be &lt;code&gt;null&lt;/code&gt; in which case they
			* are queried from the source context.
			* @since C4-1.1
			*/
			private System.String[] attributes;
			/*
			* Fix the attributes. If this is &lt;code&gt;true&lt;/code&gt; the attributes are copied into the
			* new context as fixed atributes.
			* @since C4-1.1
			*/
			private bool @fixed;
			private bool initialized;
			/*
			* Asynchronous result reference for any pending activity.
			*/
			private AsyncResult result;
			/*
			* Cursor for the copy.
			* @version 2001.0219
			* @since C4-1.2
			*/
			private int index;
			/*
			* Context being copied into.
			*/
			private Context target;
			/*
			* Create an attribute object.
			* @since C4-1.1
			*/
			public CopyFrom(Context target, lornevia.c4.Context context, System.String[] attributes, bool @fixed) {
				this.target = target;
				this.context = context;
				this.attributes = attributes;
				this.@fixed = @fixed;
				this.result = null;
				// Starts at -1 because initializeNextAttribute increments before reading, so the
				// first value fetched is at index 0.
				this.index = -1;

				// Only when no names were supplied are they asked of the source; with a supplied
				// list the copy goes straight to reading values, and with a null source it
				// activates immediately.
				if ((context != null) && (attributes == null)) {
					this.result = context.attributes();
					this.result.notify(new AttributeListListener(this));
				}
				else this.initializeNextAttribute();
			}
			/*
			* Initialize the next attribute.
			* @since C4-1.1
			*/
			private void initializeNextAttribute() {
				this.index++;
				// A null source, a null name list or an exhausted cursor all end the copy; this is
				// the only place the target becomes activated.
				if ((this.context != null) && (this.attributes != null) && (this.index < this.attributes.Length)) {
					this.result = this.context.get(this.attributes[this.index]);
					this.result.notify(new AttributeValueListener(this));
				}
				else target.initialized();
			}
			/*
			* Receives the list of attributes of the source context.
			* @version 2001.0219
			* @since C4-1.1
			*/
			public class AttributeListListener : AsyncResult.Listener {
				private CopyFrom owner;
				public virtual void complete(AsyncResult result) {
					owner.attributes = (System.String[])result.getState();
					owner.initializeNextAttribute();
				}

				public AttributeListListener(CopyFrom owner) {
					this.owner = owner;
				}
			}
			/*
			* Receives the value of the current attribute of the source context.
			* @version 2001.0219
			* @since C4-1.2
			*/
			public class AttributeValueListener : AsyncResult.Listener {
				private CopyFrom owner;
				public virtual void complete(AsyncResult result) {
					System.Object state = result.getState();
					if (state != null) {
						if (owner.@fixed) {
							// Values are written straight into the maps, bypassing the workers, so
							// no change events are raised while copying; a null value leaves the
							// attribute absent.
							owner.target.@fixed[owner.attributes[owner.index]] = state;
						}
						else {
							owner.target.variable[owner.attributes[owner.index]] = state;
						}
					}

					owner.initializeNextAttribute();
				}

				public AttributeValueListener(CopyFrom owner) {
					this.owner = owner;
				}
			}
		}
		/*
		* Object that represents a pending action.
		* @since C4-1.1
		*/
		private class Pending {
			/*
			* The possible operation codes.
			*/
			public const int PutFixed = 0;
			public const int AttributesFixed = 1;
			public const int ClearFixed = 2;
			public const int Put = 3;
			public const int Get = 4;
			public const int Attributes = 5;
			public const int Clear = 6;
			/*
			* Which operation does this represent.
			*/
			private readonly int operation;
			/*
			* The attribute to operate on.
			*/
			private readonly System.String attribute;
			/*
			* The value to operate on.
			*/
			private readonly System.String value;
			/*
			* The asynchronous return value.
			*/
			private readonly SimpleResult result;
			/*
			* The context the operation is applied to.
			*/
			private Context owner;
			/*
			* Create an attribute object.
			* @since C4-1.1
			*/
			public Pending(Context owner, int operation, System.String attribute, System.String value, SimpleResult result) {
				this.owner = owner;
				this.operation = operation;
				this.attribute = attribute;
				this.value = value;
				this.result = result;
			}
			/*
			* Process this pending operation.
			* @since C4-1.1
			*/
			public virtual void process() {
				// Each case repeats the immediate branch of the matching public method so a queued
				// call ends in the same state and completes the same result.
				switch (this.operation) {
					case PutFixed: 
						owner.putFixedWorker(this.attribute, this.value);
						break;
					case AttributesFixed: 
						this.result.complete(owner.attributesFixedWorker());
						break;
					case ClearFixed: 
						owner.clearFixedWorker();
						break;
					case Put: 
						owner.putWorker(this.attribute, this.value);
						this.result.complete();
						break;
					case Get: 
						this.result.complete(owner.getWorker(this.attribute));
						break;
					case Attributes: 
						this.result.complete(owner.attributesWorker());
						break;
					case Clear: 
						owner.clearWorker();
						this.result.complete();
						break;
					default: 
						throw new System.InvalidOperationException("Invalid pending operation [" + this.operation + "].");
	
				}
			}
		}
		private class CompareResult : AsyncResultBase {
			/*
			* Context 1 for the comparison.
			*/
			private readonly lornevia.c4.Context context1;
			/*
			* Context 2 for the comparison.
			*/
			private readonly lornevia.c4.Context context2;
			/*
			* List of attribute names from context 1.
			*/
			private readonly System.Collections.ArrayList attributes1;
			/*
			* List of attribute names from context 2.
			*/
			private readonly System.Collections.ArrayList attributes2;
			/*
			* Map for the value pairs from context 1.
			*/
			private readonly System.Collections.Hashtable values1;
			/*
			* Map for the value pairs from context 2.
			*/
			private readonly System.Collections.Hashtable values2;
			/*
			* Iterator cursor for th enext operation.
			*/
			private System.Collections.IEnumerator cursor;
			/*
			* Current attribute being actioned.
			*/
			private System.String current;
			/*
			* Pending asynchronous result.
			*/
			private AsyncResult result;
			/*
			* Boolean that on completion represents the state of the comparison.
			*/
			private System.Object state;
			/*
			* Create an instance of an asynchronous comparison result.
			* @since C4-1.1
			*/
			public CompareResult(lornevia.c4.Context context1, lornevia.c4.Context context2) {

				this.context1 = context1;
				this.context2 = context2;
				this.attributes1 = new System.Collections.ArrayList();
				this.attributes2 = new System.Collections.ArrayList();
				this.values1 = new System.Collections.Hashtable();
				this.values2 = new System.Collections.Hashtable();
				this.cursor = null;
				this.current = null;
				this.result = null;
				this.state = null;

				this.retrieveAttributes1();
			}
			/*
			* Retrieve the first set of context attributes.
			* @since C4-1.1
			*/
			private void retrieveAttributes1() {

				if (this.context1 != null) {
					this.result = this.context1.attributes();
					this.result.notify(new Attributes1Listener(this));
				}
				else {
					// With a null first context the cursor is over an empty list, so the chain
					// moves straight on to the second context.
					this.cursor = this.attributes1.GetEnumerator();
					this.retrieveAttribute1();
				}
			}
			/*
			* Retrieve the next attribute value from the first context.
			* @since C4-1.1
			*/
			private void retrieveAttribute1() {

				if (this.cursor.MoveNext()) {
					this.current = ((System.String)this.cursor.Current);
					this.result = this.context1.get(this.current);
					this.result.notify(new Value1Listener(this));
				}
				else this.retrieveAttributes2();
			}
			/*
			* Retrieve the second set of context attributes.
			* @since C4-1.1
			*/
			private void retrieveAttributes2() {

				if (this.context2 != null) {
					this.result = this.context2.attributes();
					this.result.notify(new Attributes2Listener(this));
				}
				else {
					this.cursor = this.attributes2.GetEnumerator();
					this.retrieveAttribute2();
				}
			}
			/*
			* Retrieve the next attribute value from the second context.
			* @since C4-1.1
			*/
			private void retrieveAttribute2() {

				if (this.cursor.MoveNext()) {
					this.current = ((System.String)this.cursor.Current);
					this.result = this.context2.get(this.current);
					this.result.notify(new Value2Listener(this));
				}
				else this.compare();
			}
			/*
			* Compare the two contexts.
			* @since C4-1.1
			*/
			private void compare() {
				bool same = true;
				// Exactly one null context makes them differ; two null contexts are the same.
				if ((this.context1 == null && this.context2 != null) || (this.context1 != null && this.context2 == null)) {
					same = false;
				}
				else if (this.context1 != null && this.context2 != null) {
					// With equal counts, checking every key of the first against the second is
					// enough; each key then has a match and no extra key can exist in the second.
					if ((this.values1.Count == this.values2.Count)) {
						System.Collections.IEnumerator valuecursor = this.values1.GetEnumerator();
						while (valuecursor.MoveNext()) {
							System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry) valuecursor.Current;
							System.String key = ((System.String)entry.Key);
							System.String value = ((System.String)entry.Value);
							if (this.values2.ContainsKey(key)) {
								System.String nvalue = ((System.String)this.values2[key]);
								if (!Context.same(value, nvalue)) {
									same = false;
								}
							}
							else {
								same = false;
							}
						}
					}
					else {
						same = false;
					}
				}

				this.state = same;

				this.complete();
			}
			/*
			* Test whether the result has failed.
			* @since C4-1.1
			*/
			private bool failed(AsyncResult result) {
				// A failed lookup ends the comparison as not the same; callers check the return
				// value and stop the chain so completion happens once.
				System.Boolean failed = (result.getState() is InvokeFailure);
				if (failed) {
					this.state = false;

					this.complete();
				}
				return failed;
			}
			/*
			* Get the identity similarly for the completed result.
			*/
			public override System.Object getIdentity() {
				System.Object result = null;

				return result;
			}
			/*
			* Get the response from the comparision. This returns the response contained in the
			* &lt;code&gt;Invokable&lt;/code&gt; when it is &lt;code&gt;invoke()&lt;/code&gt;,
			* @since C4-1.1
			*/
			public override System.Object getState() {
				System.Object result = this.state;

				return result;
			}
			/*
			* Receives the attribute names of the first context.
			* @version 2001.0219
			* @since C4-1.2
			*/
			public class Attributes1Listener : AsyncResult.Listener {
				private CompareResult owner;
				public virtual void complete(AsyncResult result) {
					if (!owner.failed(result)) {
						System.String[] attributes = (System.String[])result.getState();
						// The names are copied into a list so the shared cursor can walk them one
						// value request at a time.
						for (int i = 0; (i < attributes.Length); i++) {
							owner.attributes1.Add(attributes[i]);
						}

						owner.cursor = owner.attributes1.GetEnumerator();
						owner.retrieveAttribute1();
					}
				}

				public Attributes1Listener(CompareResult owner) {
					this.owner = owner;
				}
			}
			/*
			* Receives an attribute value of the first context.
			* @version 2001.0219
			* @since C4-1.1
			*/
			public class Value1Listener : AsyncResult.Listener {
				private CompareResult owner;
				public virtual void complete(AsyncResult result) {
					if (!owner.failed(result)) {
						System.String state = ((System.String)result.getState());
						// A null value is stored against its name, so an attribute removed between
						// the two calls still counts towards the count compared later.
						owner.values1[owner.current] = state;
						owner.retrieveAttribute1();
					}
				}

				public Value1Listener(CompareResult owner) {
					this.owner = owner;
				}
			}
			/*
			* Receives the attribute names of the second context.
			* @version 2001.0219
			* @since C4-1.1
			*/
			public class Attributes2Listener : AsyncResult.Listener {
				private CompareResult owner;
				public virtual void complete(AsyncResult result) {
					if (!owner.failed(result)) {
						System.String[] attributes = (System.String[])result.getState();
						for (int i = 0; (i < attributes.Length); i++) {
							owner.attributes2.Add(attributes[i]);
						}

						owner.cursor = owner.attributes2.GetEnumerator();
						owner.retrieveAttribute2();
					}
				}

				public Attributes2Listener(CompareResult owner) {
					this.owner = owner;
				}
			}
			/*
			* Receives an attribute value of the second context.
			* @version 2001.0219
			* @since C4-1.1
			*/
			public class Value2Listener : AsyncResult.Listener {
				private CompareResult owner;
				public virtual void complete(AsyncResult result) {
					if (!owner.failed(result)) {
						System.String state = ((System.String)result.getState());
						owner.values2[owner.current] = state;
						owner.retrieveAttribute2();
					}
				}

				public Value2Listener(CompareResult owner) {
					this.owner = owner;
				}
			}
		}
	}
}
