/*
 * Declares the port names and the model tag of a registration controls actor that is also a portal
 * and viewable. The nested Infoset loads its attribute definitions once from an XML resource under
 * a fixed prefix. Model resolves its tag by name through that infoset when Model is first
 * initialised.
 */
using System;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.mirror.ui.registrationcontrols
{
	public interface RegistrationControls : Actor, Portal, Viewable
	{
		public const string MODEL = "#ModelPort";
		public const string DATAVIEW1 = "#DataView1Port";
		public const string DATAVIEW2 = "#DataView2Port";
		public const string VIEWER1 = "#Viewer1Port";
		public const string VIEWER2 = "#Viewer2Port";
		public const string VIEWER3 = "#Viewer3Port";
		public const string INPUT1 = "#Input1Port";
		public const string INPUT2 = "#Input2Port";
		public const string INPUT = "#InputPort";
		public const string REGISTRATIONMANAGER = "#RegistrationManagerPort";
		public const string DATAREGISTRATION = "#DataRegistrationPort";
		public const string INTERACTOR = "#InteractorPort";
		public const string INTERACTIONSCHEME = "#InteractionSchemePort";

		public sealed class Model
		{
			/// <summary>
			/// Tag number for the imageReset attribute, fixed once when the type is initialised, so
			/// it depends on the infoset having loaded.
			/// </summary>
			public static readonly int imageReset = RegistrationControls.Infoset.tag("imageReset");

			public Model()
			{
			}

			public static DataSet template()
			{
				// No template data set is supplied; callers receive null.
				return null;
			}
		}
		// class Model 
		public sealed class Infoset
		{
			/// <summary>
			/// Static initialiser that reads the XML once, when Infoset is first used, passing
			/// klass() and prefix() along with the file name.
			/// </summary>
			private static lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "RegistrationControlsInfoset.xml");

			public Infoset()
			{
			}
			// Constructor Infoset

			public static String prefix()
			{
				return "registrationcontrols";
			}
			// prefix()

			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(RegistrationControls.Infoset));
			}
			// klass()

			public static int tag(String name)
			{
				// The lookup's result is used with no null check.
				return instance.getAttributeDefinition(name).getTag();
			}
			// tag()
		}
		// class Infoset
	}
}
