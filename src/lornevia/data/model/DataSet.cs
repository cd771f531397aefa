/*
 * Keeps a data set's attributes in one array, ordered by index(tag), and turns every change into
 * state-change events for listeners. Each stored attribute is subscribed to a per-set sink, so
 * edits to an attribute come back to this set as Modified changes. While beginUpdate/endUpdate
 * nesting (updating) is above zero, changes are merged in the deferred list and sent as one batch
 * when the outermost endUpdate runs. Nested data sets inside sequence attributes get the same
 * update depth as their parent, and their domains are told when items join or leave. The set also
 * keeps per-context aspect lists, typed getters and setters by tag, and merge/replace/share
 * helpers that walk nested sequences.
 */
namespace lornevia.data.model
{
	using System;

	using java.util;
	using java.lang;
	using System = global::System;

	using lornevia.util;
	
	public partial class DataSet : DataEntity, AtomicUpdateable, Context
	{
		/// <summary>
		/// Slots 0..count-1 hold the attributes in the order index(tag) searches; slots from count
		/// up are kept null by remove and clear.
		/// </summary>
		private DataAttribute[] attributes;
		private int count;
		private int capacity;
		/// <summary>
		/// ContextAspects entries, one per context found by reference; null until the first
		/// aspects() call.
		/// </summary>
		private java.util.List aspectSets;
		/// <summary>
		/// StateChange entries gathered while updating is above zero; null when nothing is pending.
		/// </summary>
		private java.util.ArrayList deferred;
		private EventMulticaster changed;
		/// <summary>
		/// Nesting depth of beginUpdate calls; also passed down to nested sequence attributes so
		/// their depth matches this set's.
		/// </summary>
		private int updating;
		/// <summary>
		/// Above zero while an event is being delivered, so an event raised from inside a listener
		/// is flagged as recurrent.
		/// </summary>
		private int recurrency;
		/// <summary>
		/// Counted up once for each event raised, with or without listeners; read through
		/// mutation().
		/// </summary>
		private int mutationCount;
		private AttributeChangeListener sink;
		/// <summary>
		/// Listener array with duplicates removed and a null end marker; cleared whenever the
		/// listener list changes so sinks() rebuilds it.
		/// </summary>
		private EventListener[] sinkCache;

		/// <summary>
		/// The sink is made before anything is stored, since set() subscribes it to every
		/// attribute. A capacity of 0 is allowed: the first set() grows it to 0*3/2+1 = 1.
		/// </summary>
		private DataSet(DataSetDefinition definition, int capacity)
			: base(definition)
		{
			sink = new AttributeSink(this);
			this.capacity = capacity;
			count = 0;
			attributes = new DataAttribute[this.capacity];
		}

		public DataSet(DataSetDefinition definition)
			: this(definition, 10)
		{
		}

		/// <summary>
		/// Stores the same attribute objects as the source, not copies, so both sets then listen to
		/// them. Capacity has about 10% headroom: a source with 20 attributes gives 20*110/100 =
		/// 22.
		/// </summary>
		public DataSet(DataSet source)
			: this(source.definition(), source.count * 110 / 100)
		{
			for(int i=0; i<source.count; i++)
			{
				set(source.attributes[i]);
			}
		}

// - IMPLEMENTATION : Java.lang.Object -

		public override System.Object MemberwiseClone()
		{
			// Built with the copying constructor, so the clone shares attribute instances with
			// this set.
			Object returnedClone = new DataSet(this);
			
			return returnedClone;
		}

		public override DataEntity copy()
		{
			// Unlike the copying constructor, this copies each attribute, so later edits to the
			// copy do not reach this set.
			DataSet copy = new DataSet(definition(), count * 110 / 100);
			
			copyAttributes(copy);
			
			return copy;
		}

		public virtual void copyAttributes(DataSet copy)
		{
			for(int i=0; i<count; i++)
			{
				copy.set((DataAttribute)attributes[i].copy());
			}
		}

		new public DataSetDefinition definition()
		{
			DataSetDefinition definition = (DataSetDefinition)entityDefinition();
			
			return definition;
		}

		public DataSetDefinition Definition
		{
			get
			{
				DataSetDefinition definition = this.definition();
				
				return definition;
			}
		}

		/// <summary>
		/// Tags come out in storage order, one per attribute.
		/// </summary>
		public int[] tags()
		{
			int[] tags = new int[count];
			for(int i=0; i<count; i++)
			{
				tags[i] = attributes[i].tag();
			}
			
			return tags;
		}
	
		public int size()
		{
			int count = this.count;
			
			return count;
		}

		public int Count
		{
			get
			{
				int count = size();
				
				return count;
			}
		}

		public override String toXmlString()
		{
			StringBuffer xmlString = new StringBuffer();
			
			traverse(new XmlStringHandler(this), xmlString, null);
			
			String returnedXmlString = xmlString.ToString();
			
			return returnedXmlString;
		}

		/// <summary>
		/// Used by toXmlString: the set itself is skipped and each other entity handed to it is
		/// appended as XML, separated by single spaces. Returning null lets the traversal go on.
		/// </summary>
		public class XmlStringHandler : DataEntity.TraverseHandler
		{
			public virtual Object handle(DataEntity entity, Object relay, List path)
			{
				if(entity == outer)
				{
					return null;
				}
	
				StringBuffer xmlString = (StringBuffer)relay;
				
				if(xmlString.length() > 0)
				{
					xmlString.append(' ');
				}
				
				xmlString.append((entity != null ? entity.toXmlString() : "{null}"));
				
				return null;
			}

			public XmlStringHandler(DataSet outer)
			{
				if(outer == null)
					throw new System.NullReferenceException();
				else
					this.outer = outer;
			}

			private DataSet outer;
		}
	
// -- IMPLEMENTATION : java.util.Collection --

		public override System.Collections.IEnumerator GetEnumerator()
		{
			System.Collections.IEnumerator enumerator = new Enumerator(iterator());

			return enumerator;
		}

		/// <summary>
		/// Lets the shared iterator base read this set's live array; a remove through it removes by
		/// the attribute's tag and shifts later slots down by one.
		/// </summary>
		internal class MemberIterator : IteratorBase
		{
			public override Object outerGet(int i)
			{
				Object member = outer.attributes[i];
				
				return member;
			}

			public override int outerSize()
			{
				int count = outer.count;
				
				return count;
			}

			public override void outerRemove(int i)
			{
		    		outer.remove(outer.attributes[i]);
			}

			internal MemberIterator(DataSet outer)
			{
				if(outer == null)
					throw new System.NullReferenceException();
				else
					this.outer = outer;
			}
			
			internal DataSet outer;
		}

		public sealed override Iterator iterator()
		{
			Iterator iterator = new MemberIterator(this);

			return iterator;
		}

		/// <summary>
		/// Matches by reference only; an equal but different attribute object is not found.
		/// </summary>
		public sealed override bool contains(Object value)
		{
			if(!(value is DataAttribute))
			{
				return false;
			}

			for(int i=0; i<count; i++)
			{
				if(attributes[i] == value)
					return true;
			}
			
			return false;
		}

		public bool contains(int tag)
		{
			bool b = index(tag) >= 0;
			
			return b;
		}

		/// <summary>
		/// Short-circuits on contains, so isDBNull, which throws for a missing tag, is only reached
		/// for a present attribute.
		/// </summary>
		public bool includes(int tag)
		{
			bool b = contains(tag) && !isDBNull(tag);
			
			return b;
		}

		public DataAttribute get(int tag)
		{
			int position = index(tag);
			
			DataAttribute att = position < 0 ? null : attributes[position];
			
			return att;
		}

		public DataAttribute getAt(int index)
		{
			DataAttribute att = attributes[index];
			
			return att;
		}

		/// <summary>
		/// Names unknown to the infospace give null instead of an exception.
		/// </summary>
		public DataAttribute get(string qname)
		{
			AttributeDefinition attDef = infospace().getAttributeDefinition(qname);
			
			DataAttribute att = (attDef != null) ? get(attDef.getTag()) : null;
			
			return att;
		}

		/// <summary>
		/// Sequence attributes are read as an array of their items; every other kind is read as its
		/// DCM string.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("at")]
		public virtual object this[string qname]
		{
			get
			{
				DataAttribute att = get(qname);
				
				object o;
				
				if(att == null)
				{
					o = null;
				}
				else if(att is SequenceAttribute)
				{
					o = att.toArray();
				}
				else
				{
					o = att.toDcmString();
				}
				
				return o;
			}

			set
			{
				AttributeDefinition attDef = infospace().getAttributeDefinition(qname);
				
				// Writing by a name the infospace does not know throws, while reading such a name
				// gives null.
				if(attDef == null)
				{
					throw new IllegalArgumentException();
				}
				
				// Where the value representation does not allow backslashes, the string goes
				// through Platform.split with a backslash separator before it is stored.
				if(value is string && !attDef.getValueRepresentation().allowsBackslash())
				{
					value = Platform.split((string)value, new char[] {'\\'}, false);
				}
				
				set(attDef.getTag(), value);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("at")]
		public virtual object this[string qname, int index]
		{
			get
			{
				DataAttribute att = get(qname);
				
				object o = (att == null) ? null : att.getAt(index);
				
				return o;
			}

			set
			{
				AttributeDefinition attDef = infospace().getAttributeDefinition(qname);
				
				if(attDef == null)
				{
					throw new IllegalArgumentException();
				}
				
				setAt(attDef.getTag(), index, value);
			}
		}

		/// <summary>
		/// Replaces the attribute with the same tag (Modified) or inserts it at the slot index
		/// gives (Added). A replaced sequence is unhooked and has its update depth closed; a new
		/// sequence is hooked in and opened to this set's depth.
		/// </summary>
		public void set(DataAttribute att)
		{
			if(att == null)
			{
				throw new IllegalArgumentException("DataAttribute can not be null.");
			}
			
			StateTransition transition;
			
			int tag = att.tag();
			
			int position = index(tag);
			
			if(position >= 0)
			{
				DataAttribute previous = attributes[position];
				
				// Unsubscribed first so later edits to the replaced attribute no longer raise
				// events on this set.
				previous.removeListener(sink);
				
				if(previous is SequenceAttribute)
				{
					for(int i=0, imax=previous.size(); i<imax; i++)
					{
						sink.removed(previous, (DataSet)previous.getAt(i));
					}
					
					((SequenceAttribute)previous).endUpdateStart(updating);
					((SequenceAttribute)previous).endUpdateFinish(updating);
				}
				
				attributes[position] = att;
				
				transition = StateTransition.Modified;
			}
			else
			{
				// index() returns -(insertion point + 1) for a missing tag; for example -3 becomes
				// slot 2.
				position = -(position + 1);
				
				if(count >= capacity)
				{
					// Grows by half plus one: 10 becomes 16, 16 becomes 25. The two copies leave
					// slot position empty for the new attribute.
					capacity = capacity * 3 / 2 + 1;
					
					DataAttribute[] grown = new DataAttribute[capacity];
					
					System.Array.Copy(attributes, 0, grown, 0, position);
					System.Array.Copy(attributes, position, grown, position + 1, count - position);
					
					attributes = grown;
				}
				else
				{
					// Shifts the tail one slot right in place; with count 4 and position 1, slots
					// 1..3 move to 2..4.
					System.Array.Copy(attributes, position, attributes, position + 1, count - position);
				}
				
				count++;
				
				attributes[position] = att;
				
				transition = StateTransition.Added;
			}
			
			// Each item's domain is told it joined through this set, and the sequence is raised to
			// the current batch depth so its items defer events like the parent.
			if(att is SequenceAttribute)
			{
				for(int i=0, imax=att.size(); i<imax; i++)
				{
					sink.added(att, (DataSet)att.getAt(i));
				}
				
				((SequenceAttribute)att).beginUpdate(updating);
			}
			
			att.addListener(sink);
			
			// When a batch is open this only records the change; it is sent at the outermost
			// endUpdate.
			raiseChangeEvent(att, tag, transition);
		}

		public DataAttribute remove(DataAttribute value)
		{
			DataAttribute removed = (value != null) ? remove(value.tag()) : null;
			
			return removed;
		}

		/// <summary>
		/// A missing tag returns null and raises no event. Otherwise the tail shifts left by one
		/// and the freed last slot is nulled before detach raises Removed.
		/// </summary>
		public DataAttribute remove(int tag)
		{
			int position = index(tag);
			
			if(position < 0)
			{
				return null;
			}
			
			DataAttribute att = attributes[position];
			
			count--;
			
			System.Array.Copy(attributes, position + 1, attributes, position, count - position);
			
			attributes[count] = null;
			
			detach(att);
			
			return att;
		}

		/// <summary>
		/// Mirrors the replace path of set(): unsubscribe, tell domains each sequence item left,
		/// and close the sequence's depth by this set's current depth.
		/// </summary>
		private void detach(DataAttribute att)
		{
			att.removeListener(sink);
			
			if(att is SequenceAttribute)
			{
				for(int i=0, imax=att.size(); i<imax; i++)
				{
					sink.removed(att, (DataSet)att.getAt(i));
				}
				
				((SequenceAttribute)att).endUpdateStart(updating);
				((SequenceAttribute)att).endUpdateFinish(updating);
			}
			
			raiseChangeEvent(att, att.tag(), StateTransition.Removed);
		}

		/// <summary>
		/// Runs inside its own update level so every Removed change goes out as one batch.
		/// Detaching from the end avoids shifting, and detach closes each sequence by the full
		/// depth, which includes the level opened here.
		/// </summary>
		public void clear()
		{
			if(count == 0)
			{
				return;
			}
			
			beginUpdate();
			
			while(count > 0)
			{
				detach(attributes[--count]);
				
				attributes[count] = null;
			}
			
			endUpdate();
		}

		/// <summary>
		/// The handler sees this set before its attributes; any non-null result ends the walk and
		/// is returned. Backtrack from an attribute stops the remaining attributes but this set
		/// still returns null. This set sits on path while its attributes are walked.
		/// </summary>
		public override Object traverse(DataEntity.TraverseHandler handler, Object relay, List path)
		{
			Object result = handler.handle(this, relay, path);
			
			if(result != null)
			{
				return result;
			}
			
			if(path != null)
			{
				path.add(this);
			}
			
			Iterator iterator = this.iterator();
			
			while(iterator.hasNext())
			{
				DataAttribute att = (DataAttribute)iterator.next();
				
				result = att.traverse(handler, relay, path);
				
				if(result == DataEntity.Backtrack)
				{
					break;
				}
				
				if(result != null)
				{
					return result;
				}
			}
			
			if(path != null)
			{
				path.remove(path.size() - 1);
			}
			
			return null;
		}

		public virtual DataAttribute.Accessor Attributes
		{
			get
			{
				DataAttribute.Accessor accessor = new AttributeAccessor(this);
				
				return accessor;
			}
		}

		/// <summary>
		/// Created fresh on each Attributes read and reads the live set, so it always reflects
		/// current contents.
		/// </summary>
		private sealed class AttributeAccessor : DataAttribute.Accessor
		{
			[System.Runtime.CompilerServices.IndexerName("at")]
			public DataAttribute this[int tag]
			{
				get
				{
					DataAttribute att = outer.get(tag);
					
					return att;
				}
			}

			[System.Runtime.CompilerServices.IndexerName("at")]
			public DataAttribute this[string qname]
			{
				get
				{
					DataAttribute att = outer.get(qname);
					
					return att;
				}
			}

			public AttributeAccessor(DataSet outer)
			{
				if(outer == null)
					throw new System.NullReferenceException();
				else
					this.outer = outer;
			}

			private DataSet outer;
		}

		public DataAttribute[] toArray()
		{
			DataAttribute[] array = new DataAttribute[count];
			
			System.Array.Copy(attributes, 0, array, 0, count);
			
			return array;
		}

		/// <summary>
		/// Allocates a new array when the given one is too small; otherwise every slot past count
		/// is cleared. With count 3 and a length-5 array, slots 3 and 4 become null.
		/// </summary>
		public DataAttribute[] toArray(DataAttribute[] ar)
		{
			if(count > ar.Length)
			{
				ar = new DataAttribute[count];
			}
			
			System.Array.Copy(attributes, 0, ar, 0, count);
			
			if(count < ar.Length)
			{
				System.Array.Clear(ar, count, ar.Length - count);
			}
			
			return ar;
		}

// -- IMPLEMENTATION : lornevia.util.AtomicUpdateable --

#region IMPLEMENTATION : lornevia.util.AtomicUpdateable

		public virtual void beginUpdate()
		{
			beginUpdate(1);
		}

		/// <summary>
		/// Adds count to the depth and raises every sequence attribute held now by the same amount;
		/// 0 changes nothing.
		/// </summary>
		public virtual void beginUpdate(int count)
		{
			if(count == 0)
			{
				return;
			}
			
			this.updating += count;
			
			DataAttribute att;
			
			for(int i=0; i<this.count; i++)
			{
				att = attributes[i];
				
				if(att is SequenceAttribute)
				{
					((SequenceAttribute)att).beginUpdate(count);
				}
			}
		}

		public virtual void endUpdate()
		{
			endUpdate(1);
		}

		/// <summary>
		/// The finally makes sure the depth is lowered even when sending the batch throws.
		/// </summary>
		public virtual void endUpdate(int count)
		{
			if(count <= 0)
			{
				return;
			}

			try
			{
				endUpdateStart(count);
			}
			finally
			{
				endUpdateFinish(count);
			}
		}

		/// <summary>
		/// Throws if count is larger than the depth. When this call ends the outermost level, the
		/// deferred batch is sent before any depth is removed.
		/// </summary>
		public virtual void endUpdateStart(int count)
		{
			if(updating < count)
			{
				throw new IllegalStateException();
			}
			
			System.Exception caught = null;
			
			try
			{
				// The depth is tested before it is decreased. raiseChangeEvent() returns when
				// updating is above 1, so the depth is held at 1 while the batch is sent.
				if(updating-count == 0)
				{
					int depth = updating;
					updating = 1;
					try
					{
						this.raiseChangeEvent();
						
						// Listeners run while updating is held at 1, so changes they make are
						// deferred; this second call sends those.
						if(deferred != null)
						{
							this.raiseChangeEvent();
						}
					}
					finally
					{
						updating = depth;
					}
				}
			}
			catch(System.Exception t)
			{
				// The first exception is kept so the nested sequences are still ended before it is
				// thrown again.
				caught = t;
			}

			DataAttribute att;

			Iterator iterator=this.iterator();
		
			while(iterator.hasNext())
			{
				try
				{
					att = (DataAttribute)iterator.next();

					if(att is SequenceAttribute)
					{
						((SequenceAttribute)att).endUpdateStart(count);
					}
				}
				catch(System.Exception t)
				{
					// Only the first failure is kept; later ones from nested sequences are
					// dropped.
					if(caught == null)
					{
						caught = t;
					}
				}
			}
			
			if(caught != null)
			{
				// Only the message of the first failure is carried on, wrapped in
				// IllegalStateException.
				throw new IllegalStateException(caught.Message);
			}
		}

		/// <summary>
		/// Second phase: lowers this set's depth and then each sequence's depth by the same count.
		/// </summary>
		public virtual void endUpdateFinish(int count)
		{
			if(updating < count)
			{
				throw new IllegalStateException();
			}
			
			updating -= count;
			
			DataAttribute att;	
			Iterator iterator=this.iterator();
			
			while(iterator.hasNext())
			{
				att = (DataAttribute)iterator.next();
				
				if(att is SequenceAttribute)
				{
					((SequenceAttribute)att).endUpdateFinish(count);
				}
			}
		}
	
		public int updateDepth()
		{
			return updating;
		}

#endregion IMPLEMENTATION : lornevia.util.AtomicUpdateable

// -- IMPLEMENTATION : lornevia.util.Eventful --

#region IMPLEMENTATION : lornevia.util.Eventful
	
		public virtual void addListener(StateChangeListener listener)
		{
			// A null listener is ignored. The multicaster is created on first use and the cache is
			// dropped so the next sinks() sees the new listener.
			if(listener == null)
				return;
			
			if(changed == null)
			{
				changed = new EventMulticaster();
			}
			
			changed.add(listener);

			sinkCache = null;
		}

		/// <summary>
		/// The multicaster is dropped when it becomes empty so the raise paths can test changed for
		/// null.
		/// </summary>
		public virtual void removeListener(StateChangeListener listener)
		{
			if(changed == null)
				return;
			
			changed.remove(listener);
			
			if(changed.isEmpty())
			{
				changed = null;
			}
			
			sinkCache = null;
		}

		/// <summary>
		/// Rebuilds the cache from the multicaster, dropping repeats by reference and compacting in
		/// place. For example [A, B, A, C] becomes [A, B, C, null]; callers stop at the first null.
		/// </summary>
		private EventListener[] sinks()
		{
			if(sinkCache == null && changed != null)
			{
				sinkCache = changed.invocations();
				
				if(sinkCache.Length > 0)
				{
					int size=0;
					
					for(int i=0; i<sinkCache.Length; i++)
					{
						bool duplicate = false;
						
						for(int j=0; j<i; j++)
						{
							if(sinkCache[i] == sinkCache[j])
							{
								duplicate = true;
								break;
							}
						}
						
						if(duplicate)
						{
							continue;
						}
						
						sinkCache[size++] = sinkCache[i];
					}
					
					if(size < sinkCache.Length)
					{
						sinkCache[size] = null;
					}
				}
			}
			
			return sinkCache;
		}

		/// <summary>
		/// Counts the mutation, delivers e once to each distinct listener, then raises the
		/// property-changed event; recurrency is restored even if a listener throws.
		/// </summary>
		private void raiseChangeEvent(StateChangeEvent e)
		{
			try
			{
				this.mutationCount++;
				this.recurrency++;

				if(changed != null)
				{
					EventListener[] sinks=this.sinks();
					for(int i=0; i < sinks.Length && sinks[i] != null; i++)
					{
						((StateChangeListener)sinks[i]).occurred(this, e);
					}
				}
				
				this.raisePropertyChangedEvent(e);
			}
			finally
			{
				recurrency--;
			}
		}

		/// <summary>
		/// Chooses one of three paths: record the change while a batch is open, send a one-change
		/// event when there are listeners, or just count the mutation and raise the
		/// property-changed event with null.
		/// </summary>
		public virtual void raiseChangeEvent(Object source, int index, StateTransition type)
		{
			if(this.updating > 0)
			{
				deferEvent(source, index, type);
			}
			else if(changed != null)
			{
				StateChangeEvent e = new StateChangeEvent(this, recurrency > 0, new StateChange[]{createStateChange(source, index, type)});

				raiseChangeEvent(e);
			}
			else
			{
				try
				{
					recurrency++;
					mutationCount++;
					
					this.raisePropertyChangedEvent(null);
				}
				finally
				{
					recurrency--;
				}
			}
		}

		/// <summary>
		/// Does nothing while the depth is above 1. Otherwise the pending list is cleared before
		/// delivery, so changes made by listeners start a new list.
		/// </summary>
		public virtual void raiseChangeEvent()
		{
			if(updating > 1)
			{
				return;
			}
			else if(deferred != null && deferred.size() > 0)
			{
				if(changed != null)
				{
					StateChangeEvent e = new StateChangeEvent(this, recurrency>0, (StateChange[])deferred.toArray(new StateChange[deferred.size()]));
					deferred = null;

					raiseChangeEvent(e);
				}
				else
				{
					deferred = null;
					
					this.raisePropertyChangedEvent(null);
				}
			}
			else
			{
				deferred = null;
			}
		}

		public virtual int mutation()
		{
			return mutationCount;
		}

		/// <summary>
		/// Merges with the first pending change for the same target: an attribute by definition, an
		/// aspect by tag and context, or the parent or children kind chosen by the sign of index.
		/// Added after Removed becomes Modified, Removed after Added drops the entry, and Modified
		/// leaves Added alone.
		/// </summary>
		private void deferEvent(Object source, int index, StateTransition type)
		{
			if(deferred == null)
				deferred = new java.util.ArrayList();

			StateChange stateChange;
			
			for(int i=0; i<deferred.size(); i++)
			{
				stateChange = (StateChange)deferred.get(i);
				
				if(source is DataAttribute)
				{
					if(!(stateChange is AttributeStateChange))
					{
						continue;
					}

					AttributeStateChange attributeStateChange = (AttributeStateChange)stateChange;
					DataAttribute attribute = (DataAttribute)source;
					if(attributeStateChange.definition() != ((DataEntity)attribute).definition)
					{
						continue;
					}
				}
				else if(source is ContextAspects.DataAspect)
				{
					if(!(stateChange is AspectStateChange))
					{
						continue;
					}

					AspectStateChange aspectStateChange=(AspectStateChange)stateChange;
					ContextAspects.DataAspect aspect=(ContextAspects.DataAspect)source;
					if(aspectStateChange.tag() != aspect.tag() || aspectStateChange.context() != aspect.context())
					{
						continue;
					}
				}
				else if(index < 0)
				{
					if(!(stateChange is ParentStateChange))
					{
						continue;
					}
				}
				else
				{
					if(!(stateChange is ChildrenStateChange))
					{
						continue;
					}
				}

				if(type == StateTransition.Added)
				{
					// Removed then Added is reported as Modified; Modified then Added is reported
					// as Added.
					stateChange._transition = (stateChange._transition == StateTransition.Removed) ? StateTransition.Modified : StateTransition.Added;
				}
				else if(type == StateTransition.Removed)
				{
					if(stateChange._transition == StateTransition.Added)
					{
						// A change added and removed in the same batch cancels out and is not
						// reported.
						deferred.remove(i);
					}
					else
					{
						stateChange._transition = StateTransition.Removed;
					}
				}
				else if(stateChange._transition != StateTransition.Added)
				{
					stateChange._transition = StateTransition.Modified;
				}
				
				return;
			}
			
			deferred.add(createStateChange(source, index, type));
		}

		/// <summary>
		/// The kind follows the source type first, then the sign of tag: a negative tag means a
		/// parent change.
		/// </summary>
		private StateChange createStateChange(Object source, int tag, StateTransition type)
		{
			StateChange stateChange;
			
			if(source is DataAttribute)
			{
				stateChange = new AttributeStateChange(type, ((DataAttribute)source).definition());
			}
			else if(source is ContextAspects.DataAspect)
			{
				stateChange = new AspectStateChange(type, tag, ((ContextAspects.DataAspect)source).context());
			}
			else if(tag < 0)
			{
				stateChange = new ParentStateChange(type);
			}
			else
			{
				stateChange = new ChildrenStateChange(type);
			}
			
			return stateChange;
		}
#endregion IMPLEMENTATION : lornevia.util.Eventful

// -- IMPLEMENTATION : lornevia.data.model.Context --

#region IMPLEMENTATION : lornevia.data.model.Context

		public bool contains(Context context)
		{
			// Matches the context by reference through getAspectSet.
			if(context == null || aspectSets == null || getAspectSet(context) == null)
			{
				return false;
			}

			return true;
		}

		public Context[] contexts()
		{
			if(aspectSets == null)
			{
				return new Context[] {};
			}
			
			int size = aspectSets.size();
			Context[] contexts = new Context[size];
			
			for(int i=0; i<size; i++)
			{
				contexts[i] = ((ContextAspects)aspectSets.get(i)).aspectContext;
			}
			
			return contexts;
		}

		/// <summary>
		/// Linear search by reference; a null context throws, while a context not found gives null.
		/// </summary>
		private ContextAspects getAspectSet(Context context)
		{
			if(context == null)
				throw new IllegalArgumentException();

			ContextAspects ctxAsp;
			
			if(aspectSets == null)
			{
				return null;
			}
			
			for(int i=0; i<aspectSets.size(); i++)
			{
				ctxAsp = (ContextAspects)aspectSets.get(i);
				
				if(ctxAsp.aspectContext == context)
				{
					return ctxAsp;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns the existing entry or creates and registers an empty one; creating it raises no
		/// event.
		/// </summary>
		public ContextAspects aspects(Context context)
		{
			ContextAspects aspects = getAspectSet(context);
			
			if(aspects != null)
			{
				return aspects;
			}

			if(aspectSets == null)
			{
				aspectSets = new java.util.ArrayList();
			}

			aspects = new ContextAspects(this, context);
			
			aspectSets.add(aspects);

			return aspects;
		}

		/// <summary>
		/// Clears the entry first so one batched Removed change is raised per aspect, then drops it
		/// from the list.
		/// </summary>
		public void remove(Context context)
		{
			if(aspectSets == null)
				return;

			ContextAspects ctxAsp;
			
			for(int i=0; i<aspectSets.size(); i++)
			{
				ctxAsp = (ContextAspects)aspectSets.get(i);
				
				if(ctxAsp.aspectContext == context)
				{
					ctxAsp.clear();
					
					aspectSets.remove(i);
					
					return;
				}
			}
		}

		public bool contains(Context context, int tag)
		{
			ContextAspects aspects = getAspectSet(context);
			
			if(aspects == null || aspects.contains(tag) == false)
			{
				return false;
			}

			return true;
		}

		public Object getAspect(Context context, int tag)
		{
			ContextAspects aspects = getAspectSet(context);
			
			Object value = (aspects == null) ? null : aspects.get(tag);
			
			return value;
		}

		[System.Runtime.CompilerServices.IndexerName("at")]
		public Object this[Context context, int tag]
		{
			get
			{
				Object value = getAspect(context, tag);
				
				return value;
			}

			set
			{
				setAspect(context, tag, value);
			}
		}

		/// <summary>
		/// Creates the context's entry on demand, so a write never fails for an unknown context.
		/// </summary>
		public void setAspect(Context context, int tag, Object aspect)
		{
			ContextAspects aspects = this.aspects(context);
			
			aspects.set(tag, aspect);
		}

		/// <summary>
		/// Aspect values for one context, kept in a list and searched linearly by tag. Changes are
		/// reported through the owning set with the aspect as source, so they become aspect changes
		/// there.
		/// </summary>
		public class ContextAspects
		{
			public ContextAspects(DataSet outer, Context context)
			{
				if(outer == null)
					throw new System.NullReferenceException();
				else
					this.outer = outer;

				aspects = new java.util.ArrayList(ContextAspects.OptCapacity);
				this.aspectContext = context;
			}

			public Context context()
			{
				Context context = this.aspectContext;
				
				return context;
			}

			public Context Context
			{
				get
				{
					Context context = this.aspectContext;
					
					return context;
				}
			}

			/// <summary>
			/// A new tag is appended and reported as Added; an existing one is overwritten in place
			/// and reported as Modified.
			/// </summary>
			public virtual void set(int tag, Object value)
			{
				DataAspect aspect = getAspect(tag);
				
				if(aspect == null)
				{
					aspect = new DataAspect(this, tag, value);
					
					aspects.add(aspect);
					
					outer.raiseChangeEvent(aspect, tag, StateTransition.Added);
				}
				else
				{
					aspect.set(value);
					
					outer.raiseChangeEvent(aspect, tag, StateTransition.Modified);
				}
			}

			[System.Runtime.CompilerServices.IndexerName("at")]
			public object this[int tag]
			{
				set
				{
					set(tag, value);
				}
			}
			
			public virtual DataAspect getAspect(int tag)
			{
				DataAspect aspect;
				
				for(int i=0; i<aspects.size(); i++)
				{
					aspect = (DataAspect)aspects.get(i);
					
					if(aspect.tag() == tag)
					{
						return aspect;
					}
				}
				
				return null;
			}
			
			public virtual Object get(int tag)
			{
				DataAspect aspect;
				
				for(int i=0; i<aspects.size(); i++)
				{
					aspect = (DataAspect)aspects.get(i);
					
					if(aspect.tag() == tag)
					{
						return aspect.value();
					}
				}
				
				return null;
			}

			/// <summary>
			/// Only the first aspect with the tag is removed; an unknown tag raises nothing.
			/// </summary>
			public virtual void remove(int tag)
			{
				DataAspect aspect;
				
				for(int i=0; i < aspects.size(); i++)
				{
					aspect = (DataAspect)aspects.get(i);
					
					if(aspect.tag() == tag)
					{
						aspects.remove(i);
						
						outer.raiseChangeEvent(aspect, tag, StateTransition.Removed);
						
						break;
					}
				}
			}

			public virtual bool contains(int tag)
			{
				for(int i=0; i < aspects.size(); i++)
				{
					if(((DataAspect)aspects.get(i)).tag() == tag)
						return true;
				}
				
				return false;
			}

			/// <summary>
			/// Removes from the end under one update level of the owning set, so all Removed
			/// changes go out together.
			/// </summary>
			public virtual void clear()
			{
				if(aspects.size() == 0)
				{
					return;
				}
				
				outer.beginUpdate();
				
				DataAspect aspect;
				
				while(aspects.size() > 0)
				{
					aspect = (DataAspect)aspects.get(aspects.size()-1);

					aspects.remove(aspects.size()-1);
					
					outer.raiseChangeEvent(aspect, aspect.tag(), StateTransition.Removed);
				}
				
				outer.endUpdate();
			}

			public virtual int[] tags()
			{
				int[] tags=new int[aspects.size()];
				
				for(int i=0; i < tags.Length; i++)
				{
					tags[i] = ((DataAspect)aspects.get(i)).tag();
				}
				
				return tags;
			}

			public int[] Tags
			{
				get
				{
					int[] tags = this.tags();
					
					return tags;
				}
			}

			public virtual int size()
			{
				int count = aspects.size();
				
				return count;
			}

			public int Count
			{
				get
				{
					int count=size();
					
					return count;
				}
			}

			public class DataAspect
			{
				public DataAspect(ContextAspects outer, int tag, Object value)
				{
					if(outer == null)
						throw new System.NullReferenceException();
					else
						this.outer = outer;
					
					this.aspectTag = tag;
					this.aspectValue = value;
				}
		
				public virtual int tag()
				{
					int tag = this.aspectTag;
					
					return tag;
				}
		
				public virtual Context context()
				{
					Context context = outer.aspectContext;
					
					return context;
				}

				public virtual Object value()
				{
					Object value = this.aspectValue;
		
					return value;
				}

				public virtual void set(Object o)
				{
					this.aspectValue = o;
				}

				private int aspectTag;
				public Object aspectValue;
				private ContextAspects outer;
			}

			private java.util.ArrayList aspects;
			public Context aspectContext;
			private DataSet outer;
			private const int OptCapacity = 1;
		}

		[System.Runtime.CompilerServices.IndexerName("at")]
		public DataSet.ContextAspects this[Context context]
		{
			get
			{
				DataSet.ContextAspects aspects = this.aspects(context);
				
				return aspects;
			}
		}

#endregion IMPLEMENTATION : lornevia.data.model.Context

		/// <summary>
		/// Besides attribute change notices, receives the items of sequence attributes as they join
		/// or leave this set.
		/// </summary>
		public interface AttributeChangeListener : DataAttribute.ChangeListener
		{
			DataSet host();
			void added(DataAttribute sender, DataSet set);
			void removed(DataAttribute sender, DataSet set);
		};

		/// <summary>
		/// Forwards attribute changes as Modified events on the host set, and forwards sequence
		/// item moves only to those host listeners that are DataDomainSentry instances.
		/// </summary>
		public class AttributeSink : AttributeChangeListener
		{
			public virtual void occurred(DataAttribute source)
			{
				outer.raiseChangeEvent(source, source.tag(), StateTransition.Modified);
			}

			public virtual DataSet host()
			{
				DataSet host = outer;
				
				return host;
			}

			public virtual void added(DataAttribute sender, DataSet set)
			{
				// sinks() returns null when the host has no listeners, and the loop stops at the
				// null end marker.
				EventListener[] sinks=outer.sinks();
				
				if(sinks == null)
				{
					return;
				}

				for(int i=0; i<sinks.Length && sinks[i] != null; i++)
				{
					if(sinks[i] is DataDomainSentry)
					{
						((DataDomainSentry)sinks[i]).added(set, outer);
					}
				}
			}

			public virtual void removed(DataAttribute sender, DataSet set)
			{
				EventListener[] sinks=outer.sinks();
				
				if(sinks == null)
				{
					return;
				}

				for(int i=0; i < sinks.Length && sinks[i] != null; i++)
				{
					if(sinks[i] is DataDomainSentry)
					{
						((DataDomainSentry)sinks[i]).removed(set, outer);
					}
				}
			}
			
			public AttributeSink(DataSet outer)
			{
				if(outer == null)
					throw new System.NullReferenceException();
				else
					this.outer = outer;
			}

			internal DataSet outer;
		}

		private interface DataSetVisitor
		{
			void visit(DataSet dataset);
		}
		
		/// <summary>
		/// Walks nested sequence items depth first. An item seen for the first time is stored with
		/// a null value and visited; on a second sighting it gets the next number from ids[0],
		/// once. The root set itself is never stored.
		/// </summary>
		public class MarkingVisitor : DataSetVisitor
		{
			public virtual void visit(DataSet dataset)
			{
				Iterator iterator=dataset.iterator();

				while(iterator.hasNext())
				{
					DataAttribute att = (DataAttribute)iterator.next();
					
					if(att is SequenceAttribute)
					{
						for(int i=0, imax=att.size(); i<imax; i++)
						{
							DataSet ds = (DataSet)att.getAt(i);
							
							if(map.containsKey(ds))
							{
								if(map.get(ds) == null)
								{
									map.put(ds , new Integer(++ids[0]));
								}
							}
							else
							{
								map.put(ds, null);
								
								visit(ds);
							}
						}
					}
				}
			}

			public MarkingVisitor(DataSet outer, java.util.Map map, int[] ids)
			{
				if(outer == null)
					throw new System.NullReferenceException();
				else
					this.outer = outer;

				this.map = map;
				this.ids = ids;
			}

			public readonly java.util.Map map;
			public readonly int[] ids;
			private DataSet outer;
		}

		/// <summary>
		/// After marking, every nested set reached more than once gets the tag set to its number,
		/// and every set reached once has the tag removed. For example, one set referenced from two
		/// sequence items receives the value 1.
		/// </summary>
		public virtual void markShared(int tag)
		{
			java.util.Map map = new java.util.HashMap();
			
			int[] ids=new int[1];
			
			DataSetVisitor visitor = new MarkingVisitor(this, map, ids);

			visitor.visit(this);

			java.util.Iterator iterator=map.entrySet().iterator();
			
			while(iterator.hasNext())
			{
				java.util.Map.Entry e = (java.util.Map.Entry)iterator.next();
				
				DataSet ds = (DataSet)e.getKey();
				
				if(e.getValue() == null)
				{
					ds.remove(tag);
					continue;
				}
				
				ds.set(tag, e.getValue());
			}
		}

		/// <summary>
		/// Reverses markShared: the first nested set seen with a given number is kept and visited,
		/// and each later item carrying the same number is replaced in its sequence by that first
		/// set. Items without the tag are visited as they are.
		/// </summary>
		public class SharingVisitor : DataSetVisitor
		{
 			public virtual void visit(DataSet dataset)
			{
				Iterator iterator=dataset.iterator();

				while(iterator.hasNext())
				{
					DataAttribute att = (DataAttribute)iterator.next();
					
					if(att is SequenceAttribute)
					{
						for(int i=0, imax=att.size(); i<imax; i++)
						{
							DataSet ds = (DataSet)att.getAt(i);

							DataAttribute sharedAtt=ds.get(tag);

							if(sharedAtt != null && sharedAtt.size() > 0)
							{
								// Reads the number markShared stored as the first value of the
								// tag.
								Integer id = (Integer)sharedAtt.getAt(0);

								DataSet replaceDs = (DataSet)map.get(id);
								
								if(replaceDs != null)
								{
									att.setAt(i, replaceDs);
								}
								else
								{
									map.put(id, ds);
									
									visit(ds);
								}
							}
							else
							{
								visit(ds);
							}
						}
					}
				}
			}

			public SharingVisitor(DataSet outer, int tag, java.util.Map map)
			{
				if(outer == null)
					throw new System.NullReferenceException();
				else
					this.outer = outer;

				this.tag = tag;
				this.map = map;
			}

			public readonly java.util.Map map;
			public readonly int tag;
			private DataSet outer;
		}

		public virtual void shareMarked(int tag)
		{
			java.util.Map map = new java.util.HashMap();
			
			DataSetVisitor visitor = new SharingVisitor(this, tag, map);

			visitor.visit(this);
		}

		/// <summary>
		/// Throws NoSuchElementException for a missing tag; the getters without a default value go
		/// through here.
		/// </summary>
		private DataAttribute attribute(int tag)
		{
			DataAttribute att = get(tag);
			
			if(att == null)
				throw new java.util.NoSuchElementException();
			else
				return att;
		}

		public bool isDBNull(int tag)
		{
			bool b = attribute(tag).isDBNull();
			
			return b;
		}
	
		public int sizeOf(int tag)
		{
			int size = attribute(tag).size();
			
			return size;
		}

		/// <summary>
		/// Returns defSize for a missing tag instead of throwing.
		/// </summary>
		public int sizeOf(int tag, int defSize)
		{
			int size = (!contains(tag)) ? defSize : attribute(tag).size();
			
			return size;
		}
	
		public bool contains(int tag, Object value)
		{
			bool b = (contains(tag) && attribute(tag).contains(value)); 
			
			return b;
		}

 		/// <summary>
 		/// An existing attribute is changed in place. A new one is created and filled before
 		/// set(att), so only one Added change is raised for it.
 		/// </summary>
 		public void set(int tag, Object value)
		{
			DataAttribute att = get(tag);
		
			if(att != null)
			{
				att.set(value);
			}
			else
			{
				att = infospace().createDataAttribute(tag);

				att.set(value);
				
				set(att);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("at")]
		public object this[int tag]
		{
			set
			{
				set(tag, value);
			}
		}

		 public void setAt(int tag, int index, Object value)
		{
			DataAttribute att = get(tag);
		
			if(att != null)
			{
				att.setAt(index, value);
			}
			else
			{
				att = infospace().createDataAttribute(tag);

				att.setAt(index, value);

				set(att);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("at")]
		public object this[int tag, int index]
		{
			set
			{
				setAt(tag, index, value);
			}

			get
			{
				object o = getAt(tag, index);
				
				return o;
			}
		}

		public Object getAt(int tag, int index)
		{
			Object o = attribute(tag).getAt(index);
			
			return o;
		}
		 public Object getAt(int tag, int index, Object defValue)
		{
			DataAttribute att = get(tag);
			
			Object o = (att == null || index >= att.size()) ? defValue : att.getAt(index);
			
			return o;
		}

		[System.Runtime.CompilerServices.IndexerName("at")]
		public object this[int tag, int index, object defValue]
		{
		        get
			{
				object o = getAt(tag, index, defValue);
				
				return o;
			}
		}

		public void add(int tag, Object value)
		{
			DataAttribute att = get(tag);
			
			if(att != null)
			{
				att.add(value);
			}
			else
			{
				att = infospace().createDataAttribute(tag);
				
				att.add(value);
				
				set(att);
			}
		}

		/// <summary>
		/// A missing attribute can only be created by inserting at index 0; any other index throws.
		/// </summary>
		public void insert(int tag, int index, Object value)
		{
			DataAttribute att = get(tag);
			
			if(att != null)
			{
				att.insert(index, value);
			}
			else if(index == 0)
			{
				att = infospace().createDataAttribute(tag);

				att.insert(index, value);
				
				set(att);
			}
			else
			{
				throw new java.util.NoSuchElementException();
			}
		}
	
		/// <summary>
		/// Gives -1 for a missing tag instead of throwing.
		/// </summary>
		public int indexOf(int tag, Object value)
		{
			int index = (!contains(tag)) ? -1 : attribute(tag).indexOf(value);
			
			return index;
		}

		public int lastIndexOf(int tag, Object value)
		{
			int index = (!contains(tag)) ? -1 : attribute(tag).lastIndexOf(value);
			
			return index;
		}

		public virtual void remove(int tag, int index)
		{
			if(!contains(tag))
				return;

			attribute(tag).remove(index);
		}

		public void remove(int tag, int fromIndex, int toIndex)
		{
			if(!contains(tag))
				return;

			attribute(tag).remove(fromIndex, toIndex);
		}
	
		public void remove(int tag, Object value)
		{
			if(!contains(tag))
				return;

			attribute(tag).remove(indexOf(tag, value));
		}

		/// <summary>
		/// Type codes 1, 2 or 4, and 8 or 16 are read as byte, short and int attributes; any other
		/// code throws ClassCastException.
		/// </summary>
		private int getIntAt(DataAttribute att, int index)
		{
			int typeCode = att.typeCode();
			
			switch(typeCode)
			{
			case 1:
				return ((ByteAttribute)att).get(index);
			
			case 2:
			case 4:
				return ((ShortAttribute)att).get(index);
			
			case 8:
			case 16:
				return ((IntAttribute)att).get(index);
			}
			
			throw new java.lang.ClassCastException();
		}

		public int getIntAt(int tag, int index)
		{
			int value = getIntAt(attribute(tag), index);
			
			return value;
		}

		/// <summary>
		/// Returns defValue when the tag is missing or index is at or past the attribute's size.
		/// </summary>
		public int getIntAt(int tag, int index, int defValue)
		{
			DataAttribute att = get(tag);
			
			int value = (att == null || index >= att.size()) ? defValue : getIntAt(att, index);
			
			return value;
		}

		/// <summary>
		/// Type code 64 is read as a float attribute and 128 as a double attribute; any other
		/// throws.
		/// </summary>
		private double getDoubleAt(DataAttribute att, int index)
		{
			int typeCode = att.typeCode();
			
			switch(typeCode)
			{
			case 64:
				return ((FloatAttribute)att).get(index);
			
			case 128:
				return ((DoubleAttribute)att).get(index);
			}
			
			throw new java.lang.ClassCastException();
		}

		public double getDoubleAt(int tag, int index)
		{
			double value = getDoubleAt(attribute(tag), index);
			
			return value;
		}

		public double getDoubleAt(int tag, int index, double defValue)
		{
			DataAttribute att = get(tag);
			
			double value = (att == null || index >= att.size()) ? defValue : getDoubleAt(att, index);
			
			return value;
		}

		public string getStringAt(int tag, int index)
		{
			string value = ((StringAttribute)attribute(tag)).get(index);
			
			return value;
		}

		public string getStringAt(int tag, int index, string defValue)
		{
			DataAttribute att = get(tag);
			
			string value = (att == null || index >= att.size()) ? defValue : ((StringAttribute)att).get(index);
			
			return value;
		}
		
		public DataSet getDataSetAt(int tag, int index)
		{
			DataSet value = ((SequenceAttribute)attribute(tag)).get(index);
			
			return value;
		}

		public DataSet getDataSetAt(int tag, int index, DataSet defValue)
		{
			DataAttribute att = get(tag);
			
			DataSet value = (att == null || index >= att.size()) ? defValue : ((SequenceAttribute)att).get(index);
			
			return value;
		}

		public Bulk getBulkAt(int tag, int index)
		{
			Bulk value = ((BulkAttribute)attribute(tag)).get(index);
			
			return value;
		}

		public Bulk getBulkAt(int tag, int index, Bulk defValue)
		{
			DataAttribute att = get(tag);
			
			Bulk value = (att == null || index >= att.size()) ? defValue : ((BulkAttribute)att).get(index);
			
			return value;
		}
		
		/// <summary>
		/// Only string and int attributes are read as booleans; any other kind gives defValue
		/// rather than throwing.
		/// </summary>
		public bool getBooleanAt(int tag, int index, bool defValue)
		{
			DataAttribute att = get(tag);
			
			bool value;
			
			if(att == null || index >= att.size())
			{
				value=defValue;
			}
			else if(att is StringAttribute)
			{
				value = ((StringAttribute)att).isTrue(index);
			}
			else if(att is IntAttribute)
			{
				value = ((IntAttribute)att).isTrue(index);
			}
			else
			{
				value = defValue;
			}
			
			return value;
		}
		
		/// <summary>
		/// Routes by the same type codes as getIntAt; the attribute must already exist, which the
		/// public setAt arranges.
		/// </summary>
		private static void setAt(DataAttribute att, int index, int value)
		{
			int typeCode = att.typeCode();
			
			switch(typeCode)
			{
			case 1:
				((ByteAttribute)att).set(index, value);
				return;
			
			case 2:
			case 4:
				((ShortAttribute)att).set(index, value);
				return;
			
			case 8:
			case 16:
				((IntAttribute)att).set(index, value);
				return;
			}
			
			throw new java.lang.ClassCastException();
		}
		
		public void setAt(int tag, int index, int value)
		{
			DataAttribute att = get(tag);
		
			if(att != null)
			{
				setAt(att, index, value);
			}
			else
			{
				att = infospace().createDataAttribute(tag);
				
				setAt(att, index, value);
				
				set(att);
			}
		}

		/// <summary>
		/// Routes by the same type codes as getDoubleAt.
		/// </summary>
		private static void setAt(DataAttribute att, int index, double value)
		{
			int typeCode = att.typeCode();
			
			switch(typeCode)
			{
			case 64:
				((FloatAttribute)att).set(index, value);
				return;
			
			case 128:
				((DoubleAttribute)att).set(index, value);
				return;
			}
			
			throw new java.lang.ClassCastException();
		}

		public void setAt(int tag, int index, double value)
		{
			DataAttribute att = get(tag);
		
			if(att != null)
			{
				setAt(att, index, value);
			}
			else
			{
				att = infospace().createDataAttribute(tag);
	
				setAt(att, index, value);
			
				set(att);
			}
		}

		/// <summary>
		/// Appends through the same type-code routing as the int getters and setters.
		/// </summary>
		private static void add(DataAttribute att, int value)
		{
			int typeCode = att.typeCode();
			
			switch(typeCode)
			{
			case 1:
				((ByteAttribute)att).add(value);
				return;
			
			case 2:
			case 4:
				((ShortAttribute)att).add(value);
				return;
			
			case 8:
			case 16:
				((IntAttribute)att).add(value);
				return;
			}
			
			throw new java.lang.ClassCastException();
		}
		
		public void add(int tag, int value)
		{
			DataAttribute att = get(tag);
			
			if(att != null)
			{
				add(att, value);
			}
			else
			{
				att = infospace().createDataAttribute(tag);
				
				add(att, value);
				
				set(att);
			}
		}
		
		private static void add(DataAttribute att, double value)
		{
			int typeCode = att.typeCode();
			
			switch(typeCode)
			{
			case 64:
				((FloatAttribute)att).add(value);
				return;
			
			case 128:
				((DoubleAttribute)att).add(value);
				return;
			}
			
			throw new java.lang.ClassCastException();
		}
		
		public void add(int tag, double value)
		{
			DataAttribute att = get(tag);
			
			if(att != null)
			{
				add(att, value);
			}
			else
			{
				att = infospace().createDataAttribute(tag);

				add(att, value);

				set(att);
			}
		}
		
		/// <summary>
		/// Merges graft into this set, copying whatever is taken from it; identity lists the tags
		/// that must match for nested items to count as the same item.
		/// </summary>
		public void complete(DataSet graft, int[] identity)
		{
			complete(this, graft, identity, true);
		}

		public void complete(DataSet graft)
		{
			complete(this, graft, null, true);
		}

		/// <summary>
		/// copy picks the join: CompleteJoin duplicates graft entities, ShareJoin inserts them as
		/// they are.
		/// </summary>
		private static void complete(DataSet stem, DataSet graft, int[] identity, bool copy)
		{
			CompleteJoin join = copy ? new CompleteJoin() : new ShareJoin();

			join.setIdentity(identity);

			merge(stem, graft, join);
		}

		/// <summary>
		/// For each graft attribute: when this set's attribute with the same tag is a sequence,
		/// each graft item is merged into the first stem item the join accepts, and otherwise
		/// handed to the join; every other attribute is handed to the join directly.
		/// </summary>
		public static void merge(DataSet stem, DataSet graft, Join join)
		{
			// Merging a set into itself, or with null, does nothing.
			if(stem == null || graft == null || stem == graft)
			{
				return;
			}

			for(int i=0; i<graft.size(); i++)
			{
				DataAttribute gatt = graft.getAt(i);
				
				DataAttribute satt = stem.get(gatt.tag());

				if(satt is SequenceAttribute)
				{
					for(int j=0; j<gatt.size(); j++)
					{
						DataSet gds = (DataSet)gatt.getAt(j);
						
						if(gds == null)
						{
							continue;
						}
						
						bool found=false;
						
						// The stem items are read again for each graft item, so items the join
						// added for earlier graft items can match later ones.
						DataSet[] stemItems = (DataSet[])satt.toArray();
						
						for(int k=0; k < stemItems.Length; k++)
						{
							if(stemItems[k] == null)
							{
								continue;
							}
							
							if(join.conforms(stemItems[k], gds))
							{
								merge(stemItems[k], gds, join);
								
								found = true;
								
								break;
							}
						}
						
						if(found)
						{
							continue;
						}

						join.merge(stem, satt, gds);
					}
				}
				else
				{
					join.merge(stem, satt, gatt);
				}
			}
		}

		/// <summary>
		/// Requires the same definition object. Identity tags are compared only when both sets have
		/// them; with identity {A, B} and A missing from ds1, only B decides. A null identity makes
		/// any two sets of one definition conform.
		/// </summary>
		public static bool conform(DataSet ds1, DataSet ds2, int[] identity)
		{
			if(ds1.definition() != ds2.definition())
			{
				return false;
			}
			
			if(identity == null)
			{
				return true;
			}
			
			DataAttribute att1;
			DataAttribute att2;
			
			for(int i=0; i<identity.Length; i++)
			{
				att1 = ds1.get(identity[i]);
				
				if(att1 == null)
				{
					continue;
				}
				
				att2 = ds2.get(identity[i]);
				
				if(att2 == null)
				{
					continue;
				}
				
				if(att1.compareTo(att2) != 0)
				{
					return false;
				}
			}
			
			return true;
		}

		public void share(DataSet graft, int[] identity)
		{
			complete(this, graft, identity, false);
		}

		public void share(DataSet graft)
		{
			complete(this, graft, null, false);
		}

		public void replace(DataSet graft)
		{
			replace(this, graft, null);
		}

		public void replace(DataSet graft, int[] exclude)
		{
			replace(this, graft, exclude);
		}
		
		/// <summary>
		/// Puts graft attributes into stem by reference through set(), so both sets share them
		/// afterwards. Ignored tags are skipped; the single-tag case avoids the inner scan.
		/// </summary>
		private static void replace(DataSet stem, DataSet graft, int[] ignore)
		{
			if(stem == null || graft == null || stem == graft)
			{
				return;
			}
			
			if(ignore == null || ignore.Length == 0)
			{
				for(int i=0; i<graft.size(); i++)
				{
					stem.set(graft.getAt(i));
				}
			}
			else if(ignore.Length == 1)
			{
				int exTag = ignore[0];
				
				for(int i=0; i<graft.size(); i++)
				{
					DataAttribute gftAtt = graft.getAt(i);
					
					if(gftAtt.tag() == exTag)
					{
						continue;
					}
					
					stem.set(gftAtt);
				}
			}
			else
			{
				// A private copy is shrunk as tags are found, since a set holds one attribute per
				// tag: with ignore {5, 9}, once tag 5 is skipped only {9} is scanned.
				int[] exArray = new int[ignore.Length];
				
				int exLength = exArray.Length;

				System.Array.Copy(ignore, 0, exArray, 0, ignore.Length);

				for(int i=0; i<graft.size(); i++)
				{
					DataAttribute gftAtt = graft.getAt(i);
					
					bool excluded = false;
					
					for(int ej=0; ej<exLength; ej++)
					{
						if(exArray[ej] == gftAtt.tag())
						{
							System.Array.Copy(exArray, ej+1, exArray, ej, exLength-ej-1);
							
							exLength--;
							
							excluded = true;
							
							break;
						}
					}
					
					if(!excluded)
					{
						stem.set(gftAtt);
					}
				}
			}
		}
		
		/// <summary>
		/// Adds a copy of a graft attribute that the stem lacks, and appends an unmatched item to
		/// an existing sequence only when identity tags were given. An existing non-sequence
		/// attribute is left as it is.
		/// </summary>
		public class CompleteJoin : Join
		{
			private static readonly int[] _nil = new int[0];
			
			private int[] _identity;
			
			public virtual void setIdentity(int[] identity)
			{
				// A null identity becomes an empty array so merge can test its length.
				_identity = (identity == null ? _nil : identity);
			}
		
  			public virtual bool conforms(DataSet sds, DataSet gds)
			{
				bool conform = DataSet.conform(sds, gds, _identity);
				
				return conform;
			}

			public virtual void merge(DataSet stem, DataAttribute satt, DataEntity gent)
			{
				if(satt == null)
				{
					// A missing stem attribute is only passed in from the non-sequence branch of
					// merge, where gent is the graft attribute itself.
					stem.set((DataAttribute)duplicate(gent));
					
					return;
				}

				if(satt is SequenceAttribute && _identity.Length > 0)
				{
					satt.add(duplicate(gent));
				}
			}
			
			public virtual DataEntity duplicate(DataEntity de)
			{
				DataEntity copy = de.copy();

				return copy;
			}
		}
		
		/// <summary>
		/// Inserts the graft's own entities, so the same attribute or data set then sits in both
		/// trees.
		/// </summary>
		public class ShareJoin : CompleteJoin
		{
			public override DataEntity duplicate(DataEntity de)
			{
				DataEntity copy = de;
				
				return copy;
			}
		}

		/// <summary>
		/// Decides which nested items match, and what to do with graft entities that have no match
		/// in the stem.
		/// </summary>
		public interface Join
		{
			bool conforms(DataSet sds, DataSet gds);
			void merge(DataSet sds, DataAttribute satt, DataEntity gent);
		}
	}
}
