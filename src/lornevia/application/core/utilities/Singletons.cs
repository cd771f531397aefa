/*
 * Holds the fixed names under which application-wide objects are bound in the context broker, all
 * in the "@Application." space, and caches the factory bound as "#VolumeContext". The names are
 * only constants; getVolumeContext is the one member that performs a lookup, binding on its first
 * call and returning the cached factory after that.
 */
namespace lornevia.application.core.utilities
{
	using System;
	using java.lang;
	using System = global::System;
	using lornevia.application.core.interfaces;
	using lornevia.core;

	public class Singletons
	{
		/// <summary>
		/// Same name that SimpleForm checks with ContextBroker.isBound and then binds, reading the
		/// product name from it when the object is a Product.
		/// </summary>
		public const System.String Application = "@Application.Application";
		public const System.String Backbone = "@Application.Backbone";
		public const System.String C4XmlContext = "@Application.C4XmlContext";
		public const System.String CdmContext = "@Application.CdmContext";
		public const System.String ColourManager = "@Application.ColourManager";
		public const System.String ConferenceManager = "@Application.ConferenceManager";
        public const System.String Configuration = "@Application.Configuration";
		public const System.String DataBackbone = "@Application.DataBackbone";
		public const System.String Database = "@Application.Database";
		public const System.String DICOM = "@Application.DICOM";
		public const System.String Filming = "@Application.Filming";
		public const System.String InteractionManager = "@Application.InteractionManager";
		public const System.String LicenseManager = "@Application.LicenseManager";
		public const System.String Logger = "@Application.Logger";
		public const System.String MainMenu = "@Application.MainMenu";
		public const System.String MainWindow = "@Application.MainWindow";
		public const System.String PageMaker = "@Application.PageMaker";
		public const System.String Preferences = "@Application.Preferences";
		public const System.String SplashScreen = "@Application.SplashScreen";
		public const System.String StatusBar = "@Application.StatusBar";
		public const System.String ShutdownManager = "@Application.ShutdownManager";
		public const System.String Workflow = "@Application.Workflow";
		
		/// <summary>
		/// Cached after the first successful lookup of "#VolumeContext".
		/// </summary>
		private static ContextAspectFactory volumeContext = null;
		
		/// <summary>
		/// The null check runs without a lock, so two threads may both bind; both store what the
		/// broker returns for the same name.
		/// </summary>
		public static ContextAspectFactory getVolumeContext()
		{
			if (volumeContext == null)
			{
				// If the bound object is not a ContextAspectFactory, the cast throws and nothing
				// is cached. A null result is stored as null. In both cases the next call looks
				// the name up again.
				volumeContext = (ContextAspectFactory) ContextBroker.bindToObject("#VolumeContext");
			}
			return volumeContext;
		}

        public new virtual System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
	
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
	}
}
