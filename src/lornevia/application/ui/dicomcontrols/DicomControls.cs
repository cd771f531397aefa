using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;

using com.ms.vjsharp.cor;

namespace lornevia.application.ui.dicomcontrols
{
/// <summary>
/// enum port Model{Name, Contract, connectsWhat};
/// enum port DicomContext{Name, Contract, connectsWhat};
///
/// feature{*} Portal providedByPassive(Model);
/// feature{*} Portal providedByPassive(DicomContext);
/// interaction <Portal, Model> moCart <provided, passive>
/// {
/// };
/// moCart <DicomContext, provided, passive> dicomCart;
/// </summary>
	[JavaInterface]
	public interface DicomControls : lornevia.core.Actor	
		, Portal	
		, Viewable	
	{
		#region Ports
		/// <summary>
		/// Port identifiers that name the model and DICOM context ports of this actor.
		/// </summary>
		[JavaFlags(0x39)]
		public sealed class Ports
		{	
			public const string MODEL = "#ModelPort";
			public const string DICOM_CONTEXT = "#DicomContextPort";
		}

		/// <summary>The model port takes one DataSet, the DICOM context port one DicomContext.</summary>
		public static readonly Port.Definition modelPortDef = new Port.Definition(Ports.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) });
		public static readonly Port.Definition dicomContextPortDef = new Port.Definition(Ports.DICOM_CONTEXT, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DicomContext)) });
		#endregion

		#region Features
		[JavaFlags(0x39)]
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
	
			public static readonly string Name = "Model";
			
			/// <summary>
			/// The feature key merges the AE title tag (0008,0054) with the flag bits 0x00010000 and 0x0002.
			/// </summary>
			public static readonly int localAETitle = lornevia.data.dicom.Dicom.retrieveAeTitle	| 0x00010000 | 0x0002;
		}
		#endregion
		
		#region Infoset
		[JavaFlags(0x39)]
		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(Infoset)), prefix, infosetFile);
			
			/// <summary>
			/// Empty body; calling it forces the class's static fields to be set up.
			/// </summary>
			public static void init() {}
			public const string prefix = "dicomcontrols";
			private const string infosetFile = "DicomControlsInfoset.xml";
		}
		#endregion
	}
}
