/*
 * Links one model DataSet, any number of DataViews and any number of Viewers to coordinate cine
 * playback across grouped images. When the model is connected or changes, reconcileGroups reads
 * its group sequence into two maps: group name to members, and pin name to group name.
 * listenToFinishOperation goes from a viewer to its data pin, then to that pin's group, and for
 * each member registers a render-finished listener on the image at the member's point, recording
 * the image and its presentation. RenderFinishedListener counts the distinct recorded images that
 * finish, and clears the critical-section flag once all of them have reported. Within this class
 * the flag is only cleared, never set to true.
 */
namespace lornevia.application.imaging.utilities
{
    using lornevia.application.core.utilities;
    using lornevia.application.data.utilities;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.imaging.viewer;
    using lornevia.imaging.volume;
    using java.lang;
    using java.util;
    using System;
    using com.ms.vjsharp.cor;

    /// <summary>
    /// Class used to grab references to DataSets from DataView
    /// And then to get a reference to a list of objects of type Viewer that are being used for cine group visualization
    /// </summary>
    /// <seealso cref="Viewer"/> 
    /// <seealso cref="DataView"/> 
    /// <seealso cref="Pin"/> 
    [JavaInterfaces("2;lornevia/core/Portal;lornevia/core/Actor;")]
    public class CineController : Portal, Actor
    {
        /// <summary>
        /// Port role names. The constructor and the lookups use identical string literals instead
        /// of these constants, so a rename has to change both.
        /// </summary>
        public const string MODEL = "#ModelPort";
        public const string DATA = "#DataPort";
        public const string VIEWER = "#ViewerPort";
        /// <summary>
        /// Maps a group name to an ArrayList of GroupMember entries, filled by reconcileGroups.
        /// listenToFinishOperation casts the values back to ArrayList.
        /// </summary>
        private Map cineGroupMap;
        /// <summary>
        /// Maps a member's pin name to the name of the group that reconcileGroups first found it
        /// in.
        /// </summary>
        private Map pinNameToGroupName;
        /// <summary>
        /// Pins on the data port whose wire is a DataView. The Pin is stored instead of the view so
        /// that its name can be matched against member pin names.
        /// </summary>
        private List dataviewPins;
        /// <summary>
        /// Viewer objects wired to the viewer port, maintained by ViewerPortListener.
        /// </summary>
        private List viewers;
        /// <summary>
        /// Images registered for finish notifications by listenToFinishOperation. csPresentations
        /// is appended at the same moment, so index i in both lists refers to the same member, and
        /// the presentation may be null.
        /// </summary>
        private List csImages;
        private List csPresentations;
        /// <summary>
        /// Images whose finish event has arrived since the last enterCriticalSection call. It is
        /// only added to when an image is in csImages and not already present.
        /// </summary>
        private List waitedImages;
        private bool criticalSection;
        private PortalImpl portal;
        private Portal.Listener modelPortSink;
        /// <summary>
        /// Wraps the connected model so that its state changes reach modelSink, which rebuilds the
        /// groups.
        /// </summary>
        private readonly DataSentry model;
        private Portal.Listener dataPortSink;
        private Portal.Listener viewerPortSink;
        private StateChangeListener modelSink;
        private Renderer3D.FinishOperation.Listener finishOperationListener;

        /// <summary>
        /// Rebuilds both maps from the model's group sequence. If no model is connected it returns
        /// without touching them, so groups from an earlier model stay in place. For a duplicated
        /// group name, the first group that has a member attribute wins: if group "g" appears first
        /// without members and then with members, the second one is used.
        /// </summary>
        private void reconcileGroups()
        {
            DataSet model = this.getModel();
            if (model != null)
            {
                // The group map and pinNameToGroupName are rebuilt from scratch on every call.
                this.cineGroupMap.clear();
                this.pinNameToGroupName.clear();
                if (model.contains(Model.group))
                {
                    SequenceAttribute att = (SequenceAttribute) model.get(Model.group);
                    for (int i = 0; i < att.size(); i++)
                    {
                        DataSet set2 = att.get(i);
                        // A missing group name defaults to "", so all nameless groups compete for
                        // the single key "".
                        string stringAt = set2.getStringAt(Model.Group.name, 0, "");
                        if (!this.cineGroupMap.containsKey(stringAt) && set2.contains(Model.Group.member))
                        {
                            SequenceAttribute attribute2 = (SequenceAttribute) set2.get(Model.Group.member);
                            List list = new ArrayList();
                            for (int j = 0; j < attribute2.size(); j++)
                            {
                                DataSet set3 = attribute2.get(j);
                                string name = set3.getStringAt(Model.Group.Member.name, 0, "");
                                string pinName = set3.getStringAt(Model.Group.Member.pin, 0, "");
                                // The member's point is converted to an int[] here. It later
                                // becomes the DataPoint that listenToFinishOperation uses to look
                                // up the image.
                                int[] pt = (int[]) set3.get(Model.Group.Member.point).toArray();
                                GroupMember meu = new GroupMember(name, pinName, pt);
                                // Duplicate members are dropped within a group, but each one still
                                // takes part in the pin-to-group mapping below.
                                if (!list.contains(meu))
                                {
                                    list.add(meu);
                                }
                                // A pin keeps the first group it was assigned to, so a pin listed
                                // in several groups stays tied to the earliest one.
                                if (!this.pinNameToGroupName.containsKey(pinName))
                                {
                                    this.pinNameToGroupName.put(pinName, stringAt);
                                }
                            }
                            // A group with an empty member sequence is still stored, with an empty
                            // list, so it blocks later groups of the same name.
                            this.cineGroupMap.put(stringAt, list);
                        }
                    }
                }
            }
        }

        public CineController()
        {
            // The model port accepts only DataSet wires and is given a count of 1. The data and
            // viewer ports accept DataView and Viewer wires and use int.MaxValue (0x7fffffff).
            // getModel reads only pin 0 of the model port.
            this.portal = new PortalImpl(this, new Port.Definition[] { new Port.Definition("#ModelPort", true, 1, new Class[] { Class.FromType(typeof(DataSet)) }), new Port.Definition("#DataPort", false, 0x7fffffff, new Class[] { Class.FromType(typeof(DataView)) }), new Port.Definition("#ViewerPort", false, 0x7fffffff, new Class[] { Class.FromType(typeof(Viewer)) }) });
            this.modelPortSink = new ModelPortListener(this);
            // The qualifier accepts every candidate, so the sentry does not filter the data sets
            // it watches.
            this.model = new DataDomainSentry(new AnyDataSetQualifier(this));
            this.dataPortSink = new DataPortListener(this);
            this.viewerPortSink = new ViewerPortListener(this);
            this.modelSink = new ModelChangeListener(this);
            this.finishOperationListener = new RenderFinishedListener(this);
            this.criticalSection = false;
            this.cineGroupMap = new HashMap();
            this.pinNameToGroupName = new HashMap();
            this.dataviewPins = new ArrayList();
            this.viewers = new ArrayList();
            this.csImages = new ArrayList();
            this.csPresentations = new ArrayList();
            this.waitedImages = new ArrayList();
            // Listeners are attached last, after every collection they write to has been created.
            this.port("#ModelPort").addListener(this.modelPortSink);
            this.port("#DataPort").addListener(this.dataPortSink);
            this.port("#ViewerPort").addListener(this.viewerPortSink);
            this.model.addListener(this.modelSink);
        }

        /// <summary>
        /// gets the dataset
        /// </summary>
        public virtual DataSet getModel()
        {
            // Returns the wire of the first model pin, or null when nothing is connected.
            Port port = this.port("#ModelPort");
            return ((port.count() <= 0) ? null : ((DataSet) port.pin(0).wire()));
        }

        /// <summary>
        /// sets the dataset
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            // Does nothing when the same reference is passed again. Otherwise it disconnects the
            // old model before connecting the new one, and passing null only disconnects.
            DataSet dataSet = this.getModel();
            if (dataSet != model)
            {
                if (dataSet != null)
                {
                    this.port("#ModelPort").disconnect(dataSet);
                }
                if (model != null)
                {
                    this.port("#ModelPort").connect(model);
                }
            }
        }

        /// <summary>
        /// The Portal members below all delegate to the PortalImpl created in the constructor.
        /// </summary>
        public virtual Iterator ports() => 
            this.portal.ports();

        public virtual Port port(string name) => 
            this.portal.port(name);

        public virtual void addPort(Port.Definition defn)
        {
            this.portal.addPort(defn);
        }

        public virtual bool containsPort(string role) => 
            this.portal.containsPort(role);

        public virtual void clear()
        {
            this.portal.clear();
        }

        public virtual void addListener(Portal.Listener listener)
        {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            this.portal.removeListener(listener);
        }

        /// <summary>
        /// Resolves the viewer's pin name, then that pin's group, then each member's data pin and
        /// point, and adds or removes finishOperationListener on the image found at that point. If
        /// listen is false and nothing is recorded, it returns at once. Example: a viewer shares a
        /// DataView with pin "A", "A" belongs to "g1", and g1 has members (A,[0,2]) and (B,[]).
        /// Only A's image is considered, because B's point is empty.
        /// </summary>
        public virtual void listenToFinishOperation(Viewer viewer, bool listen)
        {
            if (listen || !this.csImages.isEmpty())
            {
                string pinName = this.getPinName(viewer);
                if (pinName != null)
                {
                    string str2 = null;
                    if (this.pinNameToGroupName.containsKey(pinName))
                    {
                        // A null group name in the map gives str2 null, and the containsKey lookup
                        // below is then made with a null key.
                        str2 = object.ReferenceEquals(this.pinNameToGroupName.get(pinName), null) ? ((string) null) : this.pinNameToGroupName.get(pinName).ToString();
                        List list = null;
                        if (this.cineGroupMap.containsKey(str2))
                        {
                            list = (ArrayList) this.cineGroupMap.get(str2);
                            // pinArray and list2 advance together with the member list, so index j
                            // in the next loop pairs a member's pin with that member's point.
                            Pin[] pinArray = new Pin[list.size()];
                            List list2 = new ArrayList();
                            for (int i = 0; i < list.size(); i++)
                            {
                                string memberPinName = ((GroupMember) list.get(i)).getPinName();
                                // The scan stops at the first data pin whose name matches, so with
                                // duplicate pin names the earliest pin in dataviewPins is used.
                                for (int j = 0; (j < this.dataviewPins.size()) && (pinArray[i] == null); j++)
                                {
                                    if (string.Equals(memberPinName, ((Pin) this.dataviewPins.get(j)).name()))
                                    {
                                        pinArray[i] = (Pin) this.dataviewPins.get(j);
                                    }
                                }
                                list2.add(((GroupMember) list.get(i)).getPoint());
                            }
                            for (int j = 0; j < pinArray.Length; j++)
                            {
                                // An unmatched member leaves a null slot in pinArray and is skipped.
                                if (pinArray[j] == null)
                                {
                                    continue;
                                }
                                DataView view = (DataView) pinArray[j].wire();
                                if (view != null)
                                {
                                    int[] numArray = (int[]) list2.get(j);
                                    // An empty point cannot address an image, so that member is
                                    // skipped.
                                    if (numArray.Length <= 0)
                                    {
                                        continue;
                                    }
                                    // The image and its presentation are looked up at the same
                                    // DataPoint. Only the image decides whether the member is
                                    // registered.
                                    DataNode set = view.image(new DataPoint(numArray));
                                    DataNode presentation = view.presentation(new DataPoint(numArray));
                                    if (set != null)
                                    {
                                        DataSet series = Render3dModel.getSeries(set);
                                        if (series != null)
                                        {
                                            // Only images whose series has a volume DataView, with
                                            // length(0) above zero, and a FinishOperation aspect
                                            // take part.
                                            DataView view2 = (DataView) series.aspects(Singletons.getVolumeContext()).get(1);
                                            if ((view2 != null) && (view2.length(0) > 0))
                                            {
                                                Renderer3D.FinishOperation operation = (Renderer3D.FinishOperation)set.aspects(Singletons.getVolumeContext()).get(20);
                                                if (operation != null)
                                                {
                                                    if (listen)
                                                    {
                                                        // Each listen call appends without checking for
                                                        // duplicates, and the image and presentation are
                                                        // always added as a pair.
                                                        this.csImages.add(set);
                                                        this.csPresentations.add(presentation);
                                                        operation.addListener(this.finishOperationListener);
                                                    }
                                                    else
                                                    {
                                                        // On stop only the listener is removed. The recorded
                                                        // lists are cleared after the loop so that every
                                                        // member is visited first.
                                                        operation.removeListener(this.finishOperationListener);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Stopping clears the flag and waitedImages through
                            // enterCriticalSection(false), and then empties both recorded lists.
                            if (!listen)
                            {
                                this.enterCriticalSection(false);
                                this.csImages.clear();
                                this.csPresentations.clear();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// enters the critical section
        /// </summary>
        public virtual void enterCriticalSection(bool enter)
        {
            // Every call also empties waitedImages, so each entry or exit starts a fresh count of
            // finished images.
            this.criticalSection = enter;
            this.waitedImages.clear();
        }

        /// <summary>
        /// is the cine controller in the critical section
        /// </summary>
        public virtual bool isInCriticalSection()
        {
            return this.criticalSection;
        }

        /// <summary>
        /// Returns the name of the first data pin whose DataView equals one wired to the viewer's
        /// own "#DataPort". The viewer's pins are scanned in order, and for each of them the data
        /// pins in order. It returns null for a null viewer, a missing port, or no shared view.
        /// </summary>
        public virtual string getPinName(Viewer viewer)
        {
            string str = null;
            if (viewer == null)
            {
                return str;
            }
            string[] strArray = new string[this.dataviewPins.size()];
            for (int i = 0; i < this.dataviewPins.size(); i++)
            {
                strArray[i] = ((Pin) this.dataviewPins.get(i)).name();
            }
            Port port = viewer.port("#DataPort");
            if (port != null)
            {
                List list = port.pins();
                for (int j = 0; (j < list.size()) && (str == null); j++)
                {
                    DataView view = (DataView) ((Pin) list.get(j)).wire();
                    for (int k = 0; (k < this.dataviewPins.size()) && (str == null); k++)
                    {
                        DataView view2 = (DataView) ((Pin) this.dataviewPins.get(k)).wire();
                        if (!view.Equals(view2))
                        {
                            continue;
                        }
                        str = ((Pin) this.dataviewPins.get(k)).name();
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// These getters return the internal lists themselves, so callers see live controller state
        /// and any change they make alters it.
        /// </summary>
        public virtual List getGroupedImages() => 
            this.csImages;

        public virtual List getGroupedPresentations() => 
            this.csPresentations;

        public virtual List getViewers() => 
            this.viewers;

        public virtual List getDataViews() => 
            this.dataviewPins;

        /// <summary>
        /// Attribute tags are resolved by name through Infoset.tag when the class is initialized.
        /// The readers in reconcileGroups use them as keys.
        /// </summary>
        [JavaFlags(0x39)]
        public sealed class Model
        {
            public static readonly int name = Infoset.tag("name");
            public static readonly int group = Infoset.tag("group");

            [JavaFlags(0x39)]
            public sealed class Group
            {
                public const string Name = "cinecontroller:Group";
                public static readonly int name = Infoset.tag("name");
                public static readonly int member = Infoset.tag("member");

                [JavaFlags(0x39)]
                public sealed class Member
                {
                    public const string Name = "cinecontroller:Member";
                    public static readonly int name = Infoset.tag("name");
                    public static readonly int pin = Infoset.tag("pin");
                    public static readonly int point = Infoset.tag("point");
                }
            }
        }

        [JavaFlags(0x39)]
        public sealed class Infoset
        {
            public const string prefix = "cinecontroller";
            /// <summary>
            /// Loads the attribute definitions from CineControllerInfoset.xml, found relative to
            /// the CineController class, under the "cinecontroller" prefix.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(CineController)), prefix, "CineControllerInfoset.xml");

            /// <summary>
            /// Turns an attribute name into its numeric tag by looking it up in the loaded infoset.
            /// </summary>
            public static int tag(string name) => 
                instance.getAttributeDefinition(name).getTag();

            [JavaFlags(8)]
            public static void init()
            {
            }
        }

        [JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(0x20), InnerAttribute]
        public class ModelPortListener : Portal.Listener
        {
            private CineController outer;

            /// <summary>
            /// A connected model is handed to the sentry first, and then the groups are rebuilt
            /// from it. A pin with a null wire is ignored.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                DataSet wire = (DataSet) pin.wire();
                if (wire != null)
                {
                    this.outer.model.setDataSet(wire);
                    this.outer.reconcileGroups();
                }
            }

            public virtual void disconnected(Pin pin)
            {
                // Only the sentry is cleared. The group maps keep their contents, because
                // reconcileGroups returns early while no model is connected.
                this.outer.model.setDataSet(null);
            }

            public ModelPortListener(CineController outer)
            {
                this.outer = outer;
            }
        }

        [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;"), JavaFlags(0x20), InnerAttribute]
        public class AnyDataSetQualifier : DataDomainSentry.Qualifier
        {
            private CineController outer;

            /// <summary>
            /// Accepts every candidate regardless of its parent.
            /// </summary>
            public virtual bool belongs(DataSet candidate, DataSet parent) => 
                true;

            public AnyDataSetQualifier(CineController outer)
            {
                this.outer = outer;
            }
        }

        [JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(0x20), InnerAttribute]
        public class DataPortListener : Portal.Listener
        {
            private CineController outer;

            public virtual void connected(Pin pin)
            {
                object obj2 = pin.wire();
                // Only DataView wires are tracked, and a pin already in the list is not added
                // twice.
                if ((obj2 is DataView) && !this.outer.dataviewPins.contains(pin))
                {
                    this.outer.dataviewPins.add(pin);
                }
            }

            public virtual void disconnected(Pin pin)
            {
                object obj2 = pin.wire();
                // The wire is checked again on disconnect before the pin is removed from the list.
                if ((obj2 is DataView) && this.outer.dataviewPins.contains(pin))
                {
                    this.outer.dataviewPins.remove(pin);
                }
            }

            public DataPortListener(CineController outer)
            {
                this.outer = outer;
            }
        }

        [JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(0x20), InnerAttribute]
        public class ViewerPortListener : Portal.Listener
        {
            private CineController outer;

            public virtual void connected(Pin pin)
            {
                object obj2 = pin.wire();
                // The viewer object itself is stored, not its pin, and duplicates are skipped.
                if ((obj2 is Viewer) && !this.outer.viewers.contains(obj2))
                {
                    this.outer.viewers.add(obj2);
                }
            }

            public virtual void disconnected(Pin pin)
            {
                object obj2 = pin.wire();
                if ((obj2 is Viewer) && this.outer.viewers.contains(obj2))
                {
                    this.outer.viewers.remove(obj2);
                }
            }

            public ViewerPortListener(CineController outer)
            {
                this.outer = outer;
            }
        }

        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20), InnerAttribute]
        public class ModelChangeListener : StateChangeListener
        {
            private CineController outer;

            public virtual void occurred(object source, StateChangeEvent @event)
            {
                // Any state change reported by the sentry rebuilds both group maps completely.
                this.outer.reconcileGroups();
            }

            public ModelChangeListener(CineController outer)
            {
                this.outer = outer;
            }
        }

        [JavaInterfaces("1;lornevia/imaging/volume/Renderer3D+FinishOperation+Listener;"), JavaFlags(0x20), InnerAttribute]
        public class RenderFinishedListener : Renderer3D.FinishOperation.Listener
        {
            private CineController outer;

            public virtual void occurred(DataSet image, Context context)
            {
                // Counts each recorded image once. With three recorded images and events for img1,
                // img1, img2 and img3, the count goes 1, 1 (repeat ignored), 2, 3. At 3 it equals
                // csImages.size(), so the flag is cleared and waitedImages is emptied. The context
                // argument is not used.
                if (!this.outer.csImages.isEmpty() && (this.outer.csImages.contains(image) && !this.outer.waitedImages.contains(image)))
                {
                    this.outer.waitedImages.add(image);
                    if (this.outer.waitedImages.size() == this.outer.csImages.size())
                    {
                        this.outer.enterCriticalSection(false);
                    }
                }
            }

            public RenderFinishedListener(CineController outer)
            {
                this.outer = outer;
            }
        }
    }
}
