/*
 * Extends the image context interactor with a viewer maximize toggle and the mirror's image
 * context menu. Lesion, layer and workflow-selector peers are captured as they attach and dropped
 * as they detach, and the first two are forwarded to the menu once it exists.
 */
using System;
using vjcor = com.ms.vjsharp.cor;
using vjlang = com.ms.vjsharp.lang;
using lornevia.application.imaging.interactors;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.imaging.workflowselector;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer.events;

namespace lornevia.application.mirror.imaging.interactors
{

	public class ImageContextExt : ImageContext
	{
		private ImageContextMenu contextMenu;
		private LesionManager lesionManager;
		private LayerManager layerManager;
		private WorkflowSelector workflowSelector;

		/// <summary>
		/// Each peer type is stored in its own field, and an existing context menu receives the
		/// lesion and layer managers right away.
		/// </summary>
		public override void attached(Pin pin)
		{
			base.attached(pin);
			Portal p = pin.port().actor;
			if (p is LesionManager)
			{
				lesionManager = (LesionManager) p;
				if (contextMenu != null)
				{
					contextMenu.setLesionManager(lesionManager);
				}
			}
			else if (p is LayerManager)
			{
				layerManager = (LayerManager) p;
				if (contextMenu != null)
				{
					contextMenu.setLayerManager(layerManager);
				}
			}
			else if (p is WorkflowSelector)
			{
				workflowSelector = (WorkflowSelector) p;
			}
		}

		/// <summary>
		/// Lesion and layer managers are cleared only when the same instance detaches. Any
		/// detaching WorkflowSelector clears the field, whichever instance it is.
		/// </summary>
		public override void detached(Pin pin)
		{
			base.detached(pin);
			Portal p = pin.port().actor;
			if ((p is LesionManager) && p == lesionManager)
			{
				lesionManager = null;
				if (contextMenu != null)
				{
					contextMenu.setLesionManager(null);
				}
			}
			else if ((p is LayerManager) && p == layerManager)
			{
				layerManager = null;
				if (contextMenu != null)
				{
					contextMenu.setLayerManager(null);
				}
			}
			else if (p is WorkflowSelector)
			{
				workflowSelector = null;
			}
		}

		/// <summary>
		/// A mouse event at "#start" in "maximize" mode flips the selector's maximized state for
		/// this viewer and consumes the action by returning false. All other cases go to the base,
		/// and there is no event at all, the method returns false at once.
		/// </summary>
		[vjcor.JavaFlags(0x4)]
		public override bool action(String mode, String phase)
		{
			if (getEvent() == null)
			{
				return false;
			}

			if (getEvent() is MouseEvent && vjlang.StringImpl.equalsIgnoreCase(phase, "#start") &&
					mode.Equals("maximize") && workflowSelector != null)
			{
				if (workflowSelector.getViewerMaximized())
					workflowSelector.setViewerMaximized(false, this.getViewer());
				else
					workflowSelector.setViewerMaximized(true, this.getViewer());
				return false;
			}
			return base.action(mode, phase);
		}

		/// <summary>
		/// The mirror's image menu, made on first use with the managers attached by then.
		/// </summary>
		public override void showContextMenu(MouseEvent @event)
		{
			if (contextMenu == null)
			{
				contextMenu = new ImageContextMenu(this);
				contextMenu.setLesionManager(lesionManager);
				contextMenu.setLayerManager(layerManager);
			}
			contextMenu.show(getViewer(), @event);
		}

		public ImageContextExt()
			: base()
		{
			lesionManager = null;
			layerManager = null;
		}

		[vjcor.JavaFlags(0x408005)]
		[vjcor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override Object MemberwiseClone()
		{
			vjlang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[vjcor.JavaFlags(0x408001)]
		public override String ToString()
		{
			return vjlang.ObjectImpl.jloToString(this);
		}
	}
}
