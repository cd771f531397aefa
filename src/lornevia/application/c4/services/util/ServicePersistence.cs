namespace lornevia.application.c4.services.util
{
	using System;
	using lornevia.c4.services;
	using lornevia.c4.utilities;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.application.core.interfaces;

	/// <summary>
	/// Keeps data sets with the services of the current host (the "#Host" moniker): saves them
	/// (as XML) through its data output service and loads them through its data input service,
	/// waiting for each at most the timeout of its model (seconds), with the user interface blocked
	/// meanwhile when the model's blockUI is 1.
	/// </summary>
	public class ServicePersistence : Persistence, Actor
	{
		private DataSet model;
		private readonly lornevia.application.core.interfaces.Logger logger;

		public ServicePersistence()
		{
			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
		}

		public virtual DataSet getModel()
		{
			return this.model;
		}

		public virtual void setModel(DataSet model)
		{
			this.model = model;
		}

		public virtual bool isSaveSupported()
		{
			return this.getService(DataOutService.SERVICE_NAME) is DataOutService;
		}

		public virtual bool isLoadSupported()
		{
			return this.getService(DataInService.SERVICE_NAME) is DataInService;
		}

		public virtual bool save(String[] identifier, String dicom, DataSet dataSet)
		{
			DataOutService service = this.getService(DataOutService.SERVICE_NAME) as DataOutService;
			if (service == null)
			{
				return false;
			}
			Request request = new Request();
			service.output(identifier, dataSet.toXmlString(), dicom, request);
			return this.wait(request, Model.saveTimeout) && request.succeeded;
		}

		/// <summary>
		/// The data set the input service reads for the identifier and the instance; null when
		/// there is none or it did not come in time.
		/// </summary>
		public virtual DataSet load(String[] identifier, String dicom)
		{
			DataInService service = this.getService(DataInService.SERVICE_NAME) as DataInService;
			if (service == null)
			{
				return null;
			}
			String[] key = new String[identifier.Length + 1];
			Array.Copy(identifier, key, identifier.Length);
			key[identifier.Length] = dicom;
			Request request = new Request();
			service.input(key, request);
			if (!this.wait(request, Model.loadTimeout) || !request.succeeded)
			{
				return null;
			}
			String data = Result.resolveAsString(request.input.getData());
			if (data == null || data.Length == 0)
			{
				return null;
			}
			java.io.Reader reader = new java.io.StringReader(data);
			try
			{
				return (DataSet) DataReader.read(reader, ContextBroker.infospace());
			}
			finally
			{
				reader.close();
			}
		}

		public virtual bool delete(String[] identifier, String dicom)
		{
			DataOutService service = this.getService(DataOutService.SERVICE_NAME) as DataOutService;
			if (service == null)
			{
				return false;
			}
			String[] key = new String[identifier.Length + 1];
			Array.Copy(identifier, key, identifier.Length);
			key[identifier.Length] = dicom;
			return Result.resolveAsBoolean(service.delete(key));
		}

		public virtual bool delete(String dicom)
		{
			DataOutService service = this.getService(DataOutService.SERVICE_NAME) as DataOutService;
			if (service == null)
			{
				return false;
			}
			return Result.resolveAsBoolean(service.delete(dicom));
		}

		private Object getService(String name)
		{
			lornevia.c4.Host host = (lornevia.c4.Host) MonikerMgr.Get("#Host");
			if (host == null)
			{
				return null;
			}
			lornevia.c4.Context context = (lornevia.c4.Context) Result.resolve(host.getContext());
			return Result.resolve(host.getService(name, context));
		}

		/// <summary>
		/// Waits for the request at most the timeout the model's attribute gives; false when it
		/// has not ended by then.
		/// </summary>
		private bool wait(Request request, int timeoutTag)
		{
			int seconds = (this.model != null) ? this.model.getIntAt(timeoutTag, 0, 15) : 15;
			bool blockUI = (this.model != null) && this.model.getIntAt(Model.blockUI, 0, 0) == 1;
			lornevia.util.Postable postmaster = (lornevia.util.Postable) ContextBroker.bindToObject(ContextBroker.POSTMASTER);
			postmaster.wait(request, seconds * 1000, blockUI);
			if (!request.isCompleted())
			{
				this.logger.warning("ServicePersistence: the service did not answer within " + seconds + " s.");
				return false;
			}
			return true;
		}

		public sealed class Model
		{
			public static readonly int saveTimeout = tag("saveTimeout");
			public static readonly int loadTimeout = tag("loadTimeout");
			public static readonly int blockUI = tag("blockUI");

			private static int tag(String name)
			{
				return Infoset.instance.getAttributeDefinition(name).getTag();
			}
		}

		public sealed class Infoset
		{
			public const String prefix = "servicepersistence";
			private const String infosetFile = "ServicePersistenceInfoset.xml";
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(ServicePersistence)), prefix, infosetFile);
		}

		/// <summary>
		/// One save or load: ends when the service tells its final status.
		/// </summary>
		private class Request : lornevia.util.AbstractAsyncResult, OutputService.OutputStatus.Listener, InputService.InputStatus.Listener
		{
			public bool succeeded;
			public InputService.InputStatus input;

			public override Object identity()
			{
				return this;
			}

			public override Object state()
			{
				return this.succeeded;
			}

			public virtual lornevia.c4.AsyncResult progress(OutputService.OutputStatus outputStatus, int[] progress)
			{
				return new CompletedResult(this, null);
			}

			public virtual lornevia.c4.AsyncResult status(OutputService.OutputStatus outputStatus, String status)
			{
				this.ended(status);
				return new CompletedResult(this, null);
			}

			public virtual lornevia.c4.AsyncResult progress(InputService.InputStatus inputStatus, int[] progress)
			{
				return new CompletedResult(this, null);
			}

			public virtual lornevia.c4.AsyncResult status(InputService.InputStatus inputStatus, String status)
			{
				this.input = inputStatus;
				this.ended(status);
				return new CompletedResult(this, null);
			}

			private void ended(String status)
			{
				if ("succeeded".Equals(status) || "failed".Equals(status) || "cancelled".Equals(status))
				{
					this.succeeded = "succeeded".Equals(status);
					this.complete();
				}
			}
		}
	}
}
