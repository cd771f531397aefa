/*
 * Passes each received mouse event unchanged to the owning interactor's activate method; the owner
 * is fixed at construction and cannot be null.
 */
using System;
namespace lornevia.application.imaging.interactors
{
	using System;
	using MouseEvent = lornevia.imaging.viewer.events.MouseEvent;
	using MouseListener = lornevia.imaging.viewer.events.MouseListener;
	
	public partial class MagnificationInteractor
	{
		/// <summary>Routes the mouse events of the glass viewer to the interactor. </summary>
		public class MouseEventListener:MouseListener
		{
			private MagnificationInteractor owner;
			
			public virtual  void  occurred(MouseEvent e){
				owner.activate(e);
			}
			
			public MouseEventListener(MagnificationInteractor interactor) {
				owner = interactor;
				// A null interactor throws here, so occurred never runs with a null owner.
				if (interactor == null)
				{
					throw new System.NullReferenceException();
				}
			}
		}
	}
}
