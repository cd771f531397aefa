namespace lornevia.application.c4.services.dicom
{
	using System;
	using lornevia.c4;
	using lornevia.c4.utilities;
	using lornevia.core;

	/// <summary>
	/// What the DICOM output services share: their portal (a model port), their model, the host
	/// and context they serve, their name and their logger.
	/// </summary>
	public class DicomServiceCore : PortalImpl
	{
		public readonly lornevia.application.core.interfaces.Logger logger;
		private Host host;
		private lornevia.c4.Context context;

		public DicomServiceCore() : base(new Port.Definition[]{new Port.Definition("#ModelPort", 1)})
		{
			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
		}

		public virtual AsyncResult getName()
		{
			return new CompletedResult(this, lornevia.c4.services.DICOMOutService.SERVICE_NAME);
		}

		public virtual AsyncResult setHost(Host host)
		{
			this.host = host;
			return new CompletedResult(this, null);
		}

		public virtual AsyncResult getHost()
		{
			return new CompletedResult(this, this.host);
		}

		public virtual AsyncResult setContext(lornevia.c4.Context context)
		{
			this.context = context;
			return new CompletedResult(this, null);
		}

		public virtual AsyncResult getContext()
		{
			return new CompletedResult(this, this.context);
		}
	}
}
