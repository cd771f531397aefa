using System;
namespace lornevia.data.dicom
{
	
	/// <summary> A delegate for a hook that can be used by find file to select
	/// files.
	/// </summary>
	[Serializable]
	public delegate bool DicomFindFileHandler(System.String fileName, DcmFileInfo fileInfo);
}
