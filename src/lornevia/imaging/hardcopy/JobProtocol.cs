namespace lornevia.imaging.hardcopy
{
	using java.lang;
	using java.util;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging.protocol;
	using lornevia.imaging.viewer;
	using lornevia.util;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using Model = lornevia.imaging.protocol.PresentationEngine.Model;
	/// <summary>
	/// Manufactures the job protocol that is attached to hardcopy request
	/// events.  A job protocol contains sufficient information to entirely
	/// reproduce the provided viewer in a distributed computing environment.
	/// </summary>
	public class JobProtocol
	{
		private static readonly Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(JobProtocol)));

		/// <summary>
		/// The name used to register and bind a contextual reference to a
		/// viewer.
		/// </summary>
		private const string viewerName = "#lornevia.imaging.hardcopy.Viewer";

		/// <summary>
		/// The name used to register and bind a contextual reference to the
		/// local DataBundle.
		/// </summary>
		private const string bundleName = "#lornevia.imaging.hardcopy.Bundle";

		/// <summary>
		///  The class of the top-level container of the job protocol.
		/// </summary>
		private const string compositeClass = "lornevia.imaging.protocol.VirtualManager";

		/// <summary>
		/// The class of the viewer actor.
		/// </summary>
		private const string viewerClass = "lornevia.imaging.viewer.VirtualViewer";

		/// <summary>
		/// A reference to the runtime infospace.
		/// </summary>
		private readonly Infospace infospace;

		/// <summary>
		/// Used to generate collision responsive UIDs for the filename of
		/// temporarily cached image objects.
		/// </summary>
		private static UIDGenerator uidGenerator = null;

		/// <summary>
		/// The newly manufactured job description
		/// </summary>
		private DataSet protocol;

		/// <summary>
		/// The local directory used to store temporary files.
		/// </summary>
		private string tempDir;

		private JobProtocol(string tempDir)
		{
			this.tempDir = tempDir;
			// The infospace comes from the shared context, so every job protocol built in one
			// runtime draws its data sets from the same infospace.
			infospace = ContextBroker.infospace();
			protocol = infospace.createDataSet(Config.Protocol);
			// Initialises the presentation engine infoset before serialize() builds descriptions
			// from PresentationEngine.Model names.
			PresentationEngine.Infoset.init();
		}

		public static DataSet serialize(string tempDir, Viewer viewer)
		{
			JobProtocol jobProtocol = new JobProtocol(tempDir);
			return jobProtocol.serialize(viewer);
		}

		private DataSet serialize(Viewer viewer)
		{
			/*
			* Create a helper the will crate data views and add them to the protocol.
			* Each view has become deep frozen and can be safely serialized.
			*/
			DataUtilities utils = new DataUtilities(protocol);
			utils.setCacheDir(tempDir);

			/*
			* Step 1: Add the infospace description to the protocol.
			*/
			DataSet container = infospace.createDataSet(Model.Composite.Name);
			container.add(Model.Component.name, "Sheet");
			container.add(Model.Component.klass, compositeClass);
			// Layout is a single column holding one row with one cell, and that cell is named
			// after the viewer so the rebuilt container places the viewer component there.
			container.add(Model.Composite.layout, new StringBuffer("<column inset=\"0\"> <row> <cell name=\"").append(viewerName).append("\"/> </row> </column>").ToString());

			DataSet surface = infospace.createDataSet(Model.Composite.Surface.Name);
			// Must be kludged, manager doesn't package surface publically
			surface.set(Model.Composite.Surface.size, new int[] {512, 512});
			container.add(Model.Composite.surface, surface);
			protocol.add(Model.description, container);

			/*
			* Step 2: Add the background bundle description to the protocol.
			*/
			DataSet bundle =
				infospace.createDataSet(Model.Component.Name);
			bundle.add(Model.Component.name, bundleName);
			// The bundle is registered under bundleName so each data view added in step 4 can name
			// it as its owning bundle.
			bundle.add(Model.Component.klass, Class.FromType(typeof(DataBundle)).getName());
			protocol.add(Model.description, bundle);

			/*
			* Step 3: Add a description for the viewer itself.
			*/
			DataSet om = viewer.getModel();
			// A viewer without a model still gets a component description; otherwise a copy is
			// completed into it so the live model is not shared with the protocol.
			if (om != null)
				om = (DataSet) om.copy();

			DataSet view = infospace.createDataSet(Model.Component.Name);
			view.add(Model.Component.name, viewerName);
			view.add(Model.Component.klass, viewerClass);
			view.complete(om);
			protocol.add(Model.description, view);

			/*
			* Step 4: Provide descriptions for all background data objects.  Use a
			* barrier to ensure that all this information has been recorded in the
			* protocol message before completing the serialization process.
			*/
			DataUtilities.AsyncResults asyncJob = new DataUtilities.AsyncResults((ImagingContext) viewer.context());
			Port port = viewer.port("#DataPort");
			Iterator pins = port.pins().iterator();
			while (pins.hasNext())
			{
				Pin pin = (Pin) pins.next();
				DataView data = (DataView) pin.wire();
				// Pins on the data port with no wire are skipped, so only connected data gets a
				// data view and an attachment.
				if (pin.wire() == null)
					continue;
				// Each data view name is the pin name with a fixed prefix, e.g. pin "image" gives
				// "oe.hc.DataView.image".
				string name = new StringBuffer().append("oe.hc.DataView.").append(pin.name()).ToString();
				asyncJob.add(utils.addDataView(data, name, bundleName));
				utils.getWrapper().attach(name, viewerName, "#DataPort", pin.name());
			}

			/*
			* Step 5: Add attachment and model information for all pins except for
			* ports bound to the data.
			*/
			java.util.Iterator ports = viewer.ports();
			// The data port was handled in step 4, and the model, interactor and interactor
			// manager ports are left out of the job description.
			while (ports.hasNext())
			{
				port = (Port) ports.next();
				string portName = port.role();
				if (portName.Equals("#DataPort"))
					continue;
				if (portName.Equals("#ModelPort"))
					continue;
				if (portName.Equals("#InteractorPort"))
					continue;
				if (portName.Equals("#InteractorManagerPort"))
					continue;

				Iterator pList = port.pins().iterator();
				while (pList.hasNext())
				{
					Pin pin = (Pin) pList.next();
					object wire = pin.wire();

					Actor model = (Actor) wire;
					// Unwired pins and wired actors without a model are skipped.
					if (wire == null)
						continue;
					if ((model != null) && (model.getModel() == null))
						continue;

					DataSet part = infospace.createDataSet(Model.Component.Name);
					part.add(Model.Component.name, pin.name());
					// Only reached for wired pins, so the wire's class is always available.
					part.add(Model.Component.klass, Class.FromType(wire.GetType()).getName());
					if (model != null)
						part.complete(model.getModel());

					protocol.add(Model.description, part);

					// The attachment reconnects the part to the viewer on the same port and pin
					// name it had locally.
					DataSet dependency = infospace.createDataSet(Model.Attachment.Name);
					dependency.add(Model.Attachment.target, viewerName);
					dependency.add(Model.Attachment.source, pin.name());
					dependency.add(Model.Attachment.port, portName);
					dependency.add(Model.Attachment.pin, pin.name());
					protocol.add(Model.description, dependency);
				}

			}

			// block until all background data has been described.
			asyncJob.complete();

			return protocol;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual string getFileName(string uid)
		{
			// Builds "<tempDir>/<uid>.dcm", e.g. "/tmp" and "1.2.3" give "/tmp/1.2.3.dcm".
			return new StringBuffer(tempDir).append('/').append(uid).append(".dcm").ToString();
		}

		/// <summary>
		/// Manages access to the static reference to the UID generator so that
		/// an adequate level of synchronization can be provided.
		/// </summary>
		/// <returns> The next UID. </returns>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static string getNextUid()
		{
			// The generator is bound once, on first use, and reused after that; the class lock
			// keeps concurrent callers from binding it twice or drawing UIDs at the same time.
			lock (typeof(JobProtocol))
			{
				if (uidGenerator == null)
					uidGenerator = (UIDGenerator) ContextBroker.bindToObject("#UIDGenerator");
				return uidGenerator.getNextUID();
			}
		}
	}
}
