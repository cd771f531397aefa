using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.text;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.data;
using lornevia.application.mirror.data.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui;
using lornevia.application.mirror.ui.measurecontrols;
using lornevia.application.mirror.ui.thumbnailbar;
using lornevia.application.ui.progressbar;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;
using lornevia.util;
using Double = java.lang.Double;
using Math = java.lang.Math;
using Point2D = java.awt.geom.Point2D;
using Preference = lornevia.util.Preference;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.mirror.ui.layercontrols
{
    [JavaInterfaces("3;lornevia/application/mirror/ui/layercontrols/LayerControls;lornevia/data/model/Context;lornevia/application/mirror/imaging/utilities/LayerManager;")]
    public partial class LayerControlsCore : LayerControls, Context, LayerManager
    {
        /// <summary>
        /// A holder for one integer constant with no instance state. Its only behaviour is the
        /// inherited clone and string form shared by every nested class here.
        /// </summary>
        [JavaFlags(41)]
        public class LayerAspects
        {
            public const int presentationSeriesInstanceUid = 1;

            /// <summary>
            ///     Construct an instance of this type.
            /// </summary>
            public LayerAspects()
            {
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                // ObjectImpl.clone is called first and its return value is dropped. The object
                // handed back is the copy from base.MemberwiseClone, which is shallow, so fields
                // that hold references end up shared between original and copy.
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Per-user layer state: the user string, whether that user's graphics are shown, and the
        /// view and edit rights that setPermissions computes. Entries live in the outer userList,
        /// are created by addUser and are found by exact name in getUserData.
        /// </summary>
        [JavaFlags(33)]
        [InnerAttribute]
        public class UserData
        {
            /// <summary>
            /// The full user string as it appears after '@' in a layer id, or as returned by the
            /// role manager for the current user. It may carry '|' separated parts. getUserData and
            /// setPermissions compare it exactly, so case and every part must match.
            /// </summary>
            private string userName;
            /// <summary>
            /// The visibility last applied to this user's graphics. setLayersVisibility compares
            /// against it to skip requests that would change nothing, so it must match what was
            /// last written into the annotations.
            /// </summary>
            private bool isVisible;
            /// <summary>
            /// Both rights start true in the constructor and are replaced on each setPermissions
            /// call from the current user and the role flags.
            /// </summary>
            private bool visiblePermission;
            private bool editPermission;

            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            /// <summary>
            /// Rights start granted and visibility is whatever the caller passes. addUser follows
            /// at once with setPermissions and then sets visibility, so entries made there never
            /// keep these starting values.
            /// </summary>
            public UserData(LayerControlsCore outerInstance, string user, bool visible)
            {
                this.outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
                userName = user;
                isVisible = visible;
                visiblePermission = true;
                editPermission = true;
            }

            public virtual string getUserName()
            {
                string r = userName;
                return r;
            }

            public virtual bool getVisible()
            {
                bool r = isVisible;
                return r;
            }

            /// <summary>
            /// Only the flag is stored here. The annotations are rewritten by the outer
            /// modifyGraphics, which setLayersVisibility calls after setting this flag.
            /// </summary>
            public virtual void setVisible(bool visible)
            {
                isVisible = visible;
            }

            public virtual bool getEditPermission()
            {
                bool r = editPermission;
                return r;
            }

            public virtual bool getVisiblePermission()
            {
                bool r = visiblePermission;
                return r;
            }

            public virtual void setEditPermission(bool permission)
            {
                editPermission = permission;
            }

            public virtual void setVisiblePermission(bool permission)
            {
                visiblePermission = permission;
            }

            /// <summary>
            /// Returns the text before the first '|', or the whole string when it has no '|', and
            /// "" for null. For example, "userA|reader|site" gives "userA".
            /// </summary>
            private string extractUserName(string user)
            {
                if (user == null)
                    return "";
                if (StringImpl.indexOf(user, "|") >= 0)
                {
                    string[] parts = lornevia.util.StringUtil.split(user, "|");
                    return parts[0];
                }

                return user;
            }

            /// <summary>
            /// Returns the second '|' part when there is one, "" when the string has a '|' but
            /// split yields a single part, and the whole string when it has no '|'. For example,
            /// "userA|reader|site" gives "reader", while plain "userA" gives "userA" rather than an
            /// empty role.
            /// </summary>
            private string extractUserRole(string user)
            {
                if (user == null)
                    return "";
                if (StringImpl.indexOf(user, "|") >= 0)
                {
                    string[] strArray = lornevia.util.StringUtil.split(user, "|");
                    return strArray.Length >= 2 ? strArray[1] : "";
                }
                return user;
            }

            /// <summary>
            /// Recomputes both rights of this entry relative to currentUser. It is called by
            /// addUser and by updateCurrentUserPermissions and never touches isVisible. Because the
            /// names are compared exactly, a current user string that differs in case or in its '|'
            /// parts is treated as another user.
            /// </summary>
            public virtual void setPermissions(string currentUser)
            {
                // With no current user, both rights are cleared, so no layer is visible or
                // editable through this entry.
                if (currentUser == null || StringImpl.equals(currentUser, ""))
                {
                    visiblePermission = false;
                    editPermission = false;
                }
                else
                {
                    // The role manager is looked up through the broker on each call. Every flag is
                    // read at index 0 with false as the default, so a flag that is absent from the
                    // role model withholds that right.
                    var userRoleManager =
                        (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
                    // A user always sees their own layers. Another user's layers are visible only
                    // when the role grants viewOtherMeasurements.
                    visiblePermission = StringImpl.equals(currentUser, userName) ||
                                        !StringImpl.equals(currentUser, userName) &&
                                        userRoleManager
                                            .getModel().getBooleanAt(
                                                UserRoleManager.Model.viewOtherMeasurements,
                                                0, false);
                    // Edit rights are checked separately for own and for other users' layers:
                    // editOwnMeasurements applies when the names match, editOtherMeasurements when
                    // they do not.
                    editPermission = StringImpl.equals(currentUser, userName) &&
                                     userRoleManager
                                         .getModel().getBooleanAt(
                                             UserRoleManager.Model.editOwnMeasurements, 0,
                                             false)
                                     ||
                                     !StringImpl.equals(currentUser, userName) &&
                                     userRoleManager
                                         .getModel().getBooleanAt(
                                             UserRoleManager.Model.editOtherMeasurements,
                                             0, false);
                }
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                // The copy keeps the same outer reference and takes the name, visibility and both
                // rights as they stand now. A later setPermissions or setVisible on one of them
                // leaves the other unchanged.
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Follows the model port. A connected DataSet is completed against the layer-controls
        /// template and becomes the data set of the model sentry, so ModelChangeListener starts
        /// receiving that model's changes.
        /// </summary>
        [JavaFlags(32)]
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ModelPortListener : Portal.Listener
        {
            /// <summary>
            /// Back-reference given by the constructor. Every callback of this listener reads and
            /// writes the outer instance's fields through it.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                // A null wire returns before anything changes, so the sentry and manageInput keep
                // their previous values.
                var model = (DataSet) pin.wire();
                if (model == null) return;
                model.complete(LayerControls.Model.template());
                outer.model.setDataSet(model);
                // Input management is on only when the model says "true", ignoring case. Any other
                // value turns it off.
                outer.manageInput = StringImpl.equalsIgnoreCase(
                    model.getStringAt(LayerControls.Model.manageInput, 0, "false"), "true");
            }

            public virtual void disconnected(Pin pin)
            {
                // Clearing the sentry's data set detaches the model change listener from the old
                // model. manageInput keeps the value it was given on the last connect.
                outer.model.setDataSet(null);
            }

            public ModelPortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Tracks the product and the mirror context it supplies. Many methods here read
        /// mirrorContext, and hasInputImages reports false while it is null.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ProductPortListener : Portal.Listener
        {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                // The product is stored before its context is read, and both fields are set before
                // the UI is reset, so anything Reset reads already sees the new product and
                // context.
                outer.product = (IResponseProduct) pin.wire();
                outer.mirrorContext = outer.product.getMirrorContext();
                if (outer.ui != null)
                    outer.ui.Reset();
            }

            public virtual void disconnected(Pin pin)
            {
                // Both fields are cleared together. Code that runs after this finds mirrorContext
                // null.
                outer.product = null;
                outer.mirrorContext = null;
            }

            public ProductPortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Keeps the interactors list in step with the collective interactor port.
        /// unselectAllGraphics walks this list, and setColor writes the active colour into each new
        /// interactor's "#colour" property.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class InteractorPortListener : Portal.Listener
        {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                var interactor = (KernelInteractor) pin.wire();
                if (interactor != null)
                {
                    outer.interactors.add(interactor);
                    // New interactors draw in the active colour.
                    outer.setColor(interactor, outer.activeColor);
                }
            }

            public virtual void disconnected(Pin pin)
            {
                // The wire is read again on disconnect to find the entry to remove. A null wire
                // leaves the list as it was.
                var interactor = (KernelInteractor) pin.wire();
                if (interactor != null)
                    outer.interactors.remove(interactor);
            }

            public InteractorPortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Forwards both events to viewerConnected and viewerDisconnected, which maintain
        /// viewerList and currentViewer.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ViewerPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                outer.viewerConnected((Viewer) pin.wire());
            }

            public virtual void disconnected(Pin pin)
            {
                outer.viewerDisconnected((Viewer) pin.wire());
            }

            public ViewerPortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Stores the measure controls from the singular measure port and clears them on
        /// disconnect.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class MeasurePortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                // The wire is cast to Actor and then to MeasureControlsUI, the type declared for
                // this port in PORT_DEFINITIONS.
                var output = (Actor) pin.wire();
                outer.measureControls = (MeasureControlsUI) output;
            }

            public virtual void disconnected(Pin pin)
            {
                outer.measureControls = null;
            }

            public MeasurePortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// The input data source drives reconfigure. Connecting registers inputDataSourceChanged so
        /// that later content changes also trigger a rebuild. Disconnecting removes that listener
        /// before the field is cleared.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class InputPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                var dataSource = (DataSource) pin.wire();
                // A null wire returns at once, leaving any earlier input and its listener in
                // place.
                if (dataSource == null) return;
                outer.inputDataSource = dataSource;
                outer.inputDataSource.addListener(outer.inputDataSourceChanged);
                // Connecting or disconnecting the input rebuilds the layers and users.
                outer.reconfigure();
            }

            public virtual void disconnected(Pin pin)
            {
                // With no stored input the disconnect does nothing. Otherwise the listener is
                // removed while the field still points at the source, and only then is the field
                // set to null.
                if (outer.inputDataSource == null) return;
                outer.inputDataSource.removeListener(outer.inputDataSourceChanged);
                outer.inputDataSource = null;
                outer.reconfigure();
            }

            public InputPortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Its belongs method returns true for every candidate and parent, so the model sentry
        /// built with it in the constructor excludes no data set.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        public class ModelQualifier : DataDomainSentry.Qualifier
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual bool belongs(
                DataSet candidate,
                DataSet parent)
            {
                bool r = true;
                return r;
            }

            public ModelQualifier(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Reacts to attribute changes on the connected model. Only three tags are handled:
        /// unselectAllGraphics, activeLayer and userVisibility. Any other tag, and any change that
        /// is not an AttributeStateChange, is ignored.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class ModelChangeListener : StateChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int index = 0; index < e.size(); ++index)
                    if (e.get(index) is AttributeStateChange)
                    {
                        var attributeStateChange = (AttributeStateChange) e.get(index);
                        // The request is acted on whenever this tag changes. Its value is not
                        // read.
                        if (attributeStateChange.tag() == LayerControls.Model.unselectAllGraphics)
                            outer.unselectAllGraphics();
                        else if (attributeStateChange.tag() == LayerControls.Model.activeLayer)
                        {
                            string id = outer.getModel().getStringAt(LayerControls.Model.activeLayer, 0, "");
                            // A layer change is applied only when the model's id differs from the
                            // current one, which prevents a loop with setActiveLayerName. The user
                            // is set before the layer name, so the id is built for the right user.
                            if (!StringImpl.equals(outer.getActiveLayerId(), id))
                            {
                                // The id splits back into its parts. For example, "Edema@userA"
                                // gives the layer "Edema" and the user "userA", which are then
                                // passed to the two setters.
                                string layerNameFromLayerId = outer.getLayerName(id);
                                string userInfoFromLayerId = outer.getUserInfo(id);
                                outer.setActiveUserName(userInfoFromLayerId);
                                outer.setActiveLayerName(layerNameFromLayerId);
                            }
                        }
                        else if (attributeStateChange.tag() == LayerControls.Model.userVisibility)
                        {
                            // The user is read from index 0 of the pair. A missing flag at index 1
                            // defaults to "N", so a pair without a second value hides that user's
                            // layers.
                            string stringAt1 = outer.getModel().getStringAt(LayerControls.Model.userVisibility, 0, "");
                            bool visible = StringImpl.equalsIgnoreCase(
                                outer.getModel().getStringAt(LayerControls.Model.userVisibility, 1, "N"), "Y");
                            outer.setLayersVisibility(stringAt1, visible);
                        }
                    }
            }

            public ModelChangeListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Listens on the thumbnail bar's model through thumbnailBarDataSentry. Each
        /// thumbnailSelected change hands the event's source data set to cacheGraphics(DataSet).
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class ThumbnailBarChangeListener : StateChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int index = 0; index < e.size(); ++index)
                    if (e.get(index) is AttributeStateChange)
                    {
                        var attributeStateChange = (AttributeStateChange) e.get(index);
                        if (attributeStateChange.tag() == ThumbnailBar.Model.Output.thumbnailSelected)
                        {
                            // The data set comes from the event source, not from the attribute
                            // change. cacheGraphics reads the output pin name from it.
                            var dataSet = (DataSet) e.getSource();
                            outer.cacheGraphics(dataSet);
                        }
                    }
            }

            public ThumbnailBarChangeListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public partial class UserRoleChangeListener : StateChangeListener
        {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private LayerControlsCore outer;

            /// <summary>
            /// Created once in the outer constructor. It is added to the role manager's model only
            /// when "#UserRoleManager" is bound at that time.
            /// </summary>
            public UserRoleChangeListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// While an input is connected, any change event from the input source triggers a full
        /// reconfigure.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
        public class InputDataSourceChangeListener : DataSource.ChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void occurred(DataSource source, DataSource.ChangeEvent e)
            {
                // Once the disconnect has cleared inputDataSource, an event from the source no
                // longer triggers a rebuild.
                if (outer.inputDataSource != null)
                    outer.reconfigure();
            }

            public InputDataSourceChangeListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public partial class ViewerCurrencyChangeListener : StateChangeListener
        {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private LayerControlsCore outer;

            /// <summary>
            /// Created in the outer constructor. The same instance is added to the currency data
            /// set of each viewer that viewerConnected handles.
            /// </summary>
            public ViewerCurrencyChangeListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Stores the lesion manager. cacheGraphics(DataSet) and loadGraphics(TransientDataView)
        /// return at once while it is null, and cacheGraphics(image, presentation, stop) uses it as
        /// the aspect key for lesion data.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class LesionManagerPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                outer.lesionManager = (LesionManager) pin.wire();
            }

            public virtual void disconnected(Pin pin)
            {
                outer.lesionManager = null;
            }

            public LesionManagerPortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Each connected generated view joins mprDataViewList and gets the shared
        /// mprDataViewChanged listener, so changes to its content reload stored MPR graphics.
        /// Disconnect reverses both steps.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class MprDataPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                var dataView = (TransientDataView) pin.wire();
                outer.mprDataViewList.add(dataView);
                // The list entry is added before the listener, so the view is already in
                // mprDataViewList when its first change event arrives.
                dataView.addListener(outer.mprDataViewChanged);
            }

            public virtual void disconnected(Pin pin)
            {
                var dataView = (TransientDataView) pin.wire();
                outer.mprDataViewList.remove(dataView);
                dataView.removeListener(outer.mprDataViewChanged);
            }

            public MprDataPortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// The sender is cast back to TransientDataView. In this code this listener is added only
        /// to views from the MPR data port, which are of that type.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
        public class MprDataViewChangeListener : DataSource.ChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
            {
                // Empty views have nothing to load.
                if (sender.content().size() > 0)
                    outer.loadGraphics((TransientDataView) sender);
            }

            public MprDataViewChangeListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Like ModelQualifier, its belongs method returns true for every candidate, so the
        /// thumbnail bar sentry excludes nothing.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        public class ThumbnailBarQualifier : DataDomainSentry.Qualifier
        {
            [JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private LayerControlsCore outer;

            public virtual bool belongs(
                DataSet candidate,
                DataSet parent)
            {
                bool r = true;
                return r;
            }

            public ThumbnailBarQualifier(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Points thumbnailBarDataSentry at the bar's model, so ThumbnailBarChangeListener hears
        /// its selections. Disconnect clears both the field and the sentry.
        /// </summary>
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ThumbnailBarPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private LayerControlsCore outer;

            public virtual void connected(Pin pin)
            {
                outer.thumbnailBar = (ThumbnailBar) pin.wire();
                // The bar is stored first because cacheGraphics(DataSet) later reaches its output
                // port through this field.
                outer.thumbnailBarDataSentry.setDataSet(outer.thumbnailBar.getModel());
            }

            public virtual void disconnected(Pin pin)
            {
                outer.thumbnailBar = null;
                outer.thumbnailBarDataSentry.setDataSet(null);
            }

            public ThumbnailBarPortListener(LayerControlsCore outerInstance)
            {
                outer = outerInstance;
                if (outerInstance == null) ObjectImpl.getClass(outerInstance);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object memberwiseClone = base.MemberwiseClone();
                return memberwiseClone;
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                string localString = ObjectImpl.jloToString(this);
                return localString;
            }
        }

        /// <summary>
        /// Nine ports. The three COLLECTIVE entries (interactor, viewer and MPR data) are those
        /// whose listeners keep lists. The constructor looks ports up by literal names such as
        /// "#ModelPort", and those names must resolve to these definitions.
        /// </summary>
        private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
            new Port.Definition(LayerControls.MODEL, typeof(DataSet), Port.SINGULAR, 0),
            new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGULAR, 0),
            new Port.Definition(LayerControls.INPUT, typeof(DataSource), Port.SINGULAR, 0),
            new Port.Definition(LayerControls.INTERACTOR, typeof(KernelInteractor), Port.COLLECTIVE, 0),
            new Port.Definition(LayerControls.VIEWER, typeof(Viewer), Port.COLLECTIVE, 0),
            new Port.Definition(LayerControls.MEASURE, typeof(MeasureControlsUI), Port.SINGULAR, 0),
            new Port.Definition(LayerControls.LESIONMANAGER, typeof(LesionManager), Port.SINGULAR, 0),
            new Port.Definition(LayerControls.MPRDATA, typeof(TransientDataView), Port.COLLECTIVE, 0),
            new Port.Definition(LayerControls.THUMBNAILBAR, typeof(ThumbnailBar), Port.SINGULAR, 0) };

        /// <summary>
        /// One tolerance serves two purposes: getImage uses it to match slice locations, and
        /// translateGraphicType uses it to decide whether a polyline is closed.
        /// </summary>
        private const double EPSILON = 0.0001d;
        private lornevia.application.core.interfaces.Logger logger;
        /// <summary>
        /// Created on demand by updateProgress through createProgressDataSet. It stays null until
        /// the first progress update, and it stays null if creation fails.
        /// </summary>
        private DataSet progressDataSet;
        /// <summary>
        /// Interactors from the collective interactor port. New ones are painted in activeColor on
        /// connect.
        /// </summary>
        private ArrayList interactors;

        /// <summary>
        /// Viewers from the collective viewer port. reconfigure and modifyGraphics(string, bool)
        /// walk it to reach views that show generated images.
        /// </summary>
        [JavaFlags(4)]
        public ArrayList viewerList;
        /// <summary>
        /// Set by viewerConnected for a viewer whose currency index is 0 or more. Saving,
        /// exporting, clearing and canSavePresentation all start from this viewer.
        /// </summary>
        private Viewer currentViewer;
        private DataSource inputDataSource;

        /// <summary>
        /// UserData entries. reconfigure replaces the whole list, and getAllUsers exposes the list
        /// as read-only.
        /// </summary>
        [JavaFlags(4)]
        public ArrayList userList;
        /// <summary>
        /// Split once in the constructor from preferences. reconfigure copies these names into
        /// layerNames first each time.
        /// </summary>
        private string[] defaultLayers;
        /// <summary>
        /// Null until the first reconfigure. After that it holds the default layers followed by
        /// each new name found in annotations, without duplicates.
        /// </summary>
        private ArrayList layerNames;

        /// <summary>
        /// Cached current user string. getCurrentUser fills it from the role manager when it is
        /// null, and reconfigure resets it to null when it is empty.
        /// </summary>
        [JavaFlags(4)]
        public string currentUser;

        /// <summary>
        /// activeLayerName and activeUserName together form the active layer id through getLayerId.
        /// Both start as "" in the constructor.
        /// </summary>
        [JavaFlags(4)]
        public string activeLayerName;

        [JavaFlags(4)]
        public string activeUserName;

        /// <summary>
        /// Set from preferences as RGB integers. modifyGraphics uses activeColor for the active
        /// user's graphics and inactiveColor for everyone else's.
        /// </summary>
        [JavaFlags(4)]
        public int activeColor;

        [JavaFlags(4)]
        public int inactiveColor;
        private MirrorContext mirrorContext;
        private IResponseProduct product;
        /// <summary>
        /// Static, so each constructor overwrites it with the same localized text.
        /// getNamedMeasurement returns this text to signal an ambiguous match.
        /// </summary>
        private static string duplicationWarning;
        private static string saveMeasurementsAsXmlDir;

        /// <summary>
        /// Static and rewritten by each constructor from the ShowViewableLayers preference. addUser
        /// reads it to pick a new user's starting visibility.
        /// </summary>
        [JavaFlags(12)]
        public static bool showViewableLayersByDefault;
        private string noLayerText;
        /// <summary>
        /// Read from preferences keyed by the LayerManager type, with "NT" as the default.
        /// getTargetLayerNames removes it ignoring case, and getActiveNonTargetLayerId builds an id
        /// from it.
        /// </summary>
        private string nonTargetLayerName;
        private ContextAspectFactory imagingContext;
        private ArrayList mprDataViewList;

        [JavaFlags(4)]
        public LesionManager lesionManager;
        private ThumbnailBar thumbnailBar;
        /// <summary>
        /// Reset and Reconfigure calls on it are guarded by a null check.
        /// </summary>
        private readonly LayerControlsUI ui;
        private MeasureControlsUI measureControls;
        /// <summary>
        /// Does all port bookkeeping. The Portal members of this class forward to it.
        /// </summary>
        private readonly PortalImpl portal;
        private string customTable;
        /// <summary>
        /// Set only when a model connects, from that model's manageInput value. When true,
        /// reconfigure and modifyGraphics(string, bool) also visit every series view in the mirror
        /// context, besides the viewers.
        /// </summary>
        private bool manageInput;
        /// <summary>
        /// Each listener field below holds the object the constructor creates and then attaches.
        /// All of their callbacks reach this instance through their outer field.
        /// </summary>
        private Portal.Listener modelPortSink;
        private Portal.Listener productPortSink;
        private Portal.Listener interactorPortSink;
        private Portal.Listener viewerPortSink;
        private Portal.Listener measurePortSink;
        private Portal.Listener inputPortSink;
        /// <summary>
        /// Sentry that carries ModelChangeListener. ModelPortListener points it at whatever DataSet
        /// is connected to the model port.
        /// </summary>
        private readonly DataSentry model;
        private readonly StateChangeListener modelSink;
        private readonly StateChangeListener thumbnailBarSink;
        private readonly StateChangeListener userChangeListener;
        /// <summary>
        /// InputPortListener adds and later removes this same instance on the input source, so it
        /// must not be replaced while an input is connected.
        /// </summary>
        public DataSource.ChangeListener inputDataSourceChanged;
        private readonly StateChangeListener viewerChangeListener;
        private Portal.Listener lesionManagerPortSink;
        private Portal.Listener mprDataPortSink;
        /// <summary>
        /// One shared listener for every MPR view. MprDataPortListener adds and removes this
        /// instance for each view.
        /// </summary>
        private DataSource.ChangeListener mprDataViewChanged;
        /// <summary>
        /// Sentry over the thumbnail bar's model. ThumbnailBarPortListener sets and clears its data
        /// set.
        /// </summary>
        private readonly DataSentry thumbnailBarDataSentry;
        private Portal.Listener thumbnailBarPortSink;

        /// <summary>
        /// Only recomputes rights. It does not reset the cached currentUser, so the user it applies
        /// is whatever getCurrentUser last cached.
        /// </summary>
        [JavaFlags(4)]
        public virtual void updateCurrentUser()
        {
            updateCurrentUserPermissions();
        }

        /// <summary>
        /// All listener objects are built before the portal so they exist when attached. The ui
        /// must also act as a Portal, because it is cast to one and handed to PortalImpl together
        /// with the nine definitions.
        /// </summary>
        public LayerControlsCore(LayerControlsUI ui)
        {
            // Each listener gets this instance as its outer reference, so it acts on this object's
            // fields.
            modelPortSink = new ModelPortListener(this);
            productPortSink = new ProductPortListener(this);
            interactorPortSink = new InteractorPortListener(this);
            viewerPortSink = new ViewerPortListener(this);
            measurePortSink = new MeasurePortListener(this);
            inputPortSink = new InputPortListener(this);
            model = new DataDomainSentry(new ModelQualifier(this));
            modelSink = new ModelChangeListener(this);
            thumbnailBarSink = new ThumbnailBarChangeListener(this);
            userChangeListener = new UserRoleChangeListener(this);
            inputDataSourceChanged = new InputDataSourceChangeListener(this);
            viewerChangeListener = new ViewerCurrencyChangeListener(this);
            lesionManagerPortSink = new LesionManagerPortListener(this);
            mprDataPortSink = new MprDataPortListener(this);
            mprDataViewChanged = new MprDataViewChangeListener(this);
            thumbnailBarDataSentry = new DataDomainSentry(new ThumbnailBarQualifier(this));
            thumbnailBarPortSink = new ThumbnailBarPortListener(this);

            this.ui = ui;
            // The portal is built over the ui with the static port definitions, and the ports are
            // looked up on it by name right after.
            portal = new PortalImpl((Portal) (object) this.ui, PORT_DEFINITIONS);
            // Listeners are attached here, inside the constructor, so they are in place before any
            // wire can be connected.
            portal.port("#ModelPort").addListener(modelPortSink);
            portal.port("#ProductPort").addListener(productPortSink);
            portal.port("#InputPort").addListener(inputPortSink);
            portal.port("#InteractorPort").addListener(interactorPortSink);
            portal.port("#ViewerPort").addListener(viewerPortSink);
            portal.port("#MeasurePort").addListener(measurePortSink);
            portal.port("#LesionManagerPort").addListener(lesionManagerPortSink);
            portal.port("#MprDataPort").addListener(mprDataPortSink);
            portal.port("#ThumbnailBarPort").addListener(thumbnailBarPortSink);

            // Neither sentry has a data set yet. ModelPortListener and ThumbnailBarPortListener
            // give them one on connect, and from then on these listeners receive changes.
            model.addListener(modelSink);
            thumbnailBarDataSentry.addListener(thumbnailBarSink);

            // "#ImagingContext" and "#LocaleResourceManager" are bound without an isBound check,
            // while the role manager listener is added only when its name is bound.
            logger = Log.getLogger(this);
            imagingContext =
                (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
            // Without a bound role manager, role changes reach no listener. Other methods here
            // still look the role manager up directly when they need it.
            if (ContextBroker.isBound("#UserRoleManager"))
            {
                var userRoleManager =
                    (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
                userRoleManager.getModel().addListener(userChangeListener);
            }

            var localeResourceManager =
                (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
            // Static field, so each new instance rewrites the shared warning text.
            duplicationWarning =
                localeResourceManager.getStringResource(
                    Assembly.GetExecutingAssembly(),
                    "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                    "DuplicationWarningText");
            noLayerText = localeResourceManager.getStringResource(
                Assembly.GetExecutingAssembly(),
                "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                "NoLayerText");
            // These lists start empty here. reconfigure later replaces userList and creates
            // layerNames.
            interactors = new ArrayList();
            viewerList = new ArrayList();
            userList = new ArrayList();
            mprDataViewList = new ArrayList();
            // Colours come from preferences as colour strings, with green and yellow as the
            // defaults, and are stored as RGB integers.
            string color = Preference.getString(ObjectImpl.getClass(this), "ActiveColor", "#00FF00");
            activeColor = ImagingUtility.toColor(color).getRGB();
            color = Preference.getString(ObjectImpl.getClass(this), "InactiveColor", "#FFFF00");
            inactiveColor = ImagingUtility.toColor(color).getRGB();

            // For example, with CustomerLayers left at "None" the list holds the seven defaults,
            // Tumor, NecroticCyst, Edema, Brain, WhiteMatter, GreyMatter and CSF. Tumor, at index
            // 0, is the name reconfigure passes to setActiveLayerName when the input has content.
            string layers = Preference.getString(ObjectImpl.getClass(this), "Layers",
                "Tumor/NecroticCyst/Edema/Brain/WhiteMatter/GreyMatter/CSF");
            string customDefaultLayers = Preference.getString(ObjectImpl.getClass(this), "CustomerLayers", "None");
            // A custom layer list, when set to anything other than "None", replaces the default
            // list. Both are '/'-separated.
            if (!StringImpl.equalsIgnoreCase(customDefaultLayers, "None"))
                layers = customDefaultLayers;
            // A layer string with no '/' gives a single layer name.
            defaultLayers = lornevia.util.StringUtil.split(layers, "/");
            // The XML directory is static, so it is set up at most once per process and only when
            // the system property is "true".
            if (saveMeasurementsAsXmlDir == null)
            {
                string systemProperty = Platform.getSystemProperty(
                    "lornevia/application/iresponse/saveMeasurementsAsXml");
                if (systemProperty != null && StringImpl.equalsIgnoreCase(systemProperty, "true"))
                {
                    initXmlSaveDirectory();
                }
            }

            // Only "true", in any case, turns the option on. Any other value leaves new users
            // following the active-user rule in addUser.
            string asXml =
                Preference.getString(ObjectImpl.getClass(this), "ShowViewableLayers", "false");
            showViewableLayersByDefault = asXml != null && StringImpl.equalsIgnoreCase(asXml, "true");
            manageInput = false;
            // The preference is keyed by the LayerManager type rather than by this class, so every
            // layer manager shares this setting.
            nonTargetLayerName =
                Preference.getString(
                    Class.FromType(typeof(LayerManager)),
                    "NonTargetLayer", "NT");
            // Both start empty, so getActiveLayerId returns "" until a layer is chosen.
            activeUserName = "";
            activeLayerName = "";
            // Read once here. An empty string is the default when no custom table is configured.
            customTable =
                Preference.getString(ObjectImpl.getClass(this),
                    "CustomMeasurementsTable", "");
        }

        /// <summary>
        /// This and the Portal members below forward to portal unchanged, so the ports and
        /// listeners reached here are the same ones the constructor set up.
        /// </summary>
        public virtual Iterator ports()
        {
            Iterator result = portal.ports();
            return result;
        }

        public virtual Port port(string name)
        {
            var result = portal.port(name);
            return result;
        }

        public virtual void addPort(
            Port.Definition defn)
        {
            portal.addPort(defn);
        }

        public virtual bool containsPort(string role)
        {
            bool result = portal.containsPort(role);
            return result;
        }

        public virtual void clear()
        {
            portal.clear();
        }

        public virtual void addListener(
            Portal.Listener listener)
        {
            portal.addListener(listener);
        }

        public virtual void removeListener(
            Portal.Listener listener)
        {
            portal.removeListener(listener);
        }

        /// <summary>
        /// Callers such as setActiveLayerName, setActiveUserName and reconfigure use the result
        /// without a null check, so those paths need a model connected.
        /// </summary>
        public virtual DataSet getModel()
        {
            var modelPort = port("#ModelPort");
            // The model is the first wire on the model port, or null when nothing is connected.
            var model = modelPort.count() <= 0
                ? null
                : (DataSet) modelPort.pin(0).wire();
            return model;
        }

        /// <summary>
        /// Connecting or disconnecting through the port leads the model port listener to update the
        /// sentry.
        /// </summary>
        public virtual void setModel(
            DataSet model)
        {
            var it = getModel();
            // Reconnecting the same model is skipped. A different model replaces the old one.
            if (it == model)
                return;
            if (it != null)
            {
                port("#ModelPort").disconnect(it);
            }

            if (model != null)
                port("#ModelPort").connect(model);
        }

        public virtual string getActiveLayerId()
        {
            // An empty active layer gives an empty id, whoever the active user is.
            string id = activeLayerName == null || StringImpl.equals(activeLayerName, "")
                ? ""
                : getLayerId(activeLayerName, activeUserName);
            return id;
        }

        /// <summary>
        /// Uses the non-target name whatever the active layer is, so it returns an id even when no
        /// layer is active. For example, with the default "NT" and user "userA" it gives
        /// "NT@userA".
        /// </summary>
        public virtual string getActiveNonTargetLayerId()
        {
            string id = getLayerId(nonTargetLayerName, activeUserName);
            return id;
        }

        public virtual string getActiveLayerName()
        {
            string name = activeLayerName;
            return name;
        }

        public virtual string getActiveUserName()
        {
            // A null active user is filled from the current user on first access.
            if (activeUserName == null)
            {
                activeUserName = getCurrentUser();
            }

            string user = activeUserName;
            return user;
        }

        public virtual string getNonTargetLayerName()
        {
            string name = nonTargetLayerName;
            return name;
        }

        public virtual string getLayerName(string layerId)
        {
            // Layer ids take the form "name@user". The name is the text before the first '@'. An
            // id with no '@', or one that starts with '@', gives an empty name. For example,
            // "Tumor@jdoe" gives "Tumor" and "@jdoe" gives "".
            int i = StringImpl.indexOf(layerId, "@");
            return i > 0 ? StringImpl.substring(layerId, 0, i) : "";
        }

        public virtual string getUserInfo(string layerId)
        {
            // The user part is everything after the first '@'. It is empty when there is no '@' or
            // when '@' is the last character. For example, "Tumor@jdoe|reader|site" gives
            // "jdoe|reader|site".
            int i = StringImpl.indexOf(layerId, "@");
            return i < 0 || i == StringImpl.length(layerId) - 1
                ? ""
                : StringImpl.substring(layerId, i + 1);
        }

        public virtual string getLayerId(string layerName, string userName)
        {
            // An empty or null user yields the bare layer name with no '@', so getUserInfo on the
            // result returns "". Such ids are skipped by getUserLayerFromGraphicLayer and never
            // match a named user in modifyGraphics.
            string id = userName != null && !StringImpl.equals(userName, "")
                ? new StringBuffer().append(layerName).append("@").append(userName).ToString()
                : layerName;
            return id;
        }

        public virtual int getActiveColor()
        {
            int color = activeColor;
            return color;
        }

        /// <summary>
        /// For example, a user never added through addUser gets null from getUserData and is not
        /// editable. A known user with edit permission can edit any non-empty layer name.
        /// </summary>
        public virtual bool getEditable(string layerName, string userName)
        {
            // An empty layer name is never editable. Otherwise editing depends only on the user's
            // edit permission.
            return StringImpl.equals(layerName, "")
                ? false
                : getUserData(userName) != null && getUserData(userName).getEditPermission();
        }

        /// <summary>
        /// Takes this panel's progress data set from the progress hub (see ProgressHub).
        /// </summary>
        private void createProgressDataSet()
        {
        	progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("LayerControls");
        }

        /// <summary>
        /// Each call overwrites message, total and count at index 0, so the latest call's values
        /// are the ones shown.
        /// </summary>
        public virtual void updateProgress(string message, int total, int count)
        {
            if (progressDataSet == null)
            {
                createProgressDataSet();
            }

            // Creation may fail, so the data set is checked again. Updates are batched and always
            // closed by endUpdate.
            if (progressDataSet != null)
            {
                progressDataSet.beginUpdate();
                try
                {
                    progressDataSet.setAt(
                        ProgressBar.Model.Progress.message, 0, message);
                    progressDataSet.setAt(
                        ProgressBar.Model.Progress.total, 0, total);
                    progressDataSet.setAt(
                        ProgressBar.Model.Progress.count, 0, count);
                }
                finally
                {
                    progressDataSet.endUpdate();
                }
            }
        }

        /// <summary>
        /// Every connected viewer gets viewerChangeListener on its currency data set, whether or
        /// not it becomes the current viewer.
        /// </summary>
        [JavaFlags(4)]
        public virtual void viewerConnected(
            Viewer viewer)
        {
            // The null check covers only the add. A null viewer still fails on the lines below.
            if (viewer != null)
                viewerList.add(viewer);
            var dataSet =
                (DataSet) viewer.getModel()
                    .select("./viewer:currency/viewer:Currency")[0];
            dataSet.addListener(viewerChangeListener);
            // The index is read at index 0 with -1 as the default, so a viewer whose currency data
            // set lacks it does not become the current viewer here.
            int currencyIndex =
                dataSet.getIntAt(1074221068, 0, -1);
            // A viewer with a currency index of 0 or more is taken as the current viewer.
            if (currencyIndex >= 0)
            {
                currentViewer = viewer;
            }
        }

        /// <summary>
        /// Only viewerList is updated here.
        /// </summary>
        [JavaFlags(4)]
        public virtual void viewerDisconnected(
            Viewer viewer)
        {
            if (viewer != null && viewerList.contains(viewer))
            {
                viewerList.remove(viewer);
            }
        }

        /// <summary>
        /// Writes the colour into the interactor's "#colour" property, which getPropertyDataSet
        /// creates first if the interactor model has none.
        /// </summary>
        private void setColor(
            KernelInteractor interactor, int color)
        {
            var model = getPropertyDataSet(interactor.getModel(),
                "#colour");
            model.setAt(1074221074, 0, color);
        }

        /// <summary>
        /// Returns the field itself, not a copy. reconfigure replaces the field with a new list, so
        /// a reference taken earlier keeps the old contents.
        /// </summary>
        public virtual ArrayList getLayerNames()
        {
            var layerList = layerNames;
            return layerList;
        }

        /// <summary>
        /// Builds a new list in the same order, leaving out names equal to the non-target name
        /// ignoring case. For example, layers [Tumor, NT, Edema] with the default "NT" give [Tumor,
        /// Edema].
        /// </summary>
        public virtual ArrayList getTargetLayerNames()
        {
            var localArrayList1 = new ArrayList();
            for (int index = 0; index < layerNames.size(); ++index)
            {
                string str = (string) layerNames.get(index);
                if (!StringImpl.equalsIgnoreCase(str, getNonTargetLayerName()))
                    localArrayList1.add(str);
            }

            var localArrayList2 = localArrayList1;
            return localArrayList2;
        }

        /// <summary>
        /// When several properties share the name, the first match from the select is used.
        /// </summary>
        private DataSet getPropertyDataSet(
            DataSet model, string name)
        {
            DataSet dataSet1 = null;
            // The property is found by name under the model, or created and added when absent, so
            // callers always get a data set.
            var select =
                model.select(".//config:Property[config:name='" + name + "']");
            if (select != null && select.Length > 0)
                dataSet1 = (DataSet) select[0];
            else
            {
                var dataSet2 =
                    ContextBroker.infospace()
                        .createDataSet(Config.Property);
                dataSet2.setAt(1074221056, 0, name);
                model.add(1074221063, dataSet2);
                dataSet1 = dataSet2;
            }

            var dataSet = dataSet1;
            return dataSet;
        }

        /// <summary>
        /// Removes only the first matching property. When none matches, the model is left
        /// untouched.
        /// </summary>
        private void removePropertyDataSet(
            DataSet model, string name)
        {
            DataSet dataSet = null;
            var select =
                model.select(".//config:Property[config:name='" + name + "']");
            if (select != null && select.Length > 0)
            {
                dataSet = (DataSet) select[0];
                model.remove(1074221063, dataSet);
            }
        }

        /// <summary>
        /// The role manager is asked only while the cache is null. An empty answer is cached as
        /// well, and only reconfigure clears it again.
        /// </summary>
        public virtual string getCurrentUser()
        {
            if (currentUser == null)
            {
                var userRoleManager =
                    (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
                currentUser = userRoleManager.getCurrentUser();
            }

            return currentUser;
        }

        /// <summary>
        /// Reads the role flag at index 0 with false as the default. The role manager is looked up
        /// on each call, so the answer follows role changes without any caching here.
        /// </summary>
        public virtual bool ableToEditOwnMeasurements()
        {
            var userRoleManager =
                (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
            bool booleanAt =
                userRoleManager.getModel().getBooleanAt(
                    UserRoleManager.Model.editOwnMeasurements, 0, false);
            return booleanAt;
        }

        /// <summary>
        /// Same lookup as ableToEditOwnMeasurements, for the flag that covers other users' layers.
        /// </summary>
        public virtual bool ableToEditOtherMeasurements()
        {
            var userRoleManager =
                (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
            bool booleanAt =
                userRoleManager.getModel().getBooleanAt(
                    UserRoleManager.Model.editOtherMeasurements,
                    0, false);
            return booleanAt;
        }

        /// <summary>
        /// Same lookup again, for viewing other users' layers. UserData.setPermissions reads the
        /// same flag.
        /// </summary>
        public virtual bool ableToViewOtherMeasurements()
        {
            var userRoleManager =
                (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
            bool booleanAt =
                userRoleManager.getModel().getBooleanAt(
                    UserRoleManager.Model.viewOtherMeasurements,
                    0, false);
            return booleanAt;
        }

        /// <summary>
        /// Unlike getEditable, this also needs a non-empty active user and layer. It reads the
        /// right stored in UserData, which reflects the last setPermissions call rather than the
        /// role manager's current flags.
        /// </summary>
        public virtual bool ableToEditActiveLayer()
        {
            if (activeUserName == null || StringImpl.equals(activeUserName, "") ||
                activeLayerName == null || StringImpl.equals(activeLayerName, ""))
                return false;
            var localUserData = getUserData(activeUserName);
            if (localUserData == null || !localUserData.getEditPermission())
                return false;
            return true;
        }

        /// <summary>
        /// Used to turn a user string into a readable title.
        /// </summary>
        public virtual string userTitle(string user)
        {
            string str;
            // Only a user string with exactly three '|' parts, name, role and organisation, is
            // expanded into a title. Any other string is returned unchanged.
            if (StringImpl.indexOf(user, "|") < 0)
                str = user;
            else
            {
                string[] strArray = lornevia.util.StringUtil.split(user, "|");
                if (strArray.Length != 3)
                    str = user;
                else
                {
                    string userName = strArray[0];
                    string userRole = strArray[1];
                    string userOrganization = strArray[2];
                    var localeResourceManager =
                        (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                    string asaText = localeResourceManager.getStringResource(
                        Assembly.GetExecutingAssembly(),
                        "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                        "AsaText");
                    // For example, "userA|reader|site" gives "userA", the localized AsaText,
                    // "reader", and then "(site)", separated by spaces.
                    str = userName + " " + asaText + " " + userRole + " (" +
                          userOrganization + ")";
                }
            }

            return str;
        }

        /// <summary>
        ///     Update the permissions for all users.
        /// </summary>
        [JavaFlags(4)]
        public virtual void updateCurrentUserPermissions()
        {
            // After a user change every user's rights are recomputed and their visibility
            // re-applied.
            for (int i = 0; i < userList.size(); i++)
            {
                var userData = (UserData) userList.get(i);
                userData.setPermissions(currentUser);
                setLayersVisibility(userData.getUserName(), userData.getVisible());
            }
        }

        public virtual Viewer getCurrentViewer()
        {
            var viewer = currentViewer;
            return viewer;
        }

        /// <summary>
        /// Works on the current viewer's first data view. It collects each distinct source series
        /// and the presentation nodes already found on them, caches graphics of generated views as
        /// MPR states, deletes the old nodes after confirmation, checks volumes, and finally saves
        /// each series through the DataNode overload.
        /// </summary>
        public virtual void savePresentationStates(bool silentMode)
        {
            if (currentViewer == null)
                return;
            DataView firstDataView =
                ImageUtils.getFirstDataView(
                    currentViewer);
            if (firstDataView == null || firstDataView.length(0) == 0)
                return;
            // Selections in every interactor are cleared before any presentation is read or saved.
            unselectAllGraphics();
            var localArrayList1 = new ArrayList();
            var localArrayList2 = new ArrayList();
            for (int index = 0; index < firstDataView.length(0); ++index)
            {
                var inputImage = firstDataView.image(new DataPoint(index));
                var series1 = DataModelUtil.getSourceSeriesFromImage(inputImage);
                // Each source series is handled once, even though it contributes many images.
                if (localArrayList1.contains(series1))
                    continue;
                // For generated views the old MPR states are dropped before caching new ones, so
                // states are replaced rather than stacked.
                if (firstDataView is TransientDataView)
                {
                    mirrorContext.getSeries(series1).removeAllMPRPresentationStates();
                }

                localArrayList1.add(series1);
                // Series that carry an aspect under mirrorContext are listed here for deletion in
                // the confirmation step below.
                var aspect =
                    (DataNode) ((DataSet) series1).getAspect(mirrorContext,
                        2);
                if (aspect != null)
                    localArrayList2.add(aspect);
            }

            // Cache graphics for generated series
            if (firstDataView is TransientDataView)
            {
                for (int index = 0; index < firstDataView.length(0); ++index)
                {
                    var image = firstDataView.image(new DataPoint(index));
                    // Passing false keeps lesion data attached to the graphics. cacheGraphics
                    // detaches it only when its last argument is true.
                    cacheGraphics(image, firstDataView.presentation(image), false);
                }
            }

            // Existing presentation series are deleted only in the full UI, and only after
            // confirmation unless silent. Declining the prompt cancels the whole save.
            if (localArrayList2.size() > 0 && isFullUI())
            {
                var localeResourceManager =
                    (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                string str = localeResourceManager.getStringResource(
                    Assembly.GetExecutingAssembly(),
                    "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                    "PresentationStateDeleteMsg");
                if (!silentMode && !(bool) UiUtils.displayConfirmation(str))
                    return;
                // Every gathered node is deleted before any new state is saved below.
                for (int index = 0; index < localArrayList2.size(); ++index)
                {
                    var node = (DataNode) localArrayList2.get(index);
                    DatabaseUtils.deletePRSeries(node);
                }
            }

            // Volumes are checked before saving. A warning does not stop the save.
            validateVolumes(localArrayList1);
            // Saving runs once per distinct source series, in the order the series were first met
            // in the view.
            for (int index = 0; index < localArrayList1.size(); ++index)
                savePresentationStates((DataNode) localArrayList1.get(index));
        }

        /// <summary>
        /// Merges the active layer's contours from every view of each distinct series in the
        /// current viewer into structure-set data sets. It then builds one new output series
        /// holding them, places it under copies of the first series' parent and grandparent in a
        /// fresh DataCluster, and connects it to the product's output port.
        /// </summary>
        public virtual void exportToRTStructure()
        {
            if (currentViewer == null)
                return;
            DataView dataView = ImageUtils.getFirstDataView(
                currentViewer);
            if (dataView == null || dataView.length(0) == 0)
                return;
            // Unlike getActiveLayerId, an empty layer name is not special-cased here. With no
            // active layer and user "userA", the id is "@userA".
            string str = getLayerId(activeLayerName, activeUserName);
            var localArrayList1 = new ArrayList();
            var localArrayList2 = new ArrayList();
            for (int index = 0; index < dataView.length(0); ++index)
            {
                var inputImage = dataView.image(new DataPoint(index));
                var series = DataModelUtil.getSeriesFromImage(inputImage);
                if (localArrayList2.contains(series))
                    continue;
                localArrayList2.add(series);
                exportToRTStructure(series, localArrayList1, str);
            }

            // Nothing is exported when no series was found or no contour was merged.
            if (localArrayList2.size() == 0 || localArrayList1.size() == 0)
                return;
            // Only the first series' parent and grandparent are used, so the output series sits
            // under that series' hierarchy alone.
            var dataSet = (DataSet) localArrayList2.get(0);
            var node1 = ((DataNode) dataSet).getParent();
            var node2 = node1.getParent();
            var dicomUidGenerator =
                (DicomUIDGenerator)
                ContextBroker.bindToObject("#UIDGenerator");
            // The series gets a fresh UID from the generator before any structure set gets its
            // own, so all these UIDs come from the same generator in sequence.
            var outputSeries = (DataNode) ContextBroker.infospace()
                .createDataSet(Dicom.Series);
            outputSeries.add(2097166, dicomUidGenerator.getNextUID());
            outputSeries.add(524384, "RTSTRUCT");
            outputSeries.add(2097169, 2000);
            var localeResourceManager =
                (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
            string str1 = localeResourceManager.getStringResource(
                Assembly.GetExecutingAssembly(),
                "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                "ReferToSeriesText");
            string s = str1;
            // The description is the localized ReferToSeriesText followed by each input series
            // number that is present. For example, series 3 and 5 give the text, then " 3", then "
            // 5".
            for (int index = 0; index < localArrayList2.size(); ++index)
            {
                dataSet = (DataSet) localArrayList2.get(index);
                if (dataSet.contains(2097169))
                {
                    int inputSeriesNumber = dataSet.getIntAt(2097169, 0);
                    s = s + " " + Integer.toString(inputSeriesNumber);
                }
            }

            outputSeries.setAt(528446, 0, s);
            outputSeries.setAt(524400, 0, "EXAMPLEVENDOR");
            // One timestamp is taken, so every date and time written below carries the same
            // instant, formatted as yyyyMMdd and HHmmss.
            var gregorianCalendar = Calendar.getInstance();
            var time = gregorianCalendar.getTime();
            var simpleDateFormat1 = new SimpleDateFormat("yyyyMMdd");
            string format = simpleDateFormat1.format(time);
            outputSeries.setAt(524321, 0, format);
            var simpleDateFormat2 = new SimpleDateFormat("HHmmss");
            string str2 = simpleDateFormat2.format(time);
            outputSeries.setAt(524337, 0, str2);
            // Each structure set gets a fresh instance UID, a number starting at 1, and the export
            // date and time, then joins the output series.
            for (int index = 0; index < localArrayList1.size(); ++index)
            {
                dataSet = (DataSet) localArrayList1.get(index);
                dataSet.set(524312, dicomUidGenerator.getNextUID());
                dataSet.set(524310, "1.2.840.10008.5.1.4.1.1.481.3");
                dataSet.setAt(2097171, 0, index + 1);
                dataSet.set(805699586, "IRESPONSE RTSTRUCT");
                dataSet.set(805699590, "IResponse generated RTStructureSet");
                dataSet.setAt(805699592, 0, format);
                dataSet.setAt(805699593, 0, str2);
                dataSet.setAt(524306, 0, format);
                dataSet.setAt(524307, 0, str2);
                dataSet.setAt(806223874, 0, "UNAPPROVED");
                outputSeries.children().add(dataSet);
            }

            // The cluster is updated between beginUpdate and endUpdate, and the finally block
            // makes sure endUpdate runs even if building the hierarchy throws.
            var dataCluster = new DataCluster();
            dataCluster.beginUpdate();
            try
            {
                dataCluster.beginDataset("1.2.840.10008.5.1.4.1.1.481.3");
                // Copies of the study and patient nodes are used, so the exported series hangs
                // under its own hierarchy in the new cluster.
                var node3 = (DataNode) node2.copy();
                var node4 = (DataNode) node1.copy();
                node4.setParent(node3);
                outputSeries.setParent(node4);
                node3.setParent(dataCluster.getRoot());
                dataCluster.endDataset();
                dataCluster.reconfigure();
            }
            finally
            {
                dataCluster.endUpdate();
            }

            // Without a product, the series is still built but is connected nowhere.
            if (product != null)
            {
                var product1 = (Product) product;
                product1.port("#OutputPort").connect(outputSeries);
            }
        }

        /// <summary>
        /// For a known series, every image of every view is merged into rtStructList through
        /// RTUtils.merge, filtered by layerId.
        /// </summary>
        private void exportToRTStructure(
            DataNode series, ArrayList rtStructList, string layerId)
        {
            var series1 = mirrorContext.getSeries(series);
            // A series unknown to the mirror context only shows a warning, and that series adds
            // nothing.
            if (series1 == null)
            {
                var localeResourceManager =
                    (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                string str = localeResourceManager.getStringResource(
                    Assembly.GetExecutingAssembly(),
                    "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                    "WarningSaveMsg");
                UiUtils.displayWarning(str);
            }
            else
            {
                for (int index1 = 0; index1 < series1.getViewCount(); ++index1)
                {
                    var dataView = series1.review(index1);
                    // One DataPoint per index covers the whole first dimension. For example, a
                    // view of length 3 gives points 0, 1 and 2.
                    var dataPointArray = new DataPoint[dataView.length(0)];
                    for (int index2 = 0; index2 < dataView.length(0); ++index2)
                        dataPointArray[index2] = new DataPoint(index2);
                    RTUtils.merge(dataView, dataPointArray, rtStructList,
                        layerId);
                }
            }
        }

        /// <summary>
        /// Clears the active user's graphics, asking for confirmation unless silent, then sets
        /// activeGraphicsDeleted to 1 in the model. Declining leaves both the graphics and the
        /// model untouched.
        /// </summary>
        public virtual void clearGraphics(bool silentMode)
        {
            var localeResourceManager =
                (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
            string str = localeResourceManager.getStringResource(
                Assembly.GetExecutingAssembly(),
                "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                "DeleteAllGraphics");
            if (silentMode || UiUtils.displayConfirmation(str))
            {
                clearGraphics(activeUserName);
                getModel().setAt(LayerControls.Model.activeGraphicsDeleted, 0, 1);
            }
        }

        /// <summary>
        /// Expects currentViewer to have a first data view. The first image decides whether input
        /// or generated handling is used.
        /// </summary>
        [JavaFlags(4)]
        public virtual void clearGraphics(string userName)
        {
            var dataView = ImageUtils.getFirstDataView(
                currentViewer);
            // For input views the whole partition of the first image's series is cleared.
            // Otherwise only this view is cleared.
            if (dataView.length(0) > 0 && hasInputImages(dataView))
            {
                var inputImage = dataView.image(new DataPoint(0));
                var series = DataModelUtil.getSeriesFromImage(inputImage);
                var partition = mirrorContext.getPartition(series);
                ImageUtils.clearGraphics(partition, userName);
            }
            else
            {
                ImageUtils.clearGraphics(dataView, userName);
            }
        }

        /// <summary>
        /// Scans each image's presentation in three passes. The first moves old-style ids on
        /// graphic layers, the second registers layer names and users from annotations and
        /// recolours them, and the third builds overlay updaters. The third pass reads the id from
        /// the tag the first pass filled, so the passes must stay in this order.
        /// </summary>
        private void getAllLayers(DataView dataView)
        {
            if (dataView == null)
                return;
            for (int index1 = 0; index1 < dataView.length(0); ++index1)
            {
                var image = dataView.image(new DataPoint(index1));
                var presentation = dataView.presentation(image);
                // Older graphic layers keep their id under a different tag. It is moved to the
                // layer tag so later lookups see one form.
                for (int index2 = 0; index2 < ((DataSet) presentation).sizeOf(7340128, 0); ++index2)
                {
                    var dataSet = ((DataSet) presentation).getDataSetAt(7340128, index2);
                    if (!dataSet.contains(7340136))
                        continue;
                    string stringAt = dataSet.getStringAt(7340136, 0, "");
                    dataSet.setAt(7340034, 0, stringAt);
                    dataSet.remove(7340136);
                }

                for (int index2 = 0; index2 < ((DataSet) presentation).sizeOf(7340033, 0); ++index2)
                {
                    var localDataSet = ((DataSet) presentation).getDataSetAt(7340033, index2);
                    if (localDataSet.contains(7340136))
                    {
                        string str = localDataSet.getStringAt(7340136, 0, "");
                        localDataSet.setAt(7340034, 0, str);
                        localDataSet.remove(7340136);
                    }

                    // Annotations without a layer id add no layer and no user.
                    if (!localDataSet.contains(7340034) || localDataSet.sizeOf(7340034) <= 0)
                        continue;
                    string asLayerId = localDataSet.getStringAt(7340034, 0);
                    // The name is added only if it is new and non-empty, so repeated layers across
                    // images keep a single entry.
                    string asName = getLayerName(asLayerId);
                    addLayerName(asName);
                    getUserLayerFromGraphicLayer(localDataSet, asLayerId);
                }

                // The overlay plane is created when needed (the true argument), and updaters are
                // made per graphic layer with its id, its active flag and its overlay number.
                for (int index2 = 0; index2 < ((DataSet) presentation).sizeOf(7340128, 0); ++index2)
                {
                    var dataSet1 = ((DataSet) presentation).getDataSetAt(7340128, index2);
                    // Only graphic layers that carry an overlay number get overlay updaters. A
                    // missing activation flag counts as active.
                    if (!dataSet1.contains(1695094789))
                        continue;
                    bool booleanAt =
                        dataSet1.getIntAt(1695094790, 0, 1) == 1;
                    string stringAt = dataSet1.getStringAt(7340034, 0, "");
                    var overlayPlane =
                        OverlayData.getOverlayPlane(imagingContext, image,
                            presentation, true);
                    var overlayData =
                        (OverlayData) overlayPlane.getAspect(OverlayData.context(), 1);
                    overlayData.createOverlayPlaneUpdaters(stringAt, booleanAt,
                        dataSet1.getIntAt(1695094789, 0));
                }
            }
        }

        /// <summary>
        ///     This method retrieves all layers from the graphics inside the given DataView.
        /// </summary>
        /// <param name="dataView">
        ///     The DataView
        /// </param>
        [JavaFlags(4)]
        public virtual void getAllLayersFromGeneratedImages(
            DataView dataView)
        {
            getAllLayers(dataView);
        }

        /// <summary>
        /// Registers the id's user if it is unknown and applies that user's visibility and colour
        /// to this one annotation.
        /// </summary>
        [JavaFlags(4)]
        public virtual void getUserLayerFromGraphicLayer(
            DataSet graphicAnnotation, string layerId)
        {
            string userInfoFromLayerId = getUserInfo(layerId);
            string layerNameFromLayerId = getLayerName(layerId);
            if (StringImpl.equals(userInfoFromLayerId, "") ||
                StringImpl.equals(layerNameFromLayerId, ""))
                return;

            // A layer id seen for the first time creates its user here, with the starting
            // visibility chosen by addUser.
            var userData = getUserData(userInfoFromLayerId);
            if (userData == null)
                userData = addUser(userInfoFromLayerId);
            // The active user's graphics are drawn in activeColor and everyone else's in
            // inactiveColor.
            int active = StringImpl.equalsIgnoreCase(userInfoFromLayerId,
                    activeUserName)
                ? activeColor
                : inactiveColor;
            bool visible = userData.getVisible();
            modifyGraphics(graphicAnnotation, visible, active);
        }

        /// <summary>
        /// For example, hiding "userA" sets that entry to false, writes "N" into each of userA's
        /// annotations, and stores ["userA", "N"] in the model.
        /// </summary>
        public virtual void setLayersVisibility(
            string userName, bool visible)
        {
            var userData = getUserData(userName);
            // Nothing happens when the user is unknown or the visibility is already as requested.
            // This also prevents the model write below from re-entering through userVisibility.
            if (userData == null || userData.getVisible() == visible)
                return;
            userData.setVisible(visible);
            unselectAllGraphics();
            // Annotations are rewritten only after the UserData flag has changed, so
            // setActiveUserName and reconfigure see the new state on any later call.
            modifyGraphics(userName, visible);
            // The model stores the pair [user, "Y"/"N"], which the model listener reads back from
            // indexes 0 and 1.
            getModel().set(LayerControls.Model.userVisibility,
                new[] {userName, !visible ? "N" : "Y"});
        }

        /// <summary>
        /// Applies one user's visibility and colour to every reachable annotation.
        /// </summary>
        private void modifyGraphics(
            string userName, bool visible)
        {
            // When input is managed, every view of every series in the context is updated, not
            // just the visible viewers.
            if (manageInput)
            {
                var studies = mirrorContext.studies().iterator();
                while (studies.hasNext())
                {
                    var localStudy = (Study) studies.next();
                    var seriesIterator = localStudy.series().iterator();
                    while (seriesIterator.hasNext())
                    {
                        var series = (Series) seriesIterator.next();
                        for (int index = 0; index < series.getViewCount(); ++index)
                        {
                            modifyGraphics(series.review(index), userName, visible);
                            // Overlays of this view are then refreshed for every known layer name
                            // of the user.
                            updateAllOverlays(series.review(index), userName);
                        }
                    }
                }
            }

            for (int index = 0; index < viewerList.size(); ++index)
            {
                var viewer = (Viewer) viewerList.get(index);
                var firstDataView = ImageUtils.getFirstDataView(viewer);
                // Viewers showing product input are covered by the loop above. Here only viewers
                // with generated images are updated.
                if (firstDataView.length(0) > 0 &&
                    !hasInputImages(firstDataView))
                    modifyGraphics(firstDataView, userName, visible);
            }
        }

        /// <summary>
        /// The user part of each id is compared exactly, so "userA" does not match an id whose user
        /// part is "userA|reader|site". The colour is chosen once per call from whether userName is
        /// the active user.
        /// </summary>
        [JavaFlags(4)]
        public virtual void modifyGraphics(
            DataView dataView, string userName, bool visible)
        {
            int active = StringImpl.equals(userName, activeUserName)
                ? activeColor
                : inactiveColor;
            for (int index1 = 0; index1 < dataView.length(0); ++index1)
            {
                var presentation = (DataSet) dataView.presentation(
                    new DataPoint(index1));
                for (int index2 = 0; index2 < presentation.sizeOf(7340033, 0); ++index2)
                {
                    var dataSet = presentation.getDataSetAt(7340033, index2);
                    string stringAt = dataSet.getStringAt(7340034, 0, "");
                    string userInfoFromLayerId =
                        getUserInfo(stringAt);
                    if (StringImpl.equals(userInfoFromLayerId, userName))
                        modifyGraphics(dataSet, visible, active);
                }
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name. The first match wins, and null means the
        /// user is unknown.
        /// </summary>
        public virtual UserData getUserData(string userName)
        {
            for (int index = 0; index < userList.size(); ++index)
            {
                var localUserData = (UserData) userList.get(index);
                if (StringImpl.equals(localUserData.getUserName(), userName))
                    return localUserData;
            }

            return null;
        }

        /// <summary>
        /// A null name, or the name already active, returns before the model is touched. The id
        /// stored in the model is built with the current activeUserName, so when both change,
        /// setActiveUserName must run first.
        /// </summary>
        public virtual void setActiveLayerName(string layerName)
        {
            if (layerName == null ||
                StringImpl.equals(layerName, activeLayerName))
                return;
            // The writes below are grouped between beginUpdate and endUpdate.
            var model = getModel();
            model.beginUpdate();
            // The first time a layer becomes active, the active user's layers are made visible if
            // they were hidden.
            if (StringImpl.equals(activeLayerName, "") &&
                activeUserName != null && !StringImpl.equals(activeUserName, ""))
            {
                var userData = getUserData(activeUserName);
                if (userData != null && !userData.getVisible())
                    setLayersVisibility(activeUserName, true);
            }

            activeLayerName = layerName;
            model.setAt(LayerControls.Model.activeLayer, 0, getActiveLayerId());
            model.endUpdate();
            if (ui != null)
                ui.Reset();
        }

        public virtual string getNoLayerText()
        {
            string result = noLayerText;
            return result;
        }

        /// <summary>
        /// Switches the active user, recolours the old and new user's graphics, and stores the new
        /// layer id and user in the model.
        /// </summary>
        public virtual void setActiveUserName(string userName)
        {
            if (userName == null || StringImpl.equals(userName, this.activeUserName))
                return;
            var model = getModel();
            model.beginUpdate();
            // The previous active user's graphics are recoloured first, so they switch to the
            // inactive colour before the new user's turn active.
            string activeUserName = this.activeUserName;
            this.activeUserName = userName;
            // An unknown previous user is treated as visible, so any of its graphics are
            // recoloured and shown rather than hidden.
            var previousUserData = getUserData(activeUserName);
            modifyGraphics(activeUserName, previousUserData == null || previousUserData.getVisible());
            var userData =
                getUserData(userName);
            if (userData != null && !userData.getVisible())
                setLayersVisibility(userName, true);
            else
                modifyGraphics(this.activeUserName, true);
            // The layer id is rewritten for the new user even though the layer name stays the
            // same. For example, "Tumor@userA" becomes "Tumor@userB".
            model.setAt(LayerControls.Model.activeLayer, 0, getActiveLayerId());
            model.setAt(LayerControls.Model.activeUser, 0, this.activeUserName);
            model.endUpdate();
            if (ui != null)
                ui.Reset();
        }

        /// <summary>
        /// The caller receives the new entry. Switching from userA to a hidden userB recolours
        /// userA's graphics in inactiveColor, then shows userB through setLayersVisibility in
        /// activeColor.
        /// </summary>
        public virtual UserData addUser(
            string userName)
        {
            // No check is made for an existing entry. Callers in this file look up first with
            // getUserData, or start from the empty list that reconfigure makes.
            var userData = new UserData(this, userName, false);
            userList.add(userData);
            userData.setPermissions(currentUser);
            // New users start hidden unless they are the active user. When viewable layers are
            // shown by default, they follow the view permission.
            bool flag = StringImpl.equalsIgnoreCase(userName,
                activeUserName);
            // For example, with the option off, userA active and userB new, userA starts visible
            // and userB hidden. With the option on, userB starts visible when the view right
            // allows it.
            userData.setVisible(showViewableLayersByDefault
                ? userData.getVisiblePermission()
                : flag);
            return userData;
        }

        /// <summary>
        /// Rebuilds all layer and user state from scratch: fresh lists, the current user read
        /// again, the default layers, the current user added, then users and layers gathered from
        /// input and generated views, then the first layer made active and the UI rebuilt.
        /// </summary>
        [JavaFlags(4)]
        public virtual void reconfigure()
        {
            userList = new ArrayList();
            layerNames = new ArrayList();
            // An empty cached user is reset, so getCurrentUser asks the role manager again.
            if (currentUser != null && StringImpl.equals(currentUser, ""))
                currentUser = null;
            // The active user always becomes the current user here, replacing any other user
            // chosen earlier.
            activeUserName = getCurrentUser();
            // The default layers come first, so index 0 is always a default layer and becomes the
            // active one below.
            for (int index = 0; index < defaultLayers.Length; ++index)
                layerNames.add(defaultLayers[index]);
            if (activeUserName != null && !StringImpl.equals(activeUserName, ""))
            {
                // The current user is added first, so it is the first entry of userList.
                addUser(activeUserName);
            }

            // Layers and users are only gathered when the input has content. Otherwise only the
            // defaults and the current user remain.
            if (inputDataSource != null && inputDataSource.content().size() > 0)
            {
                if (manageInput)
                {
                    var studies = mirrorContext.studies().iterator();
                    while (studies.hasNext())
                    {
                        var study = (Study) studies.next();
                        var seriesIterator = study.series().iterator();
                        while (seriesIterator.hasNext())
                        {
                            var series = (Series) seriesIterator.next();
                            for (int index = 0; index < series.getViewCount(); ++index)
                                getAllLayers(series.review(index));
                        }
                    }
                }

                for (int index = 0; index < viewerList.size(); ++index)
                {
                    var viewer = (Viewer) viewerList.get(index);
                    var firstDataView = ImageUtils.getFirstDataView(viewer);
                    if (firstDataView.length(0) > 0 &&
                        !hasInputImages(firstDataView))
                        getAllLayersFromGeneratedImages(firstDataView);
                }

                var model = getModel();
                model.beginUpdate();
                model.setAt(LayerControls.Model.activeUser, 0, activeUserName);
                // activeLayerName is not reset by reconfigure. If the first layer is already
                // active, setActiveLayerName returns early and writes nothing to the model.
                setActiveLayerName((string) layerNames.get(0));
                model.endUpdate();
            }

            if (ui != null)
            {
                ui.Reconfigure();
                ui.Reset();
            }

            // Runs on every reconfigure, whether or not an input is connected.
            showCustomMeasurementsTable();
        }

        /// <summary>
        /// Sets the visibility flag of one annotation and the colour of all its graphics and texts.
        /// </summary>
        [JavaFlags(4)]
        public virtual void modifyGraphics(
            DataSet graphicAnnotation, bool visible, int color)
        {
            // Visibility is written to the annotation, and the colour to every graphic and every
            // text it contains.
            graphicAnnotation.setAt(537350145, 0,
                !visible ? "N" : "Y");
            // Annotations with neither graphics nor texts get only the visibility flag.
            if (graphicAnnotation.contains(7340041))
            {
                for (int index = 0;
                     index < graphicAnnotation.sizeOf(7340041);
                     ++index)
                {
                    var dataSet = graphicAnnotation.getDataSetAt(7340041, index);
                    dataSet.setAt(536940629, 0, color);
                }
            }

            if (!graphicAnnotation.contains(7340040))
                return;
            for (int index = 0; index < graphicAnnotation.sizeOf(7340040); ++index)
            {
                var localDataSet =
                    graphicAnnotation.getDataSetAt(7340040, index);
                localDataSet.setAt(536940707, 0, color);
            }
        }

        /// <summary>
        /// A read-only view over the current userList. It is bound to that list object, so entries
        /// added to it later show through, but the new list from a later reconfigure does not.
        /// </summary>
        public virtual java.util.List getAllUsers()
        {
            var list = Collections.unmodifiableList(
                userList);
            return list;
        }

        /// <summary>
        /// True only for a current viewer whose first view has images that are either product input
        /// or a view wired to the MPR data port. Anything else, including an empty view or no
        /// current viewer, gives false.
        /// </summary>
        public virtual bool canSavePresentation()
        {
            var viewer = getCurrentViewer();
            if (viewer != null)
            {
                var firstDataView = ImageUtils.getFirstDataView(viewer);
                if (firstDataView.length(0) > 0)
                {
                    if (hasInputImages(firstDataView))
                        return true;
                    // A generated view can be saved only when it is connected through the MPR data
                    // port.
                    for (int index = 0; index < port("#MprDataPort").count(); ++index)
                    {
                        var pin = port("#MprDataPort").pin(index);
                        // Identity comparison: the view must be the very object on the pin.
                        if ((object) firstDataView == pin.wire())
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        ///     Un-select all the selected graphics inside the interactors.
        /// </summary>
        [JavaFlags(4)]
        public virtual void unselectAllGraphics()
        {
            for (int index = 0; index < interactors.size(); ++index)
            {
                // Each interactor's model has its selected overlay cleared through GraphicUtils.
                var kernelInteractor =
                    (KernelInteractor) interactors.get(index);
                GraphicUtils.unselectOverlayFromModel(
                    kernelInteractor.getModel());
            }
        }

        private void addXmlAttribute(
            XmlElement element, string name, string value)
        {
            // The attribute is created empty and then given its value.
            var xmlAttribute = element.SetAttributeNode(name, "");
            xmlAttribute.Value = value;
        }

        /// <summary>
        /// A null value leaves the child empty. The element is created with an empty namespace URI
        /// and appended after any existing children.
        /// </summary>
        private XmlElement addXmlChildElement(
            XmlDocument doc, XmlElement element, string name, string value)
        {
            var child = doc.CreateElement(name, "");
            if (value != null)
                child.InnerText = value;
            element.AppendChild(child);
            var xmlElement = child;
            return xmlElement;
        }

        /// <summary>
        /// The localized ShowDuplicationWarningMsg text is used as a .NET format string with the
        /// name as its single argument.
        /// </summary>
        private void showDuplicationWarning(
            string name)
        {
            var localeResourceManager =
                (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
            string warning = localeResourceManager.getStringResource(
                Assembly.GetExecutingAssembly(),
                "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                "ShowDuplicationWarningMsg");
            object[] objArray = new object[1];
            objArray[0] = name;
            warning = string.Format(warning, objArray);
            UiUtils.displayWarning(warning);
        }

        /// <summary>
        /// Returns the formatted length of the one lesion annotation that matches the user and the
        /// measurement name. It returns "" when none qualifies and duplicationWarning when the
        /// match is ambiguous.
        /// </summary>
        private string getNamedMeasurement(
            string measurementName, DataView dataView, string user)
        {
            string str1 = "";
            var decimalFormat =
                new DecimalFormat(
                    ImageUtils.getMeasurementsDecimalFormat());
            for (int index1 = 0; index1 < dataView.length(0); ++index1)
            {
                var image = dataView.image(new DataPoint(index1));
                var presentation = dataView.presentation(image);
                for (int index2 = 0; index2 < ((DataSet) presentation).sizeOf(7340033, 0); ++index2)
                {
                    var dataSet1 = ((DataSet) presentation).getDataSetAt(7340033, index2);
                    if (!ContourUtils.isLesion(dataSet1, null))
                        continue;
                    string str2 = StringImpl.toUpperCase(dataSet1.getStringAt(7340034, 0, ""));
                    // A match needs the user in the layer id and an id starting with the
                    // measurement name, compared case-insensitively. A second match, or more than
                    // one text, returns the duplication warning.
                    if (StringImpl.indexOf(str2, StringImpl.toUpperCase(user)) < 0 ||
                        !StringImpl.startsWith(str2, StringImpl.toUpperCase(measurementName))
                    )
                        continue;
                    // A second qualifying annotation after a length has already been formatted
                    // ends the search with the warning. For example, with name "LES" and user
                    // "userA", the ids "les1@userA" and "les2@userA" both match, since both sides
                    // are upper-cased.
                    if (!StringImpl.equals(str1, ""))
                        return duplicationWarning;

                    // A matching annotation without any text is skipped, and it does not count as
                    // the first match.
                    var localGraphic1 = dataSet1.select(".//dicom:Text");
                    if (localGraphic1 == null || localGraphic1.Length == 0)
                        continue;
                    if (localGraphic1.Length > 1)
                        return duplicationWarning;

                    var localGraphic2 =
                        dataSet1.select(".//dicom:Graphic");
                    // Only an annotation with exactly one graphic gives a length.
                    if (localGraphic2 == null || localGraphic2.Length != 1)
                        continue;
                    var localDataSet =
                        (DataSet) localGraphic2[0];
                    // The length is computed from that single graphic and formatted with the
                    // measurements decimal pattern.
                    double num =
                        LesionManager.getLength(image, presentation, localDataSet, 0);
                    str1 = decimalFormat.format(num);
                }
            }

            return str1;
        }

        /// <summary>
        ///     Checks to see if the data view contains images from an input of the
        ///     product or not.
        /// </summary>
        /// <param name="dataView">
        ///     Data view
        /// </param>
        /// <returns>
        ///     True if an input data view, false otherwise
        /// </returns>
        private bool hasInputImages(DataView dataView)
        {
            bool flag;
            // Without a mirror context, no view counts as input. Only the first image is checked,
            // so callers must pass a non-empty view.
            if (mirrorContext == null)
                flag = false;
            else
            {
                // The image goes through getImageFromImage, and its parent is looked up in the
                // mirror context. A hit means the view shows product input.
                var image = dataView.image(new DataPoint(0));
                var inputImage = DataModelUtil.getImageFromImage(image);
                var parent = inputImage.getParent();
                var series = mirrorContext.getSeries(parent);
                flag = series != null;
            }

            return flag;
        }

        /// <summary>
        /// Refreshes the existing overlays of one layer id on every image of the view.
        /// </summary>
        private void updateOverlays(
            DataView dataView, string layerId)
        {
            for (int index = 0; index < dataView.length(0); ++index)
            {
                var image = dataView.image(new DataPoint(index));
                var presentation = dataView.presentation(image);
                OverlayData.updateExistingOverlays(imagingContext, image,
                    presentation, layerId);
            }
        }

        /// <summary>
        /// For each image, refreshes overlays for every known layer name joined with the user. For
        /// example, layers [Tumor, Edema] and user "userA" refresh "Tumor@userA" and "Edema@userA".
        /// An empty user gives the bare layer names as ids.
        /// </summary>
        private void updateAllOverlays(
            DataView dataView, string userName)
        {
            var layerNames = getLayerNames();
            for (int index1 = 0; index1 < dataView.length(0); ++index1)
            {
                var image = dataView.image(new DataPoint(index1));
                var presentation = dataView.presentation(image);
                for (int index2 = 0; index2 < layerNames.size(); ++index2)
                {
                    string layerId =
                        getLayerId((string) this.layerNames.get(index2),
                            userName);
                    OverlayData.updateExistingOverlays(imagingContext, image,
                        presentation, layerId);
                }
            }
        }

        /// <summary>
        /// Runs only when a trial manager is bound and has at least one limit. It measures the
        /// current user's contours across every view of the given series and lists the labels of
        /// any volume outside the range in one warning, one label per line.
        /// </summary>
        private void validateVolumes(
            java.util.List seriesList)
        {
            if (!ContextBroker.isBound("#TrialManager"))
                return;
            var trialManager =
                (TrialManager) ContextBroker.bindToObject("#TrialManager");
            var volume1 = trialManager.getMaxVolumeValue();
            var volume2 = trialManager.getMinVolumeValue();
            if (volume1 == null && volume2 == null)
                return;
            // Maps each Measurement to its volume. measurementCalculated scans this map so that
            // each layer and contour pair is counted once per view.
            var hashMap = new HashMap();
            for (int index1 = 0; index1 < seriesList.size(); ++index1)
            {
                var seriesNode = (DataNode) seriesList.get(index1);
                var series = mirrorContext.getSeries(seriesNode);
                // Each series in the list is expected to be known to the mirror context, since the
                // result is used directly.
                for (int index2 = 0; index2 < series.getViewCount(); ++index2)
                    addVolumeMeasurements(series.review(index2), hashMap);
            }

            // A missing minimum means 0 and a missing maximum means Double.MAX_VALUE. Volumes
            // below the minimum or above the maximum are listed.
            double volume3 = volume2 == null ? 0.0 : volume2.doubleValue();
            double volume4 = volume1 == null ? Double.MAX_VALUE : volume1.doubleValue();
            string str = null;
            var iterator = hashMap.keySet()
                .iterator();
            while (iterator.hasNext())
            {
                var localMeasurement = (Measurement) iterator.next();
                var d = (Double) hashMap.get(localMeasurement);
                if (d.doubleValue() < volume3 || d.doubleValue() > volume4)
                {
                    // The header, the localized InvalidVolumeMsg filled with the range, is built
                    // when the first out-of-range volume is found. When all volumes are within
                    // range, no warning is shown.
                    if (str == null)
                    {
                        var localeResourceManager =
                            (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                        str = localeResourceManager.getStringResource(
                            Assembly.GetExecutingAssembly(),
                            "lornevia.application.mirror.ui.layercontrols.resources.UIlayercontrolsRes",
                            "InvalidVolumeMsg");
                        var decimalFormat = new DecimalFormat(
                            ImageUtils.getMeasurementsDecimalFormat());
                        // For example, with only a minimum of 5, the range text is the formatted
                        // 5, a '-', and the raw Double.toString of Double.MAX_VALUE, because no
                        // maximum was set.
                        string str1 = decimalFormat.format(volume3) + "-" +
                                      (volume1 != null
                                          ? decimalFormat.format(volume4)
                                          : Double.toString(
                                              Double.MAX_VALUE));
                        str = string.Format(str, str1);
                    }

                    str = str + "\n";
                    str = str + localMeasurement.getLabel();
                }
            }

            if (str == null)
                return;
            UiUtils.displayWarning(str);
        }

        /// <summary>
        /// Adds at most one volume Measurement per layer and contour pair of the current user in
        /// this view.
        /// </summary>
        private void addVolumeMeasurements(
            DataView dataView, HashMap measurements)
        {
            for (int index1 = 0; index1 < dataView.length(0); ++index1)
            {
                var image = dataView.image(new DataPoint(index1));
                var presentation = dataView.presentation(image);
                for (int index2 = 0; index2 < ((DataSet) presentation).sizeOf(7340033, 0); ++index2)
                {
                    var annotation = ((DataSet) presentation).getDataSetAt(7340033, index2);
                    string stringAt = annotation.getStringAt(7340034, 0, "");
                    string userInfoFromLayerId = getUserInfo(stringAt);
                    string layerNameFromLayerId =
                        getLayerName(stringAt);
                    // Only the current user's contours are measured, and only for annotations that
                    // have graphics.
                    if (!StringImpl.equals(userInfoFromLayerId, currentUser) ||
                        annotation.sizeOf(7340041, 0) <= 0)
                        continue;
                    var graphic = annotation.getDataSetAt(7340041, 0);
                    if (!ContourUtils.isContour(annotation, graphic))
                        continue;
                    int contour = ContourUtils.getContourNumber(graphic);
                    // Each layer and contour pair in a view is measured once, however many slices
                    // it spans.
                    if (measurementCalculated(measurements, dataView,
                            stringAt, contour))
                        continue;
                    // The new measurement records the layer id, the layer name, the user part, the
                    // contour number and the view, which measurementCalculated later compares
                    // against.
                    var measurement =
                        new Measurement(null, 2, stringAt,
                            layerNameFromLayerId, userInfoFromLayerId,
                            contour, "", dataView);
                    measurement.calculateVolume(image, presentation,
                        annotation, graphic);
                    // Only measurements whose volume came out non-null are stored, so a contour
                    // that yields no value is left out of the check.
                    if (measurement.getValue() != null)
                        measurements.put(measurement,
                            measurement.getValue());
                }
            }
        }

        /// <summary>
        /// A linear scan over the keys that compares the view with Equals, the layer id exactly,
        /// and the lesion number with the contour number.
        /// </summary>
        private bool measurementCalculated(HashMap measurements,
            DataView dataView, string layerId, int contourNumber)
        {
            var iterator = measurements.keySet()
                .iterator();
            while (iterator.hasNext())
            {
                var measurement = (Measurement) iterator.next();
                if (measurement.getDataView()
                        .Equals(dataView) &&
                    StringImpl.equals(measurement.getLayerId(), layerId) &&
                    measurement.getLesionNumber() == contourNumber)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the wire behind the selected thumbnail's output pin and takes its series. It then
        /// caches graphics from the first MPR view whose first image comes from that series,
        /// replacing any MPR states stored for it.
        /// </summary>
        private void cacheGraphics(DataSet output)
        {
            if (lesionManager == null)
                return;
            string outputPin =
                output.getStringAt(ThumbnailBar.Model.Output.outputPin,
                    0, "");
            // Selections whose output pin is not on the thumbnail bar output port are ignored.
            if (!thumbnailBar.port("#OutputPort").contains(outputPin))
                return;
            // The pin is looked up by the same name that the contains check accepted.
            var wire =
                (DataSource) thumbnailBar.port("#OutputPort").pin(outputPin).wire();
            var series1 = ImageUtils.getSeries(wire);
            for (int index = 0; index < mprDataViewList.size(); ++index)
            {
                var dataView1 =
                    (DataView) mprDataViewList.get(index);
                if (dataView1.length(0) <= 0)
                    continue;
                var image = dataView1.image(new DataPoint(0));
                var series2 = DataModelUtil.getSourceSeriesFromImage(image);
                // Only the MPR view built from the series chosen in the thumbnail bar is cached. A
                // series unknown to the mirror context stops the search.
                if (series2 != series1)
                    continue;
                var series3 = mirrorContext.getSeries(series2);
                if (series3 == null)
                    break;
                // Old states are removed before caching, so the new states replace them rather
                // than adding to them.
                series3.removeAllMPRPresentationStates();
                cacheGraphics(image, dataView1.presentation(image), true);
                // Index 0 was cached above. The loop continues from 1 so each image is cached
                // once.
                for (int index1 = 1; index1 < dataView1.length(0); ++index1)
                {
                    image = dataView1.image(new DataPoint(index1));
                    cacheGraphics(image, dataView1.presentation(image), true);
                }

                break;
            }
        }

        /// <summary>
        /// Regroups the graphics of one image's presentation by slice location onto pseudo images,
        /// merges them into one presentation state and stores it on the source series.
        /// </summary>
        private void cacheGraphics(
            DataNode image, DataNode presentation, bool stop)
        {
            // Each graphic is moved onto a pseudo image at its slice location, so graphics on one
            // location share one generated image and presentation.
            VolumeRECISTMeasure.clearRecistLine(presentation);
            // node1 is the source series. hashMap maps each slice location to its pseudo image,
            // and generatedImages maps each pseudo image to a presentation copy that starts with
            // no annotations.
            var node1 = DataModelUtil.getSourceSeriesFromImage(image);
            var generatedImages = new HashMap();
            var dicomUidGenerator =
                (DicomUIDGenerator) ContextBroker.bindToObject("#UIDGenerator");
            var hashMap = new HashMap();
            for (int index1 = 0; index1 < ((DataSet) presentation).sizeOf(7340033, 0); ++index1)
            {
                var annotation = ((DataSet) presentation).getDataSetAt(7340033, index1);
                bool flag = false;
                for (int index2 = 0; index2 < annotation.sizeOf(7340041, 0); ++index2)
                {
                    var graphic = annotation.getDataSetAt(7340041, index2);
                    // Point graphics are not cached.
                    if (StringImpl.equalsIgnoreCase(graphic.getStringAt(7340067, 0, ""), "POINT"))
                        continue;
                    double volume;
                    double[] positionInPatient;
                    // If lesion data is already attached, its location and position are used. When
                    // stop is set, the lesion data is deleted and detached after it is read.
                    if (graphic.aspects(lesionManager)
                        .contains(0))
                    {
                        var lesionData =
                            (LesionData) graphic.getAspect(lesionManager,
                                0);
                        if (stop)
                        {
                            lesionData.delete();
                            graphic.aspects(lesionManager)
                                .remove(0);
                        }

                        // The stored location and position are read even when stop is set, so the
                        // values come from the lesion data that was just detached.
                        volume = lesionData.getLocation();
                        positionInPatient = lesionData.getPosition();
                    }
                    else
                    {
                        volume = LesionData.location((DataSet) image);
                        positionInPatient =
                            (double[]) (object) ((DataSet) image).@get(2097202).toArray();
                    }

                    // Pseudo images are reused through getImage's tolerance match. For example,
                    // graphics at 40.0 and 40.00005 share one pseudo image, while one at 41.0 gets
                    // its own with a new UID.
                    var generatedImage = getImage(volume, hashMap);
                    DataNode generatedPresentation;
                    if (generatedImage == null)
                    {
                        generatedImage = createPseudoImage(image, node1, positionInPatient);
                        ((DataSet) generatedImage).setAt(524312, 0, dicomUidGenerator.getNextUID());
                        hashMap.put(new Double(volume), generatedImage);
                        // The presentation copy keeps everything but the annotations, which are
                        // added back one graphic at a time.
                        var node2 = (DataNode) presentation.copy();
                        ((DataSet) node2).remove(7340033);
                        generatedPresentation = node2;
                        generatedImages.put(generatedImage, generatedPresentation);
                    }
                    else
                        generatedPresentation = (DataNode) generatedImages.get(generatedImage);

                    // Each graphic becomes its own annotation copy holding only that graphic, so
                    // an annotation with three graphics gives three entries in the generated
                    // presentations.
                    var dataSet = (DataSet) annotation.copy();
                    dataSet.remove(7340041);
                    dataSet.remove(7340040);
                    dataSet.add(7340041, graphic.copy());
                    flag = ContourUtils.isMeasurement(graphic);
                    for (int index3 = 0; index3 < annotation.sizeOf(7340040, 0); ++index3)
                    {
                        var textDataSet1 = annotation.getDataSetAt(7340040, index3);
                        // For a measurement graphic all texts are copied. Otherwise only texts
                        // whose graphic number matches this graphic are copied.
                        if (flag || textDataSet1.getIntAt(536940699, 0, -1) ==
                            graphic.getIntAt(536940699, 0, 0))
                            dataSet.add(7340040, textDataSet1.copy());
                    }

                    ((DataSet) generatedPresentation).add(7340033, dataSet);
                }

                // When the last graphic processed was a measurement, its texts went with it.
                // Otherwise unattached texts, those with no graphic number, are cached on the
                // image's own location.
                if (flag)
                    continue;
                // Only texts without a graphic number are placed on the image's own location, each
                // in an annotation copy holding just that text.
                for (int index2 = 0; index2 < annotation.sizeOf(7340040, 0); ++index2)
                {
                    var textDataSet = annotation.getDataSetAt(7340040, index2);
                    if (textDataSet.contains(536940699))
                        continue;
                    double num =
                        LesionData.location((DataSet) image);
                    var positionInPatient =
                        (double[]) (object) ((DataSet) image).@get(2097202).toArray();
                    var generatedImage = getImage(num, hashMap);
                    DataNode dataNode2;
                    if (generatedImage == null)
                    {
                        generatedImage = createPseudoImage(image, node1, positionInPatient);
                        ((DataSet) generatedImage).setAt(524312, 0, dicomUidGenerator.getNextUID());
                        hashMap.put(new Double(num), generatedImage);
                        var node = (DataNode) presentation.copy();
                        ((DataSet) node).remove(7340033);
                        dataNode2 = node;
                        generatedImages.put(generatedImage, dataNode2);
                    }
                    else
                        dataNode2 = (DataNode) generatedImages.get(generatedImage);

                    var dataSet = (DataSet) annotation.copy();
                    dataSet.remove(7340041);
                    dataSet.remove(7340040);
                    dataSet.add(7340040, textDataSet.copy());
                    ((DataSet) dataNode2).add(7340033, dataSet);
                }
            }

            // Without any generated image there is nothing to merge, and no state is stored.
            if (generatedImages.size() <= 0)
                return;
            // SoftcopyPresentation.merge combines the pseudo images and their presentations. Only
            // the first data set in its result is used below.
            java.util.List list = SoftcopyPresentation.merge(generatedImages);
            var series = mirrorContext.getSeries(node1);
            var dataSet1 = (DataSet) list.get(0);
            var dataSet2 = dataSet1.getDataSetAt(537350410, 0);
            // Each referenced image in the merged state gets the source image's orientation, and a
            // position taken from its pseudo image plane.
            for (int index = 0; index < dataSet2.sizeOf(537350411, 0); ++index)
            {
                var dataSet3 = dataSet2.getDataSetAt(537350411, index);
                // Each referenced item takes the same attribute from the source image. Its
                // position is then read from the nested data set where createPseudoImage wrote it,
                // so each reference points back at its own slice.
                dataSet3.set(((DataSet) image).@get(2097207));
                var dataSet4 = dataSet3.getDataSetAt(537350401, 0);
                var dataSet5 = dataSet4.getDataSetAt(537350402, 0);
                var dataSet6 = dataSet5.getDataSetAt(537350408, 0);
                dataSet3.set(2097202, (double[]) (object) dataSet6.@get(537350422).toArray());
            }

            // The merged state is added to the source series' mirror entry, where loadGraphics
            // later finds it by plane orientation.
            series.addMPRPresentationState(dataSet1);
        }

        /// <summary>
        /// Builds an image copy under copies of its series, that series' parent and grandparent,
        /// and writes the position into the data set nested three levels down in the image copy.
        /// </summary>
        private DataNode createPseudoImage(
            DataNode image, DataNode inputSeries, double[] position)
        {
            var node1 = (DataNode) image.copy();
            var node2 = (DataNode) inputSeries.copy();
            var parent1 = inputSeries.getParent();
            var node3 = (DataNode) parent1.copy();
            var parent2 = parent1.getParent();
            var node4 = (DataNode) parent2.copy();
            // The copies are linked from the bottom up, so the returned image reaches the whole
            // copied chain through its parents.
            node1.setParent(node2);
            node2.setParent(node3);
            node3.setParent(node4);
            var dataSet1 = ((DataSet) node1).getDataSetAt(537350401, 0);
            var dataSet2 = dataSet1.getDataSetAt(537350402, 0);
            var dataSet3 = dataSet2.getDataSetAt(537350408, 0);
            dataSet3.set(537350422, position);
            var node5 = node1;
            return node5;
        }

        /// <summary>
        /// Returns the first entry within tolerance. If several stored locations are that close,
        /// HashMap iteration order decides which entry is returned.
        /// </summary>
        private DataNode getImage(double location, HashMap location2image)
        {
            var iterator = location2image.entrySet()
                .iterator();
            while (iterator.hasNext())
            {
                var entry = (Map.Entry) iterator.next();
                var d = (Double) entry.getKey();
                // Slice locations are matched with a tolerance of EPSILON (0.0001) rather than by
                // exact equality. For example, 12.00003 and 12.0 share one generated image, while
                // 12.0002 gets its own.
                if (Math.abs(location - d.doubleValue()) < EPSILON)
                    return (DataNode) entry.getValue();
            }

            return null;
        }

        /// <summary>
        /// Applies stored MPR graphics image by image. The check inside the per-image overload
        /// decides whether anything is added.
        /// </summary>
        private void loadGraphics(
            TransientDataView dataView)
        {
            if (lesionManager == null)
                return;
            for (int index = 0; index < dataView.length(0); ++index)
            {
                var image = dataView.image(new DataPoint(index));
                loadGraphics(image, dataView.presentation(image));
            }
        }

        private void loadGraphics(
            DataNode image, DataNode presentation)
        {
            // Presentations that already carry graphic annotations are left alone, so reloading
            // never duplicates graphics.
            if (((DataSet) presentation).contains(7340033))
                return;
            var parent = DataModelUtil.getSourceSeriesFromImage(image);
            // The source series must be known to the mirror context, because its MPR states are
            // read without a null check.
            var series = mirrorContext.getSeries(parent);
            var mprPresentationStates = series.getMPRPresentationStates();
            var dataSet1 = ((DataSet) image).getDataSetAt(537350401, 0);
            var dataSet2 = dataSet1.getDataSetAt(537350402, 0);
            var dataSet3 = dataSet2.getDataSetAt(537350408, 0);
            var vector1 = new Vector((double[]) (object) dataSet3.@get(537350423).toArray());
            var vector2 = new Vector((double[]) (object) dataSet3.@get(537350424).toArray());
            for (int index = 0; index < mprPresentationStates.size(); ++index)
            {
                var presentation1 =
                    (DataNode) mprPresentationStates.get(index);
                var dataSet4 = ((DataSet) presentation1).getDataSetAt(537350410, 0);
                var dataSet5 = dataSet4.getDataSetAt(537350411, 0);
                // The first six values are the row and column direction cosines of the referenced
                // image. Their cross product is the plane normal, which is compared against this
                // image's stored vectors.
                var values = (double[]) (object) dataSet5.@get(2097207).toArray();
                var vector3 = new Vector(values[0], values[1], values[2]);
                var vector4 = new Vector(values[3], values[4], values[5]);
                vector4.normalize();
                // For example, row (1,0,0) and column (0,1,0) give the normal (0,0,1). A state
                // with those directions matches an image whose stored vectors are (0,0,1) and
                // (0,1,0).
                var vector5 = vector3.vectorproduct(vector4);
                vector5.normalize();
                // Only a stored state whose normal and column direction match this image's plane
                // is applied. The first match is consumed and removed, so each stored state is
                // used once.
                if (!vector1.equals(vector5) || !vector2.equals(vector4))
                    continue;
                // Graphics are added before the state is removed from the series, and the break
                // stops at the first match.
                addMPRGraphics(image, presentation, presentation1);
                series.removeMPRPresentationState((DataSet) presentation1);
                break;
            }
        }

        /// <summary>
        /// For each stored annotation that has a referenced item, it finds the image reference by
        /// number, moves an old-style id into the layer tag, and registers and recolours the user.
        /// It then merges the annotation into the presentation: an existing annotation with the
        /// same id and type is reused, otherwise one is created, together with a graphic layer
        /// entry if none exists. Finally it adds the first graphic and all texts, and builds
        /// LesionData for contour, lesion, crosshair or non-target graphics.
        /// </summary>
        private void addMPRGraphics(
            DataNode image, DataNode presentation, DataNode ps)
        {
            for (int index1 = 0; index1 < ((DataSet) ps).sizeOf(7340033, 0); ++index1)
            {
                var dataSet1 = ((DataSet) ps).getDataSetAt(7340033, index1);
                if (dataSet1.sizeOf(537350411, 0) <= 0)
                    continue;
                var dataSet2 = dataSet1.getDataSetAt(537350411, 0);
                int intAt = dataSet2.getIntAt(2097171, 0, -1);
                // The number is read from the item with -1 as the default. Items whose number
                // matches no reference are skipped entirely.
                var imageReference = getImageReference((DataSet) ps, intAt);
                if (imageReference == null)
                    continue;
                if (dataSet1.contains(7340136))
                {
                    string layerId = dataSet1.getStringAt(7340136, 0, "");
                    dataSet1.setAt(7340034, 0, layerId);
                    dataSet1.remove(7340136);
                }

                // The recolouring below applies to the stored annotation. Its graphics and texts
                // are then copied into the presentation in that state.
                string stringAt = dataSet1.getStringAt(7340034, 0, "");
                string userInfoFromLayerId = getUserInfo(stringAt);
                var userData = getUserData(userInfoFromLayerId);
                if (userData == null)
                    userData = addUser(userInfoFromLayerId);
                int active =
                    StringImpl.equals(userInfoFromLayerId, activeUserName)
                        ? activeColor
                        : inactiveColor;
                bool visible = userData.getVisible();
                modifyGraphics(dataSet1, visible, active);
                int int1 =
                    dataSet1.getIntAt(PrivateAttributes.graphicAnnotationType, 0);
                // An annotation already in the presentation with the same id and type receives the
                // new graphics, so graphics of one layer collect in one place.
                var graphicAnnotation =
                    LesionManager.findGraphicAnnotation(
                        (DataSet) presentation,
                        stringAt, int1, false);
                if (graphicAnnotation == null)
                {
                    // A new annotation starts as a copy with its referenced items, graphics and
                    // texts removed. The first graphic and the texts are added back below.
                    graphicAnnotation = (DataSet) dataSet1.copy();
                    graphicAnnotation.remove(537350411);
                    graphicAnnotation.remove(7340041);
                    graphicAnnotation.remove(7340040);
                    ((DataSet) presentation).add(7340033, graphicAnnotation);
                    // A graphic layer entry is created only when the presentation has none under
                    // this id, so repeated annotations of one layer share one entry.
                    var dataSetArray =
                        ((DataSet) presentation).select(
                            ".//dicom:GraphicLayer[dicom:graphicLayer='" +
                            stringAt + "']");
                    if (dataSetArray == null || dataSetArray.Length == 0)
                    {
                        var dataSet3 =
                            ContextBroker.infospace()
                                .createDataSet(Dicom.GraphicLayer);
                        dataSet3.setAt(7340034, 0, stringAt);
                        dataSet3.setAt(7340130, 0, 1);
                        dataSet3.setAt(7340135, 0, 65535);
                        dataSet3.setAt(7340135, 1, 65535);
                        dataSet3.setAt(7340135, 2, 65535);
                        ((DataSet) presentation).add(7340128, dataSet3);
                    }
                }

                DataSet graphic = null;
                bool flag = false;
                // Only the first graphic of the stored annotation is used. It is copied and its
                // type translated before it is added.
                if (dataSet1.sizeOf(7340041, 0) > 0)
                {
                    var dataSet4 = dataSet1.getDataSetAt(7340041, 0);
                    graphic = (DataSet) dataSet4.copy();
                    translateGraphicType(graphic);
                    if (ContourUtils.isContour(graphicAnnotation, graphic) ||
                        ContourUtils.isLesion(graphicAnnotation, graphic) ||
                        ContourUtils.isCrosshair(graphicAnnotation, graphic) ||
                        ContourUtils.isNonTarget(graphicAnnotation, graphic))
                        flag = true;
                    // For these graphic kinds, the copied graphic and each copied text get the
                    // value "N" under a private tag before being added.
                    if (flag)
                        graphic.setAt(537350160, 0, "N");
                    graphicAnnotation.add(7340041, graphic);
                }

                for (int index2 = 0; index2 < dataSet1.sizeOf(7340040, 0); ++index2)
                {
                    var textDataSet1 = dataSet1.getDataSetAt(7340040, index2);
                    var textDataSet2 =
                        (DataSet) textDataSet1.copy();
                    if (flag)
                        textDataSet2.setAt(537350192, 0, "N");
                    graphicAnnotation.add(7340040, textDataSet2);
                }

                if (!flag)
                    continue;
                // Texts are matched by graphic number, and the first match becomes the lesion's
                // main text with the rest added after it. The code reads index 0 of this list, so
                // at least one text must match.
                var arrayList = findText(graphicAnnotation,
                    graphic.getIntAt(536940699, 0, -1));
                var textNumbers = (DataSet) arrayList.get(0);
                var positionInPatient =
                    (double[]) (object) imageReference.@get(2097202).toArray();
                // The position comes from the image reference found above, not from the image
                // itself.
                var lesionData =
                    new LesionData(lesionManager, image,
                        graphic, textNumbers, positionInPatient);
                for (int index2 = 1; index2 < arrayList.size(); ++index2)
                    lesionData.addText((DataSet) arrayList.get(index2));
            }
        }

        /// <summary>
        /// Scans every item of every outer entry and returns the first whose number equals
        /// instanceNumber. A missing number reads as -1, so passing -1 matches items that have
        /// none.
        /// </summary>
        private DataSet getImageReference(
            DataSet ps, int instanceNumber)
        {
            for (int index1 = 0; index1 < ps.sizeOf(537350410, 0); ++index1)
            {
                var dataSet1 = ps.getDataSetAt(537350410, index1);
                for (int index2 = 0; index2 < dataSet1.sizeOf(537350411, 0); ++index2)
                {
                    var dataSet2 = dataSet1.getDataSetAt(537350411, index2);
                    if (dataSet2.getIntAt(2097171, 0, -1) == instanceNumber)
                        return dataSet2;
                }
            }

            return null;
        }

        /// <summary>
        /// Normalizes graphic types. With no subtype, a closed polyline becomes POLYGON; the
        /// subtypes ANGLE and POLYSEGMENT are copied into the type; RECTANGLE becomes a two-point
        /// POLYGON made of its bounding corners.
        /// </summary>
        private void translateGraphicType(
            DataSet graphic)
        {
            string stringAt1 = graphic.getStringAt(7340067, 0, "");
            string stringAt2 =
                graphic.getStringAt(536940657, 0, null);
            if (stringAt2 == null)
            {
                // For example, the points (0,0), (5,0), (5,5), (0,0) end where they start within
                // EPSILON and become a polygon.
                if (StringImpl.equalsIgnoreCase(stringAt1, "POLYLINE") &&
                    graphic.sizeOf(7340066, 0) >= 4)
                {
                    var dataAttribute = graphic.@get(7340066);
                    float[] floatArray2 =
                        (float[]) (object) dataAttribute.toArray(new float[0]);
                    // A polyline whose first and last points coincide within EPSILON is closed, so
                    // it is retagged as a polygon. The check needs at least 4 floats, which is two
                    // points.
                    if (Math.abs(floatArray2[0] - floatArray2[floatArray2.Length - 2]) < EPSILON &&
                        Math.abs(floatArray2[1] - floatArray2[floatArray2.Length - 1]) < EPSILON)
                        graphic.setAt(7340067, 0, "POLYGON");
                }
            }
            else if (StringImpl.equalsIgnoreCase(stringAt2, "ANGLE"))
                graphic.setAt(7340067, 0, "ANGLE");
            else if (StringImpl.equalsIgnoreCase(stringAt2, "POLYSEGMENT"))
                graphic.setAt(7340067, 0, "POLYSEGMENT");
            else
            {
                // Any other subtype besides RECTANGLE leaves the graphic type untouched.
                if (!StringImpl.equalsIgnoreCase(stringAt2, "RECTANGLE"))
                    return;
                // The type is set to POLYGON before the corners are computed.
                graphic.setAt(7340067, 0, "POLYGON");
                var rectangleCorners =
                    getRectangleCorners(graphic);
                if (rectangleCorners == null || rectangleCorners.Length != 2)
                    return;
                // The rectangle is reduced to its two opposite corners: minimum x,y then maximum
                // x,y. The point count is set to 2 to match.
                float[] floatArray = new float[4];
                floatArray[0] = (float) rectangleCorners[0].getX();
                floatArray[1] = (float) rectangleCorners[0].getY();
                floatArray[2] = (float) rectangleCorners[1].getX();
                floatArray[3] = (float) rectangleCorners[1].getY();
                graphic.set(7340066, floatArray);
                graphic.setAt(7340065, 0, 2);
            }
        }

        /// <summary>
        /// Returns the bounding box of the graphic's points as two corners.
        /// </summary>
        private static Point2D[] getRectangleCorners(
            DataSet graphic)
        {
            var dataAttribute = graphic.@get(7340066);
            float[] floatArray2 = (float[]) (object) dataAttribute.toArray(new float[0]);
            float num1 = floatArray2[0];
            float num2 = num1;
            float num3 = floatArray2[1];
            float num4 = num3;
            // Coordinates are interleaved as x,y pairs, so the step is 2. For example, {1,5, 4,2,
            // 3,7} gives corners (1,2) and (4,7).
            for (int index = 0; index < floatArray2.Length; index += 2)
            {
                num1 = num1 >= floatArray2[index] ? floatArray2[index] : num1;
                num2 = num2 <= floatArray2[index] ? floatArray2[index] : num2;
                num3 = num3 >= floatArray2[index + 1] ? floatArray2[index + 1] : num3;
                num4 = num4 <= floatArray2[index + 1] ? floatArray2[index + 1] : num4;
            }

            // Index 0 holds the minimum x and y, and index 1 the maximum, which is the order
            // translateGraphicType writes into the four floats.
            Point2D[] point2DArray2 = new Point2D[2];
            point2DArray2[0] = new Point2D.Float(num1, num3);
            point2DArray2[1] = new Point2D.Float(num2, num4);
            var point2DArray3 = point2DArray2;
            return point2DArray3;
        }

        /// <summary>
        /// Texts are returned in their stored order. addMPRGraphics takes the first as the lesion's
        /// main text.
        /// </summary>
        private ArrayList findText(
            DataSet annotation, int graphicNumber)
        {
            var list1 = new ArrayList();
            for (int index = 0; index < annotation.sizeOf(7340040, 0); ++index)
            {
                var dataSet = annotation.getDataSetAt(7340040, index);
                // A text without a graphic number counts as graphic 0.
                if (dataSet.getIntAt(536940699, 0, 0) == graphicNumber)
                    list1.add(dataSet);
            }

            var list2 =
                list1;
            return list2;
        }

        /// <summary>
        /// Duplicate and empty layer names are ignored, so the list keeps its first-seen order.
        /// </summary>
        private void addLayerName(string layerName)
        {
            if (layerName != null && !StringImpl.equals(layerName, ""))
            {
                for (int index = 0; index < layerNames.size(); ++index)
                {
                    // Matching is case-sensitive, so "Tumor" and "tumor" are kept as two layers.
                    if (StringImpl.equals(layerName, (string) layerNames.get(index)))
                        return;
                }

                layerNames.add(layerName);
            }
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            // The copy shares every list, listener, sentry and portal with the original, since the
            // field copy is shallow. Adding a user to one copy's userList shows in the other until
            // a reconfigure replaces that list.
            ObjectImpl.clone(this);
            object memberwiseClone = base.MemberwiseClone();
            return memberwiseClone;
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            string localString = ObjectImpl.jloToString(this);
            return localString;
        }
    }
}
