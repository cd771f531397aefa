/*
 * Static helpers that find parts of the 3D render structure inside an image data set by child
 * identifier and index. Every lookup starts from the image's CID_IMAGE_RENDER_3D child at index 0
 * and then goes deeper: volumes, series and the geometry hang off that child, classifications off
 * a volume, and the base plane, lights and curve off the geometry. Each step passes null as the
 * default to getDataSetAt and checks its parent for null, so a null image or a missing parent
 * yields null.
 */
using lornevia.data.model;

namespace lornevia.application.data.utilities
{
    public sealed class Render3dModel
    {
        #region Content identifiers.

        /// <summary>
        /// Child identifiers passed to getDataSetAt here and matched against attribute change tags
        /// by Render3dImageSource; they are visible only within this assembly.
        /// </summary>
        internal const int CID_GEOMETRY_SERIES = 537350400;
        internal const int CID_IMAGE_RENDER_3D = 537350401;
        internal const int CID_RENDER_GEOMETRY = 537350402;
        internal const int CID_RENDER_VOLUME = 537350403;
        internal const int CID_RENDER_PLANE = 537350408;
        internal const int CID_VOLUME_CLASSIFICATION = 537350757;
        internal const int CID_GEOMETRY_LIGHT = 537350836;
        internal const int CID_GEOMETRY_CURVE = 537350840;
        #endregion

        #region Getting 3D structure.

        public static DataSet getRender3D(DataSet image)
        {
            return image != null ? image.getDataSetAt(CID_IMAGE_RENDER_3D, 0, null) : null;
        }
        #endregion

        #region Getting volume structure.

        /// <summary>
        /// Uses the first volume, at index 0.
        /// </summary>
        public static DataSet getVolume(DataSet image)
        {
            return getVolume(image, 0);
        }

        public static DataSet getVolume(DataSet image, int index)
        {
            DataSet render3d = getRender3D(image);

            return render3d != null ? render3d.getDataSetAt(CID_RENDER_VOLUME, index, null) : null;
        }
        #endregion

        #region Getting rendering geometry structure.

        public static DataSet getGeometry(DataSet image)
        {
            DataSet render3d = getRender3D(image);

            return render3d != null ? render3d.getDataSetAt(CID_RENDER_GEOMETRY, 0, null) : null;
        }
        #endregion

        #region Getting series structure.

        public static DataSet getSeries(DataSet image)
        {
            return getSeries(image, 0);
        }

        public static DataSet getSeries(DataSet image, int index)
        {
            DataSet render3d = getRender3D(image);

            return render3d != null ? render3d.getDataSetAt(CID_GEOMETRY_SERIES, index, null) : null;
        }
        #endregion

        #region Getting classification structure.

        public static DataSet getClassification(DataSet image)
        {
            return getClassification(image, 0, 0);
        }

        /// <summary>
        /// The single index selects the classification, while the volume is always the first one.
        /// </summary>
        public static DataSet getClassification(DataSet image, int index)
        {
            return getClassification(image, 0, index);
        }

        /// <summary>
        /// vIndex picks the volume under the render child and cIndex the classification inside it;
        /// for example (1, 2) asks for the third classification of the second volume, and returns
        /// null if that volume is absent.
        /// </summary>
        public static DataSet getClassification(DataSet image, int vIndex, int cIndex)
        {
            DataSet volume = getVolume(image, vIndex);

            return volume != null ? volume.getDataSetAt(CID_VOLUME_CLASSIFICATION, cIndex, null) : null;
        }
        #endregion

        #region Getting base plane structure.
        /// <summary>
        /// Reads index 0 of the plane identifier under the geometry child, so a render child
        /// without geometry returns null.
        /// </summary>
        public static DataSet getBasePlane(DataSet image)
        {
            DataSet geometry = getGeometry(image);

            return geometry != null ? geometry.getDataSetAt(CID_RENDER_PLANE, 0, null) : null;
        }
        #endregion

        #region Getting light structure.

        public static DataSet getLight(DataSet image)
        {
            return getLight(image, 0);
        }

        public static DataSet getLight(DataSet image, int index)
        {
            DataSet geometry = getGeometry(image);

            return geometry != null ? geometry.getDataSetAt(CID_GEOMETRY_LIGHT, index, null) : null;
        }
        #endregion

        #region Getting curve structure.
        public static DataSet getCurve(DataSet image)
        {
            DataSet geometry = getGeometry(image);

            return geometry != null ? geometry.getDataSetAt(CID_GEOMETRY_CURVE, 0, null) : null;
        }
        #endregion
    }
}
