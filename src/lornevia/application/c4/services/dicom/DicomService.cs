namespace lornevia.application.c4.services.dicom
{
	using System;

	/// <summary>
	/// A DICOM output service (the Part-10 exporter, the store SCU): it takes the C4 XML of the
	/// data to write, and its model names where the data goes.
	/// </summary>
	public interface DicomService : lornevia.c4.services.DICOMOutService, lornevia.core.Portal, lornevia.core.Actor
	{
		/// <summary>
		/// Drops the requests still waiting; the one under way runs to its end.
		/// </summary>
		void abort();

		/// <summary>
		/// The service model: destination and source AE and address ("host:port"), the number of
		/// instances between progress reports, and the folder of a Part-10 export.
		/// </summary>
		public sealed class Model
		{
			public static readonly String Name = Infoset.prefix + ":Model";
			public static readonly int destinationAE = tag("destinationAE");
			public static readonly int destinationAddress = tag("destinationAddress");
			public static readonly int sourceAE = tag("sourceAE");
			public static readonly int sourceAddress = tag("sourceAddress");
			public static readonly int progressInterval = tag("progressInterval");
			public static readonly int p10ExportDestination = tag("p10ExportDestination");

			private static int tag(String name)
			{
				return Infoset.instance.getAttributeDefinition(name).getTag();
			}
		}

		public sealed class Infoset
		{
			public const String prefix = "dicomservice";
			private const String infosetFile = "DicomServiceInfoset.xml";
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(DicomService)), prefix, infosetFile);
		}
	}
}
