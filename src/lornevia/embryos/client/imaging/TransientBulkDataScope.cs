/*
 * Holds split presentation-state nodes and writes their attributes into the presentation nodes of
 * the DataViews wired to its single input port. All port handling is passed to an inner
 * PortalImpl. States arrive through add or save and are broken up by SoftcopyPresentation.split.
 * They are reconciled either on a deferred pass that Absorber queues, or directly when a connected
 * view reports added nodes. Each split state is wrapped in a 2D or 3D ImageReference that finds
 * its target nodes, and shared sets record what was applied so that repeated passes add nothing
 * twice.
 */
using System;
using com.ms.vjsharp.cor;
using System.ComponentModel;
using java.util;
using com.ms.vjsharp.lang;
using java.lang;
using Portal = lornevia.core.Portal;
using Port = lornevia.core.Port;
using ContextBroker = lornevia.core.ContextBroker;
using ImagingContext = lornevia.imaging.ImagingContext;
using Postable = lornevia.util.Postable;
using Pin = lornevia.core.Pin;
using DataView = lornevia.data.DataView;
using StateChange = lornevia.data.model.StateChange;
using StateTransition = lornevia.data.model.StateTransition;
using DataNode = lornevia.data.model.DataNode;
using DataAttribute = lornevia.data.model.DataAttribute;
using DataSet = lornevia.data.model.DataSet;
using PortalImpl = lornevia.core.PortalImpl;
using EventMulticaster = lornevia.util.EventMulticaster;
using SoftcopyPresentation = lornevia.data.dicom.SoftcopyPresentation;
using Class = java.lang.Class;
using DataSource = lornevia.data.DataSource;
using Runnable = java.lang.Runnable;

namespace lornevia.embryos.client.imaging{
		
	
	[JavaInterfaces("1;lornevia/core/Portal;")]
	public partial class TransientBulkDataScope:Portal{
		private DataView dv = null;
		/// <summary>
		/// Split states waiting for reconciliation. reset replaces this list rather than emptying
		/// it.
		/// </summary>
		private List splitStates;
		/// <summary>
		/// Split states whose apply ran to the end on some target. Filled by ImageReference.apply.
		/// </summary>
		private HashSet appliedSplitStates;
		/// <summary>
		/// Target presentation nodes that are already updated. apply returns at once for any node
		/// in this set, so each target is written at most once per reset.
		/// </summary>
		private HashSet appliedStates;
		/// <summary>
		/// Target attributes that already had values merged into them. A later state that finds the
		/// same attribute object in a target skips it instead of appending more values.
		/// </summary>
		private HashSet appliedAspects;
		/// <summary>
		/// This port method and the ones below forward to the PortalImpl built in the constructor.
		/// </summary>
		public virtual Iterator ports(){
			return portal.ports();
		}
		
		public virtual Port port(String name){
			return portal.port(name);
		}
		
		public virtual void  addPort(Port.Definition defn){
			portal.addPort(defn);
		}
		
		public virtual bool  containsPort(String role){
			return portal.containsPort(role);
		}
		
		public virtual void  clear(){
			portal.clear();
		}
		
		public virtual void  addListener(lornevia.core.Portal.Listener listener){
			portal.addListener(listener);
		}
		
		public virtual void  removeListener(lornevia.core.Portal.Listener listener){
			portal.removeListener(listener);
		}
		
		/// <summary>
		/// Name of the only port. The constructor defines it to accept DataView wires.
		/// </summary>
		public const String INPUT = "#InputPort";
		private readonly PortalImpl portal;
		private EventMulticaster multicaster;
		public TransientBulkDataScope():base(){
			{
				Class[] inputTypes = new Class[]{Class.FromType(typeof(DataView))};
				Port.Definition[] definitions = new Port.Definition[]{
					new Port.Definition(INPUT, true, System.Int32.MaxValue, inputTypes)
				};
				// portal must exist before port(INPUT) is called further down.
				portal = new PortalImpl(this, definitions);
				multicaster = new EventMulticaster();
				// absorber is created before the input listener is registered, because the
				// listener's connected callback reaches it through scope.absorber.
				absorber = new TransientBulkDataScope.Absorber(this);
				// reset must run before any listener is attached, since add and reconcile use the
				// collections it creates.
				reset();
				port(INPUT).addListener(new TransientBulkDataScope.InputListener(this));
			}
		}
		
		
		public virtual void  dispose(){
		}
		
		[JavaFlags(17)]
		public void  addStatusListener(StatusListener listener){
			// Checking contains first keeps one listener from being registered twice.
			if (!multicaster.contains(listener))
				multicaster.add(listener);
		}
		
		
		[JavaFlags(17)]
		public void  removeStatusListener(StatusListener listener){
			multicaster.remove(listener);
		}
		
		
		/// <summary>
		/// Unlike add, this queues nothing. The stored states reach views only when a later add, a
		/// connection or a view change triggers reconciliation.
		/// </summary>
		public virtual void  save(List refstates){
			splitStates.addAll(SoftcopyPresentation.split(refstates));
		}
		
		/// <summary>
		/// A pass is requested only when at least one view is wired. With none, states wait until a
		/// view with content connects.
		/// </summary>
		public virtual void  add(List refstates){
			splitStates.addAll(SoftcopyPresentation.split(refstates));
			if (port(INPUT).count() > 0)
				absorber.postpone();
		}
		
		/// <summary>
		/// Drops the pending states and all applied-tracking sets, so targets updated earlier can
		/// be written again afterwards.
		/// </summary>
		public virtual void  reset(){
			splitStates = new ArrayList();
			appliedStates = new HashSet();
			appliedSplitStates = new HashSet();
			appliedAspects = new HashSet();
		}
		
		/// <summary>
		/// Collects the wire of every input pin, each one a DataView, and reconciles all pending
		/// states against them.
		/// </summary>
		private void  reconcile(){
			List views = new ArrayList(port(INPUT).pins().size());
			Iterator pins = port(INPUT).pins().iterator();
			while (pins.hasNext()) {
				views.add(((Pin) pins.next()).wire());
			}
			reconcile(views);
		}
		
		/// <summary>
		/// Every split state is rechecked on each call, including ones already applied, and a fresh
		/// ImageReference is built for each. The applied sets checked inside apply are what stop
		/// duplicate values.
		/// </summary>
		private void  reconcile(List dvs){
			{
				Iterator states = splitStates.iterator();
				while (states.hasNext()) {
					DataNode ps = (DataNode) states.next();
					ImageReference image = TransientBulkDataScope.ImageReference.getImageReference(ps, this);
					image.reconcile(dvs);
				}
			}
			notifyStatus();
		}
		
		/// <summary>
		/// For each connected view, keeps content nodes whose parent's value at 0x20000E equals
		/// seriesInstanceUid. A node is skipped when an already stored node has the same value at
		/// 0x80018. A presentation is stored only when its 0x700001 attribute has values.
		/// </summary>
		public virtual List merge(String seriesInstanceUid){
			int[] unreferencedAttributes = new int[]{0x281053, 0x281052, 0x283000, 0x181600, 0x20011053, 0x20011068, 0x70005A, 0x2001106A, 0x283110};
			HashMap viewports = new HashMap();
			DataNode viewportKey = null, value = null;
			
			Iterator iter = port(INPUT).pins().iterator();
			while (iter.hasNext()) {
				DataView dv = (DataView) ((Pin) iter.next()).wire();
				Iterator keys = (dv).content().iterator();
				
				while (keys.hasNext()) {
					viewportKey = (DataNode) keys.next();
					value = dv.presentation(viewportKey);
					if (!StringImpl.equals(viewportKey.getParent().getStringAt(0x20000E, 0, ""), seriesInstanceUid))
						continue;
					bool include = true;
					Iterator existingKeys = viewports.keySet().iterator();
					while (existingKeys.hasNext()) {
						DataSet p = (DataSet) existingKeys.next();
						if (StringImpl.equals(p.getStringAt(0x80018, 0, ""), viewportKey.getStringAt(0x80018, 0, ""))) {
							include = false;
							break;
						}
					}
					if (!include)
						continue;
					if (value.includes(0x700001) && value.get(0x700001).size() > 0) {
						// The presentation is copied before the removals so that the view's own
						// node stays unchanged.
						value = (DataNode) value.copy();
						value.beginUpdate();
						for (int j = 0; j < unreferencedAttributes.Length; ++j)
							value.remove(unreferencedAttributes[j]);
						value.endUpdate();
						viewports.put(viewportKey, value);
					}
				}
			}
			
			if (viewports.isEmpty())
				viewports.put(viewportKey, value);
			
			return SoftcopyPresentation.merge(viewports);
		}
		
		[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone(){
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override String ToString(){
			return ObjectImpl.jloToString(this);
		}
		
		[JavaFlags(34), JavaInterfaces("1;java/lang/Runnable;"), InnerAttribute()]
		private class Absorber:Runnable{
			private Postable postmaster;
			private bool busy;
			public virtual void  invoke(){
				// busy is cleared before reconciling, so a request made during the pass queues
				// another pass.
				busy = false;
				scope.reconcile();
			}
			
			public virtual void  postpone(){
				if (busy)
					return ;
				busy = true;
				// The postmaster is looked up from the imaging context on first use and then
				// cached.
				if (postmaster == null)
					postmaster = (Postable) TransientBulkDataScope.imaging().get("#Postmaster");
				postmaster.post(this);
			}
			
			
			[JavaFlags(17)]
			public void  run(){
				invoke();
			}
			
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private TransientBulkDataScope scope;
			[JavaFlags(2)]
			public Absorber(TransientBulkDataScope owner):base(){
				scope = owner;
				if (owner == null)
					ObjectImpl.getClass(owner);
			}
			
			[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone(){
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override String ToString(){
				return ObjectImpl.jloToString(this);
			}
		}
		
		
		[JavaFlags(32), JavaInterfaces("1;lornevia/core/Portal+Listener;"), InnerAttribute()]
		public class InputListener:Portal.Listener{
			public virtual void  connected(Pin pin){
				// A view with length(0) above zero queues a pass. The change listener is attached
				// either way, so later additions reconcile directly.
				DataView dv = (DataView) pin.wire();
				if (dv.length(0) > 0)
					scope.absorber.postpone();
				((dv)).addListener(dataViewListener);
			}
			
			
			public virtual void  disconnected(Pin pin){
				((DataView) pin.wire()).removeListener(dataViewListener);
			}
			
			/// <summary>
			/// One listener instance is added to and removed from every view, so disconnected
			/// detaches exactly what connected attached.
			/// </summary>
			private DataSource.ChangeListener dataViewListener;
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private TransientBulkDataScope scope;
			public InputListener(TransientBulkDataScope owner):base(){
				scope = owner;
				if (owner == null)
					ObjectImpl.getClass(owner);
				dataViewListener = new TransientBulkDataScope.InputListener.ViewChangeListener(this);
			}
			
			[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone(){
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override String ToString(){
				return ObjectImpl.jloToString(this);
			}
			
			
			[JavaFlags(32), JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;"), InnerAttribute()]
			public class ViewChangeListener:DataSource.ChangeListener{
				/// <summary>
				/// Reacts to the first change whose transition is Added and reconciles only the
				/// sending view, synchronously. Other transitions, and any further changes in the
				/// same event, trigger nothing.
				/// </summary>
				public virtual void  occurred(DataSource sender, DataSource.ChangeEvent e){
					for (int j = 0; j < e.size(); ++j) {
						DataSource.Change c = e.get(j);
						if (((StateChange) c).transition() == StateTransition.Added) {
							TransientBulkDataScope scope = listener.scope;
							DataView[] views = new DataView[]{(DataView) sender};
							scope.reconcile(Arrays.asList(views));
							break;
						}
					}
				}
				
				[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
				private TransientBulkDataScope.InputListener listener;
				public ViewChangeListener(TransientBulkDataScope.InputListener owner):base(){
					listener = owner;
					if (owner == null)
						ObjectImpl.getClass(owner);
				}
				
				[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public virtual System.Object MemberwiseClone(){
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				
				[JavaFlags(4227073)]
				public override String ToString(){
					return ObjectImpl.jloToString(this);
				}
			}
		}
		
		[JavaInterfaces("1;java/util/EventListener;"), JavaFlags(0x609), JavaInterface()]
		public interface StatusListener:java.util.EventListener{
			void  finished();
		}
		
		[JavaFlags(12)]
		public static ImagingContext imaging(){
			return (ImagingContext) ContextBroker.bindToObject("#ImagingContext");
		}
		
		
		[JavaFlags(1065)]
		public abstract class ImageReference{
			[JavaFlags(0)]
			public DataNode ps;
			[JavaFlags(0)]
			public TransientBulkDataScope scope;
			public abstract void reconcile(List dvs);
			
			[JavaFlags(4)]
			public ImageReference(DataNode node, TransientBulkDataScope scope){
				ps = node;
				this.scope = scope;
			}
			
			public static ImageReference getImageReference(DataNode node, TransientBulkDataScope scope){
				ImageReference reference;
				if (is2d(node))
					reference = new TransientBulkDataScope.ImageReference2d(node, scope);
				else
					reference = new TransientBulkDataScope.ImageReference3d(node, scope);
				return reference;
			}
			
			[JavaFlags(0x19)]
			public static bool is2d(DataNode node){
				return node.includes(0x81140);
			}
			
			[JavaFlags(4)]
			public virtual void  apply(DataNode targetState){
				if (scope.appliedStates.contains(targetState))
					return ;
				targetState.beginUpdate();
				for (int i = 0; i < ps.size(); ++i) {
					DataAttribute attrib = ps.getAt(i);
					if (attrib.typeCode() != 512)
						continue;
					if (attrib.tag() != 0x700001 && attrib.tag() != 0x700060)
						continue;
					if (targetState.contains(attrib.tag())) {
						DataAttribute existing = targetState.get(attrib.tag());
						if (scope.appliedAspects.contains(existing))
							continue;
						for (int j = 0; j < attrib.size(); ++j) {
							System.Object val = attrib.getAt(j);
							if (existing.indexOf(val) >= 0)
								continue;
							targetState.add(attrib.tag(), val);
						}
						scope.appliedAspects.add(existing);
					}
					else
						targetState.set(attrib);
				}
				targetState.endUpdate();
				// Recording the target makes any later apply to the same node return immediately.
				scope.appliedStates.add(targetState);
				scope.appliedSplitStates.add(ps);
			}
			
			[JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone(){
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override String ToString(){
				return ObjectImpl.jloToString(this);
			}
		}
		
		[JavaFlags(42)]
		private class ImageReference2d:ImageReference{
			[JavaFlags(0)]
			public String sopInstanceUid;
			/// <summary>
			/// getImageReference builds this class only after is2d has found 0x81140, and the key
			/// is read from that tag's first item.
			/// </summary>
			public ImageReference2d(DataNode node, TransientBulkDataScope scope):base(node, scope){
				DataSet image = node.getDataSetAt(0x81140, 0, null);
				sopInstanceUid = image.getStringAt(0x81155, 0, "");
			}
			
			
			/// <summary>
			/// Updates the presentation of the matching image in every view that holds it. Views
			/// whose image lookup returns null are skipped.
			/// </summary>
			public override void  reconcile(List dvs){
				Iterator iter = dvs.iterator();
				while (iter.hasNext()) {
					DataView dv = (DataView) iter.next();
					DataNode viewportKey = dv.image(sopInstanceUid);
					if (viewportKey != null)
						apply(dv.presentation(viewportKey));
				}
			}
		}
		
		[JavaFlags(42)]
		private class ImageReference3d:ImageReference{
			public ImageReference3d(DataNode node, TransientBulkDataScope scope):base(node, scope){
			}
			
			/// <summary>
			/// Reduces the state's positioning axes to a base plane and reads the value at
			/// 0x20000E. Only LockStepMpr views whose plane matches both are updated, using the
			/// node bestMatch picks for those axes. Other view types are ignored.
			/// </summary>
			public override void  reconcile(List dvs){
				DataSet ds = ps.getDataSetAt(0x2007510A, 0, null);
				DataSet positioningAxes = ds.getDataSetAt(0x2007510B, 0, null);
				DataSet plane = PlaneUtils.baseplane(positioningAxes);
				String studyInstanceUid = ds.getStringAt(0x20000E, 0, "");
				Iterator iter = dvs.iterator();
				while (iter.hasNext()) {
					DataView dv = (DataView) iter.next();
					if (dv is LockStepMpr) {
						LockStepMpr lsm = (LockStepMpr) dv;
						if (lsm.isMatchingPlane(plane, studyInstanceUid)) {
							DataNode viewportKey = (DataNode) lsm.bestMatch(positioningAxes);
							if (viewportKey != null)
								apply(dv.presentation(viewportKey));
						}
					}
				}
			}
		}
	}
}
