namespace lornevia.application.mirror.ui.diffusioncontrols
{
	using lornevia.application.core.interfaces;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;

	public partial class DiffusionControlsCore
	{
		/// <summary>
		/// Writes the generated ADC maps into the images of the ADC series, in the order the
		/// images were made (that of view 1): each map's values, rounded to shorts, go into the
		/// image's pixel memory (its length in bytes) through its imaging bulk. The series can then be saved.
		/// </summary>
		private void writeADCImages(lornevia.application.fdm.Image[] outputImages)
		{
			if (m_adcSeries == null || outputImages == null)
				return;
			java.util.List images = m_adcSeries.children();
			for (int i = 0; i < outputImages.Length && i < images.size(); i++)
			{
				float[] pixels = outputImages[i].getPixelData();
				short[] values = new short[pixels.Length];
				for (int j = 0; j < pixels.Length; j++)
					values[j] = (short) java.lang.Math.round(pixels[j]);
				DataNode image = (DataNode) images.get(i);
				imagingContext.bind(image);
				BulkMappingAsync bulk = (BulkMappingAsync)image.aspects(imagingContext).get(0x400D1001);
				bulk.obtain(new ImageWriter(image, values, lornevia.toolkit.utility.LocalMarshal.shortSize, values.Length * lornevia.toolkit.utility.LocalMarshal.shortSize), null);
			}
			ui.Reset();
		}

		/// <summary>
		/// Hands the ADC series to the product's output port to be stored.
		/// </summary>
		public void saveADCImages()
		{
			if (m_adcSeries != null && product != null)
				((Product) product).port("#OutputPort").connect(m_adcSeries);
		}
	}
}
