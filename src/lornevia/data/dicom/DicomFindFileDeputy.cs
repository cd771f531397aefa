/*
 * Adapts a DicomFindFileHandler delegate to the DcmFileInfo.DicomFindFileListener interface, so
 * code that reports found files through the listener reaches the delegate held by the base class.
 */
namespace lornevia.data.dicom
{
	using AbstractEventDeputy = lornevia.util.AbstractEventDeputy;
	using JavaInterfaces = com.ms.vjsharp.cor.JavaInterfacesAttribute;
	using ObjectImpl = com.ms.vjsharp.lang.ObjectImpl;
	using JavaThrownExceptions = com.ms.vjsharp.cor.JavaThrownExceptionsAttribute;

	[JavaInterfaces("1;lornevia/data/dicom/DcmFileInfo+DicomFindFileListener;")]
	public class DicomFindFileDeputy : AbstractEventDeputy, DcmFileInfo.DicomFindFileListener
	{
		public DicomFindFileDeputy(DicomFindFileHandler handler) : base(handler)
		{
		}

		/// <summary>
		/// Returns whatever the delegate returns.
		/// </summary>
		public virtual bool found(string fileName, DcmFileInfo fileInfo)
		{
			return ((DicomFindFileHandler)handler).Invoke(fileName, fileInfo);
		}
	}
}
