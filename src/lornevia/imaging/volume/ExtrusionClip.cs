/*
 * Builds a clip volume by extruding a list of Extrusion aspects and passing the result through two
 * binary volumes. The extruder feeds a full-size copy kept in incremental modify mode, which in
 * turn feeds a half-size static copy. The three stages are stored in slots 2, 3 and 4 of the host.
 * Dispatcher listeners keep the extruder in step with extents and operand-list changes on the
 * ExtrusionClip data set, and with series changes that rebuild every operand. The operand-list
 * sink turns added or removed Extrusions into extruder inputs and rebuilds the combining
 * expression.
 */
namespace lornevia.imaging.volume
{
	
	using DataSet = lornevia.data.model.DataSet;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using Vector = lornevia.toolkit.utility.Vector;
	using ContextAspect = lornevia.core.ContextAspect;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
	using BinaryVolume = lornevia.toolkit.imaging.BinaryVolume;
	using Extruder = lornevia.toolkit.imaging.Extruder;
	using BinaryVolumeExporter = lornevia.toolkit.imaging.Topology.BinaryVolumeExporter;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataSentry = lornevia.data.model.DataSentry;
	using StateChange = lornevia.data.model.StateChange;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using StateTransition = lornevia.data.model.StateTransition;
	using Extents = lornevia.toolkit.utility.Extents;
	using ArrayList = java.util.ArrayList;
	using Arrays = java.util.Arrays;
	using Context = lornevia.data.model.Context;
	
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class ExtrusionClip : Clip
	{
	    /// <summary>
	    /// Half-size copy whose source is bvQuality.
	    /// </summary>
	    private BinaryVolume bvAgility;
	    /// <summary>
	    /// Full-size copy fed directly by the extruder.
	    /// </summary>
	    private BinaryVolume bvQuality;
	    private Extruder extruder;
	    /// <summary>
	    /// Current Extrusion operands; its sink keeps the extruder inputs and expression in step
	    /// with it.
	    /// </summary>
	    private AspectList operandList;
	    [com.ms.vjsharp.cor.JavaFlags(0)]
	    public bool disposed;
	    private readonly StateChangeListener updateStackTransform;
	    private readonly StateChangeListener updateExtents;
	    private readonly StateChangeListener updateOperandList;
	    private readonly AspectList.Listener operandListSink;
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public ExtrusionClip(Clipping clipping):base(clipping)
	    {
	        this.disposed = false;
	        this.updateStackTransform = new ExtrusionClip.StackTransformListener(this);
	        this.updateExtents = new ExtrusionClip.ExtentsListener(this);
	        this.updateOperandList = new ExtrusionClip.OperandListListener(this);
	        this.operandListSink = new ExtrusionClip.OperandListSink(this);

	        // The sink casts every entry of this list to Extrusion.
	        this.operandList = new AspectList("volume:Extrusion", factory());
	        this.operandList.addListener(this.operandListSink);

	        this.bvQuality = BinaryVolume.newInstance(connection());
	        this.bvQuality.setOperation(BinaryVolume.OperationType.Copy);
	        this.bvQuality.setIncrementalMode(BinaryVolume.Mode.Modify);

	        this.bvAgility = BinaryVolume.newInstance(connection());
	        this.bvAgility.setOperation(BinaryVolume.OperationType.Copy);
	        this.bvAgility.setIncrementalMode(BinaryVolume.Mode.Static);
        
	        this.bvAgility.setFactor(BinaryVolume.Shrink.ByHalf);

	        // Source links run from the extruder to bvQuality to bvAgility, so the half-size copy
	        // derives from the full-size one, not from the extruder.
	        this.bvAgility.setSource(this.bvQuality);

	        this.extruder = Extruder.newInstance(connection());
	        this.bvQuality.setSource(this.extruder);

	        // The three slot writes are bracketed by beginUpdate and endUpdate. The finally block
	        // ends the update even if a write throws.
	        host().beginUpdate();

	        try
	        {
	            set(2, this.bvQuality);
	            set(3, this.bvAgility);
	            set(4, this.extruder);
	        }
	        finally
	        {
	            host().endUpdate();
	        }

	        sync();
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public override  void dispose()
	    {
	        // The body runs once; later calls do nothing.
	        if (!disposed)
	        {
	            disposed = true;
				base.dispose();

	            // Clearing the dispatcher map removes every key registered in
	            // initializeDispatcher.
	            dispatcher().clear();
				
				// Sources and modifiers are cleared before each reference is dropped.
				bvQuality.setSource(null);
				bvQuality.setModifier(null);
				bvQuality = null;
				
				bvAgility.setSource(null);
				bvAgility.setModifier(null);
				bvAgility = null;

				extruder.clearInput();
				extruder = null;
				
				// Slot removal uses the same update bracket as construction.
				host().beginUpdate();

				try
				{
					remove(2);
					remove(3);
					remove(4);
				}
				finally
				{
					host().endUpdate();
				}
	        }
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
	    public override  void initializeDispatcher()
	    {
			// Registers only once. Each key is a host name with a tag appended, the form
			// Dispatcher.HubListener builds from a data set name and a content-change tag.
			if (null == eventDispatcher)
			{
				eventDispatcher = new Dispatcher(factory());
				
				eventDispatcher.addListener(ExtrusionClipping.hostName, 537350722, updateExtents);
		        eventDispatcher.addListener(ExtrusionClipping.hostName, 537350721, updateOperandList);

				// Both series tags share one listener. The dispatcher calls it at most once per
				// event, even when both tags change together.
				eventDispatcher.addListener("volume:Series", 2, updateStackTransform);
				eventDispatcher.addListener("volume:Series", 3, updateStackTransform);
			}
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class StackTransformListener : StateChangeListener
		{
			public virtual  void occurred(object source, StateChangeEvent e)
			{
                // Order matters: extents are recomputed first, then extruder inputs and operands
                // are dropped. The operand update that follows then starts from an empty list
                // under the current series.
                owner.updateExtents.occurred(source, e);

				owner.extruder.clearInput();

				owner.operandList.clear();
		        owner.updateOperandList.occurred(source, e);
			}
			
			public StackTransformListener(ExtrusionClip owner)
			{
				this.owner = owner;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ExtrusionClip owner;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class ExtentsListener : StateChangeListener
		{
			public virtual  void occurred(object source, StateChangeEvent e)
			{
				// Six values: minimum x, y, z followed by maximum x, y, z.
				int len = 2 * 3;
				double[] one = new double[len];
				// The default box spans -256 to 256 on each axis when neither source below
				// supplies values.
				one[0] = -256.0;
				one[1] = -256.0;
				one[2] = -256.0;
				one[3] = 256.0;
				one[4] = 256.0;
				one[5] = 256.0;

				// Host extents are used only when exactly six values are present. With three
				// values, for example, the host is ignored and the series is tried instead.
				if (owner.host().contains(537350722) && owner.host().sizeOf(537350722) == len)
				{
					one = (double[]) (object) (owner.host().get(537350722).toArray());
				}
		        else if ((null != owner.clipping().series()) && (null != owner.clipping().series().host()))
				{
					// Falls back to the array stored under aspect 11 of the series host.
					one = (double[]) (object) (owner.clipping().series().host().aspects((Context) (owner.factory())).get(11));
				}

				// A null series passes a null host to StackTransform.
				StackTransform sx = new StackTransform(owner.factory(), (null == owner.clipping().series()) ? null : owner.clipping().series().host());

				// Both corners are converted from patient to stack coordinates before reaching the
				// extruder. With the defaults, these are the images of (-256,-256,-256) and
				// (256,256,256).
				owner.extruder.setExtents(new Extents(sx.patientToStack(new Vector(one[0], one[1], one[2])),sx.patientToStack(new Vector(one[3], one[4], one[5]))));
			}
			
			public ExtentsListener(ExtrusionClip owner)
			{
				this.owner = owner;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ExtrusionClip owner;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class OperandListListener : StateChangeListener
		{
			public virtual  void occurred(object source, StateChangeEvent e)
			{
				// An absent operand attribute yields an empty array, so update receives no
				// operands.
				object[] one = new object[0];
				if (owner.host().contains(537350721))
				{
					one = (object[]) (object) (owner.host().get(537350721).toArray());
				}
		        // The array is copied into a new ArrayList before being handed to the operand
		        // list.
		        owner.operandList.update(new ArrayList(Arrays.asList(one)));
			}
			
			public OperandListListener(ExtrusionClip owner)
			{
				this.owner = owner;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ExtrusionClip owner;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/volume/AspectList+Listener;")]
		public class OperandListSink : AspectList.Listener
		{
			public virtual  void added(AspectList sender, ContextAspect aspect)
			{
                // Entries are cast to Extrusion; an entry of another aspect type would throw here.
                Extrusion instance = (Extrusion)aspect;
				// The clipping is registered as a parent, and removed undoes this.
				instance.addParent(owner.clipping());

		        StackTransform vsx = new StackTransform(owner.factory(), (null == owner.clipping().series()) ? null : owner.clipping().series().host());

                Matrix m = instance.orientation();

                // Rows 0 and 1 of the orientation are mapped into stack space and normalized
                // again, so the extruder receives unit axes.
                Vector x = vsx.patientToStack(m.row(0));
                Vector y = vsx.patientToStack(m.row(1));

                x.normalize();
                y.normalize();

		        // The last argument scales extrusion pixels to stack pixels. A stack pixel size of
		        // 0.5 in x and an extrusion pixel size of 1.0 give 0.5.
		        owner.extruder.addInput(instance.binaryExporter(), new Matrix(x, y), vsx.patientToStack(instance.position()), vsx.stackPixelSize()[0] / instance.pixelSize());
			}
			
			public virtual  void removed(AspectList sender, ContextAspect aspect)
			{
                Extrusion instance = (Extrusion)aspect;
				instance.removeParent(owner.clipping());

				// The input is found through binaryExporter(), the same call used when it was
				// added.
				owner.extruder.removeInput(instance.binaryExporter());
			}
			
			public virtual  void updated(AspectList sender)
			{
				// An empty list yields an empty expression.
				string exp = "";

		        if (0 < sender.size())
				{
                    Extrusion instance = (Extrusion) (sender.get(0));
		            // Each operand contributes its exporter handle, prefixed with "!" when it is
		            // not outside, and operands are joined by " & ". For handles A (outside) and B
		            // (inside), the result is "A & !B".
		            exp = (!instance.isOutside()) ? "!" : "";
		            exp = exp + ((lornevia.toolkit.Proxy) (object) instance.binaryExporter()).handle;

		            for (int i = 1; i < sender.size(); i++)
		            {
                        instance = (Extrusion) (sender.get(i));
                        exp = exp + " & ";
                        exp = exp + (!instance.isOutside() ? "!" : "");
                        exp = exp + ((lornevia.toolkit.Proxy) (object) instance.binaryExporter()).handle;
		            }
		        }

		        owner.extruder.setExpression(exp);
			}
			
			public OperandListSink(ExtrusionClip owner)
			{
				this.owner = owner;
			}
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private ExtrusionClip owner;
		}
	}
}
