using System;
namespace lornevia.data.dicom
{
	
	/// <summary> Interface for a TranscoderProvider</summary>
	
	public interface TranscoderProvider
	{
        /// <summary>A transcoder determined by the input and output transfersyntxes.</summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("Transcoder")]
        Transcoder this[System.String inputTransferSyntax, System.String outputTransferSyntax] { get; }

	}
}
