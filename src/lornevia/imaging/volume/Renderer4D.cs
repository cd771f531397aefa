/*
 * Renderer4D is an actor with three ports: a model DataSet, an input DataSource and an output
 * DataViewlet. The input source feeds an internal two-dimensional DataViewActor, whose dimensions
 * come from the model's fourth- and third-dimension tags. Whenever the model, the input length or
 * the output viewlet changes, reset clears everything and rebuilds it. It creates either one
 * output image and one Renderer3D per fourth-dimension row, or a single fused image and one
 * Renderer3D fed by every row. The port listeners, change listeners and reset share outputDV,
 * dataView2D, modelSentry, renderer3Ds and the two tag fields.
 */
namespace lornevia.imaging.volume{
	[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/core/Actor;lornevia/data/model/Context;")]
	public class Renderer4D : lornevia.core.PortalImpl, lornevia.core.Actor, lornevia.data.model.Context
	{
		/// <summary>
		/// Viewlet currently wired to the images port, or null while nothing is connected; reset
		/// returns early while it is null.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.data.DataViewlet outputDV;

		/// <summary>
		/// Created once in the constructor and never replaced; InputPortListener rewires its scope
		/// port, and ModelChangeListener replaces its dimension model when the tags change.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.data.DataViewActor dataView2D;

		[com.ms.vjsharp.cor.JavaFlags(12)]
		public static lornevia.util.Logger logger()
		{
			return lornevia.util.Logger.getLogger("lornevia.imaging.volume.Renderer4D");
		}

		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Ports
		{
			public const string MODEL = "#ModelPort";
			public const string INPUT = "#InputPort";
			public const string IMAGES = "#ImagesPort";
			public Ports()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Holds the current model for getModel; it is assigned in the constructor only after the
		/// port listeners are registered, and modelChanged listens to it.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public lornevia.data.model.DataDomainSentry modelSentry;
		/// <summary>
		/// One definition per port, each accepting a single type; the array is passed to the base
		/// constructor, so its names must match the strings used with port().
		/// </summary>
		private static readonly lornevia.core.Port.Definition[] DEFN = new lornevia.core.Port.Definition[] {
			new lornevia.core.Port.Definition("#ModelPort", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) }),
			new lornevia.core.Port.Definition("#InputPort", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.DataSource)) }),
			new lornevia.core.Port.Definition("#ImagesPort", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.DataViewlet)) })
		};

		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Model
		{
			private static lornevia.data.model.DataSet modelTemplate;
			[com.ms.vjsharp.cor.JavaFlags(25)]
			public static lornevia.data.model.DataSet template()
			{
				return (modelTemplate == null)?null:((lornevia.data.model.DataSet)modelTemplate.copy());
			}
			public Model()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		private readonly lornevia.core.Portal.Listener imagesPortSink;
		private readonly lornevia.core.Portal.Listener modelPortSink;
		private readonly lornevia.core.Portal.Listener inputPortSink;
		/// <summary>
		/// Both tags start at 0 and change only in ModelChangeListener, and only when the
		/// configured values differ from the stored ones.
		/// </summary>
		private System.Int32 fourthDimensionTag;
		private System.Int32 thirdDimensionTag;

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataScope+Matcher;")]
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class Matcher : lornevia.data.DataScope.Matcher
		{
			private readonly System.Int32 tag;
			private readonly System.Object value;
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Matcher(System.Int32 tag, System.Object value)
			{
				this.tag = tag;
				this.value = value;
			}

			public virtual System.Boolean isMatch(lornevia.data.model.DataNode node)
			{
				System.Boolean result_6;
				// A non-null value is compared with Equals, e.g. Integer 3 matches a node whose
				// entry is 3; a null value is also passed as getAt's default, so the match is true
				// only when getAt returns null.
				if (value != null)
				{
					result_6 = (((System.Object)node.getAt(tag, 0, value))).Equals(value);
				}
				else
				{
					result_6 = ((((System.Object)node.getAt(tag, 0, value)) == value)?true:false);
				}
				return result_6;
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ImagesPortListener : lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Renderer4D outer;

			public virtual void connected(lornevia.core.Pin pin)
			{
				// A null wire is handled as a disconnection.
				lornevia.data.DataViewlet dv = ((lornevia.data.DataViewlet)pin.wire());
				if (dv == null)
				{
					this.disconnected(pin);
				}
				else
				{
					// outputDV must be set before reset, because reset returns early while it is
					// null.
					this.outer.outputDV = dv;
					this.outer.reset();
				}
			}

			public virtual void disconnected(lornevia.core.Pin pin)
			{
				// Clearing runs while outputDV is still set, so the old viewlet is emptied before
				// it is dropped; swapping these two lines would leave stale images in it.
				this.outer.clearOutputImages();
				this.outer.outputDV = null;
			}

			public ImagesPortListener(Renderer4D outer)
			{
				this.outer = outer;
				if (outer == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ModelPortListener : lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Renderer4D outer;

			public virtual void connected(lornevia.core.Pin pin)
			{
				// Tracks the model port and hands the connected DataSet to modelSentry.
				lornevia.data.model.DataSet model = ((lornevia.data.model.DataSet)pin.wire());
				if (model == null)
				{
					this.disconnected(pin);
				}
				else
				{
					// The model is completed against a copy of Model.template() (null when no
					// template is set) before the sentry sees it.
					model.complete(Model.template());
					this.outer.modelSentry.setDataSet(model);
					this.outer.modelSentry.relay((lornevia.data.model.Context) null);
				}
			}

			public virtual void disconnected(lornevia.core.Pin pin)
			{
				// Images are cleared before the model is dropped, while their renderers still hold
				// their models.
				this.outer.clearOutputImages();
				this.outer.modelSentry.setDataSet(null);
			}

			public ModelPortListener(Renderer4D outer)
			{
				this.outer = outer;
				if (outer == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class InputPortListener : lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Renderer4D outer;

			public virtual void connected(lornevia.core.Pin pin)
			{
				// Tracks the input port and rewires dataView2D's scope port to the connected
				// source.
				lornevia.data.DataSource source = ((lornevia.data.DataSource)pin.wire());
				if (source == null)
				{
					this.disconnected(pin);
				}
				else
				{
					// beginUpdate and endUpdate bracket the clear and connect; the finally block
					// ends the update even if connect throws, so the view is never left inside an
					// update.
					this.outer.dataView2D.beginUpdate();
					try
					{
						this.outer.dataView2D.port("#DataScopePort").clear();
						this.outer.dataView2D.port("#DataScopePort").connect(source);
					}
					finally
					{
						this.outer.dataView2D.endUpdate();
					}
				}
			}

			public virtual void disconnected(lornevia.core.Pin pin)
			{
				// Only the scope link is cleared here; output images are rebuilt only if
				// InputChangeListener later sees a length mismatch.
				this.outer.dataView2D.port("#DataScopePort").clear();
			}

			public InputPortListener(Renderer4D outer)
			{
				this.outer = outer;
				if (outer == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ModelChangeListener : lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Renderer4D outer;

			public virtual void occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				// The source is cast to DataSentry, and its origin is the DataSet that changed;
				// the string read from that set decides which of two responses runs.
				lornevia.data.model.DataSet node = ((lornevia.data.model.DataSentry)source).origin();
				// The names are compared without regard to case.
				if ((com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(node.getStringAt(1074221056, 0, ""), "#FourthDimensionTag") || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(node.getStringAt(1074221056, 0, ""), "#ThirdDimensionTag")))
				{
					// ConfigHelper returns an int array, and only its first element is used as the
					// tag.
					int tag4dim = (((int[])lornevia.util.ConfigHelper.getProperty(this.outer.getModel(), 1074221074, "#FourthDimensionTag"))[0]);
					int tag3dim = (((int[])lornevia.util.ConfigHelper.getProperty(this.outer.getModel(), 1074221074, "#ThirdDimensionTag"))[0]);
					// The view model is rebuilt only when either tag actually differs, e.g. stored
					// 0/0 against configured values; an unchanged pair causes no work. No reset
					// runs here; a rebuild follows only through InputChangeListener.
					if (this.outer.fourthDimensionTag != tag4dim || this.outer.thirdDimensionTag != tag3dim)
					{
						this.outer.fourthDimensionTag = tag4dim;
						this.outer.thirdDimensionTag = tag3dim;
						// The fourth-dimension tag is added first and the third-dimension tag is
						// added to that result, so dimension 0 of dataView2D indexes
						// fourth-dimension values, the rows that reset and
						// getFourthDimensionInterval walk.
						this.outer.dataView2D.setModel(lornevia.data.DataViewActor.addDimension(lornevia.data.DataViewActor.addDimension(null, this.outer.fourthDimensionTag, 0, true), this.outer.thirdDimensionTag, 0, true));
					}
				}
				else
					if ((com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(node.getStringAt(1074221056, 0, ""), "#OutputImageTemplate") || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(node.getStringAt(1074221056, 0, ""), "#Fuse") || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(node.getStringAt(1074221056, 0, ""), "#FourthDimensionInterval") || node == this.outer.modelSentry.getDataSet()))
					{
						// Changes to the output template, the fuse flag, the interval, or the
						// model set itself rebuild all images and renderers.
						this.outer.reset();
					}
			}

			public ModelChangeListener(Renderer4D outer)
			{
				this.outer = outer;
				if (outer == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class InputChangeListener : lornevia.data.DataSource.ChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Renderer4D outer;

			/// <summary>
			/// Resets only when an output is connected and the row count of dataView2D differs from
			/// the output's count. With 5 rows and 5 images nothing happens. In fuse mode the
			/// output holds one image, so every change while the view has other than one row
			/// resets.
			/// </summary>
			public virtual void occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent e)
			{
				if (this.outer.outputDV != null && this.outer.dataView2D.length(0) != this.outer.outputDV.length(0))
				{
					this.outer.reset();
				}
			}

			public InputChangeListener(Renderer4D outer)
			{
				this.outer = outer;
				if (outer == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		private readonly lornevia.data.model.StateChangeListener modelChanged;
		private readonly lornevia.data.DataSource.ChangeListener inputChanged;
		private Renderer3D[] renderer3Ds;

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Renderer4D outer;

			public virtual System.Boolean belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}

			public ModelQualifier(Renderer4D outer)
			{
				this.outer = outer;
				if (outer == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		private readonly lornevia.core.ContextAspectFactory contextFactory;

		/// <summary>
		/// Passes null, which the main constructor replaces with the object bound to
		/// "#VolumeContext".
		/// </summary>
		public Renderer4D() : this((lornevia.core.ContextAspectFactory)null)
		{
		}

		/// <summary>
		/// Resolves the context factory by name through ContextBroker.
		/// </summary>
		public Renderer4D(System.String context) : this((lornevia.core.ContextAspectFactory)lornevia.core.ContextBroker.bindToObject(context))
		{
		}

		/// <summary>
		/// Listener objects and dataView2D exist before the ports receive their sinks; modelSentry
		/// is created afterwards, and ModelPortListener dereferences it.
		/// </summary>
		public Renderer4D(lornevia.core.ContextAspectFactory context) : base(DEFN)
		{
			this.outputDV = null;
			this.dataView2D = new lornevia.data.DataViewActor();
			this.modelSentry = null;
			this.imagesPortSink = new ImagesPortListener(this);
			this.modelPortSink = new ModelPortListener(this);
			this.inputPortSink = new InputPortListener(this);
			this.fourthDimensionTag = 0;
			this.thirdDimensionTag = 0;
			this.modelChanged = new ModelChangeListener(this);
			this.inputChanged = new InputChangeListener(this);
			this.renderer3Ds = null;
			if (context == null)
			{
				context = (lornevia.core.ContextAspectFactory)lornevia.core.ContextBroker.bindToObject("#VolumeContext");
			}
			this.contextFactory = context;
			this.port("#ModelPort").addListener(this.modelPortSink);
			this.port("#InputPort").addListener(this.inputPortSink);
			this.port("#ImagesPort").addListener(this.imagesPortSink);
			this.modelSentry = new lornevia.data.model.DataDomainSentry(new ModelQualifier(this));
			this.modelSentry.addListener(this.modelChanged);
			this.dataView2D.addListener(this.inputChanged);
		}

		public virtual lornevia.data.model.Context context()
		{
			return this.contextFactory;
		}

		public virtual lornevia.data.model.DataSet getModel()
		{
			return this.modelSentry.getDataSet();
		}

		/// <summary>
		/// Goes through the model port rather than modelSentry, so ModelPortListener runs for each
		/// change; the same instance is a no-op, and the old model is disconnected before the new
		/// one is connected.
		/// </summary>
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet current = this.getModel();
			if (model != current)
			{
				if (current != null)
				{
					this.port("#ModelPort").disconnect((System.Object)current);
				}
				if (model != null)
				{
					this.port("#ModelPort").connect((System.Object)model);
				}
			}
		}

		/// <summary>
		/// Rebuilds all output from scratch: it clears the old images and renderers, then returns
		/// unless an output is connected, dataView2D has rank 2 with at least one row, and a model
		/// is set.
		/// </summary>
		private void reset()
		{
			this.clearOutputImages();
			if (this.outputDV == null || this.dataView2D.rank() != 2 || this.dataView2D.length(0) <= 0 || this.getModel() == null)
			{
				return;
			}
			// Fusing is on only when the first "#Fuse" value equals "Y" in any case.
			System.Boolean fuse = com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(((System.String[])lornevia.util.ConfigHelper.getProperty(this.getModel(), 1074221089, "#Fuse"))[0], "Y");
			// Output images are put into outputDV before any renderer is connected to it; all of
			// them get the parent of the image at point (0, 0).
			this.createOutputImages(this.dataView2D.image(new lornevia.data.DataPoint(0, 0)).getParent(), fuse);
			if (!fuse)
			{
				System.Int32[] interval = this.getFourthDimensionInterval();
				// One renderer per row in the half-open interval; for example, [2, 5) gives three
				// renderers at indexes 0, 1 and 2, fed by rows 2, 3 and 4.
				this.renderer3Ds = new Renderer3D[interval[1] - interval[0]];
				lornevia.data.model.DataSet element = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
				lornevia.data.model.DataSet activation = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Activation);
				element.set(1074221088, (System.Object)activation);
				for (System.Int32 i = interval[0]; i < interval[1]; i++)
				{
					lornevia.data.DataScope scope = new lornevia.data.DataScope(this.dataView2D);
					// The row's first image supplies the fourth-dimension value that the Matcher
					// selects on.
					System.Object dimensionValue = this.dataView2D.image(new lornevia.data.DataPoint(i, 0)).getAt(this.fourthDimensionTag, 0, (System.Object)null);
					scope.port("#MatcherPort").connect((System.Object)new Matcher(this.fourthDimensionTag, dimensionValue));
					System.Int32 index = i - interval[0];
					this.renderer3Ds[index] = new Renderer3D();
					// The shared activation is updated before element is copied, so each
					// renderer's copy carries its own index.
					activation.setAt(1074221067, 0, index);
					this.renderer3Ds[index].setModel((lornevia.data.model.DataSet)element.copy());
					// Every renderer connects its input and render pins under key "0", and all of
					// them render into the same outputDV.
					this.renderer3Ds[index].port("#InputPort").connect("0", (System.Object)new lornevia.data.DataViewActor(scope));
					this.renderer3Ds[index].port("#RenderPort").connect("0", (System.Object)this.outputDV);
				}
			}
			else
			{
				this.renderer3Ds = new Renderer3D[1];
				this.renderer3Ds[0] = new Renderer3D();
				lornevia.data.model.DataSet element = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
				lornevia.data.model.DataSet activation = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Activation);
				element.set(1074221088, (System.Object)activation);
				activation.setAt(1074221067, 0, 0);
				// Only one renderer uses element here, so it is given without copying, with
				// activation index 0.
				this.renderer3Ds[0].setModel(element);
				System.Int32[] interval = this.getFourthDimensionInterval();
				for (System.Int32 i = interval[0]; i < interval[1]; i++)
				{
					lornevia.data.DataScope scope = new lornevia.data.DataScope(this.dataView2D);
					System.Object dimensionValue = this.dataView2D.image(new lornevia.data.DataPoint(i, 0)).getAt(this.fourthDimensionTag, 0, (System.Object)null);
					scope.port("#MatcherPort").connect((System.Object)new Matcher(this.fourthDimensionTag, dimensionValue));
					// Inputs are keyed by the absolute row number, e.g. "2", "3" and "4" for
					// interval [2, 5).
					this.renderer3Ds[0].port("#InputPort").connect(java.lang.Integer.toString(i), (System.Object)new lornevia.data.DataViewActor(scope));
				}
				this.renderer3Ds[0].port("#RenderPort").connect("0", (System.Object)this.outputDV);
			}
		}

		/// <summary>
		/// Returns a half-open [start, end) range of dataView2D rows clamped to 0..row count. The
		/// configured end is inclusive, hence the +1. With 10 rows, {1, 3} gives {1, 4}; with 8
		/// rows, {5, 20} gives {5, 8}; {9, 3} gives {4, 4}, an empty range. A missing or short
		/// setting gives {0, row count}.
		/// </summary>
		private System.Int32[] getFourthDimensionInterval()
		{
			System.Int32[] interval = (System.Int32[])lornevia.util.ConfigHelper.getProperty(this.getModel(), 1074221075, "#FourthDimensionInterval");
			if (interval == null || interval.Length < 2)
			{
				interval = new System.Int32[2];
				interval[0] = 0;
				interval[1] = (this.dataView2D == null) ? 0 : this.dataView2D.length(0);
			}
			else
			{
				// The configured array is adjusted in place.
				interval[1] = interval[1] + 1;
			}
			interval[1] = System.Math.Min((this.dataView2D == null) ? 0 : this.dataView2D.length(0), interval[1]);
			interval[0] = System.Math.Max(0, interval[0]);
			// The start is clamped below the end last, so the range is never negative and loops
			// over it simply do nothing.
			interval[0] = System.Math.Min(interval[0], interval[1]);
			return interval;
		}

		/// <summary>
		/// Puts either one fused image, or one image per interval row tagged with that row's
		/// fourth-dimension value, into outputDV; each image is paired with a fresh presentation
		/// state.
		/// </summary>
		private void createOutputImages(lornevia.data.model.DataNode parent, System.Boolean fuse)
		{
			if (fuse)
			{
				this.outputDV.put(this.createFusedOutputImage(parent), this.createOutputPresentationState());
			}
			else
			{
				System.Int32[] interval = this.getFourthDimensionInterval();
				for (System.Int32 i = interval[0]; i < interval[1]; i++)
				{
					System.Object dimensionValue = this.dataView2D.image(new lornevia.data.DataPoint(i, 0)).getAt(this.fourthDimensionTag, 0, (System.Object)null);
					this.outputDV.put(this.createOutputImage(this.fourthDimensionTag, dimensionValue, parent), this.createOutputPresentationState());
				}
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual lornevia.data.model.DataNode createFusedOutputImage(lornevia.data.model.DataNode parent)
		{
			lornevia.data.model.DataSet template = lornevia.util.ConfigHelper.getPropertyDataSet(this.getModel(), "#OutputImageTemplate");
			// Falls back to a newly created Element set when the template has no entry under this
			// tag.
			template = template.getDataSetAt(1074221062, 0, lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
			lornevia.data.model.DataNode image = (lornevia.data.model.DataNode)lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Image);
			image.complete(template);
			lornevia.data.model.DataSet imageVolume = image.getDataSetAt(537350401, 0);
			lornevia.data.model.DataSet templateVolume = template.getDataSetAt(537350401, 0);
			// Volume and series templates default to fresh "volume:Volume" and "volume:Series"
			// sets when the template volume lacks them.
			lornevia.data.model.DataSet volumeTemplate = templateVolume.getDataSetAt(537350403, 0, null);
			if (volumeTemplate == null)
			{
				volumeTemplate = lornevia.core.ContextBroker.infospace().createDataSet("volume:Volume");
			}
			lornevia.data.model.DataSet seriesTemplate = templateVolume.getDataSetAt(537350400, 0, null);
			if (seriesTemplate == null)
			{
				seriesTemplate = lornevia.core.ContextBroker.infospace().createDataSet("volume:Series");
			}
			System.Int32[] interval = this.getFourthDimensionInterval();
			for (System.Int32 i = interval[0]; i < interval[1]; i++)
			{
				System.Int32 index = i - interval[0];
				lornevia.data.model.DataSet volume = imageVolume.getDataSetAt(537350403, index, null);
				// Entries already present in the completed image are reused and only relabelled;
				// missing ones are template copies.
				if (volume == null)
				{
					volume = (lornevia.data.model.DataSet)volumeTemplate.copy();
				}
				volume.setAt(537350471, 0, (System.Object)java.lang.Integer.toString(i));
				if (imageVolume.getDataSetAt(537350403, index, null) == null)
				{
					imageVolume.setAt(537350403, index, (System.Object)volume);
				}
				lornevia.data.model.DataSet series = imageVolume.getDataSetAt(537350400, index, null);
				if (series == null)
				{
					series = (lornevia.data.model.DataSet)seriesTemplate.copy();
				}
				series.setAt(537350471, 0, (System.Object)java.lang.Integer.toString(i));
				if (imageVolume.getDataSetAt(537350400, index, null) == null)
				{
					imageVolume.setAt(537350400, index, (System.Object)series);
				}
			}
			// Each image gets a fresh UID from the object bound to "#UIDGenerator".
			image.set(524312, (System.Object)((lornevia.util.UIDGenerator)lornevia.core.ContextBroker.bindToObject("#UIDGenerator")).getNextUID());
			image.setParent(parent);
			return image;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual lornevia.data.model.DataNode createOutputImage(System.Int32 fourthDimensionTag, System.Object fourthDimensionValue, lornevia.data.model.DataNode parent)
		{
			lornevia.data.model.DataSet template = lornevia.util.ConfigHelper.getPropertyDataSet(this.getModel(), "#OutputImageTemplate");
			template = template.getDataSetAt(1074221062, 0, lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
			lornevia.data.model.DataNode image = (lornevia.data.model.DataNode)lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Image);
			image.complete(template);
			lornevia.data.model.DataSet volume = template.getDataSetAt(537350401, 0);
			lornevia.data.model.DataAttribute geometry = volume.get(537350402);
			// A missing geometry is created and stored back into the template volume, so it is
			// reused by later calls against the same template.
			if (geometry == null)
			{
				geometry = lornevia.core.ContextBroker.infospace().createDataAttribute("volume:geometry");
				geometry.setAt(0, (System.Object)lornevia.core.ContextBroker.infospace().createDataSet("volume:Geometry"));
				volume.set(geometry);
			}
			image.getDataSetAt(537350401, 0).set(geometry);
			// Rows and columns are copied only when the volume type, which defaults to "VOLUME"
			// when unset, is not "REFORMAT" in any case.
			if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(volume.getStringAt(537350473, 0, "VOLUME"), "REFORMAT"))
			{
				lornevia.data.model.DataAttribute rows = template.get(2621456);
				if (rows == null)
				{
					rows = lornevia.core.ContextBroker.infospace().createDataAttribute("dicom:rows");
					// Missing rows and columns default to 256 and are written back into the
					// template, like geometry.
					rows.setAt(0, (System.Object)new java.lang.Integer(256));
					template.set(rows);
				}
				image.set(rows);
				lornevia.data.model.DataAttribute columns = template.get(2621457);
				if (columns == null)
				{
					columns = lornevia.core.ContextBroker.infospace().createDataAttribute("dicom:columns");
					columns.setAt(0, (System.Object)new java.lang.Integer(256));
					template.set(columns);
				}
				image.set(columns);
			}
			lornevia.data.model.DataAttribute pixelSpacing = template.get(2621488);
			if (pixelSpacing == null)
			{
				pixelSpacing = lornevia.core.ContextBroker.infospace().createDataAttribute("dicom:pixelSpacing");
				// Missing pixel spacing defaults to 1 by 1 and is also written back into the
				// template.
				pixelSpacing.set((System.Object)new System.Double[] { 1d, 1d });
				template.set(pixelSpacing);
			}
			image.set(pixelSpacing);
			image.set(524312, (System.Object)((lornevia.util.UIDGenerator)lornevia.core.ContextBroker.bindToObject("#UIDGenerator")).getNextUID());
			// Tags the image with its row's fourth-dimension value, the same value that row's
			// Matcher selects on.
			image.set(fourthDimensionTag, fourthDimensionValue);
			image.setParent(parent);
			return image;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual lornevia.data.model.DataNode createOutputPresentationState()
		{
			// Builds a presentation state whose content is replaced by the configured
			// "#OutputPresentationTemplate" entry, or by a new Element set when that entry is
			// absent.
			lornevia.data.model.DataSet template = lornevia.util.ConfigHelper.getPropertyDataSet(this.getModel(), "#OutputPresentationTemplate");
			template = template.getDataSetAt(1074221062, 0, lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element));
			lornevia.data.model.DataNode presentationState = (lornevia.data.model.DataNode)lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.PresentationState);
			presentationState.replace(template);
			return presentationState;
		}

		private void clearOutputImages()
		{
			if (this.renderer3Ds != null)
			{
				for (System.Int32 i = 0; i < this.renderer3Ds.Length; i++)
				{
					this.renderer3Ds[i].setModel(null);
					this.renderer3Ds[i].port("#RenderPort").clear();
					this.renderer3Ds[i].port("#InputPort").clear();
					this.renderer3Ds[i] = null;
				}
				this.renderer3Ds = null;
			}
			if (this.outputDV != null)
			{
				this.outputDV.clear();
			}
		}

		public virtual void scaleGLTrafos(lornevia.data.DataPoint p)
		{
			// The first coordinate of p selects the renderer, e.g. 2 uses renderer3Ds[2]; in fuse
			// mode only index 0 exists, and reset must have built the renderers first.
			this.renderer3Ds[p.get(0)].scaleGLTrafos(this.outputDV, p);
		}

		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}
