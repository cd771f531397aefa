#region Using Directives

using com.ms.vjsharp.lang;

using java.lang;
using java.util;

using lornevia.application.core;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.services;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.planner;
using lornevia.imaging.viewer;
using lornevia.imaging.volume;
using lornevia.util;

#endregion

//
//  XRefReformat
//
/**
 * This component manages 1-n views of a 3-4 D data set, and a dll rendering view of the xref.
 */
namespace lornevia.application.imaging.utilities
{
    public class XRefReformat : PortalImpl , lornevia.core.Actor, Attachable
    {
        private lornevia.application.core.interfaces.Logger logger;

		// collection of viewers
		private List viewers;

        // data set controlling any 1 of N viewer behaviors
		private DataSentry controlModel;
        // engines
        private Renderer3D renderer3D = null;
        private Correlator correlator = null;
        private CineControlCore cineControlCore = null;
        // reformatted data view
        private TransientDataView outputDataView = null;
        // crossReference data
        private CrossReference crossReference = null;
        // reset
        private Resetter resetter;

		// port keys specific to this application
		private static Port.Definition[] portDefinitions = new Port.Definition[] {
			new Port.Definition(Ports.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
			new Port.Definition(Ports.INPUT, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
			new Port.Definition(Ports.OUTPUT, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }) };
		// port for viewer
		private Viewer viewer;
		// output data view at this stage will have 'time' as at most a 5th dimension, maintained across time slices
		private string outputDataPin = "OutputData";
		// the actual port connection to the viewer
		private string viewerXRefPort = "CrossReference";
		// the viewer xref port pin
		private string viewerXRefPin = "CrossReference";

		// name of the feet first configuration property
		public const string FEET_FIRST = "#feetFirst";

		// pin name of the input data on the renderer
		private string inputDataPin = "INPUTDATA";
        // the cross reference input pin
        private string xRefInputPin = "Input";
		// feet first configuration property
		private DataSet feetFirstProperty = null;

		// infoset tags used by this component
		private const int NAME_TAG = 1074221056;
		private const int VALUE_TAG = 1074221060;
		private const int PROPERTY_TAG = 1074221063;
		private const int OUTPUT_DATA_NAME_TAG = 1074221066;
		private const int CROSS_REFERENCE_TAG = 1074221088;
		private const int INTERSECTION_TYPE_TAG = 1074221840;
		private const int CROSSHAIR_GAP_TAG = 1074221843;
		private const int MAPS_TAG = 1074221872;
		private const int IMAGE_ORIENTATION_TAG = 2097207;

        //
		public XRefReformat()
            : base(portDefinitions)
		{
            modelPortSink = new ModelPortListener(this);
            outputPortSink = new OutputPortListener(this);
            inputPortSink = new InputPortListener(this);
            modelChangeSink = new ModelChangeListener(this);
            layout = new string[0];
            cachedMaps = new DataSet[0];
            dataViewComparator = new DataViewComparator(this);
            dataViewChanged = new DataViewChangeListener(this);

            // The engines and the output view must exist before the resetter and the port wiring,
            // since both keep references to them.
            renderer3D = new Renderer3D();
            correlator = new Correlator();
            cineControlCore = new CineControlCore();
            // reformatted data view
            outputDataView = new TransientDataView();
            outputDataView.addListener(dataViewChanged);
            // crossReference data
            crossReference = new CrossReference();
            // reset
            resetter = new Resetter(renderer3D, outputDataView);
            logger = lornevia.application.core.utilities.Log.getLogger((object)this);
			port(Ports.MODEL).addListener(modelPortSink);
			// This connection is made before the output listener is attached, so it is not
			// rejected by OutputPortListener.
			port(Ports.OUTPUT).connect(outputDataPin, outputDataView);
			renderer3D.port("#RenderPort").connect(outputDataPin, outputDataView);
            port(Ports.OUTPUT).addListener(outputPortSink);
			port(Ports.INPUT).addListener(inputPortSink);
			// The viewer list must exist before any viewer can attach.
			viewers = new java.util.ArrayList();
			DataDomainSentry.Qualifier qualifier = new ControlModelQualifier(this);
			controlModel = new DataDomainSentry(qualifier);
			controlModel.addListener(modelChangeSink);
			// init infoset
			Infoset.init();
		}

		/// <summary>Callback on viewer Attached to Viewer.</summary>
		public virtual void attached(Pin pin)
		{
			Portal viewer = pin.port().actor;
			if (viewer is Viewer)
			{
				this.addViewer((Viewer)viewer);
			}
		}

		/// <summary>Callback on viewer Detached from Viewer.</summary>
		public virtual void detached(Pin pin)
		{
			Portal viewer = pin.port().actor;
			if (viewer is Viewer)
			{
				this.removeViewer((Viewer)viewer);
			}
		}

		/// <summary>Called when viewer is attached.</summary>
		private void addViewer(Viewer viewer)
		{
			if (!viewers.contains(viewer))
			{
				viewers.add(viewer);
				// add our port and pin for a viewer connection
				if (!viewer.containsPort(viewerXRefPort))
				{
					viewer.addPort(new Port.Definition(viewerXRefPort));
				}
				// always connect the data
				viewer.port("#DataPort").connect(outputDataPin, outputDataView);

                // only connect the cross reference input for the first viewer
                if (viewers.size() == 1)
                {
                    crossReference.port("#InputPort").connect(xRefInputPin, outputDataView);
                }

                // always need the crossReference connected somewhere in the graph - to maintain links for the various viewer pins
                viewer.port(viewerXRefPort).connect(viewerXRefPin, crossReference);
			}
		}

		/// <summary>Called when viewer is detached.</summary>
		private void removeViewer(Viewer viewer)
		{
			if (viewers.contains(viewer))
			{
				viewers.remove(viewer);
				viewer.port(viewerXRefPort).disconnect(crossReference);
				viewer.port("#DataPort").disconnect(outputDataView);
                // Removing the last viewer disconnects the shared cross reference input. It is
                // reconnected when the list next grows to exactly one viewer.
                if (viewers.isEmpty())
                {
                    crossReference.port("#InputPort").disconnect(outputDataView);
                }
			}
		}

		/// <summary>Obtain the input model.</summary>
		/// <returns>Model that is correlating the input series and the output series.</returns>
		public virtual DataSet getModel()
		{
			Port modelPort = port(Ports.MODEL);
			// Only the first pin on the model port counts, and null means no model is connected.
			DataSet model = (modelPort.count() <= 0) ? null : (DataSet)modelPort.pin(0).wire();
			return model;
		}

		/// <summary>Connect input model... drives the reformat.</summary>
		public virtual void setModel(DataSet model)
		{
			DataSet currentModel = getModel();
			// This is a reference comparison. Setting the same instance again does nothing and
			// raises no disconnect or connect callbacks.
			if (currentModel == model)
			{
				return;
			}
			if (currentModel != null)
			{
				// The old model is disconnected before the new one is connected, so
				// ModelPortListener sees disconnected and then connected.
				port(Ports.MODEL).disconnect(currentModel);
			}
			if (model != null)
			{
				port(Ports.MODEL).connect(model);
			}
		}

		/// <summary>Translates a request into a recognized input view value.</summary>
		/// <returns>Valid viewer view.</returns>
		public static string checkView(string view)
		{
			//A viewer can only have a point of interest on a recognized view... but maintain equivalence
			string recognized;
			// Matching ignores case. Any text that is not recognised, including null, maps to
			// ViewType.None, whose value is "DYNAMIC" rather than "NONE".
			if (StringImpl.equalsIgnoreCase(view, "CORONAL"))
			{
				recognized = ViewType.Coronal;
			}
			else if (StringImpl.equalsIgnoreCase(view, "SAGITTAL"))
			{
				recognized = ViewType.Sagittal;
			}
			else if (StringImpl.equalsIgnoreCase(view, "AXIAL"))
			{
				recognized = ViewType.Axial;
			}
			else if (StringImpl.equalsIgnoreCase(view, "OBLIQUE"))
			{
				recognized = ViewType.Oblique;
			}
			else
			{
				recognized = ViewType.None;
			}
			return recognized;
		}

		/// <summary>Picks up view direction</summary>
		private void setViewingDirection()
		{
			bool feetFirst = true;
			if (feetFirstProperty != null)
			{
				// The default is feet first. Any value not starting with Y or y, such as "No",
				// switches to head first.
				feetFirst = StringImpl.startsWith(StringImpl.toUpperCase(feetFirstProperty.getStringAt(VALUE_TAG, 0, "Y")), "Y");
			}
			resetter.setFeetFirstViewDirection(feetFirst);
		}

		/// <summary>Picks up stack vs. patient alignment.</summary>
		private void setAlignment()
		{
			bool inverse = true;
			DataSet model = controlModel.getDataSet();
			if (model != null)
			{
				bool patientAligned = StringImpl.equalsIgnoreCase(model.getStringAt(Model.alignment, 0, PATIENT_ALIGNMENT), PATIENT_ALIGNMENT);
				// The XOR with a constant true inverts: a model saying patient alignment gives
				// false, so the resetter is aligned to the stack only when the alignment differs
				// from PATIENT_ALIGNMENT. This matches the alignToStack value set when the model
				// is connected.
				resetter.setAlignedToStack(patientAligned ^ inverse);
			}
		}

		/// <summary>Examines orientation of stack, and initialises resetter matrix and acquisition type accordingly</summary>
		private void stackOrientation(DataView dv)
		{
            // pick up the top image of the stack... and obtain orientation - find the axis most perpendicular to the patient F-H
            DataSet image = dv.image(new DataPoint(0));
            double[] ortn = (double[])image.@get(IMAGE_ORIENTATION_TAG).toArray();

            // The first six values of the orientation attribute are read as the row and column
            // direction of the first image. An orientation with fewer than six values cannot be
            // used here.
            lornevia.toolkit.utility.Vector X = new lornevia.toolkit.utility.Vector(ortn[0], ortn[1], ortn[2]);
            lornevia.toolkit.utility.Vector Y = new lornevia.toolkit.utility.Vector(ortn[3], ortn[4], ortn[5]);
            // --- patient z-axis is the stack normal
            lornevia.toolkit.utility.Vector Z = X.vectorproduct(Y);

            // assume stack is some sort of orthogonal plane 
            lornevia.toolkit.utility.Vector STACK_PATIENT = new lornevia.toolkit.utility.Vector(0, 0, 1);
            string acqOrtnType = AcquisitionType.Axial;

            // determine the acqisition type
            if (Math.abs(Z.x()) > Math.abs(Z.y()))
            {
                // When |x| equals |z|, or |x| equals |y| and both beat z, the strict comparisons
                // fall through to the axial default, so ties never choose sagittal.
                if (Math.abs(Z.x()) > Math.abs(Z.z()))
                {
                    acqOrtnType = AcquisitionType.Sagittal;
                    STACK_PATIENT = new lornevia.toolkit.utility.Vector(-1, 0, 0);
                }
            }
            else
            {
                if (Math.abs(Z.y()) > Math.abs(Z.z()))
                {
                    acqOrtnType = AcquisitionType.Coronal;
                    STACK_PATIENT = new lornevia.toolkit.utility.Vector(0, 1, 0);
                }
            }

            // --- correlation matrix: will permute viewing direction into stack space - based on the first image in a stack
            resetter.acqMatrix = BaseModelMutator.getMatrix(Z, STACK_PATIENT);

		}

		/// <summary>Examines control model for reset request.</summary>
		private void reset()
		{
			// A reset is requested only by a value starting with "Y" in any case; an absent value
			// defaults to "N". The attribute is removed after the reset, so one request causes one
			// reset. The removal itself changes the model, which raises a further change event.
			if (StringImpl.startsWith(StringImpl.toUpperCase(getModel().getStringAt(Model.reset, 0, "N")), "Y"))
			{
				resetter.resetAll();
				getModel().remove(Model.reset);
			}
		}

		/// <summary>Gets cross references from the model, and creates default settings if missing.</summary>
		private void getCrossReferencePrefs(DataSet model)
		{
			// --- crossReference default behavior
			DataAttribute xrefAttribute = model.@get(CROSS_REFERENCE_TAG);
			DataSet[] xrefs = (xrefAttribute == null) ? null : (DataSet[])xrefAttribute.toArray();
			// The entries are changed in place, so the defaults become part of the model that is
			// later passed to crossReference.
			if (xrefs != null)
			{
				if (xrefs.Length > 0)
				{
					// A preference gap of -1.0 or any other negative value means no gap is
					// configured. The gap is then read from the first crosshair entry that has
					// one, and falls back to 25. Once it is set, the same gap is reused for all
					// later entries in the loop.
					string sGap = Preference.getString(ObjectImpl.getClass(this), "crossReference.crossHairGap", "-1.0");
					double gap = java.lang.Double.parseDouble(sGap);
					for (int i = 0; i < xrefs.Length; i++)
					{
						DataSet xref = xrefs[i];
						// A non-empty intersection type preference overrides the value stored on
						// each entry. When there is none, the entry's own type is kept, and LINE
						// is the final default. The chosen type is always written back.
						string sType = Preference.getString(ObjectImpl.getClass(this), "crossReference.intersectionType", "");
						if (StringImpl.equals(sType, ""))
						{
							sType = xref.getStringAt(INTERSECTION_TYPE_TAG, 0, sType);
							if (StringImpl.equals(sType, ""))
							{
								sType = CrossReference.Model.Activation.IntersectionType.LINE;
							}
						}
						xref.setAt(INTERSECTION_TYPE_TAG, 0, sType);
						if (StringImpl.equals(sType, CrossReference.Model.Activation.IntersectionType.CROSSHAIR))
						{
							if (gap < 0)
							{
								gap = xref.getDoubleAt(CROSSHAIR_GAP_TAG, 0, gap);
								if (gap < 0)
								{
									gap = 25;
								}
							}
							xref.setAt(CROSSHAIR_GAP_TAG, 0, gap);
						}
					}
				}
			}
		}

		public object MemberwiseClone()
		{
			object o = ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		/// <summary>Check for views that are not regarded as uniform.</summary>
		public sealed class ViewType
		{
			public const string Coronal = "CORONAL";

			public const string Sagittal = "SAGITTAL";

			public const string Axial = "AXIAL";

			public const string Oblique = "OBLIQUE";

			public const string None = "DYNAMIC";

			public ViewType()
			{
			}

			public object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Check for acquisition types that are not regarded as uniform.</summary>
		public sealed class AcquisitionType
		{
			public const string Coronal = "CORONAL";

			public const string Sagittal = "SAGITTAL";

			public const string Axial = "AXIAL";

			public AcquisitionType()
			{
			}

			public object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Check for alignments that are not regarded as uniform.</summary>
		public sealed class Alignment
		{
			public const string Stack = "STACK";

			public const string Patient = "PATIENT";

			public Alignment()
			{
			}

			public object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Ports for this application.</summary>
		public sealed class Ports
		{
			public const string MODEL = "#ModelPort";

			public const string INPUT = "#InputPort";

			public const string OUTPUT = "#OutputPort";

			public Ports()
			{
			}

			public object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Model as an infoset entity.</summary>
		public sealed class Model
		{
			public static readonly int renderer3D = tag("renderer3D");

			public static readonly int crossReference = tag("crossReference");

			public static readonly int transientDataView = tag("transientDataView");

			public static readonly int correlator = tag("correlator");

			public static readonly int cineControlCore = tag("cineControlCore");

			public static readonly int alignment = tag("alignment");

			public static readonly int viewType = tag("viewType");

			public static readonly int reset = tag("reset");

			private static DataSet master;

			private static int tag(string name)
			{
				return Infoset.instance.getAttributeDefinition(name).getTag();
			}

			/// <summary>A copy of the empty XRefReformat data set that completes a connected model, made once.</summary>
			public static DataSet template()
			{
				lock (typeof(Model))
				{
					if (master == null)
					{
						master = lornevia.core.ContextBroker.infospace().createDataSet(Infoset.prefix + ":XRefReformat");
					}
				}
				return (DataSet)master.copy();
			}

			public Model()
			{
			}

			public object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>IDs for nodes in model.</summary>
		public sealed class Infoset
		{

			/// <summary>handy for debug</summary>
			public const string prefix = "xrefreformat";

			///<summary> Infoset instance and tags.</summary>
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(XRefReformat)), prefix, "XRefReformatInfoset.xml");

			/// <summary>Ensures the infoset class is initialised.</summary>
			public static void init()
			{
			}

			public Infoset()
			{
			}

			public object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Listener for when the model has been connected/disconnected.</summary>
		public class ModelPortListener : Portal.Listener
		{
			public virtual void connected(Pin pin)
			{
				outer.logger.info((object)"Model set.");
				// update infoset from our model
				DataSet model = (DataSet)pin.wire();
				// complete runs before the control model takes the dataset, so the fields filled
				// in from the template are present before change events start.
				model.complete(Model.template());
				// and pick off our control model
				outer.controlModel.setDataSet(model);
				// store the changes ... this is now mandatory
				string align = model.getStringAt(Model.alignment, 0, "");
				// An empty alignment is saved into the model as PATIENT_ALIGNMENT, so later reads
				// always find a value.
				if (StringImpl.equals(align, ""))
				{
					model.setAt(Model.alignment, 0, XRefReformat.PATIENT_ALIGNMENT);
				}

				outer.feetFirstProperty = null;
				DataAttribute feetFirst = model.@get(PROPERTY_TAG);
				if (feetFirst != null)
				{
					// Only the first Property whose name is FEET_FIRST is used.
					DataEntity[] entities = feetFirst.select(("" + ".//config:Property[config:name='" + FEET_FIRST + "'][1]"));
					if (entities != null && entities.Length > 0)
					{
						outer.feetFirstProperty = (DataSet)entities[0];
					}
				}
				// A missing property is created with the value "Yes" and attached to the model.
				// Because the same object is kept in feetFirstProperty, the qualifier accepts its
				// changes and setViewingDirection reacts to them.
				if (outer.feetFirstProperty == null)
				{
					outer.feetFirstProperty = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Property);
					outer.feetFirstProperty.setAt(NAME_TAG, 0, FEET_FIRST);
					outer.feetFirstProperty.setAt(VALUE_TAG, 0, "Yes");
					if (feetFirst == null)
					{
						model.add(PROPERTY_TAG, outer.feetFirstProperty);
					}
					else
					{
						feetFirst.add(outer.feetFirstProperty);
					}
				}
				outer.resetter.feetFirst = StringImpl.startsWith(StringImpl.toUpperCase(outer.feetFirstProperty.getStringAt(VALUE_TAG, 0, "Y")), "Y");
				// This is the inverse of the patient comparison, and it agrees with setAlignment's
				// XOR.
				outer.resetter.alignToStack = !StringImpl.equalsIgnoreCase(model.getStringAt(Model.alignment, 0, XRefReformat.PATIENT_ALIGNMENT), XRefReformat.PATIENT_ALIGNMENT);
				// Direct (child) models of our viewer models 
				DataSet dataSet = model.getDataSetAt(Model.renderer3D, 0, null);
				// Each child model follows the same rule: reuse it if present, otherwise create it
				// under the prefix and store it in the model, so a reconnect finds the same
				// datasets.
				if (dataSet == null)
				{
					dataSet = lornevia.core.ContextBroker.infospace().createDataSet(Infoset.prefix + ":Renderer3D");
					model.setAt(Model.renderer3D, 0, dataSet);
				}
				// point the renderer entries at the output data pin
				DataAttribute rendererAttribute = dataSet.@get(CROSS_REFERENCE_TAG);
				DataSet[] renderers = (rendererAttribute == null) ? new DataSet[0] : (DataSet[])rendererAttribute.toArray(new DataSet[0]);
				for (int nrendrs = 0; nrendrs < renderers.Length; nrendrs++)
				{
					renderers[nrendrs].setAt(OUTPUT_DATA_NAME_TAG, 0, outer.outputDataPin);
				}
				outer.renderer3D.setModel(dataSet);
				dataSet = model.getDataSetAt(Model.transientDataView, 0, null);
				if (dataSet == null)
				{
					dataSet = lornevia.core.ContextBroker.infospace().createDataSet(Infoset.prefix + ":TransientDataView");
					model.setAt(Model.transientDataView, 0, dataSet);
				}
				outer.outputDataView.setModel(dataSet);
				dataSet = model.getDataSetAt(Model.correlator, 0, null);
				if (dataSet == null)
				{
					dataSet = lornevia.core.ContextBroker.infospace().createDataSet(Infoset.prefix + ":Correlator");
					model.setAt(Model.correlator, 0, dataSet);
				}
				outer.correlator.setModel(dataSet);
				dataSet = model.getDataSetAt(Model.cineControlCore, 0, null);
				if (dataSet == null)
				{
					dataSet = lornevia.core.ContextBroker.infospace().createDataSet(Infoset.prefix + ":CineControlCore");
					model.setAt(Model.cineControlCore, 0, dataSet);
				}
				outer.cineControlCore.setModel(dataSet);
				dataSet = model.getDataSetAt(Model.crossReference, 0, null);
				if (dataSet == null)
				{
					dataSet = lornevia.core.ContextBroker.infospace().createDataSet(Infoset.prefix + ":CrossReference");
					model.setAt(Model.crossReference, 0, dataSet);
				}
				// --- crossReference needs a behavior, defaults etc
				outer.getCrossReferencePrefs(dataSet);
				outer.crossReference.setModel(dataSet);
				DataAttribute mapsAttribute = dataSet.@get(MAPS_TAG);
				DataSet[] maps = (mapsAttribute == null) ? new DataSet[0] : (DataSet[])mapsAttribute.toArray();
				// The maps are deep copied, so later edits to the model do not change the cached
				// values.
				outer.cachedMaps = new lornevia.data.model.DataSet[maps.Length];
				int length;
				length = maps.Length;
				for (int i = 0; i < length; i++)
				{
					outer.cachedMaps[i] = (DataSet)maps[i].copy();
				}
			}

			public virtual void disconnected(Pin pin)
			{
				outer.logger.info((object)"Model unset.");
				// crossReference's model is not cleared here, unlike the other engines.
				outer.controlModel.setDataSet(null);
				outer.renderer3D.setModel(null);
				outer.outputDataView.setModel(null);
				outer.correlator.setModel(null);
				outer.cineControlCore.setModel(null);
			}

            public ModelPortListener(XRefReformat a)
            {
                this.outer = a;
                if (a == null)
                {
                    ObjectImpl.getClass((object)a);
                }
            }

			/// <summary>Shared with outer class (and non public because it must be).</summary>
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private XRefReformat outer;

			public virtual object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Rejects any connection change on the output port.</summary>
        public class OutputPortListener : lornevia.core.Portal.Listener
		{
			public virtual void connected(Pin pin)
			{
                // The output port's wiring is fixed by the constructor. Any later connect or
                // disconnect on it is treated as an error.
                throw new lornevia.application.core.exceptions.AppIllegalStateException(("" + "Illegal connection on " + Ports.OUTPUT + " port."));
			}

			public virtual void disconnected(Pin pin)
			{
                throw new lornevia.application.core.exceptions.AppIllegalStateException(("" + "Illegal connection on " + Ports.OUTPUT + " port."));
			}

            public OutputPortListener(XRefReformat a)
            {
                this.outer = a;
                if (a == null)
                {
                    ObjectImpl.getClass((object)a);
                }
            }

			/// <summary>Shared with outer class (and non public because it must be).</summary>
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private XRefReformat outer;

			public virtual object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Listener for when the input data has been connected/disconnected.</summary>
        public class InputPortListener : lornevia.core.Portal.Listener
		{
			public virtual void connected(Pin pin)
			{
				DataView result = (DataView)pin.wire();
                outer.renderer3D.port("#InputPort").connect(outer.inputDataPin, result);
				// The input is connected to the renderer before the orientation is read. An empty
				// view, with no image at point 0, will fail here.
				outer.stackOrientation(result);
			}

			public virtual void disconnected(Pin pin)
			{
				outer.renderer3D.port("#InputPort").disconnect(outer.inputDataPin);
			}

            public InputPortListener(XRefReformat a)
            {
                this.outer = a;
                if (a == null)
                {
                    ObjectImpl.getClass((object)a);
                }
            }

			/// <summary>Shared with outer class (and non public because it must be).</summary>
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private XRefReformat outer;

			public virtual object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>listen for control of reformat behaviors from the model,.</summary>
        public class ModelChangeListener : lornevia.data.model.StateChangeListener
		{
			public virtual void occurred(object source, StateChangeEvent @event)
			{
				// This listener expects events only from controlModel; any other source throws.
				if (source != outer.controlModel)
				{
					throw new lornevia.application.core.exceptions.AppIllegalArgumentException();
				}
				// newModel is the current model in the context of this change
				DataSet newModel = outer.controlModel.getDataSet();
				// newOrigin is the origin model of the change... model changes at this point (the controlled model always has origin 0)
				DataSet newOrigin = outer.controlModel.origin();
				for (int i = 0; i < @event.size(); i++)
				{
					if (@event.@get(i) is AttributeStateChange)
					{
						int tag = ((AttributeStateChange)@event.@get(i)).tag();
						// for the changes to the control model from model changes
						if (newOrigin == outer.controlModel.getDataSet())
						{
							if (tag == Model.renderer3D)
							{
								outer.renderer3D.setModel(newModel.getDataSetAt(Model.renderer3D, 0, null));
							}
							else if (tag == Model.cineControlCore)
							{
								outer.cineControlCore.setModel(newModel.getDataSetAt(Model.cineControlCore, 0, null));
							}
							else if (tag == Model.transientDataView)
							{
								outer.outputDataView.setModel(newModel.getDataSetAt(Model.transientDataView, 0, null));
							}
							else if (tag == Model.correlator)
							{
								outer.correlator.setModel(newModel.getDataSetAt(Model.correlator, 0, null));
							}
							else if (tag == Model.crossReference)
							{
								outer.crossReference.setModel(newModel.getDataSetAt(Model.crossReference, 0, null));
							}
							else if (tag == Model.alignment)
							{
								outer.setAlignment();
							}
							else if (tag == Model.reset)
							{
								// special attribute that invokes the resetter if reset is supplied in the model
								outer.reset();
							}
						}
						else if (newOrigin == outer.feetFirstProperty)
						{
							if (tag == VALUE_TAG)
							{
								outer.setViewingDirection();
							}
						}
					}
				}
			}

            public ModelChangeListener(XRefReformat a)
            {
                this.outer = a;
                if (a == null)
                {
                    ObjectImpl.getClass((object)a);
                }
            }

			/// <summary>Shared with outer class (and non public because it must be).</summary>
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private XRefReformat outer;

			public virtual object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Orders data views by the configured layout.</summary>
		public class DataViewComparator : java.util.Comparator
		{
			public virtual int compare(object o1, object o2)
			{
				int result;
				// Null entries sort after all others. Each view is ranked by the earliest layout
				// entry matching its view type. Two views with no match, or with the same match,
				// compare equal.
				if (o1 == o2)
				{
					result = 0;
				}
				else if (o1 == null)
				{
					result = 1;
				}
				else if (o2 == null)
				{
					result = -1;
				}
				else
				{
					DataSet d1 = (DataNode)o1;
					DataSet d2 = (DataNode)o2;
					string s1 = d1.getStringAt(Model.viewType, 0, "");
					string s2 = d2.getStringAt(Model.viewType, 0, "");
					result = 0;
					for (int i = 0; i < outer.layout.Length; i++)
					{
						if (StringImpl.equalsIgnoreCase(s1, outer.layout[i]))
						{
							result = -1;
							break;
						}
						if (StringImpl.equalsIgnoreCase(s2, outer.layout[i]))
						{
							result = 1;
							break;
						}
					}
				}
				return result;
			}

            public DataViewComparator(XRefReformat a)
            {
                this.outer = a;
                if (a == null)
                {
                    ObjectImpl.getClass((object)a);
                }
            }

			/// <summary>Shared with outer class (and non public because it must be).</summary>
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private XRefReformat outer;

			public virtual object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Links views added to the output data to the volume renderer series.</summary>
		public class DataViewChangeListener : lornevia.data.DataSource.ChangeListener
		{
			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{
				for (int i = 0; i < @event.size(); i++)
				{
					DataSource.Change change = @event.@get(i);
					if (change.transition() == StateTransition.Added)
					{
						// One series is created lazily and shared by every added view, so all
						// renderers point at the same input pin.
						if (outer.series == null)
						{
							outer.series = lornevia.core.ContextBroker.infospace().createDataSet("volume:Series");
							outer.series.setAt(537350471, 0, outer.inputDataPin);
						}
						DataNode node = change.node();
						DataSet renderer = node.getDataSetAt(537350401, 0, null);
						if (renderer == null)
						{
							renderer = lornevia.core.ContextBroker.infospace().createDataSet("volume:Render3D");
							node.add(537350401, renderer);
						}
						DataSet volume = renderer.getDataSetAt(537350403, 0, null);
						if (volume == null)
						{
							volume = lornevia.core.ContextBroker.infospace().createDataSet("volume:Volume");
							renderer.setAt(537350403, 0, volume);
						}
						// The input pin is written to existing volumes as well, so they are always
						// bound to inputDataPin.
						volume.setAt(537350471, 0, outer.inputDataPin);
						renderer.setAt(537350400, 0, outer.series);
					}
				}
			}

            public DataViewChangeListener(XRefReformat a)
            {
                this.outer = a;
                if (a == null)
                {
                    ObjectImpl.getClass((object)a);
                }
            }

			/// <summary>Shared with outer class (and non public because it must be).</summary>
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private XRefReformat outer;

			public virtual object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>Restricts the domain of the control model.</summary>
		public class ControlModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			/// <summary>restricted to two datasets at this level (either the model to generic from input, or the specific to a viewer from the generic output)</summary>
            public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				bool belongs;
				// Only the control model dataset and the feet first property belong to the domain.
				// Since feetFirstProperty can be null, a null candidate may match while it is
				// unset.
				if (candidate == outer.controlModel.getDataSet() || candidate == outer.feetFirstProperty)
				{
					belongs = true;
				}
				else
				{
					belongs = false;
				}
				return belongs;
			}

            public ControlModelQualifier(XRefReformat a)
            {
                this.outer = a;
                if (a == null)
                {
                    ObjectImpl.getClass((object)a);
                }
            }

			/// <summary>Shared with outer class (and non public because it must be).</summary>
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private XRefReformat outer;

			public virtual object MemberwiseClone()
			{
				object o = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

        /// <summary>
        /// Predefined alignments
        /// </summary>
        public static string PATIENT_ALIGNMENT = Alignment.Patient;

        /// <summary>
        /// used to hold the current settings of the apps data
        /// </summary>
        private DataSet series = null;

        private readonly DataSource.ChangeListener dataViewChanged;

        private readonly java.util.Comparator dataViewComparator;

        private readonly Portal.Listener inputPortSink;

        private readonly StateChangeListener modelChangeSink;

        private Portal.Listener modelPortSink;

        private readonly Portal.Listener outputPortSink;

        /// <summary>
        /// Ordering of views ... to rout reformat output
        /// </summary>
        private string[] layout;

        /// <summary>
        /// Caches of the input data requests for any 1 of N views minus stack view
        /// </summary>
        private DataSet[] cachedMaps;

    }
}
