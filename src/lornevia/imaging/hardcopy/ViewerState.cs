using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;
using java.lang;
using java.util;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// A ViewerState defines a copy of the state of a {@link lornevia.imaging.viewer.Viewer viewer} 
	/// in its entirety: its ports and its model. A ViewerState can be
	/// {@link #copyTo copied} into another portal, whose ports are cleared
	/// and whose model is replaced accordingly.
	/// </summary>
	public sealed class ViewerState : PortalImpl, Actor
	{
		/// <summary>
		/// A snapshot of a viewer's ports and model that can be replayed onto another portal.
		/// </summary>
		private static readonly global::lornevia.core.Port.Definition[] DEFN = lornevia.imaging.viewer.ViewerCore.CONFORMANCE;
		private DataSet viewerModel;
		private bool applyCopies;
		public ViewerState() : base(ViewerState.DEFN)
		{
			viewerModel = null;
			applyCopies = true;
		}

		/// <summary>Constructs a viewer state copying the viewer content into the
		/// state. 
		/// @param source The viewer whose state should be captured.
		/// </summary>
		public ViewerState(Viewer source) : this()
		{
			new Joiner().join(source, this);
			// The model is copied so later edits to the source viewer do not reach this snapshot.
			setModel((DataSet)source.getModel().copy());
		}

		/// <summary>Clears all of the ports owned by the portal.
		/// @param portal The portal instance to clear.
		/// </summary>
		public static void clearPorts(Portal portal)
		{
			Iterator it = portal.ports();
			
			while(it.hasNext())
			{
				Port port = (Port)it.next();
				port.clear();
			}
		}

		/// <summary>Copy this state instance to a new portal.
		/// @param portal The portal to copy this state instance to.
		/// </summary>
		public void copyTo(Portal portal)
		{
			
			Iterator it = portal.ports();
			
			while(it.hasNext())
			{
				Port port = (Port)it.next();
				port.clear();
			}
			
			if (portal is Actor)
				((Actor)portal).setModel(null);

			if (portal is Actor)
			{
				if (viewerModel != null)
				{
					((Actor)portal).setModel(
						applyCopies ?
						(DataSet)viewerModel.copy().copy()
						: viewerModel);
				}
				else
				{
					((Actor)portal).setModel(null);
				}
			}
			
			// Ports are joined only after the model is installed, so the target's ports connect to
			// its new model.
			new Joiner().join(this, portal);
		}

		/// <param name="applyCopies">  If true then on {@link #copyTo copy}
		/// operations model will be deep-copied rather than simply
		/// re-installed in the target portal.
		/// </param>
		public void setApplyModelCopies(bool applyCopies)
		{
			this.applyCopies = applyCopies;
		}

		/// <returns> True if on {@link #copyTo copy} operations model is deep-copied
		/// rather than simply installed into the target portal. 
		/// </returns>
		public bool getApplyModelCopies()
		{
			return applyCopies;
		}

		/// <returns> The model installed within this viewer state. 
		/// </returns>
		public DataSet getModel()
		{
			return viewerModel;
		}

		/// <param name="model"> The new model to install {@link lornevia.data.model.DataSet}. </param>
		public void setModel(DataSet model)
		{
			viewerModel = model;
		}

		/// <returns> Shallow copy.
		/// </returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public override System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}
