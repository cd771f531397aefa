using java.awt.geom;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.utility;

namespace lornevia.application.imaging.utilities {
    /// <summary>
    /// The state of the registration members, as their methods use it.
    /// </summary>
    public partial class DataRegistration {
        private abstract partial class Member {
            /// <summary> The registration the member belongs to.</summary>
            internal DataRegistration registration;
            /// <summary> The group (registration of one pair of series) the member is in.</summary>
            internal DataRegistration.Group memberGroup;
            /// <summary> The member's model: name, pin, point, modality, scope and series.</summary>
            internal DataSentry member;
            internal StateChangeListener memberSink;
            internal Portal.Listener dataPortSink;
            internal lornevia.data.DataSource.ChangeListener dataViewSink;
            internal StateChangeListener displayedAreaSink;
            /// <summary> The data view on the member's pin, its image and presentation there.</summary>
            internal DataView view;
            internal DataNode imageNode;
            internal DataNode presentationNode;
            /// <summary> Original (0), saved (1) and current (2) geometry.</summary>
            internal DataRegistration.Member.Checkpoint[] checkpoints;
            /// <summary> Follows the displayed area selection of the presentation.</summary>
            internal DataSentry displayedAreaSentry;
            /// <summary> 0 idle, 1 one update, 2 batched update, 3 initialising or handling a user change.</summary>
            internal int displayedAreaGate;
            /// <summary> The displayed area corners last seen.</summary>
            internal Point2D oldTLHC;
            internal Point2D oldBRHC;
            /// <summary> The displayed area centre before the last change.</summary>
            internal Vector lastDaCenter;
            /// <summary> A new series UID seen by checkImage, waiting to be written.</summary>
            internal string seriesUid;

            /// <summary> The image the member's geometry is taken from (null when unavailable).</summary>
            public abstract DataNode sourceImage();
            /// <summary> Sets up the member's geometry from its bound image.</summary>
            public abstract void initMember();
            /// <summary> Writes the member's scale and displayed area centre to the displayed area.</summary>
            public abstract void updateDisplayedArea();
            /// <summary> Takes the member's scale and displayed area centre from a changed displayed area.</summary>
            public abstract void displayedAreaChanged();

            public sealed partial class Gates {
                internal DataRegistration.Member owner;
            }
            public sealed partial class Checkpoints {
                internal DataRegistration.Member owner;
            }
            public partial class Checkpoint {
                internal DataRegistration.Member owner;
                internal Vector center;
                internal Vector size;
                internal Vector dimensions;
                internal Vector pixelSpacing;
                internal Vector upvect;
                internal Vector normal;
                internal java.lang.Double scale;
                internal Vector daCenter;
            }
            public partial class MemberSink {
                internal DataRegistration.Member owner;
            }
            public partial class DataPortSink {
                internal DataRegistration.Member owner;
            }
            public partial class DataViewSink {
                internal DataRegistration.Member owner;
            }
            public partial class DisplayedAreaSink {
                internal DataRegistration.Member owner;
            }
        }
        private partial class Member3d {
            internal DataRegistration registration3d;
            internal StateChangeListener baseplaneSink;
            /// <summary> Follows the base plane of the member's rendered image.</summary>
            internal DataSentry baseplaneSentry;
            public partial class BaseplaneSink {
                internal DataRegistration.Member3d owner;
            }
        }
        private partial class Member2d {
            internal DataRegistration registration2d;
            internal DataPoint firstPoint;
            /// <summary> The centre of the member's image stack, and the extent of its raster.</summary>
            internal Vector stackCenterVector;
            internal double[] rasterSizeArray;
        }
    }
}
