using System;
using lornevia.c4;
using lornevia.core;
using lornevia.data.model;
using lornevia.application.core;
using lornevia.application.core.exceptions;
using lornevia.data;

namespace lornevia.application.core.interfaces
{
	/// <summary>
	/// Plug-in product contract; its data is addressed through the integer tags declared below.
	/// </summary>
	public interface Product:lornevia.c4.Product, lornevia.c4.services.Controller, lornevia.c4.Information, lornevia.c4.Session, lornevia.interop.Plug
	{
		/// <summary>
		/// Port names are '#'-prefixed strings; MODEL matches the Host's model port name.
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
		/// Integer tags for product model attributes; each nested class groups the tags of one
		/// sub-model named by its Name.
		/// </summary>
		public sealed class Model
		{
		    public static readonly System.String Name;
			
		    public static readonly int controller;

		    public static readonly int information;

		    public static readonly int rating;
			
		    public static readonly int child;
			
			/// <summary>
			/// Tags for descriptive and launch data about a product, such as its class, container
			/// and arguments.
			/// </summary>
			public sealed class Information
			{
				public static readonly System.String Name;
						
				public static readonly int companyName;

				public static readonly int companyURL;

				public static readonly int companyPhone;

				public static readonly int productFamily;

				public static readonly int productIdentifier;

				public static readonly int productName;

				public static readonly int productDescription;

				public static readonly int productVersion;

				public static readonly int productLocation;

				public static readonly int productClass;

				public static readonly int productIcon;

				public static readonly int productContainer;

				public static readonly int productArguments;

				public static readonly int productRemote;
								
				public static readonly int platformVersions;
			}
			
			/// <summary>
			/// Tags for window and control state such as visibility, position, z-order and
			/// progress.
			/// </summary>
			public sealed class Controller
			{
				public static readonly System.String Name;
						
				public static readonly int owner;

				public static readonly int window;

				public static readonly int useable;
					
				public static readonly int status;

				public static readonly int progress;
												
				public static readonly int decorations;

				public static readonly int state;
				
				public static readonly int shown;

				public static readonly int position;

				public static readonly int zOrder;
			}
			
			/// <summary>
			/// Tags for a rating's type, granularity, score and whether it was accepted, validated
			/// or rejected.
			/// </summary>
			public sealed class Rating
			{
				public static readonly System.String Name;
						
				public static readonly int type;

				public static readonly int granularity;

				public static readonly int score;

				public static readonly int accepted;

				public static readonly int validated;
				
				public static readonly int rejected;
			}
			
			public sealed class Child
			{
				public static readonly System.String Name;
						
				public static readonly int childName;
			}
			
			/// <summary>
			/// Values for the zOrder attribute; the empty string means leave the order unchanged.
			/// </summary>
			public sealed class ZOrder
			{
				// tells the window to keep its current zOrder
				public const System.String Stay = "";
				
				// tells the window to move to the front
				public const System.String Front = "front";
				
				// tells the window to move to the back
				public const System.String Back = "back";
			}
			
			public sealed class Aspects
			{
				public static readonly int product;
				
				public static readonly int window;
			}
		}
		
		public sealed class Attributes
		{
			public static readonly int service;
			
			public sealed class Service
			{
				public static readonly System.String Name;
						
				public static readonly int serviceName;
				
				public static readonly int serviceClass;
			}
		}
		
		/// <summary>
		/// Looks tags up by name in the "product" infoset; an unknown name throws when the
		/// definition is dereferenced.
		/// </summary>
		public sealed class Infoset
		{
			public static System.String prefix() {
				return "product";
			}

			public static int tag(System.String name) {
				return instance.getAttributeDefinition(name).getTag();
			}

			public static void init() {
			}

		    private static readonly lornevia.data.model.Infoset instance;
		}
	}
}
