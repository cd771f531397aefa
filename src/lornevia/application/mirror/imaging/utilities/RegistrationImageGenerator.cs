/*
 * Generates one image for each slot of the output data views connected to this portal, from the
 * paired input views. The images are rendered through an internal Renderer3D and are driven by the
 * registration model's rotation and translation. generateImages checks the model and the port
 * lists, then starts generateImage. Each render finish hands the rendered image to a
 * SecondaryCapture; each finished capture advances the shared cursor (dataViewIndex,
 * currentImage), reports progress and posts the next generateImage call through the postmaster.
 * Input and output views are matched by list position, so the run needs the same number of each.
 */
using System;
namespace lornevia.application.mirror.imaging.utilities
{
	/// <summary> This class generates 2D MPR images </summary>
	public partial class RegistrationImageGenerator:lornevia.core.Portal, lornevia.core.Actor
	{
		/// <summary>
		/// These role names name this portal's ports and are also passed to renderer3D.port(...),
		/// so the renderer's model and input ports are reached with the same strings.
		/// </summary>
		public const System.String MODEL = "#ModelPort";
		public const System.String INPUT = "#InputPort";
		public const System.String OUTPUT = "#OutputPort";
		/// <summary> Get ports of this portal.
		///
		/// </summary>
		/// <returns> iterator over the ports.
		/// </returns>
		public virtual java.util.Iterator ports()
		{
			// Each Portal member here delegates to the PortalImpl built in the constructor.
			return portal.ports();
		}
		
		/// <summary> Get port of this portal.
		///
		/// </summary>
		/// <param name="name">name of the port.
		/// </param>
		/// <returns> port which has such a name.
		/// </returns>
		public virtual lornevia.core.Port port(System.String name)
		{
			return portal.port(name);
		}
		
		/// <summary> Add a port to this portal.
		///
		/// </summary>
		/// <param name="defn">designates the characteristics of the port to be created.
		/// </param>
		public virtual void  addPort(lornevia.core.Port.Definition defn)
		{
			portal.addPort(defn);
		}
		
		/// <summary> Test if this portal contains a certain port.
		///
		/// </summary>
		/// <param name="role">role of the port.
		/// </param>
		/// <returns> true if it contains the port.
		/// </returns>
		public virtual bool containsPort(System.String role)
		{
			return portal.containsPort(role);
		}
		
		/// <summary> Reset this portal and all ports connected to it.
		/// </summary>
		public virtual void  clear()
		{
			portal.clear();
		}
		
		/// <summary>Impelementation field.
		/// </summary>
		public lornevia.core.PortalImpl portal;
		
		/// <summary> Add a listener to this portal to observe activities.
		/// </summary>
		public virtual void  addListener(lornevia.core.Portal.Listener listener)
		{
			portal.addListener(listener);
		}
		
		/// <summary> Remove a listener to this portal.
		/// </summary>
		public virtual void  removeListener(lornevia.core.Portal.Listener listener)
		{
			portal.removeListener(listener);
		}
		/// <summary> Constructor
		/// </summary>
		public RegistrationImageGenerator():base()
		{
			// The model port takes a single DataSet (count 1), while the input and output ports
			// take DataView objects up to Int32.MaxValue connections.
			lornevia.core.Port.Definition[] definitions = new lornevia.core.Port.Definition[3];
			definitions[0] = new lornevia.core.Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))});
			definitions[1] = new lornevia.core.Port.Definition(INPUT, false, System.Int32.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.DataView))});
			definitions[2] = new lornevia.core.Port.Definition(OUTPUT, false, System.Int32.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.DataView))});
			// The portal has to exist before the port listeners below are attached, because they
			// are reached through portal.port(...).
			portal = new lornevia.core.PortalImpl(this, definitions);
			// The sentry is given a qualifier whose belongs() returns true, so every candidate
			// data set is accepted.
			model = new lornevia.data.model.DataDomainSentry(new ModelQualifier(this));
			modelPortSink = new ModelPortSink(this);
			inputPortSink = new InputPortSink(this);
			outputPortSink = new OutputPortSink(this);
			renderer3DListener = new Renderer3DFinishSink(this);
			secondaryCaptureSink = new SecondaryCaptureSink(this);
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			// connected ports
			portal.port(INPUT).addListener(inputPortSink);
			// These sinks keep inputDataViewList, outputDataViewList and the model sentry in step
			// with what is wired to each port.
			portal.port(OUTPUT).addListener(outputPortSink);
			portal.port(MODEL).addListener(modelPortSink);
			
			// initilization dataviewlet list
			inputDataViewList = new System.Collections.ArrayList();
			
			outputDataViewList = new System.Collections.ArrayList();
			
			// initialize 3D renderer
			renderer3D = new lornevia.imaging.volume.Renderer3D();
			
			// The renderer's model is a new set holding one activation data set with fixed tag
			// values, connected to the renderer's model port on pin "0".
			lornevia.data.model.DataSet set = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Set);
			lornevia.data.model.DataSet activation = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Activation);
			activation.setAt(1074221066, 0, ("0"));
			activation.setAt(1074221067, 0, 0);
			set.@set(1074221088, new lornevia.data.model.DataSet[]{activation});
			
			// Rendered images arrive in renderDataView through the renderer's "#RenderPort"; it is
			// cleared after each capture.
			renderer3D.port(MODEL).connect("0", set);
			renderDataView = new lornevia.data.DataViewlet();
			
			renderer3D.port("#RenderPort").connect("0", renderDataView);
			// The imaging context is later used to bind SecondaryCapture and read raster aspects,
			// and the postmaster is used to queue the next image.
			imagingContext = (lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext");
			postmaster = (lornevia.toolkit.Postmaster) lornevia.core.ContextBroker.bindToObject("#Postmaster");
			measurer = new lornevia.imaging.Measurer();
			
			measurer.setBlocking(true);
			// The render template is loaded lazily on the first generateImages call.
			render3DTemplate = null;
		}
		
		
		/// <summary>
		/// Returns the data set on pin 0 of the model port, or null when nothing is connected.
		/// </summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			lornevia.core.Port m_port = port(MODEL);
			return (m_port.count() <= 0)?null:((lornevia.data.model.DataSet) m_port.pin(0).wire());
		}
		
		/// <summary>
		/// Returns early when the same reference is already connected. Otherwise the old set is
		/// disconnected before the new one is connected, so the single-connection model port never
		/// holds two sets.
		/// </summary>
		public virtual void  setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet current = getModel();
			if (current == model)
				return;
			if (current != null)
				port(MODEL).disconnect(current);
			if (model != null)
				port(MODEL).connect(model);
		}
		/// <summary> Assign a listener.
		/// </summary>
		public virtual void  generateImages(Listener listener)
		{
			// Loaded once and then kept for later runs.
			if (render3DTemplate == null)
				render3DTemplate = lornevia.util.Preference.getTemplate(RegistrationImageGenerator.Infoset.klass(), "ImageGeneratorRender3D.template", "ImageGeneratorRender3D.graft", "render3D.xml");
			this.listener = listener;
			lornevia.data.model.DataSet model = getModel();
			// Nothing starts, and the listener is not called, unless a model is connected and at
			// least one input view exists. The input and output view counts must also be equal,
			// rotation must have 9 values and translation must have 3.
			if (model == null || inputDataViewList.Count == 0 || (inputDataViewList.Count != outputDataViewList.Count) || (!model.contains(RegistrationImageGenerator.Model.rotation)) || (model.sizeOf(RegistrationImageGenerator.Model.rotation) != 9) || (!model.contains(RegistrationImageGenerator.Model.translation)) || (model.sizeOf(RegistrationImageGenerator.Model.translation) != 3))
				return ;
			// totalImages is the sum of length(0) over all output views. For example, views of
			// lengths 3 and 2 give 5, which is the denominator passed to progress.
			countImages = 0;
			totalImages = 0;
			int i;
			for (i = 0; i < outputDataViewList.Count; i++)
			{
				lornevia.data.DataView dv = (lornevia.data.DataView) outputDataViewList[i];
				totalImages += dv.length(0);
			}
			// The 9 rotation values are read row by row: rotation[i*3+j] goes to row i, column j,
			// so index 5 lands in row 1, column 2.
			translation = new lornevia.toolkit.utility.Vector((double[]) model.get(RegistrationImageGenerator.Model.translation).toArray());
			double[] rotation = (double[]) model.get(RegistrationImageGenerator.Model.rotation).toArray();
			rotationMatrix = new lornevia.toolkit.utility.Matrix();
			for (i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					rotationMatrix.set(i, j, rotation[i * 3 + j]);
				}
			}
			// The run always starts at the first slot of the first output view, paired with the
			// first input view.
			dataViewIndex = 0;
			currentImage = 0;
			// connect the dataViewlet on the render3d port
			lornevia.data.DataView dataView = (lornevia.data.DataView) inputDataViewList[dataViewIndex];
			
			// The renderer input is cleared before connecting, so only one input view is bound on
			// pin "0" at a time.
			renderer3D.port(INPUT).clear();
			renderer3D.port(INPUT).connect("0", dataView);
			densityRange = getDensityRange(dataView);
			// generate the images
			generateImage();
		}
		
		/// <summary>
		/// Binds a SecondaryCapture to the output image and sets its output raster's input mode to
		/// false. It then moves the rendered image's raster exporter over as the capture source.
		/// Completion is reported to secondaryCaptureSink, which continues the run.
		/// </summary>
		private void  startCapture(lornevia.data.model.DataNode mprImage, lornevia.data.model.DataNode outputImage)
		{
			secondaryCapture = (lornevia.imaging.SecondaryCapture) imagingContext.bind(outputImage, "SecondaryCapture");
			
			lornevia.toolkit.imaging.Raster raster = (lornevia.toolkit.imaging.Raster) outputImage.aspects(imagingContext).get(1074598148);
			raster.setInputMode(false);
			lornevia.toolkit.imaging.Raster mprRaster = (lornevia.toolkit.imaging.Raster) mprImage.aspects(imagingContext).get(1074598148);
			lornevia.toolkit.imaging.Topology.RasterExporter mprRasterExporter = mprRaster.getInput();
			// The exporter is read first and then the MPR raster's input is set to null, so the
			// exporter now feeds only the capture source.
			mprRaster.setInput(null); // get the mprinput
			lornevia.util.AsyncResult result = secondaryCapture.setSource(mprRasterExporter);
			result.notify(secondaryCaptureSink);
		}
		
		/// <summary>
		/// Acts only when the renderer input has a connection. It then clears that input and the
		/// rendered output view.
		/// </summary>
		private void  disconnectRenderer3D()
		{
			if (renderer3D.port(INPUT).count() > 0)
			{
				renderer3D.port(INPUT).clear();
				renderDataView.clear();
			}
		}
		
		/// <summary>
		/// Tracks the model port. A connected set is completed against a fresh template copy and
		/// then handed to the model sentry, and a disconnect empties the sentry.
		/// </summary>
		public class ModelPortSink : lornevia.core.Portal.Listener
		{
			public ModelPortSink(RegistrationImageGenerator enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			
			private RegistrationImageGenerator enclosingInstance;
			public RegistrationImageGenerator Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			private void  InitBlock(RegistrationImageGenerator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual void  connected(lornevia.core.Pin pin)
			{
				lornevia.data.model.DataSet set = (lornevia.data.model.DataSet) pin.wire();
				// A pin without a wired set is ignored.
				if (set == null)
					return ;
				set.complete(RegistrationImageGenerator.Model.template());
				Enclosing_Instance.model.setDataSet(set);
			}
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				Enclosing_Instance.model.setDataSet(null);
			}
		}
		/// <summary>
		/// Adds each connected input view to inputDataViewList and removes it on disconnect.
		/// Because pairing is by list position, any removal shifts the pairing of later views.
		/// </summary>
		public class InputPortSink : lornevia.core.Portal.Listener
		{
			public InputPortSink(RegistrationImageGenerator enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			
			private RegistrationImageGenerator enclosingInstance;
			public RegistrationImageGenerator Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			private void  InitBlock(RegistrationImageGenerator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual void  connected(lornevia.core.Pin pin)
			{
				lornevia.data.DataView dv = (lornevia.data.DataView) pin.wire();
				Enclosing_Instance.inputDataViewList.Add(dv);
			}
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				lornevia.data.DataView dv = (lornevia.data.DataView) pin.wire();
				// ArrayList.Remove drops only the first matching entry. After that the renderer is
				// unhooked, ending any binding to a view that may have been removed.
				Enclosing_Instance.inputDataViewList.Remove(dv);
				Enclosing_Instance.disconnectRenderer3D();
			}
		}
		/// <summary>
		/// Mirrors InputPortSink for outputDataViewList, the list whose lengths define how many
		/// images each step writes.
		/// </summary>
		public class OutputPortSink : lornevia.core.Portal.Listener
		{
			public OutputPortSink(RegistrationImageGenerator enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			
			private RegistrationImageGenerator enclosingInstance;
			public RegistrationImageGenerator Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			private void  InitBlock(RegistrationImageGenerator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual void  connected(lornevia.core.Pin pin)
			{
				lornevia.data.DataView dv = (lornevia.data.DataView) pin.wire();
				Enclosing_Instance.outputDataViewList.Add(dv);
			}
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				lornevia.data.DataView dv = (lornevia.data.DataView) pin.wire();
				Enclosing_Instance.outputDataViewList.Remove(dv);
				Enclosing_Instance.disconnectRenderer3D();
			}
		}
		/// <summary>
		/// Runs when the renderer finishes an image. It takes the matching slot of the current
		/// output view and copies the rendered value of tag 2625619 into it when present, then
		/// starts the capture.
		/// </summary>
		public class Renderer3DFinishSink : lornevia.imaging.volume.Renderer3D.FinishOperation.Listener
		{
			public Renderer3DFinishSink(RegistrationImageGenerator enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			
			private RegistrationImageGenerator enclosingInstance;
			public RegistrationImageGenerator Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			private void  InitBlock(RegistrationImageGenerator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual void  occurred(lornevia.data.model.DataSet mprImage, lornevia.data.model.Context context)
			{
				// The sink is removed from the finish operation first, so one render produces one
				// capture.
				lornevia.imaging.volume.Renderer3D.FinishOperation operation = (lornevia.imaging.volume.Renderer3D.FinishOperation) mprImage.aspects(Enclosing_Instance.renderer3D.context()).get(20);
				operation.removeListener(Enclosing_Instance.renderer3DListener);
				// Once dataViewIndex has passed the last input view, the run is over and late
				// notifications are ignored.
				if (Enclosing_Instance.dataViewIndex >= Enclosing_Instance.inputDataViewList.Count)
					return ;
				// retrieve the output dataview
				lornevia.data.DataView dataView = (lornevia.data.DataView) Enclosing_Instance.outputDataViewList[Enclosing_Instance.dataViewIndex];
				// The target is the output view at dataViewIndex, at position currentImage.
				lornevia.data.model.DataNode outputImage = dataView.image(new lornevia.data.DataPoint(Enclosing_Instance.currentImage));
				if (mprImage.contains(2625619) && mprImage.sizeOf(2625619) > 0)
				{
					double degree = mprImage.getDoubleAt(2625619, 0);
					// Rounds to six decimals: 12.3456789 becomes 12345678.9, which rounds to
					// 12345679, giving 12.345679.
					degree = java.lang.Math.round(degree * 1000000) / 1000000.0;
					outputImage.setAt(2625619, 0, degree);
				}
				Enclosing_Instance.startCapture((lornevia.data.model.DataNode) mprImage, outputImage);
			}
		}
		/// <summary>
		/// Runs when a capture finishes. It sets the output raster's frame, advances the cursor,
		/// reports progress and posts the next generateImage through the postmaster.
		/// </summary>
		public class SecondaryCaptureSink : lornevia.util.AsyncResult.Listener
		{
			public SecondaryCaptureSink(RegistrationImageGenerator enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			
			private RegistrationImageGenerator enclosingInstance;
			public RegistrationImageGenerator Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			private void  InitBlock(RegistrationImageGenerator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual void  completed(lornevia.util.AsyncResult result)
			{
				// Same end-of-run guard as the render finish sink.
				if (Enclosing_Instance.dataViewIndex >= Enclosing_Instance.inputDataViewList.Count)
					return ;
				// retrieve the output dataview
				lornevia.data.DataView dataView = (lornevia.data.DataView) Enclosing_Instance.outputDataViewList[Enclosing_Instance.dataViewIndex];
				// retrieve the current image from output dataview
				lornevia.data.model.DataNode outputImage = dataView.image(new lornevia.data.DataPoint(Enclosing_Instance.currentImage));
				lornevia.toolkit.imaging.Raster raster = (lornevia.toolkit.imaging.Raster) outputImage.aspects(Enclosing_Instance.imagingContext).get(1074598148);
				
				//frame
				lornevia.imaging.ImageCalculator calc = new lornevia.imaging.ImageCalculator(outputImage);
				
				// The frame vectors come from ImageCalculator.xyzposition() on the output image,
				// and the first three are passed to setFrame.
				lornevia.toolkit.utility.Vector[] axis = calc.xyzposition();
				raster.setFrame(axis[0], axis[1], axis[2]);
				
				// clear the renderer dataview
				Enclosing_Instance.renderDataView.clear();
				// increase the currentImage by 1
				Enclosing_Instance.currentImage = Enclosing_Instance.currentImage + 1;
				// countImages grows by one per capture over the whole run, while currentImage
				// counts only within the current output view.
				Enclosing_Instance.countImages = Enclosing_Instance.countImages + 1;
				// When the current view is full, the cursor moves to the next pair. With view
				// lengths 3 and 2, the third capture resets currentImage to 0 and sets
				// dataViewIndex to 1. After the fifth capture dataViewIndex is 2, which trips the
				// guards above.
				if (Enclosing_Instance.currentImage == dataView.length(0))
				{
					Enclosing_Instance.currentImage = 0;
					Enclosing_Instance.dataViewIndex = Enclosing_Instance.dataViewIndex + 1;
					//rebind the renderer3d input port
					if (Enclosing_Instance.dataViewIndex < Enclosing_Instance.inputDataViewList.Count)
					{
						// The renderer input is cleared and then bound to the next input view, so
						// the following generateImage renders from it.
						lornevia.data.DataView dv = (lornevia.data.DataView) Enclosing_Instance.inputDataViewList[Enclosing_Instance.dataViewIndex];
						Enclosing_Instance.renderer3D.port(INPUT).clear();
						Enclosing_Instance.renderer3D.port(INPUT).connect("0", dv);
					}
				}
				if (Enclosing_Instance.listener != null)
					Enclosing_Instance.listener.progress(Enclosing_Instance.countImages, Enclosing_Instance.totalImages);
				
				// The next image is queued through the postmaster rather than started directly
				// inside this callback.
				Enclosing_Instance.postmaster.post(new NextImageRunner(this));
			}
			
			/// <summary>
			/// Runnable posted after each capture that calls generateImage on the generator.
			/// </summary>
			public class NextImageRunner : System.Object, java.lang.Runnable
			{
				public NextImageRunner(SecondaryCaptureSink enclosingInstance)
				{
					InitBlock(enclosingInstance);
				}
				
				private SecondaryCaptureSink enclosingInstance;
				public SecondaryCaptureSink Enclosing_Instance
				{
					get
					{
						return enclosingInstance;
					}
					
				}
				private void  InitBlock(SecondaryCaptureSink enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
				public virtual void  run()
				{
					Enclosing_Instance.Enclosing_Instance.generateImage();
				}
			}
		}
		/// <summary>
		/// Qualifier for the model sentry; belongs() returns true for any candidate and parent.
		/// </summary>
		public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			public ModelQualifier(RegistrationImageGenerator enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			
			private RegistrationImageGenerator enclosingInstance;
			public RegistrationImageGenerator Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			private void  InitBlock(RegistrationImageGenerator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}
		}
		
		/// <summary>
		/// Progress is reported with countImages and totalImages as count and total.
		/// </summary>
		public interface Listener : java.util.EventListener
		{
			/// <summary> Called when a portion of the action has been completed.
			///
			/// </summary>
			/// <param name="count">the top index of the step that has been completed.
			/// </param>
			/// <param name="total">total the index representing the whole action.
			/// </param>
			void  progress(int count, int total);
			
			/// <summary> Called when the action is completely finished.
			/// </summary>
			void  completed();
		}
		
		/// <summary>
		/// Holds the XML infoset for this generator, loaded once into a static field, and maps
		/// attribute names to user tags.
		/// </summary>
		public sealed class Infoset
		{
			private static lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "RegistrationImageGeneratorInfoset.xml");
			/// <summary> Prefix of infoset that the user has control over
			/// </summary>
			public static System.String prefix()
			{
				return "registrationimagegenerator";
			}
			
			/// <summary> User tag of the specified attribute.
			/// </summary>
			public static int tag(System.String name)
			{
				// Model.rotation and Model.translation are resolved through this lookup.
				return instance.getAttributeDefinition(name).getTag();
			}
			
			/// <summary> Get klass reference of the enclosing class.
			/// </summary>
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(lornevia.application.mirror.imaging.utilities.RegistrationImageGenerator.Infoset));
			}
		}
		
		/// <summary>
		/// Holds the model's tag numbers and a shared template from which every template() call
		/// returns a copy.
		/// </summary>
		public sealed class Model
		{
			public static readonly System.String Name = "Model";
			/// <summary>
			/// Evaluating these fields calls Infoset.tag, so the infoset must load for this class
			/// to initialize.
			/// </summary>
			public static readonly int rotation = lornevia.application.mirror.imaging.utilities.RegistrationImageGenerator.Infoset.tag("rotation");
			public static readonly int translation = lornevia.application.mirror.imaging.utilities.RegistrationImageGenerator.Infoset.tag("translation");
			private static readonly lornevia.data.model.DataSet[] _template = new lornevia.data.model.DataSet[1];
			/// <summary> Get new template of the model.
			/// </summary>
			public static lornevia.data.model.DataSet template()
			{
				// The template is loaded once under a lock on the holder array, so concurrent
				// first calls load it only once.
				lock (_template)
				{
					if (_template[0] == null)
						_template[0] = lornevia.util.Preference.getTemplate(RegistrationImageGenerator.Infoset.klass(), "RegistrationImageGenerator.template", "RegistrationImageGenerator.graft", "RegistrationImageGeneratorModel.xml");
				}
				// Each caller receives its own copy, so completing or editing a model leaves the
				// cached template unchanged.
				return (lornevia.data.model.DataSet) _template[0].copy();
			}
		}
		
		private const System.String INPUT_PIN = "0";
		
		/// <summary> Getter/setter of the model object holding the configuration of this portal.
		///
		///
		/// </summary>
		private readonly lornevia.data.model.DataSentry model;
		
		/// <summary> Listener for model port.
		/// </summary>
		private lornevia.core.Portal.Listener modelPortSink;
		
		/// <summary> Listener for input port.
		/// </summary>
		private lornevia.core.Portal.Listener inputPortSink;
		
		/// <summary> Listener for output port.
		/// </summary>
		private lornevia.core.Portal.Listener outputPortSink;
		
		private lornevia.application.core.interfaces.Logger logger;
		
		/// <summary>
		/// Input and output views are paired by index in these two lists, and dataViewIndex points
		/// into both.
		/// </summary>
		private System.Collections.ArrayList inputDataViewList;
		
		private System.Collections.ArrayList outputDataViewList;
		
		private lornevia.imaging.volume.Renderer3D renderer3D;
		private lornevia.data.DataViewlet renderDataView;
		
		/// <summary>
		/// totalImages is the number of slots across all output views. countImages is the number of
		/// captures finished in the current run.
		/// </summary>
		private int totalImages;
		
		private int countImages;
		
		/// <summary>
		/// dataViewIndex selects the current input/output pair, and currentImage is the slot within
		/// that output view.
		/// </summary>
		private int dataViewIndex;
		
		private int currentImage;
		
		private Listener listener;
		
		private lornevia.toolkit.utility.Vector translation;
		
		private lornevia.toolkit.utility.Matrix rotationMatrix;
		
		/// <summary> listener that listen the renderer 3d when it is finish
		/// </summary>
		private lornevia.imaging.volume.Renderer3D.FinishOperation.Listener renderer3DListener;
		
		private lornevia.core.ContextAspectFactory imagingContext;
		private lornevia.toolkit.Postmaster postmaster;
		
		/// <summary> Secondary capture object for saveing the image
		/// </summary>
		private lornevia.imaging.SecondaryCapture secondaryCapture;
		
		/// <summary> listener for secondary capture after saving the image
		/// </summary>
		private lornevia.util.AsyncResult.Listener secondaryCaptureSink;
		
		private int[] densityRange;
		
		private lornevia.imaging.Measurer measurer;
		/// <summary>
		/// Null until the first generateImages call fills it.
		/// </summary>
		private lornevia.data.model.DataSet render3DTemplate;
	}
}
