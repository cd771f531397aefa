using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging;
using lornevia.imaging.activator;
using Model = lornevia.imaging.protocol.PresentationEngine.Model;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.data
{
	/// <summary> This class implements the core data view for holding transient data. This
	/// data may be used/displayed in viewer "windows" throughout the application.
	/// </summary>
	[JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Attachable;")]
	public partial class TransientDataView : DataViewlet, Actor, Portal, Attachable
	{
		/// <summary> name of portal for model port</summary>
		public const String MODEL = "#ModelPort";
		/// <summary>Flags for the wire types that decorate attached viewers.
		/// </summary>

		[JavaFlags(41)]
		public class WireType
		{
			/// <summary>
			/// Bit flags that can be OR-ed together to select which wires undecorate removes.
			/// </summary>
			public const int Activator = 1;
			public const int Interactor = 16;
			public const int CrossReference = 256;
			/// <summary>
			/// The union of the three flags: 1 | 16 | 256 = 273.
			/// </summary>
			public const int All = 273;
		}
		/** underlying infrastructure for being a portal */
		private PortalImpl portal;
		/** model port listener */
		private Portal.Listener modelPortSink;
		/** model within model port */
		private readonly DataSentry model;
		/** placeholder for model state change listener */
		private readonly StateChangeListener modelSink;
		/** The current logger*/
		private lornevia.application.core.interfaces.Logger logger = null;

		/** Cluster of viewers that share data through this viewer (the context<br>
		* for all viewers). This cluster is shared with the contained viewers.*/
		private DataCluster cluster = null;
		/** name of view (clients may wish to assign meaningful names)*/
		private String modelName = null;
		/** Map datasets by their root nodes.*/
		private Map datasets;
		/** The list of datasources on this transient view including
		* both viewlets and imagesources (like render3dimagesource)
		*/
		private List imageSources;
		/** Viewers attached to this view, and the connections to them. Keys are
		* viewers, values are maps where the key is the interactor or activator
		* and the value is an array (or two elements, port name, wire name) (or
		* one element, port name) used to do the disconnection. We save the port
		* name because activators cannot be reconnected to their port as the
		* connection is made automatically. *
		*/
		private Map viewers;
		/// <summary> Images listed here are not engaged in this presentation and hence
		/// are missing from this view, and are also missing from any attached
		/// viewers.
		/// </summary>

		private Map disengaged;

		/// <summary> The most recent version of this class.</summary>
		[JavaFlags(24)]
		public static readonly String sxml;
		/// <summary>the default comparator - used to sort series images by image number</summary>
		private static readonly Comparator comparator;
		/// <summary>The attributes that apply to image level only </summary>
		private static Collection imageAttributes;
		/// <summary>listener keeping 3d rendered images in step with their source images</summary>
		private readonly lornevia.application.data.utilities.Render3dImageSource.Listener render3dImageSourceSink;
		/// <summary> create a new dataviewer for transient data (not in the database)
		/// 
		/// </summary>
		public TransientDataView()
			: base(comparator)
		{
			// The model port takes DataSet wires only. The listeners below react to that port, so
			// it must exist before they are added.
			portal = new PortalImpl(this, new Port.Definition[]{new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))})});
			modelPortSink = new ModelPortListener(this);
			model = new DataDomainSentry(new DomainQualifier(this));
			modelSink = new ModelStateListener(this);
			render3dImageSourceSink = new Render3dSourceListener(this);
			logger = Log.getLogger(this);
			logger.info("TransientDataView instantiation started.");
			cluster = new DataCluster(ContextBroker.infospace());
			modelName = "TransientDataView";
			datasets = new java.util.HashMap();
			imageSources = new java.util.ArrayList();
			viewers = new java.util.HashMap();
			disengaged = new java.util.HashMap();

			// Listeners are added only after every collection is created, because the port
			// listener calls reconfigure on this view.
			portal.port(MODEL).addListener(modelPortSink);
			model.addListener(modelSink);
			logger.info("TransientDataView instantiation completed.");
		}

		/// <summary>Returns a collection of the viewers that are hosted within this
		/// TransientView.
		/// </summary>
		/// <returns>
		/// An unmodifiable collection of the Viewer objects within this view.
		/// </returns>
		/// <exception cref="java.util.ConcurrentModificationException">
		/// if a viewer is added or removed to this view during iteration over
		/// the resulting collection.
		/// </exception>
		/// <exception cref="UnsupportedOperationException">
		/// if code attempts to modify the collection returned by this
		/// method.
		/// </exception>
		[JavaFlags(17)]
		public Collection getViewers()
		{
			// This is a read-only view over the live key set, not a copy. Attaching or detaching a
			// viewer while a caller iterates it fails that iteration.
			Collection viewers = Collections.unmodifiableCollection(this.viewers.keySet())
				;
			return viewers;
		}

		/// <summary>disengage (or remove if not in this presentation) the specified images from the
		/// underling data model.
		/// </summary>
		/// <param name="images">the list of images to disengage</param>
		public virtual void disengage(Collection images)
		{
			// The presentation is saved before remove, which drops the node from the view. engage
			// needs the saved presentation to put the node back in its place.
			Iterator it = images.iterator();
			//collect disengaged nodes and save there current presentation
			while (it.hasNext())
			{
				DataNode node = (DataNode)it.next();
				disengaged.put(node, presentation(node));
			}
			//remove the nodes.
			remove(images);
		}
		/// <summary>Engage the specified images from the underling data model.
		/// </summary>
		/// <param name="images">the list of images to engage</param>
		public virtual void engage(Collection images)
		{
			List addimages = new java.util.ArrayList(images.size());
			List addimageP = new java.util.ArrayList(images.size());
			// Only nodes that were earlier disengaged are restored, and any others are ignored.
			// The two lists stay index-aligned, so node i goes back with presentation i.
			Iterator it = images.iterator();
			//collect engaged nodes and their presentation
			while (it.hasNext())
			{
				DataNode node = (DataNode)it.next();
				if (disengaged.containsKey(node))
				{
					addimages.add(node);
					addimageP.add(disengaged.get(node));
					// Removing the entry means a second engage of the same node does nothing.
					disengaged.remove(node);
				}
			}
			put(addimages, addimageP);
		}
		/// <summary>
		/// Remove the decorations added to attached viewers.
		/// </summary>
		/// <remarks>
		///	This method will remove all of the decorators from this viewer
		///	(i.e. all of the attached activators, interactors, and cross-references.
		///	Any registered pin connections (which were intended to be restored using
		///	the <see CREF="TransientDataView.decorate()"/> method).
		/// </remarks>
		public virtual void undecorate()
		{
			Iterator it = viewers.keySet().iterator();
			while (it.hasNext())
			{
				undecorate((lornevia.imaging.viewer.Viewer)it.next());
			}
		}

		/// <summary>
		/// Remove the decorations added by viewers with a specified name.
		/// </summary>
		/// <param name="viewerName">
		///	The name of the decorations to remove.  In this implementation,
		///	the name of the "decorators" is the value of the <code>name</code>
		///	attribute of the <viewer/> component as specified in the XML
		///	configuration.
		/// </param>
		public virtual void undecorate(String viewerName, int wireType)
		{
			Iterator it = viewers.keySet().iterator();
			while (it.hasNext())
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)it.next();
				String name = viewer.getModel().getStringAt(Model.Component.name, 0, "");
				if (StringImpl.equals(viewerName, name))
				{
					undecorate(viewer, wireType);
				}
			}
		}

		/// <summary>
		/// Remove all of the decorations (activators, interactors, cross-references)
		/// added by the specified viewer.
		/// </summary>
		/// <param name="viewer">
		///	The viewer that added the decorator that should be removed.
		/// </param>
		private void  undecorate(lornevia.imaging.viewer.Viewer viewer)
		{
			undecorate(viewer, WireType.All);
		}

		/// <summary>
		/// Remove the decorations added by one viewer.
		/// </summary>
		/// <param name="viewer">
		///	The viewer whose decorations should be removed.
		/// </param>
		/// <param name="wireType">
		///	A value containing one or more of the <code>WireType.Activator</code>,
		///	<code>WireType.Interactor</code>, and <code>WireType.CrossReference</code>
		///	flags, indicating which wire types to remove.  If a component is currently
		///	wired with one of the specified wire types, the wire will be disconnected.
		///	If the wire type is not currently connected, it will not be connected to
		///	TransientDataView's data model when <see CREF="TransientDataView.decorate()"/> is called.
		/// </param>
		private void  undecorate(lornevia.imaging.viewer.Viewer viewer, int wireType)
		{
			// This map belongs to the viewer and was created in attached. decorate reads it to
			// reconnect the wires removed here.
			Map decorators = (Map) this.viewers.get(viewer);
			Iterator it = viewer.ports();
			while (it.hasNext())
			{
				Port port = (Port) it.next();               
				Iterator pit = port.pins().iterator();
				while (pit.hasNext())
				{
					Pin pin = (Pin)pit.next();
					Object o = pin.wire();
					// When every bit of All is present, each of the three wire kinds matches
					// regardless of the other checks.
					bool isAll = (wireType & WireType.All) == WireType.All;
					if (((o is lornevia.imaging.activator.Activator) && (isAll || ((wireType & WireType.Activator) == WireType.Activator)))
						|| ((o is Interactor) && (isAll || ((wireType & WireType.Interactor) == WireType.Interactor)))
						|| ((o is CrossReference) && (isAll || ((wireType & WireType.CrossReference) == WireType.CrossReference))))
					{
						
						// The pin name is kept only when it is non-empty. decorate tells the two
						// cases apart by array length, reconnecting by name only for two-element
						// entries.
						if (pin.name() != null && !(StringImpl.equals(pin.name(), "")))
						{
							// The map is keyed by wire object, so the same wire found on a second
							// port overwrites the earlier entry.
							decorators.put(o, new String[]{port.role(), pin.name()});
						}
						else
						{
							decorators.put(o, new String[]{port.role()});
						}
					}
				}
			}
			
			// Disconnection is done in a second pass after collecting, so the port pin lists are
			// not changed while they are being walked. Entries left from an earlier undecorate are
			// disconnected again here.
			Iterator dit = decorators.keySet().iterator();
			while (dit.hasNext())
			{
				Object decorator = dit.next();
                String[] roleAndName = (String[])decorators.get(decorator);
                viewer.port(roleAndName[0]).disconnect(decorator);
			}
		}

		/// <summary>
		/// Restore any connections (if any) that were lost due to a call to
		/// <see cref="undecorate"/>.
		/// </summary>
		public virtual void decorate()
		{
			Iterator it = viewers.keySet().iterator();
			while (it.hasNext())
			{
				this.decorate((lornevia.imaging.viewer.Viewer)it.next());
			}
		}
		/// <summary>
		/// Restore connections of viewers with a specified name that were lost
		/// due to a call to <see cref="undecorate"/>.
		///
		/// </summary>
		/// <param name="viewerName">
		/// The name of the viewer component, as configured in the
		/// xml configuration.
		/// </param>
		public virtual void decorate(String viewerName)
		{
			Iterator it = viewers.keySet().iterator();
			while (it.hasNext())
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)it.next();
				String name = viewer.getModel().getStringAt(Model.Component.name, 0, "");
				if (StringImpl.equals(viewerName, name))
				{
					this.decorate(viewer);
				}
			}
		}
		/// <summary>
		/// Restores all of the connections that were lost from a single viewer
		/// due to a call to <see cref="undecorate"/>.
		/// </summary>
		private void  decorate(lornevia.imaging.viewer.Viewer viewer)
		{
			Map decorators = (Map) this.viewers.get(viewer);
			Iterator it = decorators.keySet().iterator();
			while (it.hasNext())
			{
				Object value = it.next();
                String[] roleAndName = (String[])decorators.get(value);
                if (roleAndName.Length > 1)
				{
					viewer.port(roleAndName[0]).connect(roleAndName[1], value);
				}
				else
				{
					viewer.port(roleAndName[0]).connect(value);
				}
			}
			// Clearing the map once connections are restored means a repeated decorate reconnects
			// nothing twice.
			decorators.clear();
		}

		public virtual Iterator ports()
		{
			Iterator names = portal.ports();
			return names;
		}

		public virtual Port port(String name)
		{
			Port port = portal.port(name);
			return port;
		}

		public virtual void addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			bool contains = portal.containsPort(role);
			return contains;
		}

		/// <summary>
		/// This only clears the portal's ports and listeners, not the dataset or the viewer maps.
		/// </summary>
		public override void clear()
		{
			portal.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}

		/// <summary>Return the rendered image set.
		/// </summary>
		/// <returns> DataSet of all the images
		/// </returns>
		public virtual DataSet getModel()
		{
			Port port = this.port(MODEL);
			// With no pin on the model port the view has no model, so null is returned.
			DataSet model = port.count() <= 0?null:(DataSet) port.pin(0).wire();
			return model;
		}

		/// <summary>Sets the image dataset containing the images to be displayed.
		/// </summary>
		/// <param name="model">
		/// the new image dataset.
		/// </param>
		public virtual void  setModel(DataSet model)
		{
			DataSet oldModel = getModel();
			// Reference equality: setting the same dataset again causes no disconnect and
			// reconnect, and so no reconfigure.
			if (oldModel == model)
			{
				return ;
			}
			if (oldModel != null)
			{
				// The old model is disconnected before the new one is connected, because the model
				// port accepts one DataSet.
				port(MODEL).disconnect(oldModel);
			}
			if (model != null)
			{
				port(MODEL).connect(model);
			}
		}

		/// <summary>Add a pin to the attachment collection. Never called more than once. 
		/// </summary>
		/// <param name="pin">The pin that is being attached. 
		/// </param>
		public virtual void  attached(Pin pin)
		{
			// Only actors that are Viewers are tracked. Each gets an empty decorator map, and
			// attaching the same viewer again replaces its map and loses any saved wires.
			Portal viewer = pin.port().actor;
			if (viewer is lornevia.imaging.viewer.Viewer)
			{
				viewers.put(viewer, new java.util.HashMap());
			}
		}

		/// <summary>Remove a pin that was previously added to the attachment collection.
		/// Never called more than once.
		/// </summary>
		/// <param name="pin">The pin that is being removd.
		/// </param>
		public virtual void  detached(Pin pin)
		{
			Portal viewer = pin.port().actor;
			if (viewer is lornevia.imaging.viewer.Viewer)
			{
				viewers.remove(viewer);
			}
		}

		/// <summary> This is required when a Render3dImage is copied from it's original source.
		/// </summary>
		private void  updateFilterExpressionContexts(DataNode render3dImage)
		{
			// The removal loop walks this array, not the node itself.
			Context[] contexts = render3dImage.contexts();
			bool contextsRemoved = false;
			for (int i = 0; i < contexts.Length; i++)
			{
				// The check is a substring of the fully qualified class name. A result of 0, where
				// the name starts with the text, is not counted as a match.
				if (StringImpl.indexOf(ObjectImpl.getClass(contexts[i]).getName(), "FilterExpression") > 0)
				{
					render3dImage.remove(contexts[i]);
					if (!contextsRemoved)
					{
						contextsRemoved = true;
					}
				}

			}
			// The image is retyped and a Reset is raised only when at least one context was
			// actually removed.
			if (contextsRemoved)
			{
				render3dImage.set(DataDictionary.Attributes.imageType, "3D");
				recordChange(StateTransition.Reset, render3dImage);
				raise();
			}
		}
		/// <summary> remove all "non key" attributes of an image. Non key attributes
		/// consist of most of the DICOM attributes (like source, spacing etc...)
		/// and leave only the minimal attribute set in the image - basically the
		/// attributes that tag the image as belonging to a patient, study, series,
		/// etc...
		/// 
		/// Finally assign a unique series id to the image, to avoid it being
		/// considered part of other series in the growing database.
		/// </summary>
		/// <param name="image">the image from which to remove attributes
		/// </param>
		private void  clearAllAttributes(DataNode image)
		{
			// The dataset is found by the node. Attributes present in it are kept at every level.
			DataSet finalImage = (DataSet) datasets.get(image);
			try
			{
				// The begin and end update calls are paired through finally, so even a failed
				// clear ends the update.
				image.beginUpdate();
				//remove all attribute sets from Image level up to Parent
				//i.e. Image Plane, Image, Sopcinstance, Series, Study, Patient
				//Do not remove Root since Root is used in the "datasets" member
				//as a key
				Collection attributes = getImageAttributes();
				// The walk goes from the image up through its parents and stops before the node
				// named Root, which stays intact because the datasets map uses root nodes as keys.
				for (DataNode node = image; (node != null) && !StringImpl.equals(node.localName(), "Root"); node = node.getParent())
				{
					
					List rmlist = new java.util.ArrayList();
					Iterator it = node.iterator();
					while (it.hasNext())
					{
						DataAttribute attr = (DataAttribute) it.next();
						int tagInt = attr.tag();
						//attributes that are bound to the image and not inherited from parent (i.e. they never go to the database)
						if ((attributes == null) || attributes.contains(new java.lang.Integer(tagInt)))
						{
							//ignore ones that are the key attributes or are in the final image
							if (!isKeyAttribute(tagInt) && !finalImage.contains(tagInt))
							{
								rmlist.add(new java.lang.Integer(tagInt));
							}
						}
					}

					// Removal is deferred until iteration ends, so the node is not changed while
					// its iterator is in use.
					Iterator removeit = rmlist.iterator();
					while (removeit.hasNext())
					{
						int tagInt = ((java.lang.Integer) removeit.next()).intValue();
						node.remove(tagInt);
					}
					//any additional, non imageplane and non image attributes
					//when node is parent level then just remove it all
					attributes = null;
				}
				
				//Need to make sure the image will not accidentally be included in other series
				//(since discriminator is Series Instance UID
				lornevia.application.data.utilities.DataModelUtil.getSeriesFromImage(image).setAt(Dicom.SeriesInstanceUID, 0, Identifiers.DICOM.generateUID());
				lornevia.application.data.utilities.DataModelUtil.getStudyFromImage(image).setAt(Dicom.StudyInstanceUID, 0, Identifiers.DICOM.generateUID());
				lornevia.application.data.utilities.DataModelUtil.getPatientFromImage(image).setAt(Dicom.PatientName, 0, "");
				lornevia.application.data.utilities.DataModelUtil.getPatientFromImage(image).setAt(Dicom.PatientID, 0, Identifiers.DICOM.generatePatientID());
			}
			finally
			{
				image.endUpdate();
			}
		}
		/// <summary> check if the given attribute tag is a "key" attribute</summary>
		/// <param name="tag">the tag
		/// </param>
		/// <returns>true if a key attribute, false if not
		/// </returns>
		private bool  isKeyAttribute(int tag)
		{
			// Only these five tags survive on every level: PatientID, PatientName,
			// StudyInstanceUID, SeriesInstanceUID, SOPInstanceUID and InstanceNumber are counted
			// across the four checks.
			return isKeyAttributePatient(tag) || isKeyAttributeStudy(tag) || isKeyAttributeSeries(tag) || isKeyAttributeImage(tag);
		}
		/// <summary> check if the given attribute tag is a "key-patient" attribute
		/// 
		/// </summary>
		/// <param name="tag">the tag
		/// </param>
		/// <returns>true if a key attribute, false if not
		/// </returns>
		private bool  isKeyAttributePatient(int tag)
		{
			return tag == Dicom.PatientID || tag == Dicom.PatientName;
		}
		/// <summary> check if the given attribute tag is a "key-study" attribute</summary>
		/// <param name="tag">the tag
		/// </param>
		/// <returns>true if a key attribute, false if not
		/// </returns>
		private bool  isKeyAttributeStudy(int tag)
		{
			return tag == Dicom.StudyInstanceUID;
		}
		/// <summary> check if the given attribute tag is a "key-series" attribute</summary>
		/// <param name="tag">the tag
		/// </param>
		/// <returns>true if a key attribute, false if not
		/// </returns>
		private bool  isKeyAttributeSeries(int tag)
		{
			return tag == Dicom.SeriesInstanceUID;
		}
		/// <summary> check if the given attribute tag is a "key-image" attribute</summary>
		/// <param name="tag">the tag
		/// </param>
		/// <returns>true if a key attribute, false if not
		/// </returns>
		private bool  isKeyAttributeImage(int tag)
		{
			return tag == Dicom.SOPInstanceUID || tag == Dicom.InstanceNumber;
		}
		/// <summary>Will return a set of Integers which contains all the of the image level
		/// attribute tags
		/// </summary>
		private Collection getImageAttributes()
		{
			// The set is built lazily on first use and then shared by every instance through the
			// static field.
			if (imageAttributes == null)
			{
				imageAttributes = new java.util.HashSet();
				imageAttributes.add(new java.lang.Integer(0x00282110));
				imageAttributes.add(new java.lang.Integer(0x00282112));
				imageAttributes.add(new java.lang.Integer(0x00082111));
				imageAttributes.add(new java.lang.Integer(0x00080016));
			}
			return imageAttributes;
		}



		/// <summary>
		/// A comparator which compares two images by their display order (instance number).
		/// Frames are compared by their frame attribute instead.
		/// </summary>
		[JavaInterfaces("1;java/util/Comparator;")]
		[JavaFlags(32)]
		internal class ImageComparator : Comparator
		{
			public virtual int compare(Object o1, Object o2)
			{
				int compare_to;
				// Nulls sort after all images here, which is the opposite of the attribute
				// comparators.
				if (o1 == o2)
				{
					compare_to = 0;
					
				}
				else if (o1 == null)
				{
					compare_to = 1;
				}
				else if (o2 == null)
				{
					compare_to = -1;
				}
				else
				{
					compare_to = 0;
					DataNode i1 = (DataNode) o1;
					DataNode i2 = (DataNode) o2;

					// IF TYPE IS FRAME:
					// frame type is specific to lorneVia - for cardiology data;
					// if it doesn't exist (i.e. un-named) then the following comparison
					// will fail
					if (StringImpl.equalsIgnoreCase(i1.name(), Dicom.Frame) && StringImpl.equalsIgnoreCase(i2.name(), Dicom.Frame))
					{
						// enter here only if frame type
						compare_to = i1.getIntAt(0x2001107C, 0, System.Int32.MinValue) - i2.getIntAt(0x2001107C, 0, System.Int32.MinValue);
					}
					else
					{
						// ALL OTHERS (i.e. IMAGE OR 3DIMAGE):
						// standard comparison of instance number is the default behaviour
						compare_to = i1.getIntAt(Dicom.InstanceNumber, 0, System.Int32.MinValue) - i2.getIntAt(Dicom.InstanceNumber, 0, System.Int32.MinValue);
					}
				}
				
				return compare_to;
			}
		}
		/// <summary>
		/// listener on the model port: a pin represents a connection between a port and a wire
		/// </summary>
		internal class ModelPortListener : Portal.Listener
		{
			private TransientDataView view;

			public virtual void connected(Pin pin)
			{
				DataSet wire = (DataSet) pin.wire();
				if (wire == null)
				{
					return ;
				}
				view.model.setDataSet(wire);
				view.reconfigure();
			}
			
			public virtual void disconnected(Pin pin)
			{
				view.model.setDataSet(null);
				view.reconfigure();
			}
			public ModelPortListener(TransientDataView view)
			{
				this.view = view;
			}
		}

		/// <summary>
		/// dataset sentry qualifier used to filter "belongs" logic
		/// </summary>
		internal class DomainQualifier : DataDomainSentry.Qualifier
		{
			private TransientDataView view;

			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				// Every candidate dataset is accepted, so no filtering happens in the sentry.
				return true;
			}
			public DomainQualifier(TransientDataView view)
			{
				this.view = view;
			}
		}

		/// <summary> attached listening to a dataset state changes</summary>
		internal class ModelStateListener : StateChangeListener
		{
			private TransientDataView view;

			/// <summary>
			/// State changes of the model are received but ignored.
			/// </summary>
			public virtual void  occurred(System.Object source, StateChangeEvent e)
			{
			}
			public ModelStateListener(TransientDataView view)
			{
				this.view = view;
			}
		}

		internal class Render3dSourceListener : lornevia.application.data.utilities.Render3dImageSource.Listener
		{
			private TransientDataView view;

			public virtual void  sourceChanged(lornevia.application.data.utilities.Render3dImageSource source)
			{
				DataNode render3dImage = source.getRender3dImage();
				DataNode sourceImage = source.getSourceImage();
				// When a rendered image has no source, it is reset to an anonymous identity
				// instead of being copied.
				if (sourceImage == null)
				{
					view.clearAllAttributes(render3dImage);
				}
				else
				{
					// The attributes are copied first, and the filter contexts that came with the
					// copy are stripped afterward.
					view.copyAttributes(render3dImage, sourceImage, true);
					//Will need to remove filter expression context so final filtering per pixel
					//works correctly
					view.updateFilterExpressionContexts(render3dImage);
				}
			}
			
			public virtual void  sourceUpdated(lornevia.application.data.utilities.Render3dImageSource source)
			{
				DataNode render3dImage = source.getRender3dImage();
				DataNode sourceImage = source.getSourceImage();
				// An update with no source image leaves the rendered image unchanged.
				if (sourceImage != null)
				{
					view.copyAttributes(render3dImage, sourceImage, true);
				}
			}
			public Render3dSourceListener(TransientDataView view)
			{
				this.view = view;
			}
		}
		static TransientDataView()
		{
			// This runs before any instance is built, because the constructor passes comparator to
			// the base class.
			comparator = new ImageComparator();
			imageAttributes = null;
		}
	}
}
