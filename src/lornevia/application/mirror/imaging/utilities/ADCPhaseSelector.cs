/*
 * Connects the phase port to one or two views of the mirrored source series. reconfigurePhases
 * clears the port and needs at least two phase entries in the model. For a source with several
 * views it reads two view indices and pin names and wires them, swapping the views when
 * checkADCOrder finds the first view's middle image not darker than the second's. A single-view
 * source connects only the first phase entry.
 */
namespace lornevia.application.mirror.imaging.utilities
{
	using lornevia.application.core.utilities;
	using lornevia.application.mirror.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.imaging;

	using System;
	using lornevia.data;
	using lornevia.util;
	using lornevia.imaging.activator;
	using lornevia.imaging.viewer;
	using lornevia.core;
	public class ADCPhaseSelector : PhaseSelector, Portal, Actor
	{
		public ADCPhaseSelector() : base()
		{
		}
		public override void  reconfigurePhases()
		{
			// Clearing first means every early return leaves the port with no connections.
			port(PHASE).clear();
			DataSet model = getModel();
			DataNode series_srcN = getInputSeries();
			if (series_srcN == null)
				return ;
			Series mirrorSource = mirrorContext.getSeries(series_srcN);
			// Two phase entries are required even when the source has only one view.
			if (!model.contains(Model.phase) || model.sizeOf(Model.phase) < 2)
				return ;
			DataSet ds1 = model.getDataSetAt(Model.phase, 0);
			DataSet ds2 = model.getDataSetAt(Model.phase, 1);


			//ADC sequence
			if (mirrorSource.getViewCount() > 1)
			{
				// Missing indices default to views 0 and 1.
				int index1 = ds1.getIntAt(Model.Phase.phaseIndex, 0, 0);
				int index2 = ds2.getIntAt(Model.Phase.phaseIndex, 0, 1);
				// In normal order the first pin gets view index1 and the second view index2;
				// otherwise the two pins are swapped.
				if (this.checkADCOrder(mirrorSource.review(index1), mirrorSource.review(index2)))
				{
					System.String pname1 = ds1.getStringAt(Model.Phase.phasePin, 0, "");
					port(PHASE).connect(pname1, mirrorSource.review(index1));
					pname1 = ds2.getStringAt(Model.Phase.phasePin, 0, "");
					port(PHASE).connect(pname1, mirrorSource.review(index2));
				}
				else
				{
					System.String pname2 = ds1.getStringAt(Model.Phase.phasePin, 0, "");
					port(PHASE).connect(pname2, mirrorSource.review(index2));
					pname2 = ds2.getStringAt(Model.Phase.phasePin, 0, "");
					port(PHASE).connect(pname2, mirrorSource.review(index1));
				}
			}
			else
			{
				int index = ds1.getIntAt(Model.Phase.phaseIndex, 0, 0);
				System.String pname = ds1.getStringAt(Model.Phase.phasePin, 0, "");
				port(PHASE).connect(pname, mirrorSource.review(index));
			}
		}
		/// <summary> Check whether the ADC dataView is reversed.</summary>
		/// <returns> true : the normal order
		/// false: the reversed order</returns>		
		private bool checkADCOrder(DataView dataView1, DataView dataView2)
		{
			int consensusSize = dataView1.length(0);
			bool isNormalOrder = true;
			// The middle index comes from the first view's length and is used for both views: 25
			// images gives midIdx 12.
			int midIdx = consensusSize / 2;
			Measurer measurer = new Measurer();
			DataNode image1 = dataView1.image(new DataPoint(midIdx));
			DataNode image2 = dataView2.image(new DataPoint(midIdx));
			// If either middle image is missing the order is taken as normal.
			if (image1 == null || image2 == null)
				return isNormalOrder;
			double mean1 = measurer.pixelBiasedMean(image1);
			double mean2 = measurer.pixelBiasedMean(image2);
			// Equal means count as reversed order.
			if (mean1 < mean2)
				isNormalOrder = true;
			else
				isNormalOrder = false;
			return isNormalOrder;
		}
	}
}
