/*
 * Captures a protocol composite into a new PresentationEngine. The public capture checks its
 * three-element argument array. The private capture then gives a new engine a copy of the active
 * composite's layout and calls captureViewer for each visible Viewer. captureViewer builds a
 * viewer of the same class from a copied model and joins it to the source through CapturingJoiner.
 * During joining, preconnect registers ComponentInstanceTracker on each target port; the tracker
 * records which source wire each new wire came from and gives it a unique name, and postconnect
 * removes it. captureViewer uses the tracker's maps to carry cell content from original components
 * to their captured counterparts.
 */
using System;
using System.ComponentModel;
namespace lornevia.imaging.hardcopy
{
	
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/hardcopy/Capturer;")]
	public sealed partial class ProtocolCapturer:CapturerBase, Capturer
	{

        
		private static lornevia.util.Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(ProtocolCapturer)));
		
		/// <summary>
		/// Set from sourceViewer the first time a viewer is captured and kept across later calls.
		/// </summary>
		private ImagingContext context;
		
		/// <summary>
		/// Replaced at the start of every capture, so mappings from earlier captures do not carry
		/// over.
		/// </summary>
		private ProtocolCapturer.ComponentInstanceTracker componentInstanceTracker;
		
		/// <summary>
		/// Never reset, so unique names keep increasing across captures by the same instance.
		/// </summary>
		private int nextUniqueComponentIndex;
		public ProtocolCapturer():base()
		{
            this.context = null;
            this.componentInstanceTracker = null;
            this.nextUniqueComponentIndex = 0;
		}
		
		private void  captureViewer(ProtocolWrapper original, ProtocolWrapper captured, lornevia.data.model.DataSet dsViewer, lornevia.imaging.viewer.Viewer source)
		{
			try
			{
				System.String name = dsViewer.getStringAt(lornevia.imaging.protocol.PresentationEngine.Model.Component.name, 0);
				System.String klass = dsViewer.getStringAt(lornevia.imaging.protocol.PresentationEngine.Model.Component.klass, 0);
				lornevia.imaging.viewer.Viewer mtarget = (lornevia.imaging.viewer.Viewer) CapturerBase.constructPortal(klass);
				setReferences(source, mtarget);
				PrintJoiner.Pair[][] ps = null;
				// Indices 0 to cellCount-1 make the source pairs cover every cell of the viewer.
				int[] indices = new int[source.cellCount()];
				for (int i = 0; i < source.cellCount(); i++)
					indices[i] = i;
				ps = findSourcePairs(indices);
				java.util.ArrayList leai = getImageToDVForSC(ps);
				captured.getEngine().getModel().setAspect(FilmComposer.secondaryCaptureContext, 0, ((System.Object) leai));
				if (context == null)
					context = ((ImagingContext) sourceViewer.context());
				lornevia.data.model.DataSet dtarget = null;
				lornevia.data.model.DataSet dold = null;
				bool updating = false;
				PrintJoiner.Pair[][] ts = null;
				// updating guards endUpdate, so a failure in copy() or before beginUpdate causes
				// no unmatched endUpdate. The finally still gives mtarget whatever dtarget holds,
				// which may be null.
				try
				{
					dtarget = ((lornevia.data.model.DataSet) source.getModel().copy());
					dtarget.beginUpdate();
					updating = true;
					dtarget.remove(lornevia.imaging.protocol.PresentationEngine.Model.Component.name);
					dtarget.remove(lornevia.imaging.protocol.PresentationEngine.Model.Component.klass);
					// dold is the nested data set stored at this key, or null. It is read before
					// the target pairs are generated and trimmed after.
					dold = ((lornevia.data.model.DataSet) dtarget.getAt(1074221312, 0, null));
					indices = new int[source.cellCount()];
					for (int i = 0; i < source.cellCount(); i++)
						indices[i] = i;
					ts = generateTargetPairs(ps, indices, new CapturerBase.ImageComparator(this), dtarget);
					if (dold != null)
						dold.remove(1074221571);
					lornevia.data.model.DataSet dannot = ((lornevia.data.model.DataSet) dtarget.getAt(1074221314, 0, null));
					if (dannot != null)
					{
						// Both annotation entries are overwritten with the one-element array {0}.
						dannot.set(1074221057, new int[]{ 0 });
						dannot.set(1074221068, new int[]{ 0 });
					}
				}
				finally
				{
					if (updating)
						dtarget.endUpdate();
					mtarget.setModel(dtarget);
				}
				// The sync built from ps and ts is what duplicateWire's demographic map reads
				// during join.
				PrintJoiner printJoiner = new ProtocolCapturer.CapturingJoiner(this, new CapturerBase.JoinerSync(this, ps, ts));
				printJoiner.join(source, mtarget);
				// hangLiveViewer receives the destination map that the tracker filled while join
				// ran.
				System.String[] destNames = captured.hangLiveViewer(name, mtarget, componentInstanceTracker.getDestComponentInstanceMap());
				System.String innerName = original.findContentCell(name);
				if (innerName != null && !innerName.Equals(""))
					captured.setCellContent(innerName, name);
				java.util.HashMap destMap = componentInstanceTracker.getDestComponentInstanceMap();
				java.util.HashMap origMap = new java.util.HashMap();
				java.util.ArrayList comps = original.getVisibleComponents();
				// Reverses getComponentControl: each original control object maps to its component
				// name.
				for (int i = 0; i < comps.size(); i++)
				{
					origMap.put(original.getEngine().getComponentControl(((System.String) comps.get(i))), comps.get(i));
				}
				// For each hung name, the loop finds the tracker record whose name matches. Its
				// recorded source wire, objs[1], is then turned back into the original component
				// name. destMap holds every record twice, under the wire and under the name, which
				// does not affect this search.
				for (int i = 0; i < destNames.Length; i++)
				{
					System.String origName = null;
					java.util.Iterator iter = destMap.values().iterator();
					while (iter.hasNext())
					{
						object[] objs = (object[]) iter.next();
						if (destNames[i].Equals(((System.String) objs[0])))
						{
							origName = ((System.String) origMap.get(objs[1]));
							break;
						}
					}
					innerName = original.findContentCell(origName);
					if (innerName != null && !innerName.Equals(""))
						captured.setCellContent(innerName, destNames[i]);
				}
			}
			
			finally
			{
				// Runs even when a step throws, so the next viewer starts without the previous
				// source references or pins.
				setReferences(null, null);
				sourcePins = null;
			}
		}
		
		/// <summary>
		/// The target port is stored with a null value under its source wire.
		/// ComponentInstanceTracker.connected later replaces that null with the newly connected
		/// wire.
		/// </summary>
		private void  preconnect(lornevia.core.Pin sourcePin, lornevia.core.Port targetPort)
		{
			java.util.HashMap sourceMap = componentInstanceTracker.getSourceComponentInstanceMap();
			object wire = sourcePin.wire();
			java.util.HashMap targetMap = null;
			
			if (sourceMap.containsKey(wire))
				targetMap = ((java.util.HashMap) sourceMap.get(wire));
			else
				targetMap = new java.util.HashMap();
			
			targetMap.put(((object) targetPort), null);
			sourceMap.put(wire, ((object) targetMap));
			targetPort.addListener(componentInstanceTracker);
		}
		
		private void  postconnect(lornevia.core.Pin sourcePin, lornevia.core.Port targetPort)
		{
			targetPort.removeListener(componentInstanceTracker);
		}
		
		/// <summary>
		/// Pairs lacking a pin or a point are skipped. Nodes are collected in row-major grid order.
		/// </summary>
		private java.util.ArrayList getImageToDVForSC(PrintJoiner.Pair[][] sourcePairs)
		{
			java.util.ArrayList imgDV = new java.util.ArrayList();
			
			for (int x = 0; x < sourcePairs.Length; x++)
			{
				for (int y = 0; y < sourcePairs[x].Length; y++)
				{
					if (sourcePairs[x][y].pin != null && sourcePairs[x][y].point != null)
					{
						lornevia.data.DataView view = (lornevia.data.DataView) sourcePairs[x][y].pin.wire();
						lornevia.data.model.DataNode img = view.image(sourcePairs[x][y].point);
						imgDV.add(((System.Object) img));
					}
				}
			}
			return imgDV;
		}
		
		public System.Object capture(System.Object @params)
		{
			if (@params == null)
				throw new java.lang.IllegalArgumentException("argument cannot be null");
			if (!(@params is System.Object[]))
                throw new java.lang.IllegalArgumentException("argument must be of type Object[] with length 3");
			
			System.Object[] args = (System.Object[]) @params;
			if (args.Length != 3)
                throw new java.lang.IllegalArgumentException("argument must be of type Object[] with length 3");
			// Returns null when any element is null. Element 1 is the composite name and element 2
			// the finish flag, the reverse of the private overload's parameter order.
			if (args[0] != null && args[1] != null && args[2] != null)
			{
				if (!(args[0] is lornevia.imaging.protocol.PresentationEngine))
                    throw new java.lang.IllegalArgumentException("argument 0 must be of type PresentationEngine");
				if (!(args[1] is System.String))
                    throw new java.lang.IllegalArgumentException("argument 1 must be of type String");
				if (!(args[2] is java.lang.Boolean))
                    throw new java.lang.IllegalArgumentException("argument 2 must be of type Boolean");
				
				return capture((lornevia.imaging.protocol.PresentationEngine) args[0], ((java.lang.Boolean) args[2]).booleanValue(), (System.String) args[1]);
			}
			else
				return null;
		}
		
		/// <summary>
		/// Captures the named composite of an engine's protocol: a new engine shows the same
		/// layout, every viewer of it rebuilt with static copies of what it shows. With finish,
		/// the image copies are waited for. Returns the new engine.
		/// </summary>
		private System.Object capture(lornevia.imaging.protocol.PresentationEngine engine, bool finish, System.String compositeName)
		{
			componentInstanceTracker = new ProtocolCapturer.ComponentInstanceTracker(this);
			ProtocolWrapper original = new ProtocolWrapper(engine, compositeName);
			ProtocolWrapper layout = new ProtocolWrapper();
			// The layout holds a copy of the active composite, so the new engine does not share
			// the original's model.
			layout.add((lornevia.data.model.DataSet) original.getActiveComposite().copy());
			lornevia.imaging.protocol.PresentationEngine target = new lornevia.imaging.protocol.PresentationEngine("#ImagingContext");
			target.setModel(layout.getProtocol());
			ProtocolWrapper captured = new ProtocolWrapper(target, compositeName);
			java.util.ArrayList comps = original.getVisibleComponents();
			for (int i = 0; i < comps.size(); i++)
			{
				System.String name = (System.String) comps.get(i);
				object control = engine.getComponentControl(name);
				// Components that are not Viewers survive only through the copied layout and are
				// not rebuilt.
				if (control is lornevia.imaging.viewer.Viewer)
				{
					captureViewer(original, captured, original.findDataSet(name), (lornevia.imaging.viewer.Viewer) control);
				}
			}
			// context stays null when no viewer was ever captured, and finishCopies is then
			// skipped.
			if (finish && context != null)
			{
				finishCopies(context);
			}
			return target;
		}

		private System.String uniqueComponentName(System.String klass)
		{
			// With klass "a.Viewer" and counter 3 this yields "a.Viewer.3" and leaves the counter
			// at 4.
			System.String uniqueName = klass + "." + (nextUniqueComponentIndex);
			nextUniqueComponentIndex ++;
			return uniqueName;
		}

        
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private class ComponentInstanceTracker:lornevia.core.Portal.Listener
		{
			
			private readonly java.util.HashMap _sourceComponentInstanceMap;
			
			private readonly java.util.HashMap _destComponentInstanceMap;
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private ProtocolCapturer capturer;
			public virtual void  connected(lornevia.core.Pin pin)
			{
				// Searches for the source whose port map contains this port and stops at the first
				// match. key stays null when the port was never preconnected.
				lornevia.core.Port port = pin.port();
				object key = null;
				{
					java.util.Iterator iter = _sourceComponentInstanceMap.entrySet().iterator();
					while (iter.hasNext())
					{
						java.util.Map.Entry entry = (java.util.Map.Entry) iter.next();
						java.util.HashMap inMap = (java.util.HashMap) entry.getValue();
						if (inMap.containsKey(((object) port)))
						{
							inMap.put(((object) port), pin.wire());
							key = entry.getKey();
							break;
						}
					}
				}
				object wire = pin.wire();
                System.String uniqueName = capturer.uniqueComponentName(com.ms.vjsharp.lang.ObjectImpl.getClass(pin.wire()).getName());
				
				object[] vals = new object[]{ uniqueName, key, wire };
				_destComponentInstanceMap.put(wire, ((object) vals));
				_destComponentInstanceMap.put(((object) uniqueName), ((object) vals));
			}
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
                // The pin's wire must already be in the destination map, or the array access
                // throws.
                System.String name = (System.String) ((object[]) _destComponentInstanceMap.get(pin.wire()))[0];
				_destComponentInstanceMap.remove(pin.wire());
				_destComponentInstanceMap.remove(((object) name));
			}
			public virtual java.util.HashMap getSourceComponentInstanceMap()
			{
				return _sourceComponentInstanceMap;
			}
			public virtual java.util.HashMap getDestComponentInstanceMap()
			{
				return _destComponentInstanceMap;
			}
			[com.ms.vjsharp.cor.JavaFlags(2)]
			public ComponentInstanceTracker(ProtocolCapturer capturer):base()
			{
				this.capturer = capturer;
				_sourceComponentInstanceMap = new java.util.HashMap();
				_destComponentInstanceMap = new java.util.HashMap();
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class CapturingJoiner:PrintJoiner
		{
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private ProtocolCapturer capturer;
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override void  preconnect(lornevia.core.Pin sourcePin, lornevia.core.Port targetPort)
			{
                capturer.preconnect(sourcePin, targetPort);
			}
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override void  postconnect(lornevia.core.Pin sourcePin, lornevia.core.Port targetPort)
			{
                capturer.postconnect(sourcePin, targetPort);
			}
			public CapturingJoiner(ProtocolCapturer capturer, lornevia.imaging.hardcopy.PrintJoiner.JoinerSync sync):base(sync)
			{
				this.capturer = capturer;
			}
		}
	}
}
