using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.application.core.exceptions;
using lornevia.application.data;

namespace lornevia.application.ui.spy
{
	public partial class SpyCore
	{
		/// <summary>
		/// A spy on a model port over the application's data context: its control model, its DICOM
		/// cluster and every model the context's broker names.
		/// </summary>
		public SpyCore(Portal owner)
			: base(owner, new Port.Definition[] {
				new Port.Definition(Spy.Ports.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }) })
		{
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			dataContext = (DataContext) ContextBroker.bindToObject("@Application.DataBackbone");
			modelPortSink = new ModelPortListener(this);
			model = new DataDomainSentry(new AcceptAllQualifier(this));
			modelSink = new ModelStateListener(this);
			dataBrokerSink = new DataBrokerListener(this);
			port(Spy.Ports.MODEL).addListener(modelPortSink);
			model.addListener(modelSink);
			if (dataContext != null)
				dataContext.addListener(dataBrokerSink);
		}

		/// <summary>
		/// Writes the XML of the entity on show to the file that the model names.
		/// </summary>
		private void dump()
		{
			string file = (getModel() == null) ? "" : getModel().getStringAt(Spy.Model.dumpFile, 0, "");
			DataEntity entity = getEntity();
			if (file.Equals("") || entity == null)
			{
				return;
			}
			try
			{
				System.IO.File.WriteAllText(file, entity.toXmlString());
				logger.info("Dumped to [" + file + "].");
			}
			catch (System.Exception e)
			{
				logger.error("Dump to [" + file + "] failed: " + e.Message);
				throw new AppIOException(e.Message);
			}
		}
	}
}
