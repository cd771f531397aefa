/*
 * Defines the contract of a product that the host launches. It combines product, controller,
 * information, session and plug behaviour. The nested classes hold constants: port names, and
 * integer tags for the attributes of the product model and its sub-records. Each tag is read from
 * the "product" infoset through the ContextBroker's infospace, so the infoset must be registered
 * before any of these classes is first touched.
 */
using System;
using lornevia.c4;
using lornevia.core;
using lornevia.data.model;
using lornevia.application.core;
using lornevia.application.core.exceptions;
using lornevia.data;

namespace lornevia.application.core.interfaces
{
	public interface Product:lornevia.c4.Product, lornevia.c4.services.Controller, lornevia.c4.Information, lornevia.c4.Session, lornevia.interop.Plug
	{
		/// <summary>
		/// The names of the ports a product exposes, each beginning with "#".
		/// </summary>
		public sealed class Ports
		{
			public const System.String MODEL = "#ModelPort";
			
			public const System.String CONTROLLER = "#ControllerPort";
			
			public const System.String INFORMATION = "#InformationPort";
			
			public const System.String RATE = "#RatePort";
			
			public const System.String DATA = "#DataPort";
			
			public const System.String RATING = "#RatingPort";
			
			public const System.String HOST = "#HostPort";
			
			public const System.String PRODUCT = "#ProductPort";
						
			public const System.String SESSION = "#SessionPort";
		}
		
		/// <summary>
		/// Each int field is resolved once, during the class's static initialization, by looking
		/// its attribute name up in the product infoset. The Name strings follow the
		/// "prefix:Record" form.
		/// </summary>
		public sealed class Model
		{
		    public static readonly System.String Name = "product:Model";
			
		    public static readonly int controller = Infoset.tag("controller");

		    public static readonly int information = Infoset.tag("information");

		    public static readonly int rating = Infoset.tag("rating");
			
		    public static readonly int child = Infoset.tag("child");
			
			/// <summary>
			/// Tags for the descriptive fields of a product, from vendor details to location,
			/// class, icon and launch arguments.
			/// </summary>
			public sealed class Information
			{
				public static readonly System.String Name = "product:Information";
						
				public static readonly int companyName = Infoset.tag("companyName");

				public static readonly int companyURL = Infoset.tag("companyURL");

				public static readonly int companyPhone = Infoset.tag("companyPhone");

				public static readonly int productFamily = Infoset.tag("productFamily");

				public static readonly int productIdentifier = Infoset.tag("productIdentifier");

				public static readonly int productName = Infoset.tag("productName");

				public static readonly int productDescription = Infoset.tag("productDescription");

				public static readonly int productVersion = Infoset.tag("productVersion");

				public static readonly int productLocation = Infoset.tag("productLocation");

				public static readonly int productClass = Infoset.tag("productClass");

				public static readonly int productIcon = Infoset.tag("productIcon");

				public static readonly int productContainer = Infoset.tag("productContainer");

				public static readonly int productArguments = Infoset.tag("productArguments");

				public static readonly int productRemote = Infoset.tag("productRemote");
								
				public static readonly int platformVersions = Infoset.tag("platformVersions");
			}
			
			/// <summary>
			/// Tags for the window and run state a controller reports: owner, visibility, progress,
			/// position and z-order.
			/// </summary>
			public sealed class Controller
			{
				public static readonly System.String Name = "product:Controller";
						
				public static readonly int owner = Infoset.tag("owner");

				public static readonly int window = Infoset.tag("window");

				public static readonly int useable = Infoset.tag("useable");
					
				public static readonly int status = Infoset.tag("status");

				public static readonly int progress = Infoset.tag("progress");
												
				public static readonly int decorations = Infoset.tag("decorations");

				public static readonly int state = Infoset.tag("state");
				
				public static readonly int shown = Infoset.tag("shown");

				public static readonly int position = Infoset.tag("position");

				public static readonly int zOrder = Infoset.tag("zOrder");
			}
			
			/// <summary>
			/// Tags for the fields of a rating record: its type, granularity, score and review
			/// flags.
			/// </summary>
			public sealed class Rating
			{
				public static readonly System.String Name = "product:Rating";
						
				public static readonly int type = Infoset.tag("type");

				public static readonly int granularity = Infoset.tag("granularity");

				public static readonly int score = Infoset.tag("score");

				public static readonly int accepted = Infoset.tag("accepted");

				public static readonly int validated = Infoset.tag("validated");
				
				public static readonly int rejected = Infoset.tag("rejected");
			}
			
			/// <summary>
			/// A child record has a single tag, holding the child's name.
			/// </summary>
			public sealed class Child
			{
				public static readonly System.String Name = "product:Child";
						
				public static readonly int childName = Infoset.tag("childName");
			}
			
			public sealed class ZOrder
			{
				// tells the window to keep its current zOrder
				public const System.String Stay = "";
				
				// tells the window to move to the front
				public const System.String Front = "front";
				
				// tells the window to move to the back
				public const System.String Back = "back";
			}
			
			/// <summary>
			/// Aspect keys under which the product and its window are kept on the model.
			/// </summary>
			public sealed class Aspects
			{
				public static readonly int product = 1;
				
				public static readonly int window = 2;
			}
		}
		
		/// <summary>
		/// Service entries sit under the service tag. Each entry carries a serviceName and a
		/// serviceClass.
		/// </summary>
		public sealed class Attributes
		{
			public static readonly int service = Infoset.tag("service");
			
			public sealed class Service
			{
				public static readonly System.String Name = "product:Service";
						
				public static readonly int serviceName = Infoset.tag("serviceName");
				
				public static readonly int serviceClass = Infoset.tag("serviceClass");
			}
		}
		
		/// <summary>
		/// Maps attribute names in the "product" infoset to numeric tags. Every tag constant above
		/// depends on it.
		/// </summary>
		public sealed class Infoset
		{
			public static System.String prefix() {
				return "product";
			}

			/// <summary>
			/// Finds the attribute definition by name in the cached infoset and returns its tag.
			/// </summary>
			public static int tag(System.String name) {
				return instance.getAttributeDefinition(name).getTag();
			}

			public static void init() {
			}

		    /// <summary>
		    /// Fetched from the context broker's infospace using the prefix, when this class is
		    /// initialized. That initialization happens before the tag lookups of Model or
		    /// Attributes run.
		    /// </summary>
		    private static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());
		}
	}
}
