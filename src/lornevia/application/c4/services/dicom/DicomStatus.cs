namespace lornevia.application.c4.services.dicom
{
	using System;
	using lornevia.c4;
	using lornevia.c4.services;
	using lornevia.c4.utilities;

	/// <summary>
	/// One request of a DICOM output service: the C4 XML it writes, its progress and status, told
	/// to its listeners as they change (the status by its name, see Status), and its result,
	/// which completes with true when the request succeeded.
	/// </summary>
	public abstract class DicomStatus : OutputService.OutputStatus
	{
		public sealed class Status : lornevia.util.IntEnum
		{
			public static readonly Status unknown = new Status("unknown", 0);
			public static readonly Status inprocess = new Status("inprocess", 1);
			public static readonly Status succeeded = new Status("succeeded", 2);
			public static readonly Status failed = new Status("failed", 3);
			public static readonly Status cancelled = new Status("cancelled", 4);

			private Status(String name, int value) : base(name, value)
			{
			}
		}

		protected readonly String output;
		protected readonly Object owner;
		protected Status status;
		protected bool completed;
		protected bool cancelled;
		private int[] progressValue;
		private readonly java.util.ArrayList listeners;
		private readonly SimpleResult outcome;

		public DicomStatus(String output, Object owner)
		{
			this.output = output;
			this.owner = owner;
			this.status = Status.unknown;
			this.progressValue = new int[]{0, 0};
			this.listeners = new java.util.ArrayList();
			this.outcome = new SimpleResult(owner);
		}

		/// <summary>
		/// Completes when the request has ended; its state tells whether it succeeded.
		/// </summary>
		public virtual AsyncResult result()
		{
			return this.outcome;
		}

		public virtual AsyncResult getProgress()
		{
			return new CompletedResult(this.owner, this.progressValue);
		}

		public virtual AsyncResult getStatus()
		{
			return new CompletedResult(this.owner, this.status.ToString());
		}

		public virtual AsyncResult cancel()
		{
			this.cancelled = true;
			return new CompletedResult(this.owner, null);
		}

		public virtual AsyncResult isCancelled()
		{
			return new CompletedResult(this.owner, this.cancelled);
		}

		public virtual AsyncResult succeeded()
		{
			return new CompletedResult(this.owner, this.status == Status.succeeded);
		}

		public virtual AsyncResult addListener(OutputService.OutputStatus.Listener listener)
		{
			if (listener != null && !this.listeners.contains(listener))
			{
				this.listeners.add(listener);
			}
			return new CompletedResult(this.owner, null);
		}

		public virtual AsyncResult removeListener(OutputService.OutputStatus.Listener listener)
		{
			this.listeners.remove(listener);
			return new CompletedResult(this.owner, null);
		}

		/// <summary>
		/// Records the progress (done, total) and tells the listeners.
		/// </summary>
		protected virtual void setProgress(int count, int total)
		{
			this.progressValue = new int[]{count, total};
			Object[] all = this.listeners.toArray();
			for (int i = 0; i < all.Length; i++)
			{
				((OutputService.OutputStatus.Listener) all[i]).progress(this, this.progressValue);
			}
		}

		/// <summary>
		/// Records the status and tells the listeners its name.
		/// </summary>
		protected virtual void setStatus(Status status)
		{
			this.status = status;
			Object[] all = this.listeners.toArray();
			for (int i = 0; i < all.Length; i++)
			{
				((OutputService.OutputStatus.Listener) all[i]).status(this, status.ToString());
			}
		}

		/// <summary>
		/// Ends the request: its result completes with whether it succeeded.
		/// </summary>
		protected virtual void complete()
		{
			this.completed = true;
			this.outcome.complete(this.status == Status.succeeded);
		}
	}
}
