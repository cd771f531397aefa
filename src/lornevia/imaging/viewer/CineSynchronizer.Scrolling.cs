namespace lornevia.imaging.viewer
{
	using lornevia.core;
	using lornevia.data.model;

	public partial class CineSynchronizer
	{
		private readonly CineSynchronizer.ScrollAbsorber scrollAbsorber;

		/// <summary> The first data set the query finds from the given one, or null. </summary>
		private DataSet selectDataSet(DataSet from, System.String xpath)
		{
			DataEntity[] found = from.select(xpath);
			return (found.Length > 0 && found[0] is DataSet) ? (DataSet) found[0] : null;
		}

		/// <summary>
		/// The slave on the pin named by the model's scroll pin drives the cine position: its
		/// control indexer model is watched, and kept under PROP_CONTROL_INDEXER on the
		/// multiplexor for the switchers; without such a slave nothing scrolls the cine.
		/// </summary>
		private void setupScrolling()
		{
			controlIndexer.removeListener(onScrollerChanged);
			scrollSlave = null;
			DataSet indexerModel = null;
			Port slavePort = port(Model.PORT_SLAVE);
			Pin pin = slavePort == null ? null : slavePort.pin(scrollPin);
			DataSet renderer = pin == null ? null : getRenderer(pin.wire());
			for (int i = 0; renderer != null && i < slaves.size(); i++)
			{
				if (((DataSentry) slaves.get(i)).getDataSet() == renderer)
				{
					scrollSlave = renderer;
					break;
				}
			}
			if (scrollSlave != null)
				indexerModel = selectDataSet(scrollSlave, "config:property/config:Property[config:name='#Indexer']");
			controlIndexer.setDataSet(indexerModel);
			if (indexerModel != null)
			{
				controlIndexer.addListener(onScrollerChanged);
				mx.getAssociation().put(PROP_CONTROL_INDEXER, indexerModel);
				scrollAbsorber.postpone();
			}
			else
			{
				mx.getAssociation().remove(PROP_CONTROL_INDEXER);
			}
		}

		public partial class SlaveChangeListener
		{
			/// <summary>
			/// A new state list of a slave (its aspect 2, unless set by reconfigure itself) asks
			/// for the union of the states to be rebuilt.
			/// </summary>
			public virtual void occurred(System.Object source, StateChangeEvent stateEvent)
			{
				if (enclosingInstance.slaveChangesInterrupted)
					return;
				for (int i = 0; i < stateEvent.size(); i++)
				{
					if (stateEvent.get(i) is AspectStateChange && ((AspectStateChange) stateEvent.get(i)).tag() == 2)
					{
						enclosingInstance.asynchReconfigure();
						break;
					}
				}
			}
		}
	}
}
