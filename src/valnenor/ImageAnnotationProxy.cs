using System;
using System.Xml;

namespace valnenor
{
    /// <summary>
    /// An AIM 3.0 ImageAnnotation: the images it refers to, its geometric shapes and its text annotations.
    /// </summary>
    public class ImageAnnotationProxy : AnnotationProxy
    {
        /// <summary>
        /// Starts with the schema's required attributes, empty where nothing sets them, and the time it was
        /// made.
        /// </summary>
        public ImageAnnotationProxy()
        {
            m_annotation = AimElement.add(new XmlDocument(), "ImageAnnotation", null,
                "aimVersion", "comment", "dateTime", "name", "uniqueIdentifier", "codeValue", "codeMeaning", "codingSchemeDesignator");
            m_annotation.SetAttribute("xmlns:xsi", AimElement.XsiNameSpace);
            m_annotation.SetAttribute("aimVersion", "3.0");
            m_annotation.SetAttribute("dateTime", XmlConvert.ToString(DateTime.Now, "yyyy-MM-dd'T'HH:mm:ss"));
        }
        public void SetImageReferenceCollection(ImageReferenceProxy[] imageReferences)
        {
            AimElement.setCollection(m_annotation, "imageReferenceCollection", "ImageReference",
                Array.ConvertAll(imageReferences, r => r.getImageReference()), "geometricShapeCollection", "textAnnotationCollection");
        }
        public void SetGeometricShapeCollection(GeometricShapeProxy[] geometricShapes)
        {
            AimElement.setCollection(m_annotation, "geometricShapeCollection", "GeometricShape",
                Array.ConvertAll(geometricShapes, s => s.GetGeometricShape()), "textAnnotationCollection");
        }
        public void SetTextAnnotationCollection(TextAnnotationProxy[] textAnnotations)
        {
            AimElement.setCollection(m_annotation, "textAnnotationCollection", "TextAnnotation",
                Array.ConvertAll(textAnnotations, t => t.GetTextAnnotation()));
        }
    }
}
