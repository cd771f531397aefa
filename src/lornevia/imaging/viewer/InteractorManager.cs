/*
 * Routes key, mouse and action events from viewer cells to the interactors wired on a viewer's
 * interactor port, and keeps the cell cursor in step with them. Each event first goes to whichever
 * interactor holds a role. An exclusive interactor takes every event while it keeps accepting
 * them, and sticky mouse and key interactors hold a press or key-down sequence until its release.
 * With no holder, the interactors that solicit the event are compared pairwise by an arbitrator:
 * either one connected through the manager's own port, or a shared default that keeps the first
 * candidate. Cancel and kill actions drop roles, and resolveCursor collects cursors from every
 * interactor and lets the arbitrator pick one.
 */
namespace lornevia.imaging.viewer
{
	//Imports are listed in full uniqified form for easier comparison with Java
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using com.ms.vjsharp.lang;
	
	using Serial = java.io.Serializable;
	using ArrayList = java.util.ArrayList;
	using Iterator = java.util.Iterator;
	using List = java.util.List;
	
	using ContextAspect    = lornevia.core.ContextAspect;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
	using Port = lornevia.core.Port;
	using Pin = lornevia.core.Pin;
	using Portal = lornevia.core.Portal;
	using PortalImpl = lornevia.core.PortalImpl;
	
	using Event = lornevia.imaging.viewer.events.Event;
	using KeyEvent = lornevia.imaging.viewer.events.KeyEvent;
	using ActionEvent = lornevia.imaging.viewer.events.ActionEvent;
	using MouseEvent = lornevia.imaging.viewer.events.MouseEvent;
	
	
	public class InteractorManager : lornevia.core.PortalImpl, lornevia.core.Portal
	{
		public virtual void  dispose()
		{
		}
		
		private static readonly System.String SCCS_ID = "@(#)lornevia/imaging/viewer/InteractorManager.java	1.9 01/24/00 jdoe";
		
		/// <summary>
		/// Shared by all instances and read from preferences only on first construction, so later
		/// preference changes do not reach new managers.
		/// </summary>
		private static System.String defaultContext = null;
		
		/// <summary>
		/// Bound by name from defaultContext in the constructor.
		/// </summary>
		public lornevia.core.ContextAspectFactory context;
		
		/// <summary>
		/// Set only after an interactor accepts activation; while non-null, the private dispatcher
		/// hands it each event and skips solicitation entirely.
		/// </summary>
		private Interactor exclusiveInteractor;
		
		/// <summary>
		/// Sticky owner of a mouse press sequence, receiving drags and releases directly until the
		/// sequence ends, a cancel or a kill.
		/// </summary>
		private Interactor mouseInteractor;
		
		/// <summary>
		/// Cell where the mouse sequence began, compared against the cell of a cancel action.
		/// </summary>
		private Viewer.Cell mouseCell;
		
		/// <summary>
		/// Presses counted since mouseInteractor was taken; each release subtracts one, and the
		/// role is dropped when the count falls below 1.
		/// </summary>
		private int mousePressCount;
		
		/// <summary>
		/// Sticky owner from a key-down until the next key-up, cancel or kill.
		/// </summary>
		private Interactor keyInteractor;
		
		private Viewer.Cell keyCell;
		
		/// <summary>
		/// Identifies a held key by key code and character together; equality compares both, so
		/// events with the same code but different characters count as different keys.
		/// </summary>
		private class KeyId
		{
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone((System.Object) this);
				return base.MemberwiseClone();
			}
			public KeyId(InteractorManager enclosing, int keyCode, int character)
			{
				this.InitBlock(enclosing);
				this.keyCode = keyCode;
				this.character = character;
			}
			public  override bool Equals(System.Object obj)
			{
				InteractorManager.KeyId keyId = (InteractorManager.KeyId) obj;
				return keyCode == keyId.keyCode && character == keyId.character;
			}
			private void  InitBlock(InteractorManager enclosing)
			{
				this.enclosing = enclosing;
			}
			private int keyCode;
			private int character;
			private InteractorManager enclosing;

			/// <summary> The <code>toString</code> method for class <code>Object</code>
			/// returns a string equal to the value of:
			/// 
			/// <blockquote>
			/// <pre>
			/// getClass().getName() + '@' + Integer.toHexString(hashCode())
			/// </pre></blockquote>
			/// 
			/// </summary>
			/// <returns> a string representation of the receiver.
			/// </returns>
			public  override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Keys currently held, one KeyId per distinct key; emptied when the key interactor is
		/// released through setKeyInteractor or by a cancel.
		/// </summary>
		private java.util.ArrayList depressedKeys;
		
		public const System.String INTERACTORARBITRATOR = "#InteractorArbitratorPort";
		
		public const System.String DEFAULT_INTERACTORARBITRATOR_PIN = "default arbitrator";
		
		/// <summary>
		/// One instance shared by all managers; getInteractorArbitrator falls back to it whenever
		/// no arbitrator is wired.
		/// </summary>
		private static InteractorArbitrator defaultInteractorArbitrator = new InteractorManager.DefaultInteractorArbitrator();
		
		/// <summary>
		/// Set by the port listener from the connected wire; null means the default arbitrator
		/// applies.
		/// </summary>
		private InteractorArbitrator arbitrator = null;
		
		private lornevia.core.Portal.Listener interactorArbitratorPortSink;
		
		/// <summary>
		/// The manager offers one port for an arbiter; until one is connected the shared default
		/// arbiter decides. Its context is the imaging context.
		/// </summary>
		public InteractorManager() : base(new Port.Definition[] { new Port.Definition(INTERACTORARBITRATOR, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(InteractorArbitrator)) }) })
		{
			// The base call declares the arbitrator port as non-anonymous, holding one wire and
			// obliged to InteractorArbitrator; the listener is attached here so that connected()
			// can record any arbitrator wired later.
			depressedKeys = new java.util.ArrayList();
			interactorArbitratorPortSink = new InteractorArbitratorPortListener(this);
			port(INTERACTORARBITRATOR).addListener(interactorArbitratorPortSink);
			// Falls back to "#ImagingContext" when the preference is absent.
			if (defaultContext == null)
				defaultContext = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(InteractorManager)), "context", "#ImagingContext");
			context = (ContextAspectFactory) lornevia.core.ContextBroker.bindToObject(defaultContext);
		}
		
		/// <summary>
		/// Keeps whichever candidate came first: arbitrate(e, null, A) gives A, then arbitrate(e,
		/// A, B) still gives A.
		/// </summary>
		public sealed class DefaultInteractorArbitrator : InteractorArbitrator
		{
			public System.Object MemberwiseClone()
			{
				ObjectImpl.clone((System.Object) this);
				return base.MemberwiseClone();
			}
			
			public Interactor arbitrate(Event e, Interactor originalCandidate, Interactor newCandidate)
			{
				return (originalCandidate != null)?originalCandidate:newCandidate;
			}
			
			public Interactor arbitrateCursor(Event e, Interactor originalCandidate, Interactor newCandidate)
			{
				return (originalCandidate != null)?originalCandidate:newCandidate;
			}

			/// <summary> The <code>toString</code> method for class <code>Object</code>
			/// returns a string equal to the value of:
			/// 
			/// <blockquote>
			/// <pre>
			/// getClass().getName() + '@' + Integer.toHexString(hashCode())
			/// </pre></blockquote>
			/// 
			/// </summary>
			/// <returns> a string representation of the receiver.
			/// </returns>
			public  override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Replacing a held interactor with a different non-null one throws IllegalStateException;
		/// passing null or the same interactor always succeeds.
		/// </summary>
		public virtual void  setExclusiveInteractor(Interactor actor)
		{
			if (exclusiveInteractor != null && actor != null && exclusiveInteractor != actor)
			{
				throw new java.lang.IllegalStateException("activating " + actor.ToString() + " when " + exclusiveInteractor.ToString() + " already active");
			}
			exclusiveInteractor = actor;
		}
		
		public virtual Interactor getExclusiveInteractor()
		{
			return exclusiveInteractor;
		}
		
		public virtual void  setMouseInteractor(Interactor actor)
		{
			if (mouseInteractor != null && actor != null && mouseInteractor != actor)
			{
				throw new java.lang.IllegalStateException("activating " + actor.ToString() + " when " + mouseInteractor.ToString() + " already active");
			}
			mouseInteractor = actor;
		}
		
		public virtual Interactor getMouseInteractor()
		{
			return mouseInteractor;
		}
		
		/// <summary>
		/// Same rule as setExclusiveInteractor; releasing with null also forgets every held key.
		/// </summary>
		public virtual void  setKeyInteractor(Interactor actor)
		{
			if (keyInteractor != null && actor != null && keyInteractor != actor)
			{
				throw new java.lang.IllegalStateException("activating " + actor.ToString() + " when " + keyInteractor.ToString() + " already active");
			}
			keyInteractor = actor;
			if (keyInteractor == null)
			{
				depressedKeys.clear();
			}
		}
		
		public virtual Interactor getKeyInteractor()
		{
			return keyInteractor;
		}
		
		//========================================================================
		// InteractorArbitrator
		//========================================================================
		
		public virtual void  setInteractorArbitrator(InteractorArbitrator arbitrator)
		{
			// Emptying the port and then connecting only a non-default arbitrator means the
			// default is represented by an empty port, with getInteractorArbitrator supplying it,
			// rather than by a wire.
			port(INTERACTORARBITRATOR).clear();
			if (arbitrator != null && !(arbitrator is InteractorManager.DefaultInteractorArbitrator))
			{
				port(INTERACTORARBITRATOR).connect(DEFAULT_INTERACTORARBITRATOR_PIN, arbitrator);
			}
		}
		
		public class InteractorArbitratorPortListener : lornevia.core.Portal.Listener
		{
			virtual public void  connected(Pin pin)
			{
				// A pin with no wire falls back to the default, which empties the port again.
				outerInstance.arbitrator = (InteractorArbitrator) pin.wire();
				if (outerInstance.arbitrator == null)
				{
					outerInstance.setInteractorArbitrator(InteractorManager.defaultInteractorArbitrator);
				}
			}

			virtual public void  disconnected(Pin pin)
			{
				outerInstance.arbitrator = null;
				outerInstance.setInteractorArbitrator(InteractorManager.defaultInteractorArbitrator);
			}

			/// <summary> The <code>toString</code> method for class <code>Object</code>
			/// returns a string equal to the value of:
			/// 
			/// <blockquote>
			/// <pre>
			/// getClass().getName() + '@' + Integer.toHexString(hashCode())
			/// </pre></blockquote>
			/// 
			/// </summary>
			/// <returns> a string representation of the receiver.
			/// </returns>
			public  override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone((System.Object) this);
				return base.MemberwiseClone();
			}
			public InteractorArbitratorPortListener(InteractorManager enclosing)
			{
				InitBlock(enclosing);
			}
			private void  InitBlock(InteractorManager enclosing)
			{
				this.outerInstance = enclosing;
			}
			private InteractorManager outerInstance;
		}
		
		public virtual InteractorArbitrator getInteractorArbitrator()
		{
			return (arbitrator != null)?arbitrator:InteractorManager.defaultInteractorArbitrator;
		}
		
		public virtual InteractorArbitrator getDefaultInteractorArbitrator()
		{
			InteractorArbitrator arb = InteractorManager.defaultInteractorArbitrator; // singleton; no lock need
			return arb;
		}
		
		public virtual bool isDefaultInteractorArbitrator(InteractorArbitrator arbitrator)
		{
			// Tests the type rather than identity, so any DefaultInteractorArbitrator instance
			// counts as the default.
			return arbitrator is InteractorManager.DefaultInteractorArbitrator;
		}
		
		public virtual bool isDefaultInteractorArbitrator()
		{
			InteractorArbitrator arb = getInteractorArbitrator(); // answer the current
			return arb is InteractorManager.DefaultInteractorArbitrator;
		}
		//========================================================================
		// Private dispatch methods
		//========================================================================
		/// <summary> Determines which interactor should handle the event, installs it as the
		/// exclusive interactor if it accepts the event, and returns it.
		/// </summary>
		private Interactor handleEvent(Event e, bool doSetCursor)
		{
			if (exclusiveInteractor != null)
			{
				Interactor exInteractor = exclusiveInteractor;
				// The exclusive interactor keeps the role only while activate returns true; on
				// false it is released, but it is still returned as the handler of this event.
				if (!exclusiveInteractor.activate(e))
				{
					setExclusiveInteractor(null);
					if (doSetCursor)
					{
						resolveCursor(e);
					}
				}
				return exInteractor;
			}
			
			// The event source must be a Viewer.Cell; a cell without a viewer leaves the event
			// unhandled and the cursor untouched.
			lornevia.imaging.viewer.Viewer viewer = ((Viewer.Cell) e.getSource()).getViewer();
			if (viewer == null)
				return null;
			List ports = viewer.port(Viewer.INTERACTOR).pins();
			
			Interactor chosen = null;
			for (int i = 0; i < ports.toArray().Length; i++)
			{
				// check wire type in case the #InteractorPort has irrelevant wires
				if (((Pin) ports.toArray()[i]).wire() is Interactor)
				{
					Interactor actor = (Interactor) ((Pin) ports.toArray()[i]).wire();
					// Only soliciting actors are offered to the arbitrator, together with the
					// current choice; with the default arbitrator, the first soliciting wire in
					// pin order wins.
					if (actor.solicit(e))
					{
						chosen = getInteractorArbitrator().arbitrate(e, chosen, actor);
					}
				}
			}
			
			// The chosen actor is returned even when activate refuses, so callers can still make
			// it the sticky mouse or key interactor.
			if (chosen != null && chosen.activate(e))
			{
				setExclusiveInteractor(chosen);
			}
			
			if (doSetCursor)
			{
				if (exclusiveInteractor != null)
				{
					setCursor(e, exclusiveInteractor.queryCursor(e));
				}
				else
				{
					resolveCursor(e);
				}
			}
			
			return chosen;
		}
		
		private void  resolveCursor(Event e)
		{
			Viewer viewer = ((Viewer.Cell) e.getSource()).getViewer();
			if (viewer == null)
				return;
			List ports = viewer.port(Viewer.INTERACTOR).pins();
			
			Interactor chosen = null;
			System.String chosenCursor = null;
			for(int i=0;i<ports.toArray().Length;i++)
			{
				// check wire type in case the #InteractorPort has irrelevant wires
				if (((Pin) ports.toArray()[i]).wire() is Interactor)
				{
					Interactor actor = (Interactor) ((Pin) ports.toArray()[i]).wire();
					System.String actorCursor = actor.queryCursor(e);
					if (actorCursor != null)
					{
						// chosenCursor follows the choice. If A offers "hand" and B offers
						// "cross", the default keeps A, so "hand" is set. Interactors with no
						// cursor are never offered, and if none offers one, the cell cursor is set
						// to null.
						chosen = getInteractorArbitrator().arbitrateCursor(e, chosen, actor);
						if (chosen == actor)
							chosenCursor = actorCursor;
						else if (chosen == null)
							chosenCursor = null;
					}
				}
			}
			
			setCursor(e, chosenCursor);
		}
		
		private void  setCursor(Event e, System.String chosenCursor)
		{
			Viewer.Cell cell = (Viewer.Cell) e.getSource();
			cell.setCursor(chosenCursor);
		}

		/// <summary> Recieve <code>Event</code>s
		/// </summary>
		public virtual void  handleEvent(KeyEvent e)
		{
			KeyId id = new KeyId(this, e.getKeyCode(), e.getCharacter());
			if (e.isKeyDown())
			{
				// Repeated key-downs of the same key add no second entry, since contains uses
				// KeyId.Equals.
				if (!depressedKeys.contains(id))
				{
					depressedKeys.add(id);
				}
			}
			else
			{
				if (depressedKeys.contains(id))
				{
					depressedKeys.remove(id);
				}
			}
			if (keyInteractor != null)
			{
				// A key-up ends the sticky role after the event is delivered, whichever key it
				// was, even if other keys remain in depressedKeys.
				keyInteractor.activate(e);
				
				// Key up:
				if (!e.isKeyDown())
				{
					keyInteractor = null;
					keyCell = null;
					resolveCursor(e);
				}
			}
			else
			{
				// Passing true lets the dispatcher set the cursor, replacing any cursor set by
				// mouse handling.
				Interactor actor = handleEvent(e, true); // override any cursor from mouse events.
				
				// if key down && exclusive then exclusiveInteractor will be !null here & we won't set keyInteractor
				if (e.isKeyDown() && exclusiveInteractor == null)
				{
					// An actor that claimed exclusivity is not also made key interactor. A null
					// actor is stored as well, which leaves the next key event to be dispatched
					// afresh.
					keyInteractor = actor;
					keyCell = e.cell();
				}
			}
		}

		/// <summary> Recieve <code>Event</code>s
		/// </summary>
		public virtual void  handleEvent(ActionEvent e)
		{
			if (e.getType() == ActionEvent.CANCEL)
			{
				Viewer.Cell cell = e.cell();
				
				if (mouseInteractor != null)
				{
					// A null cell on either side acts as a wildcard, so a cancel without a cell
					// releases the role whatever cell it began in.
					if (cell == null || mouseCell == null || cell.Equals(mouseCell))
					{
						mouseInteractor = null;
						mousePressCount = 0;
						mouseCell = null;
					}
				}
				
				if (keyInteractor != null)
				{
					if (cell == null || keyCell == null || cell.Equals(keyCell))
					{
						keyInteractor = null;
						depressedKeys.clear();
						keyCell = null;
					}
				}
			}
			else if (e.getType() == lornevia.imaging.viewer.events.Event.KILLED)
			{
				// For KILLED, the native event carries the interactor that went away; it is
				// removed from every role it holds before the cursor is re-resolved.
				if (!(e.getNativeEvent() == null))
				{
					if (e.getNativeEvent() is Interactor)
					{
					if (mouseInteractor != null && mouseInteractor.Equals(e.getNativeEvent()))
					{
						setMouseInteractor(null);
						mouseCell = null;
						mousePressCount = 0;
					}
					if (keyInteractor != null && keyInteractor.Equals(e.getNativeEvent()))
					{
						setKeyInteractor(null);
						keyCell = null;
					}
					if (exclusiveInteractor != null && exclusiveInteractor.Equals(e.getNativeEvent()))
					{
						setExclusiveInteractor(null);
					}
					resolveCursor(e);
					}
				}
			}
		}

		public virtual void  handleEvent(MouseEvent e)
		{
			if (mouseInteractor != null)
			{
				if (e.getType() == MouseEvent.MOUSE_PRESSED || e.getType() == MouseEvent.MOUSE_DOUBLE_CLICK)
				{
					// Only single presses are counted, so a double-click needs no matching extra
					// release.
					if (e.getType() != MouseEvent.MOUSE_DOUBLE_CLICK)
					{
						mousePressCount++;
					}
					
					// A new press is re-dispatched without cursor setting; a different non-null
					// actor takes over the sticky role, otherwise the current holder stays.
					Interactor actor = handleEvent(e, false);
					if (actor != null && !actor.Equals(mouseInteractor))
					{
						mouseInteractor = actor;
						mouseCell = e.cell();
					}
					setCursor(e, mouseInteractor.queryCursor(e));
				}
				else
				{
					mouseInteractor.activate(e);
					
					if (e.getType() == MouseEvent.MOUSE_RELEASED)
					{
						// For example, two presses give a count of 2; the first release leaves 1
						// and keeps the role, and the second drops it to 0 and releases it.
						mousePressCount -= 1;
						if (mousePressCount < 1)
						{
							mouseInteractor = null;
							mouseCell = null;
							resolveCursor(e);
						}
					}
				}
			}
			else
			{
				// The dispatcher sets the cursor only for non-press events such as moves; presses
				// set it below instead.
				Interactor actor = handleEvent(e, !(e.getType() == MouseEvent.MOUSE_PRESSED || e.getType() == MouseEvent.MOUSE_DOUBLE_CLICK));
				if (e.getType() == MouseEvent.MOUSE_PRESSED || e.getType() == MouseEvent.MOUSE_DOUBLE_CLICK)
				{
					// if event not consumed exclusively then set sticky to grab subsequent events, eg, drags
					// and ups, or mouse-downs+ups as in multi-click.
					if (exclusiveInteractor == null)
					{
						// The count starts at 1 for this press. The actor may be null, in which
						// case later events take this branch again.
						mouseInteractor = actor;
						mousePressCount = 1;
						mouseCell = e.cell();
						if (actor != null)
						{
							setCursor(e, actor.queryCursor(e));
						}
						else
						{
							resolveCursor(e);
						}
					}
				}
			}
		}
	} //class InteractorManager
} //namespace
