using System;
using System.Xml;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class GeometricShapeProxy
    {
        protected XmlElement m_geometricShape;
        public XmlElement GetGeometricShape()
        {
            return this.m_geometricShape;
        }
        public void SetShapeID(int id)
        {
            m_geometricShape.SetAttribute("shapeIdentifier", XmlConvert.ToString(id));
        }
        /// <summary>
        /// Takes count values as x,y pairs of image pixel coordinates; an odd last value is dropped.
        /// </summary>
        public void SetSpatialCoordinateCollection(float[] coordinates, int count)
        {
            setCoordinates(Array.ConvertAll<float, string>(coordinates, XmlConvert.ToString), count, "x", "y");
        }
        /// <summary>
        /// Takes count values as x,y,z triples in patient space, such as a plane's origin and its two
        /// vectors.
        /// </summary>
        public void SetSpatialCoordinateCollection(double[] coordinates, int count)
        {
            setCoordinates(Array.ConvertAll<double, string>(coordinates, XmlConvert.ToString), count, "x", "y", "z");
        }
        private void setCoordinates(string[] values, int count, params string[] axes)
        {
            XmlElement collection = AimElement.setCollection(m_geometricShape, "spatialCoordinateCollection", null, new XmlElement[0]);
            for (int i = 0; i + axes.Length <= count; i += axes.Length)
            {
                XmlElement point = AimElement.add(collection, "SpatialCoordinate", axes.Length == 2 ? "TwoDimensionSpatialCoordinate" : "ThreeDimensionSpatialCoordinate");
                point.SetAttribute("coordinateIndex", XmlConvert.ToString(i / axes.Length));
                if (axes.Length == 2)
                {
                    point.SetAttribute("imageReferenceUID", "");
                    point.SetAttribute("referencedFrameNumber", "1");
                }
                else
                {
                    point.SetAttribute("frameOfReferenceUID", "");
                }
                for (int j = 0; j < axes.Length; j++)
                {
                    point.SetAttribute(axes[j], values[i + j]);
                }
            }
        }
        /// <summary>
        /// A GeometricShape element of the given AIM shape type, included, with shape identifier 0 until one
        /// is set.
        /// </summary>
        protected GeometricShapeProxy(string shapeType)
        {
            m_geometricShape = AimElement.add(new XmlDocument(), "GeometricShape", shapeType);
            m_geometricShape.SetAttribute("includeFlag", "true");
            m_geometricShape.SetAttribute("shapeIdentifier", "0");
        }
    }
}
