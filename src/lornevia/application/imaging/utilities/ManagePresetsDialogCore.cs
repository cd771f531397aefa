/*
 * Keeps the state behind the presets dialog and applies window center and width to the
 * presentations shown in a viewer. A window is written into every item of a presentation's VOI LUT
 * sequence, which is found through the data view wired to the viewer's first matching active pin.
 * The preset policy is read from a preference when the core is built and is VisibleImages by
 * default; it picks either the selected cell or every cell. storePreset and erasePreset tell the
 * UI through presetsUpdated and then each registered listener.
 */
using System;
using java.util;

using lornevia.core;
using lornevia.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging.viewer;
using lornevia.imaging;
using lornevia.application.services;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

namespace lornevia.application.imaging.utilities
{
	public partial class ManagePresetsDialogCore
	{
		private const int TagWindowCenter = 0x00281050;
		private const int TagWindowWidth = 0x00281051;
		private const int TagVoiLutTransformationSequence = 0x00283110;

		private readonly ManagePresetsDialogUI ui;
		private lornevia.application.core.interfaces.Logger bpLogger;
		private Viewer m_viewer;
		private String modality="";
		private String curPresetName;
		/// <summary>
		/// A java.util list of WLPresetsChangeEventListener, guarded by the synchronized methods
		/// below.
		/// </summary>
		private List presetChangeListeners;
		private String presetPolicy;
		
		public class WLPresetsChangeEvent
			: EventObject
		{
  			///<remarks>Inner class reference to enclosing instance.</remarks>
			private ManagePresetsDialogCore outer;
			/// <summary>
			/// firePresetChanged passes the core as both outer and source.
			/// </summary>
			public WLPresetsChangeEvent(ManagePresetsDialogCore outer, Object source)
				:base(source)
			{
				this.outer = outer;
			}
		}

		/// <summary>
		/// These values are compared case-insensitively in applyWLPreset. Any other preference
		/// value makes that method log an error and change nothing.
		/// </summary>
		public class PresetPolicy
		{
			public const String currentImage = "CurrentImage";
			public const String visibleImages = "VisibleImages";

  			///<remarks>Inner class reference to enclosing instance.</remarks>
			private ManagePresetsDialogCore outer;
			public PresetPolicy(ManagePresetsDialogCore outer)
			{
				this.outer = outer;
			}
		}

		public interface WLPresetsChangeEventListener
			: java.util.EventListener
		{
			void presetsChanged(WLPresetsChangeEvent e);
		}

		public ManagePresetsDialogCore(ManagePresetsDialogUI ui) 
		{
			this.ui = ui;
			bpLogger = Log.getLogger(this);
			presetChangeListeners = new ArrayList();
			String prefPolicy = Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.imaging.utilities.ManagePresetsDialogCore)), "WLPresetPolicy", PresetPolicy.visibleImages);
			presetPolicy = prefPolicy;
		}

		public virtual Viewer getViewer() 
		{
			return m_viewer;
		}

		public virtual void setViewer(Viewer viewer) 
		{
			m_viewer = viewer;
		}


		public virtual String getModality() 
		{
			return modality;
		}

		public virtual void setModality(String modality) 
		{
			this.modality = modality;
		}

		/** returns the VOI LUT sequence of the presentation shown in the
		 *  specified cell; if it does not have one, a new dataset is added
		 **/
		private SequenceAttribute getSequenceSet(Viewer.Cell cell) 
		{
			SequenceAttribute voiSeq = null;
			if (cell == null) return voiSeq;

			DataView dv = getDataView(m_viewer);
			if (dv == null) return voiSeq;

			DataNode dn = dv.presentation(cell.getDataPoint());
			// The presentation is bound to the viewer's context before its VOI LUT is read, and a
			// cell with no presentation gives null.
			if (dn != null) {
				ContextAspectFactory dsCsp = (ContextAspectFactory)
					cell.getViewer().context();
				dsCsp.bind(dn);
			} else {
				return null;
			}

			DataSet dataSet = dn;
			// A missing sequence is added with a new VOIGLTrafo item, so even a read through getWL
			// can add one to the presentation.
			if (!dataSet.contains(TagVoiLutTransformationSequence)) 
			{
				Infospace factory = ContextBroker.infospace();
				if (factory == null) return voiSeq;
				DataSet set = factory.createDataSet(Dicom.VOIGLTrafo);				
			
				dataSet.set(TagVoiLutTransformationSequence, set);
			}

			voiSeq = (SequenceAttribute)dataSet.get(TagVoiLutTransformationSequence);
			return voiSeq;
		} //getSequenceSet

		private void applyWLPreset(double level, double width)
		{
			ManagePresetsDialogCore mpdc = this;

			if(String.Equals(presetPolicy, PresetPolicy.currentImage, StringComparison.OrdinalIgnoreCase))
			{
                Viewer.Cell c=ViewerInfo.getSelectedCell(m_viewer);			
                mpdc.applyWLPresetToCell(level, width, c);
			}
			else if(String.Equals(presetPolicy, PresetPolicy.visibleImages, StringComparison.OrdinalIgnoreCase))
			{
               int numCells = m_viewer.cellCount();

			   // Each index from 0 to cellCount - 1 gets the same window, so a viewer with three
			   // cells gets three calls.
			   for(int i=0; i<numCells; i++) {
					Viewer.Cell tC=((Viewer)m_viewer).cell(i);
  					mpdc.applyWLPresetToCell(level, width, tC);
				}
			}else {
				bpLogger.error("Can't apply preset. Unknown preset policy.");
			}
		}
		
		private void applyWLPresetToCell(double level, double width, Viewer.Cell cell)
		{
			ManagePresetsDialogCore mpdc = this;
			
			if (cell==null) return;
			
			SequenceAttribute voiSeq = mpdc.getSequenceSet(cell);
			if (voiSeq == null) return;
			
		   DataSet set = null;
		   // Every item of the sequence gets the same width and center, and null items are
		   // skipped. beginUpdate and endUpdate group the two writes for each item.
		   for (int i=0; i<voiSeq.size(); i++) {
				set = voiSeq.get(i);
			
				if (set == null) continue;
				
				set.beginUpdate();
				set.setAt(TagWindowWidth, 0, width);
				set.setAt(TagWindowCenter, 0, level);
				set.endUpdate();
			}
		}

		/// <summary>
		/// The level and width of the first VOI LUT of the selected cell's presentation, or null.
		/// </summary>
		public virtual double[] getWL()
		{
			SequenceAttribute voiSeq = getSequenceSet(ViewerInfo.getSelectedCell(m_viewer));
			if (voiSeq == null || voiSeq.size() == 0 || voiSeq.get(0) == null)
			{
				return null;
			}
			DataSet voi = voiSeq.get(0);
			// Center comes first, then width, each 0.0 when its tag is absent. For example, a
			// window of center 40 and width 400 returns {40, 400}.
			return new double[] {voi.getDoubleAt(TagWindowCenter, 0, 0.0), voi.getDoubleAt(TagWindowWidth, 0, 0.0)};
		}

		/// <summary>
		/// A saved preset becomes the current one; the UI and the listeners hear of it.
		/// </summary>
		public virtual bool storePreset(String name, double level, double width)
		{
			if (name == null)
			{
				return false;
			}
			curPresetName = name;
			ui.presetsUpdated();
			firePresetChanged();
			return true;
		}

		/// <summary>
		/// Applies a preset's window to the cells the preset policy names.
		/// </summary>
		public virtual void setWLPreset(String name, double level, double width)
		{
			curPresetName = name;
			applyWLPreset(level, width);
		}

		private static String[] activePins(Viewer viewer)
		{
			return ViewerInfo.getActivePins(viewer);
		}

		public virtual bool erasePreset(String name)
		{
			if (name == null) {
				return false;
			}

			// The UI and listeners are told before the current name is cleared, so a listener
			// reading getCurrentPreset during the event still sees the old name. The XML file is
			// not touched here; the dialog's deletePreset does that.
			ui.presetsUpdated();
			firePresetChanged();
			curPresetName="";
			return true;
		}


		public virtual String getCurrentPreset() 
		{
			return curPresetName;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void addPresetChangeListener(WLPresetsChangeEventListener l)
		{
			presetChangeListeners.add(l);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void removePresetChangeListener(WLPresetsChangeEventListener l)
		{
			presetChangeListeners.remove(l);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void firePresetChanged()
		{
		    // One event object is shared by every listener. The method is synchronized on the
		    // core, the same lock used by add and remove, so another thread cannot change the list
		    // during the loop.
		    WLPresetsChangeEvent event0 = new WLPresetsChangeEvent(this, this);
			if ((presetChangeListeners != null) && (presetChangeListeners.isEmpty()==false))
			{
				Iterator iter = presetChangeListeners.iterator();
				while (iter.hasNext())
				{
					((WLPresetsChangeEventListener)iter.next()).presetsChanged(event0);
				}
			}
		}

		/** Returns the data view of the first active pin. Returns null
		  * if the viewer (portal) has no active port or no active pin.
		  **/
		public static DataView getDataView(Viewer viewer) 
		{
			if (viewer == null) 
			{
				return null;
			}
        
   			String[] pins = null;
		    pins = activePins(viewer);

			// Pins are tried in the order ViewerInfo returns them. The first pin held by the
			// #DataPort port decides the result, which is its wire as a DataView. If no pin is in
			// that port, the method returns null.
			for (int i=0; i<pins.Length; i++) 
			{
				if (viewer.port("#DataPort").contains(pins[i])) 
				{
					Port port = viewer.port("#DataPort");
					if (port == null) 
					{
						return null;
					}
					Pin pin = port.pin(pins[i]);
					if (pin == null) 
					{
						return null;
					}
					return ((DataView)pin.wire());
				}
				
				
			}
			return null;
		}
	}
}
