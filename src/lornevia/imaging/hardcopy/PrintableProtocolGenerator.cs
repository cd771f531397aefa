/*
 * Builds a printable copy of a presentation protocol. It works on two ProtocolWrapper instances,
 * one for the original and one for the printable version. The public generate call passes on a
 * default list of excluded classes. isInstance checks an object against such a class list.
 * adjustWires removes wire entries whose first string is in an excluded set. convertComposite
 * copies a composite's name, content and layout into the printable wrapper.
 */
using System.Collections;
using System.ComponentModel;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.protocol;
using lornevia.util;
using proto = lornevia.imaging.protocol;

namespace lornevia.imaging.hardcopy
{
    // --------------------------------------------------------------------------------
    // PrintableProtocolGenerator
    // --------------------------------------------------------------------------------
    public partial class PrintableProtocolGenerator : Context
    {
        private static readonly Logger			logger	= Logger.getLogger(java.lang.Class.FromType(typeof(PrintableProtocolGenerator)));

        private static java.lang.Class[]            exclusionListDefault;

        private ProtocolWrapper 			        original;
        private ProtocolWrapper 			        printable;

        // 	-------------------------------------------------------------------------------
        private bool isInstance(object o, java.lang.Class[] candidates) {

            java.lang.Class myClass	= com.ms.vjsharp.lang.ObjectImpl.getClass(o);

            if ((candidates != null)) {
                for (int i = 0; i < candidates.Length; i++) {
                    if (candidates[i].isAssignableFrom(myClass)) {
                        return true;
                    }
                }
            }

            return false;
        }

        public virtual DataSet generate(proto.PresentationEngine engine, string cachePath)
        {
            return generate(engine, cachePath, exclusionListDefault);
        }

        /// <summary>
        /// Reads the wires attribute as consecutive groups of three strings and drops each group
        /// whose first string is excluded. A shorter final group is kept whole. For
        /// ["a","x","y","b","p","q"] with "a" excluded, the result is ["b","p","q"]. The attribute
        /// is written back only when some group was dropped.
        /// </summary>
        private void adjustWires(DataSet entity, java.util.Set excluded)
        {
            if (!entity.contains(proto.PresentationEngine.Model.Component.wires)) return;

            DataAttribute wires = entity.get(proto.PresentationEngine.Model.Component.wires);
            
            string[] inner = (string[]) wires.getInnerArray();
            if ((inner != null) && (inner.Length > 0))
            {
                bool changed = false;
                java.util.List adjusted = new java.util.ArrayList();
                for (int i = 0; i < inner.Length; i += 3)
                {
                    if (excluded.contains(inner[i]))
                    {
                        changed = true;
                        continue;
                    }
                    adjusted.add(inner[i]);
                    if (i + 1 < inner.Length)
                    {
                        adjusted.add(inner[i + 1]);
                        if (i + 2 < inner.Length)
                        {
                            adjusted.add(inner[i + 2]);
                        }
                    }
                }
                if (changed)
                {
                    entity.set(proto.PresentationEngine.Model.Component.wires, (object) adjusted.toArray(new string[0]));
                }
            }
        }
    
        // 	-------------------------------------------------------------------------------
        private void convertComposite(DataSet dsComposite)
        {
            // Only the first value of the name and layout attributes is used.
            string compName		= dsComposite.getStringAt(proto.PresentationEngine.Model.Composite.name		, 0);
            string layout		= dsComposite.getStringAt(proto.PresentationEngine.Model.Composite.layout		, 0);

            DataSet addCompositeComponent = printable.addPrintableComposite(compName);

            DataAttribute content = dsComposite.get(proto.PresentationEngine.Model.Composite.content);
            if (content != null)
            {
                // The content attribute is copied, so the printable composite does not share an
                // attribute object with the source.
                addCompositeComponent.set((DataAttribute) content.copy());
            }

            // The same layout string is applied both as the content layout and as the absolute
            // layout.
            printable.setContentLayout(layout);
            printable.setAbsoluteLayout(layout);

        }

        // 	-------------------------------------------------------------------------------
        public interface Capturable
        {
            /// <summary>
            /// Note the argument order: height comes before width.
            /// </summary>
            DataSet capture(int height, int width);
            int getHeight();
            int getWidth();
        }
    }
}
