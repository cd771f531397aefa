namespace lornevia.application.imaging.interactors
{
	using System;
	using com.ms.vjsharp;
	using java.lang;
	using System = global::System;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.imaging;
    using lornevia.imaging.viewer;
    using lornevia.imaging.volume;
    using lornevia.util;
	
	public class AddTissue:GraphicAnnotation , lornevia.imaging.volume.VolumeCurrencyAttachable
	{
		public AddTissue() : base()
		{
			volume = null;
			logger = Log.getLogger(this);
		}
		/// <summary>
		/// Builds the shared template once under a lock on the one-slot array; later calls return
		/// the cached set.
		/// </summary>
		private static DataSet template()
		{
			lock (_template)
			{
				if (_template[0] == null)
				{
					lornevia.data.model.Infoset set = ContextBroker.infospace().getInfosetByPrefix("interactor");
					if (set != null)
					{
						AttributeDefinition def = set.getAttributeDefinition("currentShape");
						// Registers the "currentShape" attribute only when the interactor infoset
						// lacks it, so repeat setups don't add it twice.
						if (def == null)
						{
							def = set.addAttributeDefinition("currentShape", curShapeTag, 256, 1, 1);
							set.reconfigure();
							ContextBroker.infospace().createDataAttribute(def, 256);
						}
					}
					// Loaded even when the "interactor" infoset is absent; only the attribute
					// registration is skipped.
					_template[0] = LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(AddTissue)), "AddTissue.root", "AddTissue.graft", "resources/AddTissue.xml");
				}
			}
			return _template[0];
		}
		public override DataSet complete(DataSet model)
		{
			model.complete(template());
			return model;
		}
		
		/// <summary> solicits a new Mode name. Normally, the subject
		/// simply accepts the candidates as its actual mode names.
		/// But override this method and solicit when additional
		/// candidate names are provided by the observer entities
		/// rather than supplied by the subject itself.
		/// </summary>
		public override System.String solicit(System.String[] candidates)
		{
			// With no image there is no mode to offer.
			if (image() == null)
				return null;
			if (candidates.Length > 0)
			{
				DataSet mode;
				// Takes the first mode whose name matches the first candidate.
				mode = ((DataSet[]) getModel().select(".//interactor:Mode[config:name='" + candidates[0] + "']"))[0];
				if (mode != null)
				{
					DataSet render3D = ((DataSet[]) image().select(".//volume:Render3D"))[0];
					if (render3D != null)
					{
						// When the render mode is "VOLUME" (any case) the candidate is refused and
						// null is returned.
						System.String mipMode = render3D.getStringAt(537350473, 0, "");
						if (System.String.Equals(mipMode, "VOLUME", System.StringComparison.OrdinalIgnoreCase))
							return null;
					}
				}
			}
			 // An empty candidate array reaches here and throws an index error.
			 return candidates[0];
		}
		
		/// <summary> toModalityUnits takes a pixel value and converts it to MODALITY units
		/// (as opposed there to be greyscale Value of Interest (VOI) being applied in VolRender)
		/// Note: this is a small fudge because this is what the VolRender Display annotation does..
		/// hmmm this probably isn't the best solution, but this is quick...
		/// </summary>
		/// <param name="pixelValue">the value which is the current state of the cursor
		/// </param>
		/// <param name="ps">the pixel spectrum which is used to colour the Value of interest
		/// </param>
		/// <returns> the pixelValue within terms of MODALITY units (ie. for CT => HU value)
		/// </returns>
		private int toModalityUnits(double pixelValue, DataSet ps)
		{
			// Without a modality transform in the spectrum the pixel value is only converted to an
			// int.
			if (ps == null || !ps.contains(536940648))
			{
				return com.ms.vjsharp.util.Utilities.doubleToInt(pixelValue);
			}
			else
			{
				return com.ms.vjsharp.util.Utilities.doubleToInt(ModalityTransform.toModalityValue(ps.getDataSetAt(536940648, 0), pixelValue));
			}
		}
		
		/// <summary>Method which retrieves the currency selection port upon attachment.
		/// Currency selection port provides the currently selected Volume.
		/// </summary>
		/// <param name="pin">
		/// </param>
		/// <seealso cref="detached">
		/// </seealso>
		public override void  attached(Pin pin)
		{
			base.attached(pin);
			Portal portal = pin.port().actor;
			// Only a CurrencySelection portal is remembered; other pins leave it unchanged.
			if (portal is CurrencySelection)
				currencySelection = (CurrencySelection) portal;
		}
		
		/// <summary>Method which resets the volume that is attached to this interactor when
		/// the currency selection port is expired.
		/// </summary>
		/// <seealso cref="attached">
		/// </seealso>
		public override void  detached(Pin pin)
		{
			base.detached(pin);
			Portal portal = pin.port().actor;
			// Clears state only for the selection that was attached, so detaching another port
			// keeps the volume.
			if ((portal is CurrencySelection) && (portal == currencySelection))
			{
				currencySelection = null;
				volume = null;
			}
		}
		
		/// <summary>Occurance of a change in the domain of currency
		/// relationship change. Sets the local volume reference
		/// to the currently selected volume.
		/// </summary>
		public virtual void  occurred(System.Object sender, VolumeCurrencyChangeEvent e)
		{
			// Every volume change in the event is applied in order, so the last one wins.
			for (int i = 0; i < e.size(); i++)
			{
				VolumeCurrencyChange vcc = e.get(i);
				CurrencyChange change = vcc.change();
				if (change == CurrencyChange.Volume)
				{
					volume = vcc.getDataSet();
				}
			}
		}
		private static lornevia.application.core.interfaces.Logger logger;
		private static readonly DataSet[] _template = new DataSet[1];
		public CurrencySelection currencySelection;
		public DataSet volume;
	}
}
