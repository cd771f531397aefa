/*
 * Contract that supplies the SOP class and writes the identifying attributes for each dataset
 * built from a TIFF directory.
 */
namespace lornevia.data.imageio
{
    using System;
	using DataTransformer = lornevia.data.DataTransformer;
	public partial class TiffReader
	{
		public interface Sequencer
		{
			System.String getSopClass();
			
			void  identify(DataTransformer cluster, TiffDecoder.Directory dir);
		}
	}
}
