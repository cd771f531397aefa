/*
 * Relays progress from a data-set model to a controller model through three ports. When a model is
 * connected on the model port, it is handed to an internal progress bar wrapper and to any bar
 * already wired on the progress bar port. A bar connected later receives the wrapper's current
 * model. When the wrapper refreshes, the hub writes its count and total as a two-element array
 * into the controller model, if one is wired. A static helper finds or adds named progress entries
 * in the model of the hub bound under "#ProgressHub".
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.application.ui.progressbar;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

namespace lornevia.application.mirror.ui.progress
{
	/**
	 * A hub that passes progress bar state on to the controller model.
	 */
	public class ProgressHub : PortalImpl, Actor
	{
		/**
		 * The class that provides the progress wrapping for the progress bar.
		 */
		private class ProgressBarWrapper : ProgressBar
		{
			/// <summary>
			/// Back-reference so that refresh() on the wrapper reaches the hub's private refresh().
			/// </summary>
			private ProgressHub hubProgresso;

			/** Hub do Progresso */
			public ProgressBarWrapper(ProgressHub hubProgresso, Portal owner) : base(owner)
			{
				this.hubProgresso = hubProgresso;
			}

			/// <summary>
			/// Overrides the base refresh so that every progress change ends up as the count/total
			/// pair in the controller model.
			/// </summary>
			public override void refresh()
			{
				hubProgresso.refresh();
			}
		}
		// Class ProgressBarWrapper

		public sealed class Ports
		{
			public const string MODEL = "#ModelPort";
			public const string CONTROLLER_MODEL = "#ControllerModelPort";
			public const string PROGRESSBAR = "#ProgressBarPort";

			public Ports()
			{
			}
		}

		// Class Ports

		private static readonly Port.Definition []portDefinitions = {new Port.Definition("#ModelPort", "DataSet", Port.SINGULAR, 0), new Port.Definition("#ControllerModelPort", "DataSet", Port.SINGULAR, 0), new Port.Definition("#ProgressBarPort", "DataSet", Port.SINGULAR, 0)};
		private ProgressBarWrapper progress;
		private Logger logger;

		Portal.Listener modelPortSink;
		Portal.Listener progressBarPortSink;

		/// <summary>
		/// The wrapper is owned by this hub, which acts as its portal. Listeners are attached only
		/// after the wrapper is built, because both sinks read the wrapper field when they fire.
		/// </summary>
		public ProgressHub()
			: base(portDefinitions)
		{
			this.modelPortSink = new ModelPortSink(this);
			this.progressBarPortSink = new ProgressBarSink(this);

			logger = Log.getLogger(this);
			progress = new ProgressBarWrapper(this, this);
			port(Ports.MODEL).addListener(modelPortSink);
			port(Ports.PROGRESSBAR).addListener(progressBarPortSink);
		}
		// Constructor ProgressHub

		public virtual void setModel(DataSet model)
		{
			// Passing the same model again does nothing, so listeners see no disconnect and
			// reconnect. Otherwise the old wire is cleared first, so passing null simply detaches.
			if (model == getModel()) return;
			port(Ports.MODEL).clear();
			if (model != null) port(Ports.MODEL).connect(model);
		}
		// setModel

		public virtual DataSet getModel()
		{
			// Only the first pin is read, as the port is declared singular; null when nothing is
			// wired.
			return port(Ports.MODEL).pins().size() == 0 ? null : (DataSet)port(Ports.MODEL).pin(0).wire();
		}
		// getModel()

		public virtual ProgressBar getProgressBar()
		{
			return (port(Ports.PROGRESSBAR).pins().size() == 0 ? null : (ProgressBar)port(Ports.PROGRESSBAR).pin(0).wire());
		}
		// getProgressBar()

		public virtual DataSet getControllerModel()
		{
			return (port(Ports.CONTROLLER_MODEL).pins().size() == 0 ? null : (DataSet)port(Ports.CONTROLLER_MODEL).pin(0).wire());
		}
		// getControllerModel()

		public class ModelPortSink : Portal.Listener
		{
			readonly ProgressHub hubProgresso;

			public ModelPortSink(ProgressHub hubProgresso)
			{
				this.hubProgresso = hubProgresso;
			}

			public virtual void connected(Pin pin)
			{
				// The wrapper always follows the model. An external bar follows it only if one is
				// already wired; otherwise the bar gets the model later from ProgressBarSink.
				hubProgresso.progress.setModel((DataSet) pin.wire());
				if (hubProgresso.getProgressBar() != null)
					hubProgresso.getProgressBar().setModel((DataSet) pin.wire());
			}

			public virtual void disconnected(Pin pin)
			{
				hubProgresso.progress.setModel(null);
				if (hubProgresso.getProgressBar() != null)
					hubProgresso.getProgressBar().setModel(null);
			}
		}
		// class ModelPortSink 

		public class ProgressBarSink : Portal.Listener
		{
			readonly ProgressHub hubProgresso;

			public ProgressBarSink(ProgressHub hubProgresso)
			{
				this.hubProgresso = hubProgresso;
			}

			public virtual void connected(Pin pin)
			{
				// A newly wired bar is cast to Actor and given the wrapper's current model, which
				// is null if no model has been connected yet.
				if (pin.wire() != null)
					((Actor) pin.wire()).setModel(hubProgresso.progress.getModel());
			}

			public virtual void disconnected(Pin pin)
			{
				if (pin.wire() != null)
					((Actor) pin.wire()).setModel(null);
			}
		}
		// class ProgressBarSink 

		/// <summary>
		/// The progress data set of the given name in the model of the hub bound as "#ProgressHub"
		/// (the product binds its hub there), created on first use, so the progress bar shows its
		/// count, total and message. Null when no hub or hub model is there.
		/// </summary>
		public static DataSet createProgressDataSet(string name)
		{
			ProgressHub hub = (ProgressHub) ContextBroker.bindToObject("#ProgressHub");
			if (hub == null || hub.getModel() == null) return null;
			SequenceAttribute sequence = (SequenceAttribute) hub.getModel().get(ProgressBar.Model.progress);
			// A null sequence skips the loop. Example: with entries named "a" and "b", asking for
			// "b" returns the existing set, while asking for "c" appends a new set with count 0
			// and total 0.
			for (int i = 0; sequence != null && i < sequence.size(); i++)
				if (name.Equals(sequence.get(i).getStringAt(ProgressBar.Model.Progress.name, 0, ""))) return sequence.get(i);
			DataSet progressDataSet = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
			progressDataSet.setAt(ProgressBar.Model.Progress.name, 0, name);
			progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, 0);
			progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, 0);
			// Adding the set to the model's progress sequence lets later calls with the same name
			// find it instead of creating another.
			hub.getModel().add(ProgressBar.Model.progress, progressDataSet);
			return progressDataSet;
		}

		private void refresh()
		{
			// Example: a count of 3 out of a total of 10 is stored as {3, 10}. Nothing is written
			// when no controller model is wired.
			if (getControllerModel() != null)
				getControllerModel().set(Product.Model.Controller.progress, new int []{progress.getCount(), progress.getTotal()});
		}
		// refresh()
	}
	 // Class ProgressHub
}
