namespace lornevia.data
{
	using ContextBroker = lornevia.core.ContextBroker;
	using Infospace = lornevia.data.model.Infospace;

	/// <summary>
	/// Hands out the shared Infospace held in a static field, both directly and through the broker
	/// reference.
	/// </summary>
	public class DataSpace : ContextBroker.Reference
	{
		/// <summary>
		/// The infosets of the program's data models, by prefix and namespace. Each namespace names
		/// the infoset document beside the class that holds its tags, which Infospace.loadInfoset
		/// reads; they are read when the infospace is made, so that those classes find them
		/// whichever is used first.
		/// </summary>
		private static readonly string[] infosets = {
			"config", "urn:lornevia.data.Config/config.xml",
			"indexer", "urn:lornevia.data.Indexer/IndexerInfoset.xml",
			"trail", "urn:lornevia.data.Trail/TrailInfoset.xml",
			"viewer", "urn:lornevia.imaging.viewer.Viewer/ViewerInfoset.xml",
			"crossReference", "urn:lornevia.imaging.viewer.CrossReference/CrossReferenceInfoset.xml",
			"interactor", "urn:lornevia.imaging.viewer.KernelInteractor/KernelInteractorInfoset.xml",
			"activator", "urn:lornevia.imaging.activator.Activator/ActivatorInfoset.xml",
			"protocol", "urn:lornevia.imaging.protocol.PresentationEngine/PresentationEngineInfoset.xml",
			"volume", "urn:lornevia.imaging.volume.Renderer3D/Renderer3DInfoset.xml",
			"overlay", "urn:lornevia.imaging.overlay.TissueOverlay/TissueOverlayInfoset.xml",
			"planner", "urn:lornevia.imaging.planner.BasePlanner/BasePlannerInfoset.xml",
			"job", "urn:lornevia.imaging.hardcopy.Job/JobInfoset.xml",
			"sheet", "urn:lornevia.imaging.hardcopy.Infoset/SheetInfoset.xml",
			"filmer", "urn:lornevia.imaging.hardcopy.Filmer/FilmerInfoset.xml",
			"plug", "urn:lornevia.interop.Plug/PlugInfoset.xml",
			"dsb", "urn:lornevia.services.messaging.Bus/BusInfoset.xml",
			"blueprint", "urn:lornevia.application.data.DataDictionary/DataDictionaryInfoset.xml",
			"product", "urn:lornevia.application.core.interfaces.Product/ProductInfoset.xml",
			"host", "urn:lornevia.application.core.interfaces.Host/HostInfoset.xml",
			"interaction", "urn:lornevia.application.services.interactionmgr.InteractionMgr/InteractionInfoset.xml",
		};

		private static readonly Infospace infospace = create();

		/// <summary>The infospace of the data model, with the DICOM data dictionary and the
		/// program's infosets loaded.</summary>
		private static Infospace create()
		{
			Infospace space = new Infospace();
			lornevia.data.dicom.DcmInfoset.load(space);
			for (int i = 0; i < infosets.Length; i += 2)
			{
				// An infoset that an earlier one referred to is loaded already.
				if (space.getInfosetByPrefix(infosets[i]) == null)
					space.loadInfoset(infosets[i], infosets[i + 1]);
			}
			return space;
		}

		public DataSpace()
		{
		}

		public static Infospace instance()
		{
			return infospace;
		}

		public virtual object getReference()
		{
			return infospace;
		}
	}
}
