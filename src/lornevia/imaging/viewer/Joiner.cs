namespace lornevia.imaging.viewer
{
	//Imports are listed in full uniqified form for easier comparison with Java
	using System;
	
	using ArrayList = java.util.ArrayList;
	using Iterator = java.util.Iterator;
	using List = java.util.List;
	
	using Portal = lornevia.core.Portal;
	using Port = lornevia.core.Port;
	using Pin = lornevia.core.Pin;
	
	/* To assist in 'joining' two portals. Override some methods to handle wires
	* different ways.
	*
	* Default behaviour: exclude the model, interactor and interactor manager
	* ports. When a viewable is connected to a viewer we want to
	* preserve their respective roles.
	*/
	
	public class Joiner
	{
		private java.util.List excludes;
		
		public Joiner()
		{
			// By default the model and interactor ports (and the interaction scheme that arbitrates
			// the viewer's interactors) are not copied, so a target such as a viewer keeps its own.
			excludes = java.util.Arrays.asList(new System.String[]{"#ModelPort", "#InteractorPort", "#InteractorManagerPort", "#Arbitrator"});
		}
		
		public Joiner(List exclude)
		{
			excludes = java.util.Arrays.asList(new System.String[]{"#ModelPort", "#InteractorPort", "#InteractorManagerPort"});
			setExcludes(exclude);
		}

		public virtual List getExcludes()
		{
			return new ArrayList(excludes);
		}
		
		public virtual void  setExcludes(List exclude)
		{
			// Replaces the built-in exclusions entirely rather than adding to them. Null means
			// nothing is excluded.
			excludes = exclude;
			if (excludes == null)
			{
				excludes = java.util.Collections.EMPTY_LIST;
			}
		}
		
		/// <summary>
		/// Copies each non-excluded port of the source onto the target, creating a port with the
		/// same definition when the target lacks it. It then connects each source wire under the
		/// source pin's name, skipping wires already on the target port.
		/// </summary>
		public virtual void  join(Portal source, Portal target)
		{
			java.util.Iterator ports = source.ports();
			
			while (ports.hasNext())
			{
				Port sourcePort = (Port) ports.next();
				System.String role = sourcePort.role();
				
				if (excludes.contains(role))
				{
					continue;
				}
				
				if (!target.containsPort(role))
				{
					target.addPort(new Port.Definition(sourcePort.role(), sourcePort.anonymous(), sourcePort.capacity(), sourcePort.obligations()));
				}
				Port targetPort = target.port(sourcePort.role());
				
				List pins = sourcePort.pins();
				for (int i = 0; i < pins.size(); i++)
				{
					Pin sourcePin = (Pin) pins.get(i);
					
					// Skipping wires already present keeps a repeated join from adding duplicate
					// connections.
					if (targetPort.containsWire(sourcePin.wire()))
					{
						continue;
					}
					
					preconnect(sourcePin, targetPort);
					if (sourcePin.wire() is Shadowable)
					{
						connectShadow(sourcePin, targetPort, (Shadowable) sourcePin.wire());
					}
					else
					{
						connect(sourcePin, targetPort);
					}
					postconnect(sourcePin, targetPort);
				}
			}
		}
		
		public virtual void  connect(Pin pin, Port target)
		{
			target.connect(pin.name(), pin.wire());
		}
		
		public virtual void  connectShadow(Pin pin, Port target, Shadowable shadowable)
		{
			target.connect(pin.name(), pin.wire());
		}
		
		public virtual void  preconnect(Pin sourcePin, Port targetPort)
		{
		}
		
		public virtual void  postconnect(Pin sourcePin, Port targetPort)
		{
		}
	} //Joiner
}
