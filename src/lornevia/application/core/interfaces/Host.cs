using System;
using java.lang;
using lornevia.c4;
using lornevia.core;
using lornevia.data.model;
using lornevia.application.core.exceptions;
using lornevia.data;

namespace lornevia.application.core.interfaces
{
	// Host is the interface to the Host application object.
	// The Host application object is the registrar and used
	// to launch the Products registered with it.
	
	public interface Host:lornevia.c4.Host, lornevia.core.Actor, lornevia.core.Portal
	{
		
		/// <summary>
		/// Port names start with '#', the same form as the "#Window.Toolkit" key bound through
		/// ContextBroker.
		/// </summary>
		public sealed class Ports
		{
			public const System.String MODEL = "#ModelPort";
		}
		
		public sealed class Model
		{
			public static readonly System.String Name = "host:Model";
		}
		
		public sealed class Infoset
		{
			/// <summary>
			/// Prefix naming the host's attribute set.
			/// </summary>
			public static System.String prefix()
			{
				return "host";
			}

			/// <summary>
			/// Throws if the name has no attribute definition in the infoset, since the lookup
			/// result is dereferenced directly.
			/// </summary>
			public static int tag(System.String name) {
				return instance.getAttributeDefinition(name).getTag();
			}

			/// <summary>
			/// Empty; calling it only forces static initialization of the enclosing class.
			/// </summary>
			public static void init() {
			}

		    private static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());
		}
	}
}
