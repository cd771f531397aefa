/*
 * Keeps a tree view of an image and its render, volume and classification data sets in step with
 * the data model. The constructor wires two event paths. State changes on the activation set go to
 * onModelChanged, which moves or resizes the tree. Changes seen by the domain sentry go to
 * onImageChanged, which rebuilds the affected subtree. Activation connects the two: it hands the
 * activated image both to the browser as its data source and to the sentry, so both paths follow
 * the same image.
 */
using System;

namespace lornevia.imaging.volume
{
	using Point = System.Drawing.Point;
	using TreeNode = System.Windows.Forms.TreeNode;
	
	using DataAttribute = lornevia.data.model.DataAttribute;
	using DataDomainSentry = lornevia.data.model.DataDomainSentry;
	using DataSentry = lornevia.data.model.DataSentry;
	using DataSet = lornevia.data.model.DataSet;
	using StateChange = lornevia.data.model.StateChange;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	
	using Port = lornevia.core.Port;
	
	using ActivationSet = lornevia.imaging.ActivationSet;

	using Color = java.awt.Color;
	using IllegalArgumentException = java.lang.IllegalArgumentException;

	using LocaleResourceManager = lornevia.util.LocaleResourceManager;
	
	public class ImageBrowser:BaseBrowser
	{
        /// <summary>
        /// Both arguments are ignored; all setup happens in the parameterless constructor.
        /// </summary>
        public ImageBrowser(Object parent, int style) :
            this()
        {
        }

        public ImageBrowser()
        {
            // Cleared here and assigned at the end of the constructor, after the activation set
            // that reads it in activate has been built.
            sentry = null;

            /* Model structure 
				 * 
				 * element
				 * render3D
				 * volume
				 * classification
				 */
            nodes.add("Image");
            // Render3D and Volume are added here but also listed as invisible below, so only Image
            // and Classification stay visible.
            nodes.add("Render3D");
            nodes.add("Volume");
            nodes.add("Classification");

            invisibleNodes.add("Render3D");
            invisibleNodes.add("Volume");

            // Sequence names are lowercase and follow the same order as the node names above.
            sequences.add("element");
            sequences.add("render3D");
            sequences.add("volume");
            sequences.add("classification");

            /* Make the portal available through the attach interface.
             */
            model = new ImageBrowser.LocalActivationSet(this, portal.port(DATA));

            /* Watch the image for changes in the tissue or the overall volume.
			 */
            model.addListener(new ImageBrowser.LocalStateChangeListener(this));

            // The qualifier limits which data sets the sentry watches, and the listener rebuilds
            // the tree when one of them changes.
            sentry = new DataDomainSentry(new ImageBrowser.LocalDomainQualifier(this));
            sentry.addListener(new ImageBrowser.LocalModelChangeListener(this));
        }

		/// <summary>
		/// Double-checked lookup: the unlocked test skips the lock once the manager is bound, and
		/// the test inside the lock stops two threads from both binding it.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()  {
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		
		/// <summary>
		/// A one-element array gives a fixed object to lock on while its single slot holds the
		/// lazily bound manager.
		/// </summary>
		private static readonly LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		
		private const System.String resourceFileBaseName = "lornevia.imaging.volume." + "ImageBrowserResource";
		
		/// <summary>
		/// Fills in the given data set from the shared template and returns that same instance, not
		/// a copy.
		/// </summary>
		public override DataSet  complete(DataSet model)
		{
			model.complete(ImageBrowser._template);
			return model;
		}

		private static readonly DataSet _template = new XDataSet("element:Image");
		
		private DataDomainSentry sentry;
		
		/// <summary>
		/// Each change in the event is checked on its own, so one event can call setTreeLocation or
		/// setTreeSize more than once.
		/// </summary>
		private void  onModelChanged(DataSet dataSet,StateChangeEvent changeEvent)
		{
			for (int i = 0; i < changeEvent.size(); i++)
			{
				StateChange stateChange = changeEvent.get(i);
				if (stateChange is lornevia.data.model.AttributeStateChange && ((lornevia.data.model.AttributeStateChange) stateChange).tag() == 1074221075)
				{
					// Element 0 of the attribute is used as rows and element 1 as columns. Both
					// are passed on unchanged to whichever tree call the function string selects.
					int rows = dataSet.getIntAt(1074221075, 0);
					int columns = dataSet.getIntAt(1074221075, 1);
					// A missing function string reads as empty, which matches neither constant, so
					// nothing happens.
					System.String function = dataSet.getStringAt(1074221056, 0, "");

					if (System.String.Equals(function, ImageBrowser.ORIGIN, System.StringComparison.OrdinalIgnoreCase))
					{
						this.setTreeLocation(rows, columns);
					}
					else if (System.String.Equals(function, ImageBrowser.SIZE, System.StringComparison.OrdinalIgnoreCase))
					{
						this.setTreeSize(rows, columns);
					}
				}
			}
		}
		
		/// <summary>
		/// If the changed set already has a tree item, only that subtree is rebuilt and expanded.
		/// Otherwise the whole tree is rebuilt from the top source.
		/// </summary>
		private void  onImageChanged(DataSet set,StateChangeEvent changeEvent)
		{
			TreeNode node = this.getTreeItem(topNode, set);
			if (node != null)
			{
				rebuildTree(node, set);
				node.Expand();
			}
			else
			{
				rebuildTree(topNode, topNodeSource);
			}
		}
		
		
		public override void  setSelectedNode(DataSet image,DataSet tissue)
		{
			setCurrent(image, tissue);
		}
		
		new public class LocalActivationSet:ActivationSet
		{
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ImageBrowser enclosingInstance;
			override public System.Object activate(ActivationSet.Site site)
			{
				// Binding the sentry to the same image makes later changes inside that image reach
				// onImageChanged.
				enclosingInstance.setDataSource(site.image);
				enclosingInstance.sentry.setDataSet(site.image);
                return null;
			}
            /// <summary>
            /// Nothing is undone on deactivation, so the data source and sentry keep pointing at
            /// the last activated image.
            /// </summary>
            override public void deactivate(Site site, object cookie)
            {
            }
			
			internal LocalActivationSet(ImageBrowser enclosingInstance, Port dummy0):base(dummy0)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(ImageBrowser enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public override System.String ToString()
			{
				return base.ToString();
			}
		}
		
        private class LocalStateChangeListener : StateChangeListener
		{
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ImageBrowser enclosingInstance;
            public virtual void occurred(System.Object source, StateChangeEvent changeEvent)
            {
                // The source is cast to a data sentry, and its origin() is passed on as the
                // changed data set.
                enclosingInstance.onModelChanged(((lornevia.data.model.DataSentry) source).origin(), changeEvent);
            }

            internal LocalStateChangeListener(ImageBrowser enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            private void InitBlock(ImageBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            public override System.String ToString()
            {
                return base.ToString();
            }
		}
		
        private class LocalDomainQualifier : DataDomainSentry.Qualifier
		{
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ImageBrowser enclosingInstance;
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                bool result;

                // Only the four listed names qualify; the parent argument plays no part in the
                // decision.
                if (candidate.name().Equals(lornevia.data.dicom.Dicom.Image) || candidate.name().Equals("volume:Render3D") || candidate.name().Equals("volume:Volume") || candidate.name().Equals("volume:Classification"))
                    result = true;
                else
                    result = false;

                return result;
            }

            internal LocalDomainQualifier(ImageBrowser enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            private void InitBlock(ImageBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            public override System.String ToString()
            {
                return base.ToString();
            }
		}
		
        private class LocalModelChangeListener : StateChangeListener
		{
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ImageBrowser enclosingInstance;
            public virtual void occurred(System.Object source, StateChangeEvent changeEvent)
            {
                for (int i = 0; i < changeEvent.size(); i++)
                {
                    if (changeEvent.get(i) is lornevia.data.model.AttributeStateChange)
                    {
                        lornevia.data.model.AttributeStateChange attributeChanged = (lornevia.data.model.AttributeStateChange)changeEvent.get(i);

                        // A matching change calls onImageChanged with the whole event, once for
                        // each matching change it contains.
                        if (attributeChanged.tag() == 537350401 || attributeChanged.tag() == 537350403 || attributeChanged.tag() == 537350757 || attributeChanged.tag() == 1074221056)
                        {
                            enclosingInstance.onImageChanged(((lornevia.data.model.DataSentry)source).origin(), changeEvent);
                        }
                    }
                }
            }

            internal LocalModelChangeListener(ImageBrowser enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            private void InitBlock(ImageBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            public override System.String ToString()
            {
                return base.ToString();
            }
		}
	}
}
