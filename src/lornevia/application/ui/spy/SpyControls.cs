namespace lornevia.application.ui.spy
{
	#region Using Directives
	using System;
	using lornevia.core;
	using java = com.ms.vjsharp;

	#endregion
	
	/// <summary>
	/// Summary description for SpyControls.
	/// </summary>
	public interface SpyControls : Portal, Actor, Viewable
	{
		#region Constants

		/// <summary>
		/// Port role names; the leading hash sign keeps them apart from ordinary data set names.
		/// </summary>
		public const System.String MODEL = "#ModelPort";
		public const System.String SPY = "#SpyPort";
		#endregion
		
		#region Methods

		void  addListener(lornevia.application.ui.spy.events.SpyControlsListener listener);

		void  removeListener(lornevia.application.ui.spy.events.SpyControlsListener listener);
		#endregion
		
		#region Nested Type Declarations

		/// <summary>
		/// Model values for this SpyControls.
		/// </summary>
		public sealed class Model
		{
			private static lornevia.data.model.DataSet templateData;
			/// <summary>
			/// A copy of the model template that connected models are completed from; its defaults
			/// are those of the infoset's empty data set.
			/// </summary>
			public static lornevia.data.model.DataSet template()
			{
				if (templateData == null)
					templateData = new lornevia.data.model.DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
				return new lornevia.data.model.DataSet(templateData);
			}

			/// <summary>
			/// Model keys for the permissions that show or hide the bookmark and dump groups; the
			/// two values are consecutive and must stay distinct.
			/// </summary>
			public const int bookmarksAllowed = 1695093096;
			public const int dumpAllowed = 1695093097;

			/// <summary>
			/// Model info for this SpyControls.
			/// </summary>
			public sealed class Infoset
			{
				/// <summary>
				/// Name prefix for this component's model infoset.
				/// </summary>
				public const System.String prefix = "spycontrols";

				/// <summary>
				/// Has no body; calling it only forces the class to load.
				/// </summary>
				public static  void  init()
				{
				}

				/// <summary>
				/// Returns a shallow copy of the current <see cref="Infoset"/>.
				/// </summary>
				/// <returns> A new object that is a copy of the current instance.
				/// </returns>
				public System.Object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this); return base.MemberwiseClone();}
				
				/// <summary>
				/// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
				/// </summary>
				/// <inheritdoc />
				/// <returns>
				/// A <see cref="System.String"/> that represents the current
				/// <see cref="System.Object"/>.
				/// </returns>
				override public System.String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
			}
 
			/// <summary>
			/// Returns a shallow copy of the current <see cref="Model"/>.
			/// </summary>
			/// <returns> A new object that is a copy of the current instance.
			/// </returns>
			public System.Object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this); return base.MemberwiseClone();}
			
			/// <summary>
			/// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
			/// </summary>
			/// <inheritdoc />
			/// <returns>
			/// A <see cref="System.String"/> that represents the current
			/// <see cref="System.Object"/>.
			/// </returns>
			override public System.String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
		}
		#endregion
	}
}
