/*
 * Attaches a Geometry proxy, a Text proxy and, when the host holds a 13-value transform attribute,
 * a Transformer3D proxy to a host data set, and wires them into each parent's own Geometry and
 * Text proxies according to a visibility flag. The constructor builds the handlers, runs init to
 * create and publish the proxies, and listens to the host. Attribute changes come back through
 * updateAttribute, which passes graphic-layer data sets to updateGraphicLayer and everything else
 * to updateGraphicAnnotation. When a parent is a presentation state, selectGraphicLayer finds the
 * graphic layer item whose name matches this host's layer name. It caches that layer's three
 * settings in m_glset and listens to it as well.
 */
using System;
namespace lornevia.imaging
{
	using Geometry = lornevia.toolkit.imaging.Geometry;
	using Text = lornevia.toolkit.imaging.Text;
	using Transformer3D = lornevia.toolkit.imaging.Transformer3D;
	using Matrix = lornevia.toolkit.utility.Matrix;
	using Vector = lornevia.toolkit.utility.Vector;
	using DataAttribute = lornevia.data.model.DataAttribute;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataSet = lornevia.data.model.DataSet;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using Context = lornevia.data.model.Context;
	using ContextAspect = lornevia.core.ContextAspect;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
	using ContextBroker = lornevia.core.ContextBroker;
	using Dicom = lornevia.data.dicom.Dicom;
	
	/// <summary>
	/// Serves as probe target through register/match, and exposes its Geometry for measurement
	/// through getGeometry.
	/// </summary>
	public class GraphicAnnotation:ImagingAspect, Probeable, Measurable
	{
		// implements : Probeable, Measurable
		//~ Inner Classes ................................................................................................
		
		//~ Instance fields ..............................................................................................
		public class Type
		{
			
			public const int Geometry = 0;
			public const int Text = 1;
		}
		/// <summary>
		/// Cached from host attribute 537350145, default true; decides whether setVisibility
		/// connects or disconnects the proxies from parent roots.
		/// </summary>
		private bool m_visible;
		
		// graphic layer
        public class graphicLayer
        {
            /// <summary>
            /// Both stay null until selectGraphicLayer finds a match, and parentRemoved clears them
            /// together when the recorded presentation state parent goes away.
            /// </summary>
            public ImagingAspect GraphicLayer;
            public ImagingAspect PresentationState;

            public graphicLayer()
            {
                GraphicLayer = null;
                PresentationState = null;
            }
        }
        private graphicLayer m_gl;

        public class GraphicLayerSetting
        {
            public int tag;
            public long value;

            public GraphicLayerSetting(int tag, long value)
            {
                this.tag = tag;
                this.value = value;
            }
        }
        /// <summary>
        /// Holds exactly three entries, for tags 7340130, 7340134 and 7340135, each starting at 0;
        /// a value of 0 means nothing has been read for that tag.
        /// </summary>
        private GraphicLayerSetting[] m_glset;
		
		// resource provider
		private lornevia.util.ResourceProvider m_rm;
		
		// geometry, text
		private Geometry m_geom;
		private Text m_text;
		/// <summary>
		/// Created lazily by updateTransformation, and only once the host's matrix attribute has 13
		/// values; otherwise it stays null.
		/// </summary>
		private Transformer3D m_tx3;
		
		// error handler
		private readonly lornevia.toolkit.Proxy.ErrorHandler ignore;
        
		class ErrorHandler : lornevia.toolkit.Proxy.ErrorHandler
		{
			private readonly GraphicAnnotation owner;

			public ErrorHandler(GraphicAnnotation owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Returns true, marking the error as handled, only for major codes 3203, 2403 and
			/// 2402; every other code returns false.
			/// </summary>
			public  virtual bool handled(lornevia.toolkit.Proxy.Error e) {
				if (e.getMajor() == 3203)
					return true;

				if (e.getMajor() == 2403)
					return true;

				if (e.getMajor() == 2402)
					return true;

				return false;
			}
		}
        private lornevia.data.model.StateChangeListener attributeListener;

        private lornevia.data.model.DataEntity.TraverseHandler seeker;
        
        private class AttributeListener : lornevia.data.model.StateChangeListener
        {
            private readonly GraphicAnnotation owner;

            public AttributeListener(GraphicAnnotation owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The same listener is attached to the host and to the selected graphic layer's data
            /// set. Recurrent events and events without a source are skipped. Each
            /// AttributeStateChange in the event passes its tag to updateAttribute; other change
            /// kinds are ignored.
            /// </summary>
            public void occurred(Object sender, lornevia.data.model.StateChangeEvent e)
            {
                if (e.isRecurrent())
                {
                    return;
                }

                lornevia.data.model.DataSet source = (lornevia.data.model.DataSet) e.getSource();
                if (source == null)
                {
                    return;
                }
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is lornevia.data.model.AttributeStateChange)
                    {
                        owner.updateAttribute(source, ((lornevia.data.model.AttributeStateChange) e.get(i)).tag());
                    }
                }
            }
        }
        
        private class TraverseHandlerImpl : lornevia.data.model.DataEntity.TraverseHandler
        {
            private readonly GraphicAnnotation owner;

            public TraverseHandlerImpl(GraphicAnnotation owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The relay is the two-element array built by match: element 0 is a name and element 1
            /// an Integer id. An entity matches only if it is a DataSet, its bound aspect is an
            /// AnnotationAspect containing the owner under that id, and its host's name equals the
            /// name. Any other entity gives null.
            /// </summary>
            public virtual Object handle(lornevia.data.model.DataEntity entity, Object relay, java.util.List path)
            {
                if (entity is DataSet)
                {
                    lornevia.core.ContextAspect probed = owner.factory().bind((lornevia.data.model.DataSet) entity);
                    if (probed is AnnotationAspect && ((AnnotationAspect) probed).contains(owner, ((java.lang.Integer) ((Object[]) relay)[1]).intValue()) && ((System.String) ((Object[]) relay)[0]).Equals(probed.host().name()))
                        return probed.host();
                }
                return null;
            }
        }
		//~ Methods ......................................................................................................
		
		public int selfGeometry()
		{
			// The three self tags serve both as keys in the host's aspect registry and as the case
			// labels in get and connectRoot, so the values must stay in step.
			return 1074598153;
		}
		public int selfText()
		{
			return 1074598154;
		}
		public int selfTransformer3D()
		{
			return 1074598157;
		}
		public virtual Geometry geom()
		{
			return m_geom;
		}
		public virtual Text text()
		{
			return m_text;
		}
		public virtual Transformer3D transformer3D()
		{
			return m_tx3;
		}
		/// <summary>
		/// Order matters here. The handlers must exist before init, because init attaches `ignore`.
		/// init must run before updateTransformation, which calls geom().setTransformer. m_glset
		/// must be filled before the listener can fire.
		/// </summary>
		public GraphicAnnotation(lornevia.data.model.DataSet host, lornevia.core.ContextAspectFactory factory):base(host, factory)
		{
            ignore = new ErrorHandler(this);
            attributeListener = new AttributeListener(this);
            seeker = new TraverseHandlerImpl(this);
			init();
			
			m_visible = true;
			m_gl = new graphicLayer();
			m_glset = new GraphicLayerSetting[3];
			m_glset[0] = new GraphicLayerSetting((int) 7340130, (long) 0);
			m_glset[1] = new GraphicLayerSetting((int) 7340134, (long) 0);
			m_glset[2] = new GraphicLayerSetting((int) 7340135, (long) 0);
			m_rm = (lornevia.util.ResourceProvider) lornevia.core.ContextBroker.bindToObject("#ResourceManager");
			this.host().addListener(attributeListener);
			setVisibility();
			updateTransformation();
			updateChildren();
		}
        
		public virtual void init()
		{
			// Each proxy shares the aspect's connection, is registered with this object as a probe
			// target, and is published in the host's aspect registry under its self tag.
			m_geom = Geometry.newInstance(connection());
			m_geom.addErrorHandler(ignore);
			register(m_geom);
			m_text = Text.newInstance(connection());
			register(m_text);
			m_text.addErrorHandler(ignore);
			lornevia.data.model.DataSet.ContextAspects curs = host().aspects(factory());
            
			curs.set(selfGeometry(), geom());
			curs.set(selfText(), text());
		}
		public override void addParent(ImagingAspect parent)
		{
			// The graphic layer is re-resolved only when the first parent arrives; later parents
			// are handled per parent in parentAdded.
			bool reset = !(hasParents());
			
			base.addParent(parent);
			if (reset)
			{
				resetGraphicLayer();
			}
		}
		private void  resetGraphicLayer()
		{
			// Resolves the layer for this node, then walks the children. AnnotationAspect children
			// get this object as their context, and nested GraphicAnnotation children repeat the
			// walk recursively.
			setGraphicLayer();
			ImagingAspect[] list = getChildren();
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i] is AnnotationAspect)
				{
					((AnnotationAspect) list[i]).setContext(this);
				}
				else if (list[i] is GraphicAnnotation)
				{
					((GraphicAnnotation) list[i]).resetGraphicLayer();
				}
			}
		}
		
		public override System.Object get(int tag)
		{
			System.Object ret = null;
			
			// Only the three self tags are answered; any other tag returns null without consulting
			// the base class. The transformer tag can also return null while m_tx3 has not been
			// created.
			switch (tag)
			{
			case 1074598153:  // kSelfGeometry
				ret = geom();
				break;
			
			case 1074598154:  // kSelfText
				ret = text();
				break;
			
			case 1074598157:  // kSelfTransformer3D
				ret = transformer3D();
				break;
			}
			return ret;
		}
		
		private void  updateAttribute(lornevia.data.model.DataSet source, int tag)
		{
			// The source name is compared case-insensitively with Dicom.GraphicLayer; any other
			// name, including the host's own, is routed to updateGraphicAnnotation.
			if (string.Equals(source.name(), lornevia.data.dicom.Dicom.GraphicLayer, StringComparison.OrdinalIgnoreCase)) // "GraphicLayer"
			{
				updateGraphicLayer(source, tag);
			}
			else
			{
				updateGraphicAnnotation(source, tag);
			}
		}
		/// <summary>
		/// called if source is GraphicLayer object name.equalsIgnoreCase("GraphicLayer")
		/// </summary>
       
		public virtual void  updateGraphicLayer(lornevia.data.model.DataSet source, int tag)
		{
			// Acts only when the host names a graphic layer (7340034), the source is the currently
			// selected layer's data set, and the source actually holds the changed tag.
			if (!(host().contains(7340034)) || !(object.ReferenceEquals(source, m_gl.GraphicLayer.host())) || !(source.contains(tag)))
			{
				return ;
			}
			switch (tag)
			{
			
			case 7340130: 
			case 7340134: 
			case 7340135: 
				setGraphicLayerSetting(source, tag);
				break;
			}
		}
		
		/// <summary> called if source is GraphicAnnotation object name.equalsIgnoreCase("GraphicAnnotation")</summary>
		public virtual void  updateGraphicAnnotation(lornevia.data.model.DataSet source, int tag)
		{
			// Changes from any data set other than this host are ignored.
			if (!(object.ReferenceEquals(source, host())))
			{
				return ;
			}
			switch (tag)
			{
			
			case 537350316: 
				// transform matrix
				updateTransformation();
				break;
			
			case 537350317: 
				// transform order
				updateTransformationOrder();
				break;
			
			case 537350145: 
				// visibility
				setVisibility();
				break;
			
			case 7340034: 
				// graphic layer
				setGraphicLayer();
				break;
			
			// A change to any of the three sequences rebuilds the children. clear then resets the
			// matching proxy if that sequence is now empty; 7340033 has no reset branch in clear.
			case 7340033: 
				// GraphicAnnotationSequence
			case 7340041: 
				// GraphicObjectSequence
			case 7340040: 
				// TextObjectSequence
				updateChildren();
				clear(tag);
				break;
			
			default: 
				// Every other tag reaches setVoid, whose body is empty, so those tags have no
				// effect.
				setVoid(source, tag);
				break;
			
			}
		}
		public virtual void  clear(int tag)
		{
			// A proxy is reset only while it is still this object's own instance and its sequence
			// has zero items.
			if (tag == 7340040 && text() != null)
			{
				if (text().Equals(m_text) && host().sizeOf(7340040, 0) == 0)
					text().reset();
			}
			else if (tag == 7340041 && geom() != null)
			{
				if (geom().Equals(m_geom) && host().sizeOf(7340041, 0) == 0)
					geom().reset();
			}
		}
		public virtual void  connectRoot(Geometry root, bool connect)
		{
			connectRoot(root, selfGeometry(), connect);
		}
		public virtual void  connectRoot(Text root, bool connect)
		{
			connectRoot(root, selfText(), connect);
		}
		
		private void connectRoot(lornevia.toolkit.Proxy root, int tag, bool connect)
		{
			// Both branches only act when the state differs: an input is added only if it is
			// absent and connect is true, and removed only if it is present and connect is false.
			// Repeated calls are therefore harmless, and a null root is a no-op.
			if (root == null)
				return ;
			
			switch (tag)
			{
			case 1074598153: 
				// Geometry Exporter - Importer
				Geometry rootGeometry = (Geometry) root;
				if (rootGeometry.hasInput(geom()))
				{
					if (!connect)
					{
						rootGeometry.removeInput(geom());
					}
				}
				else
				{
					if (connect)
					{
						rootGeometry.addInput(geom());
					}
				}
				break;
			
			case 1074598154: 
				// Text Exporter - Importer
				Text rootText = (Text) root;
				if (rootText.hasInput(text()))
				{
					if (!connect)
					{
						rootText.removeInput(text());
					}
				}
				else
				{
					if (connect)
					{
						rootText.addInput(text());
					}
				}
				break;
			}
		}
		private void  setVoid(lornevia.data.model.DataSet source, int tag)
		{
		}
		public override int[] getCandidateTags()
		{
			// Lists the three sequence tags in the same order as the sequence cases in
			// updateGraphicAnnotation.
			int[] tags = new int[3];
			
			tags[0] = 7340033; // GraphicAnnotationSequence
			tags[1] = 7340041; // GraphicObjectSequence
			tags[2] = 7340040; // TextObjectSequence
			
			return tags;
		}
		private void  setVisibility()
		{
			// An absent attribute counts as visible. The flag is then applied to every current
			// parent.
			m_visible = host().getBooleanAt(537350145, 0, true);
			
			ImagingAspect[] _parents = getParents();
			for (int i = 0; i < _parents.Length; i++)
			{
				setVisibility(_parents[i], m_visible);
			}
		}
		private void  setVisibility(ImagingAspect parent, bool visible)
		{
			// The parent's roots are looked up with the same self tags, so a parent that returns
			// null for one of them just skips that proxy inside connectRoot.
			Geometry root = (Geometry) parent.get(selfGeometry());
			Text text = (Text) parent.get(selfText());
            
			connectRoot(root, visible);
			connectRoot(text, visible);
		}
		
		public virtual lornevia.util.ResourceProvider getResourceProvider()
		{
			return m_rm;
		}
		
		public virtual bool getVisibility()
		{
			return m_visible;
		}
		public override void  parentAdded(ImagingAspect parent)
		{
			// Parents that offer neither a Geometry nor a Text root are skipped entirely. The work
			// runs between beginUpdate and endUpdate, and endUpdate sits in finally so it always
			// runs, even if a step throws.
			if (parent.get(selfGeometry()) == null && parent.get(selfText()) == null)
			{
				return ;
			}
			host().beginUpdate();
			try
			{
				m_visible = host().getBooleanAt(537350145, 0, true);
				setVisibility(parent, m_visible);
				selectGraphicLayer(parent.host());
			}
			finally
			{
				host().endUpdate();
			}
		}
		public override void  parentRemoved(ImagingAspect parent)
		{
			// The proxies are always disconnected from the leaving parent. Layer tracking is
			// dropped only if this parent is the recorded presentation state, and then the
			// listener on the layer data set is removed as well.
			if (parent == null)
			{
				return ;
			}
			host().beginUpdate();
			try
			{
				setVisibility(parent, false);
				if (object.ReferenceEquals(m_gl.PresentationState, parent))
				{
					m_gl.GraphicLayer.host().removeListener(attributeListener);
					m_gl.GraphicLayer = null;
					m_gl.PresentationState = null;
				}
			}
			finally
			{
				host().endUpdate();
			}
		}
		public virtual long getGraphicLayerSetting(int tag)
		{
			// Returns 0 both for tags other than the three layer tags and for a tag that has not
			// been read yet.
			for (int i = 0; i < 3; i++)
			{
				if (m_glset[i].tag == tag)
				{
					return m_glset[i].value;
				}
			}
			return 0;
		}
		private void  updateTransformationOrder()
		{
			// Runs only when the matrix attribute exists and m_tx3 has been created. "LOCAL" (any
			// case) selects true; an absent value defaults to "SCREEN", and any other value
			// selects false.
			if (!(host().contains(537350316)) || m_tx3 == null)
			{
				return ;
			}
			System.String axis = host().getStringAt(537350317, 0, "SCREEN");
			if (string.Equals("LOCAL", axis, StringComparison.OrdinalIgnoreCase))
			{
				geom().setTransformOrder(true);
			}
			else
			{
				geom().setTransformOrder(false);
			}
		}
		private void  updateTransformation()
		{
			// Without a matrix attribute, an existing transformer is reset to identity rotation,
			// zero translation and scale 1.
			if (!(host().contains(537350316)))
			{
				if (m_tx3 != null)
				{
					m_tx3.set(Matrix.identity(), new Vector(0.0, 0.0, 0.0), 1.0);
				}
				return ;
			}
			// Only a 13-value attribute is applied, and other lengths leave the previous transform
			// in place. Values 0 to 8 fill the 3x3 matrix row by row, 9 to 11 form the translation
			// and 12 the scale. For example, [1,0,0,0,1,0,0,0,1,5,6,0,2] gives the identity,
			// translation (5,6,0) and scale 2.
			if (host().sizeOf(537350316, 0) == 13)
			{
				if (m_tx3 == null)
				{
					m_tx3 = Transformer3D.newInstance(connection());
					m_tx3.addErrorHandler(ignore);
					register(m_tx3);
					lornevia.data.model.DataSet.ContextAspects curs = host().aspects(factory());
					curs.set(selfTransformer3D(), transformer3D());
					geom().setTransformer(m_tx3);
					updateTransformationOrder();
				}
				lornevia.data.model.DataAttribute attr = host().get(537350316);
				float[] m4 = (float[]) attr.toArray(new float[host().sizeOf(537350316)]);
				Matrix m3 = new Matrix();
				int i = 0;
				
				for (int row = 0; row < 3; row++)
				{
					for (int column = 0; column < 3; column++)
					{
						
						m3.set(row, column, m4[i++]);
					}
				}
				m_tx3.set(m3, new Vector(m4[9], m4[10], m4[11]), m4[12]);
			}
		}
		
		
		private void  setGraphicLayer()
		{
			// With no layer name on the host the current selection is left as is; otherwise every
			// parent's data set is offered to selectGraphicLayer.
			if (!(host().contains(7340034)))
			{
				return ;
			}
			
			ImagingAspect[] _parents = getParents();
			for (int i = 0; i < _parents.Length; i++)
			{
				selectGraphicLayer(_parents[i].host());
			}
		}
        private void selectGraphicLayer(lornevia.data.model.DataSet source)
        {
            // Only a data set named PresentationState (case-insensitive) that holds the 7340128
            // sequence is searched. An empty layer name on the host means there is nothing to
            // match.
            if (!string.Equals(source.name(), lornevia.data.dicom.Dicom.PresentationState, StringComparison.OrdinalIgnoreCase) || !source.contains(7340128))
                return;

            System.String glName = host().getAt(7340034, 0, "").ToString();
            if (string.Equals(glName, "", StringComparison.OrdinalIgnoreCase))
                return;

            lornevia.data.model.DataSet[] inDataSetList = { };
            inDataSetList = (lornevia.data.model.DataSet[])source.get(7340128).toArray(inDataSetList);
            if (inDataSetList == null || inDataSetList.Length == 0)
                return;

            // Items without a 7340034 name are skipped. The first item whose name matches
            // case-insensitively and binds to a non-null aspect is recorded along with the
            // presentation state; its three settings are loaded and the listener is attached to
            // it.
            for (int i = 0; i < inDataSetList.Length ; i++ )
            {
                if (!inDataSetList[i].contains(7340034))
                    continue;
                if (string.Equals(glName, ((System.String) inDataSetList[i].getAt(7340034, 0, "")), StringComparison.OrdinalIgnoreCase))
                {
                    m_gl.GraphicLayer = (ImagingAspect) factory().bind(inDataSetList[i]);
                    m_gl.PresentationState = (ImagingAspect) factory().bind(source);
                    if (m_gl.GraphicLayer != null)
                    {
                        setGraphicLayerSetting(m_gl.GraphicLayer.host(), 7340130);
                        setGraphicLayerSetting(m_gl.GraphicLayer.host(), 7340134);
                        setGraphicLayerSetting(m_gl.GraphicLayer.host(), 7340135);
                        m_gl.GraphicLayer.host().addListener(attributeListener);
                        break;
                    }
                }
            }
        }

		// called by updateGraphicLayer(DataSet source, int tag)
		public virtual void setGraphicLayerSetting(lornevia.data.model.DataSet source, int tag)
		{
			// The guard is the same as in updateGraphicLayer, so settings are read only from the
			// currently selected layer.
			if (!(host().contains(7340034)) || !(object.ReferenceEquals(source, m_gl.GraphicLayer.host())) || !(source.contains(tag)))
			{
				return ;
			}
			long setting = (long) 0;
            long temp;
			switch (tag)
			{
			case 7340130: 
				// A nonzero value for 7340130 is also pushed straight to the geometry as an
				// inherited overlay and flushed.
				setting = m_gl.GraphicLayer.host().getIntAt(tag, 0, 0);
				if (setting != 0)
				{
					geom().setOverlay((int) setting, Geometry.OverlayPolicy.Inherit);
                    geom().flush();
				}
				break;
			
			case 7340134: 
				if (m_gl.GraphicLayer.host().contains(tag))
				{
					// A single gray value (default 65535) is repeated into all three channels;
					// 7340135 instead reads three separate components, each defaulting to 65535.
					temp = m_gl.GraphicLayer.host().getIntAt(tag, 0, 65535);
					setting = ImagingUtility.dicomRGB(temp, temp, temp);
				}
				break;
			
			case 7340135: 
				if (m_gl.GraphicLayer.host().contains(tag))
				{
					setting = ImagingUtility.dicomRGB((long) m_gl.GraphicLayer.host().getIntAt(tag, 0, 65535), (long) m_gl.GraphicLayer.host().getIntAt(tag, 1, 65535), (long) m_gl.GraphicLayer.host().getIntAt(tag, 2, 65535));
				}
				break;
			}
			
			// A computed 0 leaves the stored entry unchanged, so a setting is never cleared back
			// to 0.
			if (setting == 0)
			{
				return ;
			}
			for (int i = 0; i < m_glset.Length; i++)
			{
				if (m_glset[i].tag == tag)
				{
					m_glset[i].value = setting;
					break;
				}
			}
		}
        // called by init()
        public virtual void register(lornevia.toolkit.Proxy proxy)
        {
            java.util.ArrayList list;
            // This object is appended to a list stored in the proxy's association under a fixed
            // key, and the list is created on first use. Registering twice adds this object twice.
            if (proxy.getAssociation().containsKey("..oereserved.probeable.key"))
            {
                list = (java.util.ArrayList)proxy.getAssociation().get("..oereserved.probeable.key");
                list.add(this);
            }
            else
            {
                list = new java.util.ArrayList();
                list.add(this);
                proxy.getAssociation().put("..oereserved.probeable.key", list);
            }
        }
		
		public virtual void unregister(lornevia.toolkit.Proxy proxy)
		{
			// Removes this object from the list if the key exists; otherwise it does nothing.
			if (proxy.getAssociation().containsKey("..oereserved.probeable.key"))
			{
				java.util.ArrayList list = (java.util.ArrayList) proxy.getAssociation().get("..oereserved.probeable.key");
				list.remove(this);
			}
		}
		
		public virtual lornevia.data.model.DataSet match(System.String name, int id)
		{
			// Walks the host with seeker, passing {name, id} as the relay, and casts whatever the
			// traversal returns to a DataSet.
			return (lornevia.data.model.DataSet) host().traverse(seeker, new Object[] { name, new java.lang.Integer(id) }, null);
		}
		
		public virtual Geometry getGeometry()
		{
			return geom();
		}
		
		public virtual lornevia.toolkit.imaging.Measure2.Filter getFilter()
		{
			// No measurement filter is supplied.
			return null;
		}
	}
}
