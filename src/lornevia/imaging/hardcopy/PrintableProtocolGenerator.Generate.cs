using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using proto = lornevia.imaging.protocol;

namespace lornevia.imaging.hardcopy
{
    public partial class PrintableProtocolGenerator
    {
        /// <summary>
        /// Builds a printable protocol from the one an engine shows: its composites as printable
        /// composites, its data views cached (into cachePath) to a data bundle, its other
        /// components copied with their current models. Components whose control is of an
        /// excluded class are left out, with the wires that name them.
        /// </summary>
        public virtual DataSet generate(proto.PresentationEngine engine, string cachePath, java.lang.Class[] exclusions)
        {
            original = new ProtocolWrapper(engine.getModel());
            printable = new ProtocolWrapper();
            DataUtilities utils = new DataUtilities(printable);
            utils.setCacheDir(cachePath);
            DataUtilities.AsyncResults caching = new DataUtilities.AsyncResults((ImagingContext) ContextBroker.bindToObject("#ImagingContext"));
            java.util.Set excluded = new java.util.HashSet();
            java.util.List copied = new java.util.ArrayList();
            DataAttribute desc = engine.getModel().get(proto.PresentationEngine.Model.description);
            for (int i = 0; desc != null && i < desc.size(); i++)
            {
                DataSet node = (DataSet) desc.getAt(i);
                if (node.name().Equals(proto.PresentationEngine.Model.Composite.Name))
                {
                    convertComposite(node);
                    continue;
                }
                string name = node.getStringAt(proto.PresentationEngine.Model.Component.name, 0, null);
                object control = name == null ? null : engine.getComponentControl(name);
                if (control != null && isInstance(control, exclusions))
                {
                    excluded.add(name);
                    continue;
                }
                if (control is DataView)
                {
                    caching.add(utils.addDataView((DataView) control, name, null));
                    continue;
                }
                DataSet copy = (DataSet) node.copy();
                // a viewer is printed as a printable (virtual) viewer, which draws into the sheet's canvas
                if (control is lornevia.imaging.viewer.Viewer)
                    copy.set(proto.PresentationEngine.Model.Component.klass, new string[] { "lornevia.imaging.viewer.VirtualViewer" });
                if (control is Actor && ((Actor) control).getModel() != null)
                {
                    copy.complete((DataSet) ((Actor) control).getModel().copy());
                }
                printable.add(copy);
                copied.add(copy);
            }
            for (int i = 0; i < copied.size(); i++)
            {
                adjustWires((DataSet) copied.get(i), excluded);
            }
            caching.complete();
            return printable.getProtocol();
        }
    }
}
