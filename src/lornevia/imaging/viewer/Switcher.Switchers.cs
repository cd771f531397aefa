namespace lornevia.imaging.viewer
{
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.toolkit.imaging;
    using lornevia.util;
    using java.util;

    public partial class Switcher
    {
        static Switcher()
        {
            java.lang.Class klass = java.lang.Class.FromType(typeof(Switcher));
            Switcher.ignoreBenignWarnings = new Switcher.BenignWarningFilter();
            Switcher.mx_disp = Preference.getBoolean(klass, "multiplexor.display", false);
            Switcher.enablePreload = Preference.getBoolean(klass, "preload", false);
            Switcher.preloadIncrement = Preference.getInt(klass, "preload.increment", 5);
            Switcher.preloadCine = Preference.getBoolean(klass, "preload.cine", false);
            Switcher.fusionTemplate = LocaleResourceManager.getTemplate(klass, "Fusion.model", "Fusion.graft", "fusion.xml");
            Switcher.cineTemplate = LocaleResourceManager.getTemplate(klass, "Cine.model", "Cine.graft", "cine.xml");
        }

        private partial class IndexationSwitcher
        {
            /// <summary>
            /// An indexer takes as its model the renderer's indexer node of its pin (by the pin's
            /// name), which is added when the renderer has none; a pin that goes away drops its
            /// scroll and offset bookkeeping.
            /// </summary>
            private void setIndexerModel(Indexer indexer, lornevia.core.Pin pin, bool attach)
            {
                if (!attach)
                {
                    this.scrollAbsorbers.remove(pin);
                    this.deltaOffsets.remove(pin);
                    return;
                }
                DataSet model = this.owner.sentry.getDataSet();
                if (indexer == null || model == null)
                    return;
                DataSet node = null;
                for (int i = 0; i < model.sizeOf(Renderer.Model.indexer, 0) && node == null; i++)
                {
                    if (pin.name().Equals(model.getDataSetAt(Renderer.Model.indexer, i).getStringAt(Indexer.Model.pin, 0, "")))
                        node = model.getDataSetAt(Renderer.Model.indexer, i);
                }
                if (node == null)
                {
                    node = lornevia.core.ContextBroker.infospace().createDataSet(Renderer.Model.Indexer.Name);
                    node.setAt(Indexer.Model.pin, 0, pin.name());
                    model.add(Renderer.Model.indexer, node);
                }
                indexer.setModel(node);
            }
        }

        private partial class FusionSwitcher
        {
            /// <summary>
            /// A control model without the node of the operation takes the fusion template's
            /// nodes.
            /// </summary>
            private void complete(string op)
            {
                if (this.model == null || Switcher.fusionTemplate == null)
                    return;
                if (this.model.traverse(this.traverser, op, null) == null)
                    this.model.complete(Switcher.fusionTemplate);
            }

            /// <summary>
            /// A fusion object gets the current operation and the constants of its parameters.
            /// </summary>
            private void setup(Fusion fus)
            {
                Fusion.Operation op = (Fusion.Operation) this.knownOperations.get(this.opName);
                if (op == null)
                    return;
                fus.setOperation(op);
                DataSet node = this.operation.getDataSet();
                if (node == null || !node.contains(Config.parameter))
                    return;
                DataSet[] parameters = (DataSet[]) node.get(Config.parameter).toArray();
                for (int index = 0; index < parameters.Length; ++index)
                {
                    if (parameters[index] != null)
                        this.update(fus, parameters[index]);
                }
            }

            /// <summary>A colour as 0xRRGGBB00, the channels at the RED, GRN and BLU shifts.</summary>
            private int toInteger(java.awt.Color color)
            {
                return (color.getRed() << RED) | (color.getGreen() << GRN) | (color.getBlue() << BLU);
            }
        }

        private partial class CineSwitcher
        {
            /// <summary>The cine part of the control model is the one the cine settings are read from.</summary>
            public virtual void complete(DataSet cm)
            {
                this.model.setDataSet(cm);
            }
        }
    }
}
