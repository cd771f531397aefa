/*
 * Builds a binary volume from one user's contour bitplanes over the images of a data view. The
 * constructor takes the toolkit from the volume context, creates a reconstructor and, in
 * setInputGraphics, adds one bitplane for each image that has one, placed at that image's patient
 * position converted to stack coordinates. The reconstructor then becomes the volume's source.
 * BitplaneInfo keeps each image with its bitplane and contour lists so findBitplane can look a
 * bitplane up by image and clear can detach everything again.
 */
namespace lornevia.application.mirror.imaging.utilities
{
    using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.imaging;
	using lornevia.imaging.volume;
	using lornevia.toolkit;
	using lornevia.toolkit.imaging;
	using static lornevia.toolkit.imaging.Topology;
	using java.util;
    using System.ComponentModel;
	public class BinaryVolumeExt : BinaryVolume
	{
		private class BitplaneInfo
		{


            [EditorBrowsable(EditorBrowsableState.Never)]

			private BinaryVolumeExt ct;
			private Bitplane bitplane;
			/// <summary>
			/// Filled by VolumeRECISTMeasure.getBitplane and kept only so clear can disconnect them
			/// later.
			/// </summary>
			private ArrayList bpIncludeList;
			private ArrayList bpExcludeList;
			private DataNode image;
			public BitplaneInfo(BinaryVolumeExt enclosing_instance, DataNode img, Bitplane bp, ArrayList bpIncludeList, ArrayList bpExcludeList)
			{
				this.ct = enclosing_instance;
				bitplane = bp;
				image = img;
				this.bpIncludeList = bpIncludeList;
				this.bpExcludeList = bpExcludeList;
			}
			public virtual Bitplane getBitplane()
			{
				return bitplane;
			}
			public virtual void  setBitplane(Bitplane bp)
			{
				bitplane = bp;
			}
			public virtual DataNode getImage()
			{
				return image;
			}
			public virtual void  setImage(DataNode img)
			{
				image = img;
			}
			public virtual void  clear()
			{
				VolumeRECISTMeasure.disconnectBitplanes(bpIncludeList);
				VolumeRECISTMeasure.disconnectBitplanes(bpExcludeList);
			}
		}
		private Reconstructor recon;
		private ArrayList bpInfoList;
		private ImagingContext imagingContext;
		private ImagingConnection toolkit;
		private DataView dataView;
		private Logger logger;
		/// <summary>
		/// The base class gets the toolkit from the same #VolumeContext lookup that is repeated
		/// below for the reconstructor.
		/// </summary>
		public BinaryVolumeExt(DataView dataView, System.String userName, StackTransform stackTransform) : base((ImagingConnection) ((VolumeContext) ContextBroker.bindToObject("#VolumeContext")).get("#Toolkit"))
		{
            logger = Log.getLogger(this);

			imagingContext = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
            
			VolumeContext volumeContext = (VolumeContext) ContextBroker.bindToObject("#VolumeContext");
			this.toolkit = (ImagingConnection) volumeContext.get("#Toolkit");
			recon = lornevia.toolkit.imaging.Reconstructor.newInstance(this.toolkit);
			bpInfoList = new ArrayList();
			this.dataView = dataView;
			setInputGraphics(userName,stackTransform);
		}

		public virtual Bitplane findBitplane(DataNode img)
		{
			// Linear search matching images with SoftcopyPresentation.isEqual; the first match
			// wins, and images that had no bitplane give null.
			if (bpInfoList == null)
				return null;
			for (int i = 0; i < bpInfoList.size(); i++)
			{
				BinaryVolumeExt.BitplaneInfo bpInfo = ((BinaryVolumeExt.BitplaneInfo) bpInfoList.get(i));
				if (SoftcopyPresentation.isEqual(bpInfo.getImage(), img))
					return bpInfo.getBitplane();
			}
			return null;
		}

		/// <summary>
		/// Feeds the reconstructor: for every image of the data view, the bitplane of the user's
		/// contours (includes less excludes) at the image's position in the stack; the reconstructor
		/// is then the source of this volume.
		/// </summary>
		private void setInputGraphics(System.String userName, StackTransform stackTransform)
		{
			for (int i = 0; i < dataView.length(0); i++)
			{
				DataPoint point = new DataPoint(i);
				DataNode image = dataView.image(point);
				ArrayList bpIncludeList = new ArrayList();
				ArrayList bpExcludeList = new ArrayList();
				Bitplane bitplane = VolumeRECISTMeasure.getBitplane(imagingContext, dataView.presentation(point), userName, bpIncludeList, bpExcludeList);
				// Images without contours for this user are skipped and get no entry in
				// bpInfoList.
				if (bitplane == null)
					continue;
				bpInfoList.add(new BinaryVolumeExt.BitplaneInfo(this, image, bitplane, bpIncludeList, bpExcludeList));
				// The first three values of the image position are taken as x, y and z in patient
				// coordinates and mapped into the stack.
				double[] position = (double[]) image.get(Dicom.imagePositionPatient).toArray();
				recon.addInput(bitplane, stackTransform.patientToStack(new lornevia.toolkit.utility.Vector(position[0], position[1], position[2])));
			}
			// The source is set only after all inputs have been added.
			setSource(recon);
		}

		public virtual DataView getDataView()
		{
			return dataView;
		}

		public virtual void  clear()
		{
			// The volume is detached from the reconstructor before its input is cleared.
			setSource(null);
			// The reconstructor's "dataInfos" object is only cleared by an explicit clearInput();
			// without it that memory leaks.
			recon.clearInput();
			// Each bitplane loses its source and modifier before its include and exclude lists are
			// disconnected.
			for (int i = 0; i < bpInfoList.size(); i++)
			{
				BinaryVolumeExt.BitplaneInfo bpInfo = ((BinaryVolumeExt.BitplaneInfo) bpInfoList.get(i));
				Bitplane bp = bpInfo.getBitplane();
				bp.setSource(null);
				bp.setModifier(null);
				bpInfo.clear();
			}

			//Clear Bitplane info
			bpInfoList.clear();
		}
	}
}
