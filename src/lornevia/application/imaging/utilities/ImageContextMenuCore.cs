/*
 * Holds the non-UI side of the image context menu: it connects to a viewer's interactor manager,
 * keeps the viewer's InteractionScheme and arbitrator pin name, and listens to the scheme's model.
 * When the current interaction changes to a non-empty name, it calls reconfigure on the UI it was
 * built with. The group scheme lookup depends on the scheme that connectViewer stores, and the
 * image, presentation and overlay actions depend on the viewer it stores. Actions find the
 * viewer's selected cell and the DataView of the first active pin present on the data port, then
 * read the image or presentation at the cell's data point.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using com.ms.vjsharp.cor;


using lornevia.application.data;
using lornevia.application.imaging.interactors;
using lornevia.imaging.viewer;
using System.Drawing;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;


namespace lornevia.application.imaging.utilities
{
    /// <summary>
	/// Summary description for ImageContextMenuCore.
	/// </summary>
    public partial class ImageContextMenuCore
    {
        public ImageContextMenuCore(ImageContextMenuUI ui)
        {
            this.ui = ui;
        }

        private InteractionScheme interactionScheme;

        private Viewer viewer;

        /// <summary>
        /// Name of pin 0 on the viewer's arbitrator port, used to pick this viewer's group in the
        /// scheme.
        /// </summary>
        private String viewerPinName = null;


        private readonly ImageContextMenuUI ui;                

        private DataDomainSentry schemeSentry = null;

        /// <summary>
        /// Created in connectViewer when null; disconnectedViewer resets it to null after removing
        /// it, so the next connect registers a new listener.
        /// </summary>
        private StateChangeListener schemeListener = null;


        private void reconfigure()
        {
            ui.reconfigure();
        }


        public virtual void connectViewer(Viewer viewer)
        {
            // Drops the old scheme and listener first, so a reconnect does not keep listening to
            // the previous scheme's model.
            disconnectedViewer();

            this.viewer = viewer;
            // Both ports are read at pin 0, so the viewer must have both wired; the pin name is
            // stored even when no InteractionScheme is found.
            InteractorManager interactorManager = (InteractorManager)viewer.port("#InteractorManagerPort").pin(0).wire();
            viewerPinName = viewer.port("#Arbitrator").pin(0).name();

            // An arbitrator of any other type leaves interactionScheme null, which makes the UI
            // wait on the arbitrator port.
            if (interactorManager.getInteractorArbitrator() is InteractionScheme)
            {
                interactionScheme = (InteractionScheme)interactorManager.getInteractorArbitrator();

                if (schemeListener == null)
                {
                    schemeListener = new SchemeListener(this);
                    addInteractionSchemeModelListener(schemeListener);
                }
            }
        }


        public virtual void disconnectedViewer()
        {
            // The listener is removed only when both a sentry and a scheme exist; otherwise only
            // the scheme reference is cleared.
            if (schemeSentry != null
                && interactionScheme != null)
            {
                schemeSentry.removeListener(schemeListener);
                schemeSentry = null;
                schemeListener = null;
            }

            interactionScheme = null;
            
        }

		//===========================================
		public virtual InteractionScheme getInteractionScheme()
		{
			return interactionScheme;
		}        


        public virtual InteractionScheme.Group getGroupScheme()
        {
            // Requires a connected scheme.
            return interactionScheme.getGroupScheme(viewerPinName);
        }

        //----------------
		private void addInteractionSchemeModelListener(lornevia.data.model.StateChangeListener listener)
		{
            if (interactionScheme != null)
            {
                DataSet interactionSchemeModel = interactionScheme.getModel();

				// An existing sentry is reused and pointed at the current scheme model before the
				// listener is added.
				if (schemeSentry == null)
				{
					// QualifierForAttrib accepts every dataset, so the sentry reports changes from
					// the whole model.
					schemeSentry = new DataDomainSentry(new QualifierForAttrib(this));
				}
			    schemeSentry.setDataSet(interactionSchemeModel);
                schemeSentry.addListener(listener);
            }
		}

		//----------------
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[InnerAttribute] 
		public class SchemeListener : StateChangeListener{

            [EditorBrowsable(EditorBrowsableState.Never)]
			private ImageContextMenuCore owner;

            public virtual void occurred(System.Object source, StateChangeEvent @event)
            {
                // Only events coming from a DataDomainSentry are handled; the sentry's origin
                // dataset is passed on as the changed model.
                if (!(source is DataDomainSentry))
                {
                }
                else
                {
                    owner.onInteractionSchemeModelChanged(((DataDomainSentry)source).origin(), @event);
                }
            }
		    
			public SchemeListener(ImageContextMenuCore enclosingInst){
				owner = enclosingInst;
				if (enclosingInst == null){throw new System.NullReferenceException();}
			}
		}


		//------------------
		private void onInteractionSchemeModelChanged (DataSet sender, StateChangeEvent e)
		{
			for (int i = 0; i < e.size(); i++)
			{
                
				StateChange stateChange = e.get(i);
                // Only attribute changes to the model's current tag count, and the new name is
                // read from the sender, not from the change.
                if (stateChange is AttributeStateChange
                    && ((ContentStateChange)stateChange).tag() == InteractionScheme.Model.current)
                {
                    String currentInteractorName = sender.getStringAt(InteractionScheme.Model.current, 0);
                    // An empty current name does not refresh the menu; each matching change within
                    // one event triggers its own reconfigure.
                    if (currentInteractorName.Length > 0)
                    {
                        reconfigure();
                    }
                    
                }
			}

		}



        public virtual void addArbitratorListener(Portal.Listener listener)
        {
            if (viewer != null)
            {
                // Adds the listener to the viewer's arbitrator port through a PortalImpl that
                // declares that port for InteractorArbitrator wires; with no viewer the call does
                // nothing.
                new PortalImpl(viewer, new Port.Definition[] {new Port.Definition(
                    "#Arbitrator",
							                                false,
							                                1,
							                                new java.lang.Class[] {java.lang.Class.FromType(typeof(InteractorArbitrator))}
					                                    )}).port("#Arbitrator").addListener(listener);
            }
        }



		private static String[] activePins(Viewer viewer)
		{
			return ViewerInfo.getActivePins(viewer);
		}

		//======================================
		private static DataView getDataView(Viewer viewer)
		{
			DataView dataView = null;
			String[] pinNames = null;

            if (viewer == null)
            {
                return dataView;
            }

			pinNames = ImageContextMenuCore.activePins(viewer);

			// Returns the DataView wired to the first active pin found on the data port, or null
			// when there is no viewer or no such pin.
			for (int i = 0;i < pinNames.Length;i++)
			{
				if (!viewer.port("#DataPort").contains(pinNames[i]))
				{
					continue;
				}
				Port dataPort = viewer.port("#DataPort");
				if (dataPort == null)
				{
					return dataView;
				}
				Pin pin = dataPort.pin(pinNames[i]);
				if (pin == null)
				{
					return dataView;
				}
				dataView = (DataView)pin.wire();
				return dataView;
			}
			return dataView;
		}

		/// <summary>
		/// Applies auto window/level, from the image's pixels, to the image of the selected cell.
		/// </summary>
		public virtual void setAutoWL()
		{
			DataNode image = getCurrentImage();
			DataNode presentation = getCurrentPresentationState();
			if (image != null && presentation != null)
			{
				lornevia.util.AutoWindowLevel.apply(image, presentation);
			}
		}

		//---------------------
		/** Delete overlays from the current presentation state if exits*/
		public virtual void deleteOverlays()
		{
			//retrieve the selected cell
			lornevia.imaging.viewer.Viewer.Cell cell = ViewerInfo.getSelectedCell(viewer);
			// If there is no selected cell, view or presentation, the call ends without any
			// change.
			if(cell != null)
			{
				//retrieve the dataview
				DataView view = getDataView(viewer);
				if (view != null)
				{
					//get the image
					DataNode currentImage = view.presentation(cell.getDataPoint()) ;
					if (currentImage != null)
					{
						// Annotations are removed between beginUpdate and endUpdate, so the
						// removals form one grouped update.
						if (currentImage.contains(OverlayDictionary.Attributes.graphicAnnotation) && currentImage.sizeOf(OverlayDictionary.Attributes.graphicAnnotation) > 0)
						{
							currentImage.beginUpdate();
							// The annotations are copied into an array first, so removals do not
							// disturb the loop over them.
							DataSet[] childAnns = (DataSet[])currentImage.get(OverlayDictionary.Attributes.graphicAnnotation).toArray();
							for (int anIndex = 0; anIndex < childAnns.Length; anIndex++)
							{
								// Annotations in the Open context are kept, and so are annotations
								// with no type attribute.
								if(childAnns[anIndex].aspects(contextAspect).contains(GenericContexts.Open))
								{
									continue;
								}								
								if(childAnns[anIndex].contains(PrivateAttributes.graphicAnnotationType))
								{
									int annoType = childAnns[anIndex].getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
								    // Only freehand and OriginalPolyline annotations are deleted;
								    // all other types stay.
								    if (annoType == GraphicAnnotationTypes.freehand || annoType == GraphicAnnotationTypes.OriginalPolyline) 
									{
										// Remove folder from Graphics folder.
										currentImage.remove(OverlayDictionary.Attributes.graphicAnnotation, childAnns[anIndex]);
									}
								}
							}
							
							// Removes the attribute itself once it is empty, so contains returns
							// false afterwards.
							if(currentImage.sizeOf(OverlayDictionary.Attributes.graphicAnnotation) == 0)
							{
								currentImage.remove(OverlayDictionary.Attributes.graphicAnnotation);
							}

							currentImage.endUpdate();

						}
						
						//Remove annotation from Presentation state
						if (currentImage.contains(DataDictionary.Attributes.viewerPresentationSequence) && currentImage.sizeOf(DataDictionary.Attributes.viewerPresentationSequence) > 0)
						{
							// Graphic annotations are also cleared from the viewer presentation,
							// but only if one already exists.
							DataSet currentPresState = ImageAnnotator.getExistingViewerPresentation(viewer, currentImage);
							if(currentPresState != null)
							{
								ImageAnnotator.clearGraphicAnnotations(currentPresState);
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Bound once for the class and used to read each annotation's context aspects.
		/// </summary>
		private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");

		//**********************************************************************************************************************
		public virtual DataNode getCurrentImage()
		{
			return getCurrent(true);
		}

		//**********************************************************************************************************************
		public virtual DataNode getCurrentPresentationState()
		{
			return getCurrent(false);
		}
        //**********************************************************************************************************************
		private DataNode getCurrent(bool image)
		{
			// The flag chooses view.image or view.presentation at the selected cell's data point;
			// the result is null when there is no selected cell or DataView.
			DataNode current = null;

			Viewer.Cell startedCell = ViewerInfo.getSelectedCell(viewer);
			if (startedCell != null)
			{
				DataView view = ImageContextMenuCore.getDataView(viewer);
				if (view != null)
				{
					DataPoint dataPoint = startedCell.getDataPoint();
					current = image ? view.image(dataPoint) : view.presentation(dataPoint);
				}
			}

			return current;
		}

		//=============================================================================================
		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[InnerAttribute] 
		public class QualifierForAttrib : DataDomainSentry.Qualifier{
            [EditorBrowsable(EditorBrowsableState.Never)]
			private ImageContextMenuCore owner;

			public virtual bool belongs(DataSet dataset, DataSet parent)
			{
				return true;
			}
			
			
			public QualifierForAttrib(ImageContextMenuCore enclosingInst)
			{
				owner = enclosingInst;
				if (enclosingInst == null){throw new System.NullReferenceException();}
			}
			
			
		}

    }
}
