/*
 * Tracks, for each attached viewer, which data-port pin has the name stored in that viewer's
 * renderer dataset. It also builds and moves text labels and collects the hit graphics that belong
 * to a presentation's annotations. When attached sees a viewer, it resolves the pin through getPin
 * and registers a DataDomainSentry with a RendererChangeListener on the renderer dataset. Changes
 * to that dataset come back through onModelChanged, which resolves the pin again. Three maps hold
 * the shared state: viewer to sentry, sentry to listener, and viewer model to pin. detached
 * removes what attached added.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.util;
using lornevia.core;
using lornevia.application.core.interfaces;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.application.imaging.utilities;
using lornevia.application.core.utilities;
using System.ComponentModel;
using java.awt;
using java.awt.geom;
using java.io;
using java.lang;
using java.lang.reflect;
using java.util;

namespace lornevia.application.imaging.interactors 
{
	public partial class Text : KernelInteractor
	{
		/// <summary>
		/// A one-element array that getLrmInstance fills lazily. It also serves as the lock object
		/// for that fill, so every Text instance shares one resource manager.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private java.lang.Class klass;
		private string fileBase;
		public int tolerance;
		public int colour;
		[JavaFlags(4)]
		public DataSet annotation;
		[JavaFlags(4)]
		public DataSet text;
		private DataSet drawDs;
		private DataSet moveDs;
		private Point2D ptLast;
		private string currentEnabledMode;
		private readonly ContextAspectFactory contextAspect;
		private lornevia.application.core.interfaces.Logger bpLogger;
		/// <summary>
		/// Maps each viewer to its sentry so that detached and onModelChanged can find the sentry
		/// again.
		/// </summary>
		private HashMap viewerSentryMap;
		/// <summary>
		/// Maps each sentry to its listener so that detached can remove exactly the listener that
		/// attached added.
		/// </summary>
		private HashMap viewerListenerMap;
		/// <summary>
		/// Keyed by the viewer's model, not by the viewer. getPin fills it and detached removes the
		/// entry.
		/// </summary>
		private HashMap viewerPinMap;
		private bool useViewerPresentation;
		/// <summary>
		/// cancelOp sets this to true.
		/// </summary>
		private bool noOp;

		public Text()
		{
			klass = ObjectImpl.getClass(this);
			fileBase = "lornevia.application.imaging.interactors.InteractorsResource";
			// @field
			// @type: int
			tolerance = 5;
			// @field
			// @type: lornevia.data.model.DataSet
			annotation = null;
			// @field
			// @type: lornevia.data.model.DataSet
			text = null;
			// @field
			// @type: lornevia.data.model.DataSet
			drawDs = null;
			// @field
			// @type: lornevia.data.model.DataSet
			moveDs = null;
			// @field
			// @type: java.awt.geom.Point2D
			ptLast = null;
			// @field
			// @type: java.lang.String
			currentEnabledMode = "move";
			// Context key for every aspects(...) read and write in move and getTexts.
			contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
			viewerSentryMap = new HashMap();
			viewerListenerMap = new HashMap();
			viewerPinMap = new HashMap();
			useViewerPresentation = false;
			noOp = false;
			bpLogger = Log.getLogger(this);
		}

		/// <summary>
		/// String names of the interaction modes. The currentEnabledMode field starts as "move".
		/// </summary>
		[com.ms.vjsharp.cor.InnerAttribute]
		[JavaFlags(36)]
		public class Mode : object
		{
			public const string Add = "add";
			public const string Move = "MOVE";
			public const string Cursor = "CURSOR";
			public const string Menu = "MENU";
			public const string Erase = "ERASE";
			public const string Edit = "EDIT";
			
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private Text owner;

			[JavaFlags(4)]
			public Mode(Text owner)
			{
				this.owner = owner;
				// Calling GetType on a null owner throws a NullReferenceException, so the inner
				// object cannot be built without an enclosing Text. The same check appears in each
				// inner class.
				if (owner == null)
					owner.GetType();
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[JavaFlags(32)]
		public class RendererQualifier : DataDomainSentry.Qualifier
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Text owner;

			/// <summary>
			/// Accepts every dataset, so the sentry reports every change under the renderer dataset
			/// it watches.
			/// </summary>
			public virtual bool belongs(DataSet dataset, DataSet parent)
			{
				return true;
			}

			public RendererQualifier(Text owner)
			{
				this.owner = owner;
				if (owner == null)
					owner.GetType();
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[JavaFlags(32)]
		public class RendererChangeListener : StateChangeListener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Text owner;

			public virtual void occurred(object source, StateChangeEvent @event)
			{
				// Only events raised by a DataDomainSentry are forwarded, because onModelChanged
				// compares the sender with the sentries stored per viewer.
				if (!(source is DataDomainSentry))
				{
				}
				else
				{
					owner.onModelChanged((DataDomainSentry)source, @event);
				}
			}

			public RendererChangeListener(Text owner)
			{
				this.owner = owner;
				if (owner == null)
					owner.GetType();
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/application/imaging/utilities/ITextInset+EndEditListener;")]
		public class TextEndEditListener : ITextInset.EndEditListener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Text owner;

			public virtual void onEndEditCompleted(ITextInset sender)
			{
				// Clears the overlay selection in the model once inline editing of the text inset
				// ends.
				GraphicUtils.unselectOverlayFromModel(owner.getModel());
			}

			public TextEndEditListener(Text owner)
			{
				this.owner = owner;
				if (owner == null)
					owner.GetType();
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		
		}
		
		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked lock. The first test skips locking once the field is set, and the
			// second test stops two threads that both saw null from binding twice.
			if (lrm[0] == null)
			{
				object obj = lrm;
				System.Threading.Monitor.Enter(obj);
				try
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
			return lrm[0];
		}

		private string getStringResource(string key)
		{
			string str = getLrmInstance().getStringResource(klass, fileBase, key);
			return str;
		}

		/// <summary>
		/// Returns a new label built from the text template at index 0 of the model and throws if
		/// there is no template. The share policy attribute in the model decides how the label is
		/// built. The "Text.sharePolicy" preference, which defaults to "false", is used only when
		/// the model lacks that attribute. If the policy is true, the result is a new Text dataset
		/// that shares the template. Otherwise it is an independent copy of the template.
		/// </summary>
		[JavaFlags(4)]
		public virtual DataSet getLabel()
		{
			DataSet dataSet = null;
			DataSet dataSetAt = getModel().getDataSetAt(7340040, 0);
			if (dataSetAt == null)
			{
				throw new IllegalArgumentException("Text interactor: Text template is not defined in the model");
			}
			string dataSetAt2 = getModel().getStringAt(1074221091, 0, Preference.getString(java.lang.Class.FromType(typeof(Text)), "Text.sharePolicy", "false"));
			if (StringAttribute.isTrue(dataSetAt2))
			{
				dataSet = getModel().infospace().createDataSet(Dicom.Text);
				dataSet.share(dataSetAt);
			}
			else
			{
				dataSet = (DataSet)dataSetAt.copy();
			}
			return dataSet;
		}

		[JavaFlags(4)]
		public virtual void cancelOp()
		{
			noOp = true;
		}

		/// <summary>
		/// Runs getPin straight away for a viewer, then watches the viewer's first renderer
		/// dataset. The sentry and listener are stored in maps so that detached can undo the
		/// registration.
		/// </summary>
		public override void attached(Pin pin)
		{
			Text text = this;
			base.attached(pin);
			if (pin.port().actor is Viewer)
			{
				Viewer viewer = (Viewer)pin.port().actor;
				text.getPin(viewer);
				DataSet dataSet = (DataSet)((object[])viewer.getModel().select(".//viewer:Renderer"))[0];
				if (dataSet != null)
				{
					DataDomainSentry dataDomainSentry = new DataDomainSentry(new RendererQualifier(this));
					dataDomainSentry.setDataSet(dataSet);
					viewerSentryMap.put(viewer, dataDomainSentry);
					StateChangeListener stateChangeListener = new RendererChangeListener(this);
					dataDomainSentry.addListener(stateChangeListener);
					viewerListenerMap.put(dataDomainSentry, stateChangeListener);
				}
			}
		}

		/// <summary>
		/// Reverses attached. It removes the listener, detaches the sentry from its dataset, drops
		/// both map entries and removes the cached pin. The pin is removed even when the viewer had
		/// no sentry.
		/// </summary>
		public override void detached(Pin pin)
		{
			base.detached(pin);
			if (pin.port().actor is Viewer)
			{
				Viewer viewer = (Viewer)pin.port().actor;
				if (viewerSentryMap.containsKey(viewer))
				{
					DataDomainSentry dataDomainSentry = (DataDomainSentry)viewerSentryMap.@get(viewer);
					if (viewerListenerMap.containsKey(dataDomainSentry))
					{
						StateChangeListener stateChangeListener = (StateChangeListener)viewerListenerMap.@get(dataDomainSentry);
						dataDomainSentry.removeListener(stateChangeListener);
						dataDomainSentry.setDataSet(null);
					}
					viewerSentryMap.@remove(viewer);
					viewerListenerMap.@remove(dataDomainSentry);
				}
				viewerPinMap.@remove(viewer.getModel());
			}
		}

		/// <summary>
		/// Handles each change in the event that is an attribute change of the tag getPin reads as
		/// the pin name. It looks up the viewer whose sentry equals the sender and resolves that
		/// viewer's pin again. Other changes are ignored.
		/// </summary>
		private void onModelChanged(DataDomainSentry sender, StateChangeEvent e)
		{
			Text text = this;
			int num = 0;
			while (num < e.size())
			{
				StateChange stateChange = e.@get(num);
				if (stateChange is AttributeStateChange && ((ContentStateChange)((AttributeStateChange)stateChange)).tag() == 1074221570)
				{
					Set keySet = viewerSentryMap.keySet();
					bool flag = false;
					Viewer viewer = null;
					java.util.Iterator iterator = keySet.iterator();
					while (iterator.hasNext() && !flag)
					{
						viewer = (Viewer)iterator.next();
						DataDomainSentry dataDomainSentry = (DataDomainSentry)viewerSentryMap.@get(viewer);
						if (dataDomainSentry.Equals(sender))
						{
							flag = true;
						}
					}
					text.getPin(viewer);
				}
				num++;
			}
		}

		/// <summary>
		/// Reads the pin name from the renderer and scans the viewer's "#DataPort" pins, comparing
		/// names without regard to case. The first match is cached. For example, a stored name
		/// "main" selects a pin named "MAIN". If there is no name or no match, the map is left
		/// unchanged.
		/// </summary>
		private void getPin(Viewer viewer)
		{
			if (viewer == null)
			{
			}
			else
			{
				string text = null;
				DataSet dataSet = (DataSet)((object[])viewer.getModel().select(".//viewer:Renderer"))[0];
				if (dataSet != null && dataSet.contains(1074221570) && dataSet.sizeOf(1074221570) > 0)
				{
					text = dataSet.getStringAt(1074221570, 0);
				}
				if (text != null)
				{
					java.util.List list = viewer.port("#DataPort").pins();
					Pin pin = null;
					bool flag = false;
					int num = 0;
					while (num < list.size() && !flag)
					{
						pin = (Pin)list.get(num);
						if (StringImpl.equalsIgnoreCase(pin.name(), text))
						{
							flag = true;
						}
						num++;
					}
					if (flag && pin != null)
					{
						viewerPinMap.put(viewer.getModel(), pin);
					}
				}
			}
		}

		/// <summary>
		/// Shifts the text anchor by the difference between pt and ptLast. For example, ptLast
		/// (10,20) and pt (13,18) add 3 to the first component and -2 to the second. The marker
		/// data held under context aspect 801 is then updated from the text.
		/// </summary>
		[JavaFlags(4)]
		public virtual void move(Point2D pt)
		{
			if (text == null)
			{
			}
			else
			{
				Point2D point2D = pt;
				Point2D point2D2 = ptLast;
				float num = (float)(point2D.getX() - point2D2.getX());
				float num2 = (float)(point2D.getY() - point2D2.getY());
				if (text.contains(7340052))
				{
					float[] array = (float[])text.@get(7340052).toArray();
					array[0] = array[0] + num;
					array[1] = array[1] + num2;
					text.@set(7340052, array);
					DataSet dataSet = (DataSet)text.aspects(contextAspect).@get(801);
					GraphicUtils.setMarkerData(text, dataSet);
				}
			}
		}

		[JavaFlags(4)]
		public virtual void setTextColour(DataSet text)
		{
			// Writes the interactor's colour field into value 0 of the given dataset.
			text.setAt(536940707, 0, this.colour);
		}

		[JavaFlags(4)]
		public virtual void showContextMenu(Point pointInViewer, DataSet graphic)
		{
			// The menu is built for this interactor's viewer and shown on the text field.
			lornevia.application.mirror.imaging.utilities.ObjectContextMenu objectContextMenu = new lornevia.application.mirror.imaging.utilities.ObjectContextMenu(this.getViewer());
			objectContextMenu.show(this, pointInViewer, text, true);
		}

		[JavaFlags(4)]
		public virtual void setLayer(DataSet presentation, DataSet annotation)
		{
		}

		[JavaFlags(4)]
		public virtual DataEntity[] getAnnotations(DataSet presentation)
		{
			// Uses a "//" path, so it finds GraphicAnnotation entries at any depth of the
			// presentation.
			DataEntity[] array = presentation.select("//dicom:GraphicAnnotation");
			DataEntity[] array2 = array;
			return array2;
		}

		/// <summary>
		/// With a null presentation it returns hitGraphics unchanged. Otherwise it returns each hit
		/// graphic once for every annotation that contains it, so a graphic found in two
		/// annotations appears twice. For example, 3 hits of which only hit 1 is in annotation A
		/// give [hit1].
		/// </summary>
		[JavaFlags(4)]
		public virtual DataSet[] getTexts(DataSet presentation, DataSet[] hitGraphics)
		{
			DataSet[] array;
			if (presentation == null)
			{
				array = hitGraphics;
			}
			else
			{
				DataNode dataNode = image();
				int num = 0;
				if (num >= 0)
				{
				}
				else
				{
					throw new NegativeArraySizeException();
				}
				DataSet[] array2 = new DataSet[num];
				java.util.ArrayList arrayList = new java.util.ArrayList();
				DataEntity[] array3 = getAnnotations(presentation);
				for (int i = 0; i < hitGraphics.Length; i++)
				{
					for (int j = 0; j < array3.Length; j++)
					{
						DataSet dataSet = (DataSet)array3[j];
						if (dataSet.contains(7340040, hitGraphics[i]))
						{
							// Context aspects are stamped only on the first match. A graphic keeps
							// the annotation, presentation and image it was first linked to, and
							// its label gets the same annotation.
							if (!hitGraphics[i].aspects(contextAspect).contains(800))
							{
								hitGraphics[i].aspects(contextAspect).@set(800, array3[j]);
								hitGraphics[i].aspects(contextAspect).@set(807, presentation);
								hitGraphics[i].aspects((Context)contextAspect).@set(806, (object)dataNode);
								DataSet dataSet2 = GraphicUtils.findLabel(hitGraphics[i]);
								if (dataSet2 != null)
								{
									dataSet2.aspects(contextAspect).@set(800, array3[j]);
								}
							}
							dataSet.aspects((Context)dataSet).@set(809, (object)getViewer());
							arrayList.add(hitGraphics[i]);
						}
					}
				}
				// The zero-length DataSet array gives toArray the element type of the returned
				// array.
				array2 = (DataSet[])arrayList.toArray(array2);
				array = array2;
			}
			return array;
		}

		[JavaFlags(4)]
		public virtual string getDefaultText()
		{
			string str = "";
			return str;
		}

		/// <summary>
		/// Uses the viewer-specific presentation from ImageAnnotator when useViewerPresentation is
		/// set, and the interactor's own presentation otherwise.
		/// </summary>
		private DataSet getWorkingPresentation()
		{
			DataSet dataSet = null;
			if (useViewerPresentation)
			{
				dataSet = ImageAnnotator.getViewerPresentation(getViewer(), presentation());
			}
			else
			{
				dataSet = presentation();
			}
			return dataSet;
		}

		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
