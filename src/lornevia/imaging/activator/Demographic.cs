/*
 * Builds on-screen text annotations for each viewer inset from an activator model made of layers,
 * blocks and lines, and builds printable copies of that model. The Demographic activator owns an
 * AnnotationWriter, which turns the model into Layer objects. Each Layer holds Block objects, and
 * each Block holds Line objects that resolve argument expressions against the inset's presentation
 * and image datasets. A DemographicInset receives presentation and image change events, records
 * which source changed, and asks the writer to update. The writer chooses which layers may show,
 * using layer filters, the model's level and the match policy. Each block then builds its text,
 * finds or creates a graphic annotation dataset, and keeps it in the inset's data under tag
 * 7340033 and in the shared cachedAnnotations store, keyed by text plus block identity. Rebuilding
 * the model replaces the writer and clears that store, so no annotation outlives the model that
 * produced it.
 */
namespace lornevia.imaging.activator {

public partial class Demographic : Activator {
    /// <summary>
    /// Shared logger that blocks and evaluators use to report model value errors and unsupported
    /// policies.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(12)]
    public static lornevia.util.Logger logger;

    private static lornevia.data.model.DataSet cachedTemplateBlock;
    private static lornevia.data.model.DataSet cachedTemplateLine;
    /// <summary>
    /// The writer for the current model. resetAnnotation replaces it with a new instance whenever
    /// the model is set or changes. DemographicInset reads this field on every call rather than
    /// keeping its own reference, so it always drives the newest writer.
    /// </summary>
    private AnnotationWriter annotationWriter;
    /// <summary>
    /// Returned by presentationQualifier. Its belongs method accepts every dataset.
    /// </summary>
    private lornevia.data.model.DataDomainSentry.Qualifier dataDomainSentryQualifier;
    /// <summary>
    /// Returned by imageQualifier. Like the presentation qualifier, it accepts every dataset.
    /// </summary>
    private lornevia.data.model.DataDomainSentry.Qualifier imageDomainSentryQualifier;
    /// <summary>
    /// Fallback resolver moniker used by Layer.reset when a layer model has no resolver attribute.
    /// A block's own resolver attribute still overrides it for that block's lines.
    /// </summary>
    private static readonly string resolverMoniker;
    private static readonly java.lang.reflect.Constructor _CTOR;
    private java.lang.reflect.Constructor _ctor;
    private string _moniker;
    /// <summary>
    /// Fallback match policy used by AnnotationWriter.update when the model has no match attribute.
    /// </summary>
    private static readonly string _policy;
    /// <summary>
    /// Placed into Line.arguments by Line.dispose, in place of the resolvers built for the last
    /// inset.
    /// </summary>
    private static readonly lornevia.data.ArgumentResolver[] nilArguments;
    private static readonly Demographic.Evaluator defaultEvaluator;

    /// <summary>
    /// Cache of FilterExpression instances keyed by expression text, so layers and blocks with the
    /// same filter text share one instance. The key is the text alone: a later request with the
    /// same text but a different shared context receives the instance built with the first context.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(0)]
    public java.util.HashMap filters;

    /// <summary>
    /// The writer is built here before any model may be set. In that case AnnotationWriter returns
    /// early with no layers, and onModelSet later rebuilds it.
    /// </summary>
    public Demographic() {
        annotationWriter = new AnnotationWriter(this);
        dataDomainSentryQualifier = new DemographicDataQualifier(this);
        imageDomainSentryQualifier = new DemographicImageQualifier(this);
        _moniker = "";
        filters = new java.util.HashMap();
    }


    [com.ms.vjsharp.cor.JavaFlags(4)]
    public override lornevia.data.model.DataSet template() {
        // Returns a copy of the model template, or null when no template is set.
        lornevia.data.model.DataSet ret0 = lornevia.imaging.activator.Demographic.Model.template();

        return ret0;
    }


    /// <summary>
    /// A newly set model rebuilds the writer and clears all cached annotations, so no block from
    /// the previous model survives. Returning true accepts the model.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(4)]
    public override bool onModelSet() {
        resetAnnotation();
        return true;
    }


    /// <summary>
    /// Handles attribute-level changes to the model. Relayed transitions are rejected without side
    /// effects. Any other change rebuilds the writer and returns true. When the changed tag is the
    /// block or line sequence, complete is first called on the changing sentry's origin.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(4)]
    public override bool onModelChange(object source, lornevia.data.model.AttributeStateChange asc) {
        bool accepted = false;
        // The transition is compared by reference, so only the Relayed instance itself matches,
        // not an equal copy.
        if ((object)(asc.transition()) == (object)(lornevia.data.model.StateTransition.Relayed)) {
            accepted = false;
        } else {
            // The source is cast to DataSentry only on this branch, so a block or line change from
            // a source of another type throws an InvalidCastException.
            if (asc.tag() == Model.block || asc.tag() == Model.Block.line) complete(((lornevia.data.model.DataSentry) source).origin());

            resetAnnotation();
            accepted = true;
        }

        return accepted;
    }


    /// <summary>
    /// Aspect changes never alter the annotations; returning false declines them.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(4)]
    public override bool onModelChange(object source, lornevia.data.model.AspectStateChange asc) {
        return false;
    }


    [com.ms.vjsharp.cor.JavaFlags(4)]
    public override lornevia.data.model.DataDomainSentry.Qualifier presentationQualifier() {
        return dataDomainSentryQualifier;
    }


    [com.ms.vjsharp.cor.JavaFlags(4)]
    public override lornevia.data.model.DataDomainSentry.Qualifier imageQualifier() {
        return imageDomainSentryQualifier;
    }


    /// <summary>
    /// Each viewer activation gets its own DemographicInset. That inset calls back into this
    /// activator's current writer.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(4)]
    public override lornevia.imaging.activator.Activator.Inset newInset(lornevia.imaging.viewer.Viewer.Activation activation) {
        return new DemographicInset(this, activation);
    }


    /// <summary>
    /// The base reset runs first. Disposing the writer then clears its inset and resets every
    /// block's lines and incomplete-inset set. The writer object itself stays in place and can be
    /// updated again.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(4)]
    public override void reset(lornevia.imaging.viewer.Viewer viewer) {
        base.reset(viewer);
        annotationWriter.dispose();
    }


    /// <summary>
    /// Rebuilds the writer from the current model and empties cachedAnnotations for every viewer.
    /// Cached entries are keyed using the hash codes of the old writer's blocks, and the new blocks
    /// would not find them under their own keys.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(0)]
    public virtual void resetAnnotation() {
        annotationWriter = new AnnotationWriter(this);
        cachedAnnotations.clearAll();
    }


    /// <summary>
    /// Returns the shared FilterExpression for exp, creating and caching it on first use. For
    /// example, two blocks that both use the filter text "[X='1']" receive the same instance, and
    /// sharedContext is taken from whichever caller came first.
    /// </summary>
    private FilterExpression filter(string exp, string sharedContext) {
        FilterExpression expression;
        if (filters.containsKey(exp)) {
            expression = (FilterExpression) filters.get(exp);
        } else {
            expression = new FilterExpression(this, exp, sharedContext);
            filters.put(exp, expression);
        }

        return expression;
    }


    /// <summary>
    /// Deduplicates warnings so that each pairing of a moniker with an exception type is logged
    /// only once. The record list is static, so the deduplication is shared across all Demographic
    /// instances.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(42)]
    private class LogRecord {
        /// <summary>
        /// A one-slot array holding the record list. The list is created on first use by report.
        /// </summary>
        private static readonly java.util.List[] records = new java.util.List[1];

        private readonly string moniker;
        private readonly java.lang.Exception exception;

        /// <summary>
        /// Two records are equal when their monikers are equal and their exceptions have the same
        /// runtime type. The exception messages are ignored, so different failures of the same type
        /// for the same moniker count as duplicates.
        /// </summary>
        public override bool Equals(object o) {
            bool ret7;
            if ((o is lornevia.imaging.activator.Demographic.LogRecord) && ((lornevia.imaging.activator.Demographic.LogRecord) o).moniker.Equals(moniker) && ((lornevia.imaging.activator.Demographic.LogRecord) o).exception.GetType().Equals(exception.GetType()))
                ret7 = true;
            else
                ret7 = false;

            return ret7;
        }


        private LogRecord(string moniker, java.lang.Exception exception) {
            this.moniker = moniker;
            this.exception = exception;
        }


        /// <summary>
        /// The list is created under a lock on the LogRecord type, and the null check is repeated
        /// inside the lock so that only one list is ever installed. The method returns true only
        /// when no equal record was present, in which case the new record is added.
        /// </summary>
        private static bool report(string moniker, java.lang.Exception x) {
            if (records[0] == null) {
                lock (typeof(lornevia.imaging.activator.Demographic.LogRecord)) {
                    if (records[0] == null) records[0] = java.util.Collections.synchronizedList(new java.util.Vector());
                }
            }

            var record = new LogRecord(moniker, x);
            bool ret9;
            // A linear search using Equals. Records are never removed, so each distinct pair is
            // reported once for as long as the static list lives.
            if (records[0].contains(record))
                ret9 = false;
            else {
                records[0].add(record);
                ret9 = true;
            }

            return ret9;
        }


        /// <summary>
        /// Logs x through a logger for the LogRecord type, but only on the first report of this
        /// moniker and exception type.
        /// </summary>
        public static void warn(string moniker, java.lang.Exception x) {
            if (report(moniker, x)) lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(lornevia.imaging.activator.Demographic.LogRecord))).warn(x);
        }


        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);

            return base.MemberwiseClone();
        }


        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }


    [com.ms.vjsharp.cor.InnerAttribute]
    [com.ms.vjsharp.cor.JavaFlags(34)]
    private partial class AnnotationWriter {
        /// <summary>
        /// The inset currently being refreshed. update sets it, and Blocks read it through their
        /// writer to find their annotation, the viewer's cache and the incomplete-inset state.
        /// dispose sets it to null, so Block methods may only run after update has supplied an
        /// inset.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public lornevia.imaging.activator.Demographic.DemographicInset inset;

        /// <summary>
        /// One Layer for each entry of the model's layer sequence, in order, followed by one Layer
        /// for the model itself when it holds blocks directly. This order decides which filtered
        /// layer wins under the FIRST policy.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public java.util.ArrayList layers;

        /// <summary>
        /// Looked up by attributeOfInterest. DemographicInset.sourceChanged uses that lookup to
        /// decide whether a changed tag should trigger an update.
        /// </summary>
        private java.util.HashSet attributesOfInterest;
        private java.util.Hashtable evaluators;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        private Demographic demographic;

        public AnnotationWriter(Demographic demographic) {
            this.demographic = demographic;
            layers = new java.util.ArrayList();
            attributesOfInterest = new java.util.HashSet();
            // Without a model, the writer keeps an empty layer list, and later update and dispose
            // calls walk no layers.
            if (demographic.getModel() == null) return;

            layers = new java.util.ArrayList();
            attributesOfInterest.clear();
            // Each item of the layer sequence becomes a Layer. An item without a block attribute
            // gives a Layer with no blocks and no filter.
            if (demographic.getModel().includes(Model.layer)) {
                lornevia.data.model.SequenceAttribute layer = (lornevia.data.model.SequenceAttribute) demographic.getModel().get(Model.layer);
                for (int l = 0; l < layer.size(); l++) {
                    AnnotationWriter.Layer blocks = new AnnotationWriter.Layer(this, layer.get(l));
                    layers.add(blocks);
                }
            }

            // Blocks placed directly on the activator model form a final layer built from the
            // whole model. This layer comes after all named layers, so under the FIRST policy a
            // filtered top-level layer is tried last.
            if (demographic.getModel().includes(Model.block)) {
                AnnotationWriter.Layer blocks1 = new AnnotationWriter.Layer(this, demographic.getModel());
                layers.add(blocks1);
            }
        }


        /// <summary>
        /// Refreshes every layer for the given inset. Layers without a filter or level always
        /// update. Filtered layers compete: under the FIRST policy only the first match updates,
        /// and every later filtered layer hides. Under any other policy, every matching layer
        /// updates. For example, with layer A matching, layer B matching and layer C unfiltered
        /// under FIRST, A updates, B hides and C updates. A filtered layer that does not match is
        /// always hidden.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual void update(lornevia.imaging.activator.Activator.Inset inset, bool reset) {
            this.inset = (DemographicInset) inset;
            // A null level lets Layer.match accept a layer regardless of its own level.
            string matchLevel = demographic.getModel().getStringAt(Model.level, 0, null);
            string matchPolicy = demographic.getModel().getStringAt(Model.match, 0, Demographic._policy);
            bool done = false;
            for (java.util.Iterator layerIterator = layers.iterator(); layerIterator.hasNext();) {
                AnnotationWriter.Layer layer = (AnnotationWriter.Layer) layerIterator.next();
                if (!layer.hasFilter()) {
                    layer.update(reset);
                    continue;
                }

                if (!done && layer.match(inset, matchLevel)) {
                    // The policy comparison is case-sensitive, so only the exact string FIRST
                    // stops the competition.
                    if (matchPolicy.Equals("FIRST")) done = true;
                    layer.update(reset);
                } else 
                    layer.hide();
            }
        }


        /// <summary>
        /// Builds a new activator:Layer dataset holding printable copies of the blocks that would
        /// show on this inset. Unfiltered layers contribute all their blocks. Among filtered
        /// layers, only the first match contributes, whatever the model's match policy. Blocks
        /// whose own filter rejects the image, or whose line counts disagree, are left out, because
        /// createPrintModel returns null for them.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual lornevia.data.model.DataSet createLayerPrintModel(lornevia.imaging.activator.Activator.Inset inset, string layerFilter) {
            lornevia.data.model.DataSet model = lornevia.core.ContextBroker.infospace().createDataSet("activator:Layer");
            // The name is set only when layerFilter has non-blank text, so a filter of only spaces
            // adds no name. The filter attribute below is added in every case, including when
            // layerFilter is null.
            if (layerFilter != null && !("".Equals(com.ms.vjsharp.lang.StringImpl.trim(layerFilter)))) model.add(Model.Layer.name, layerFilter);
            string matchLevel = demographic.getModel().getStringAt(Model.level, 0, null);
            bool done = false;
            var blocks = new java.util.ArrayList();
            for (java.util.Iterator layerIterator = layers.iterator(); layerIterator.hasNext();) {
                AnnotationWriter.Layer layer = (AnnotationWriter.Layer) layerIterator.next();
                if (!layer.hasFilter()) {
                    blocks.addAll(layer.getBlockPrintModels(inset));
                    continue;
                }

                if (!done && layer.match(inset, matchLevel)) {
                    done = true;
                    blocks.addAll(layer.getBlockPrintModels(inset));
                }
            }

            // Block print models are appended in layer order, then in block order within each
            // layer.
            for (int i = 0; i < blocks.size(); i++) model.add(Model.block, blocks.get(i));

            model.add(Model.filter, layerFilter);
            return model;
        }


        /// <summary>
        /// Clears the inset and disposes every block's lines. The layer and block structure is
        /// kept, so the writer remains usable after a later update supplies an inset.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual void dispose() {
            inset = null;
            for (int n = 0; n < layers.size(); n++) ((AnnotationWriter.Layer) layers.get(n)).dispose();
        }


        /// <summary>
        /// The tag is boxed into an Integer, so the HashSet lookup matches by value rather than by
        /// reference.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(2)]
        public virtual bool attributeOfInterest(int tag) {
            return attributesOfInterest.contains(new java.lang.Integer(tag));
        }


        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);

            return base.MemberwiseClone();
        }


        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }


        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class Layer {
            /// <summary>
            /// One Block per dataset in this layer's block sequence, in model order. reset rebuilds
            /// the list.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public java.util.ArrayList blocks;

            /// <summary>
            /// The layer's dataset. For the top-level layer, this is the whole activator model.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public lornevia.data.model.DataSet model;

            /// <summary>
            /// Shared expression from Demographic.filter. It is null when the layer's first filter
            /// value is absent.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public lornevia.imaging.activator.Demographic.FilterExpression filter;

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private AnnotationWriter writer;

            /// <summary>
            /// Diagnostic text. It shows "?" when the layer has no name and "--empty--" when it has
            /// no filter.
            /// </summary>
            public override string ToString() {
                string filterText = filter != null ? filter.ToString() : "--empty--";
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this) + "..[" + model.getStringAt(Model.Layer.name, 0, "?") + "] @" + filterText;
            }


            public Layer(AnnotationWriter writer, lornevia.data.model.DataSet model) {
                this.writer = writer;
                blocks = new java.util.ArrayList();
                this.model = model;
                // A model without blocks leaves the layer empty, and any filter text it has is
                // ignored. hasFilter then depends only on the level attribute.
                if (!model.contains(Model.block)) return;

                reset();
                // A filter is built only when the attribute exists and its first value is
                // non-null.
                if (!model.contains(Model.filter) || model.getStringAt(Model.filter, 0, null) == null) return;

                filter = writer.demographic.filter(model.getStringAt(Model.filter, 0), model.getStringAt(Model.filterSharedContextNode, 0, null));
            }


            /// <summary>
            /// Rebuilds the block list from the model's block sequence. Each Block receives the
            /// layer's resolver moniker, or resolverMoniker as a fallback, and may override it with
            /// its own resolver attribute.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void reset() {
                blocks.clear();
                lornevia.data.model.DataSet[] list = (lornevia.data.model.DataSet[]) model.get(Model.block).toArray();
                blocks.ensureCapacity(list.Length);
                string resolver = model.getStringAt(Model.resolver, 0, Demographic.resolverMoniker);
                // Inserting at index l, which always equals the current size, appends the blocks
                // in model order.
                for (int l = 0; l < list.Length; l++)
                    blocks.add(l, new AnnotationWriter.Block(this.writer, list[l], resolver));
            }


            /// <summary>
            /// With reset set to true, each block's current annotation is removed from the cache
            /// only, and the inset's annotation list is left for the caller to replace. Otherwise a
            /// block refreshes only when it has a live line, when its arguments were missing for
            /// this inset, or when it has no annotation yet. A complete, static block that is
            /// already shown is skipped.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void update(bool reset) {
                for (java.util.Iterator blockIterator = blocks.iterator(); blockIterator.hasNext();) {
                    AnnotationWriter.Block block = (AnnotationWriter.Block) blockIterator.next();
                    if (reset) {
                        block.@remove(block.current(), reset);
                    } else if (block.live() || block.missingAttributes() || block.current() == null) block.update();
                }
            }


            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void dispose() {
                for (int n = 0; n < blocks.size(); n++) ((AnnotationWriter.Block) blocks.get(n)).dispose();
            }


            /// <summary>
            /// Removes each block's annotation from both the cache and the inset's list.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void hide() {
                for (int l = 0; l < blocks.size(); l++) ((AnnotationWriter.Block) blocks.get(l)).hide();
            }


            /// <summary>
            /// A null level accepts any layer. Otherwise the layer's first level value must equal
            /// it. For example, a requested level of "A" against a layer with no level gives false,
            /// because Equals with null is false.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual bool match(string level) {
                bool ret18;
                if (level == null) {
                    ret18 = true;
                } else {
                    string lvl = model.getStringAt(Model.level, 0, null);
                    ret18 = level.Equals(lvl);
                }

                return ret18;
            }


            /// <summary>
            /// The filter is tested against the inset's image dataset before the level check. Both
            /// tests must pass, and a layer without a filter falls back to the level check alone.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual bool match(lornevia.imaging.activator.Activator.Inset inset, string level) {
                bool ret20;
                if (filter == null) {
                    ret20 = match(level);
                } else {
                    int ifExpr0;
                    if (filter.match(inset.image()) && match(level))
                        ifExpr0 = 1;
                    else
                        ifExpr0 = 0;

                    ret20 = ifExpr0 != 0;
                }

                return ret20;
            }


            /// <summary>
            /// A layer takes part in the match competition when it has a filter or a level
            /// attribute. For example, a layer with only a level, and a null model level, matches
            /// and competes under FIRST.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual bool hasFilter() {
                int ifExpr1;
                if (filter == null && !model.contains(Model.level))
                    ifExpr1 = 0;
                else
                    ifExpr1 = 1;

                return ifExpr1 != 0;
            }


            /// <summary>
            /// Blocks that return null are skipped, so the list may be shorter than blocks, or
            /// empty.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual java.util.ArrayList getBlockPrintModels(lornevia.imaging.activator.Activator.Inset inset) {
                var blockModels = new java.util.ArrayList();
                for (java.util.Iterator iterator = blocks.iterator(); iterator.hasNext();) {
                    AnnotationWriter.Block block = (AnnotationWriter.Block) iterator.next();
                    var blockModel = block.createPrintModel(inset);
                    if (blockModel != null) blockModels.add(blockModel);
                }

                return blockModels;
            }


            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);

                return base.MemberwiseClone();
            }
        }


        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public partial class Block {
            /// <summary>
            /// One Line per dataset in the block's line sequence. The array is empty when the block
            /// has no line attribute.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public AnnotationWriter.Block.Line[] lines;

            /// <summary>
            /// Set only when the block has lines. It stays null for a block without lines, and
            /// update and createAnnotation then fall back to defaults.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public lornevia.data.model.DataSet model;

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public lornevia.imaging.activator.Demographic.FilterExpression filter;

            /// <summary>
            /// Insets for which the last update found a line with missing arguments while no line
            /// in the block was live. Layer.update checks this through missingAttributes and
            /// refreshes such a block again on the next update.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public java.util.HashSet incompleteInsets;

            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private AnnotationWriter writer;

            public Block(AnnotationWriter writer, lornevia.data.model.DataSet block, string _resolver) {
                this.writer = writer;
                lines = new AnnotationWriter.Block.Line[0];
                incompleteInsets = new java.util.HashSet();
                // Runs on the empty line array, so it only installs a fresh incomplete-inset set.
                dispose();
                if (!block.contains(Model.Block.line)) return;

                model = block;
                lornevia.data.model.DataSet[] list = (lornevia.data.model.DataSet[]) block.get(Model.Block.line).toArray();
                lines = new AnnotationWriter.Block.Line[list.Length];
                for (int l = 0; l < list.Length; l++)
                    lines[l] = new AnnotationWriter.Block.Line(this, list[l], block.getStringAt(Model.resolver, 0, _resolver));

                // As with layers, a filter is built only when its first value is non-null. The
                // expression instance is shared through Demographic.filter.
                if (!model.contains(Model.filter) || model.getStringAt(Model.filter, 0, null) == null) return;

                filter = writer.demographic.filter(model.getStringAt(Model.filter, 0), model.getStringAt(Model.filterSharedContextNode, 0, null));
            }


            /// <summary>
            /// Returns a copy of the block model with the filter removed and each line's value
            /// fixed for printing, or null when the block's filter rejects the image. The first
            /// printCapturePolicy value is compared case-insensitively. Static, the default, and
            /// any unknown value all store the line's freshly formatted value and drop its
            /// evaluator. Hide stores an empty value. Replace stores the second policy value, so
            /// ["Replace","N/A"] prints "N/A". Reevaluate leaves the line's value and evaluator as
            /// they are.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual lornevia.data.model.DataSet createPrintModel(lornevia.imaging.activator.Activator.Inset inset) {
                lornevia.data.model.DataSet printModel;
                if (filter != null && !filter.match(inset.image())) {
                    return null;
                }

                lornevia.data.model.DataSet model = (lornevia.data.model.DataSet) this.model.copy();
                model.remove(Model.filter);
                lornevia.data.model.DataSet[] linesInModel = (lornevia.data.model.DataSet[]) model.get(Model.Block.line).toArray();
                // lines[i] is paired with linesInModel[i] by index, so the method gives up when
                // the counts differ.
                if (linesInModel.Length != lines.Length) {
                    return null;
                }

                for (int i = 0; i < linesInModel.Length; i++) {
                    string policy = linesInModel[i].getStringAt(Model.Block.Line.printCapturePolicy, 0, "Static");
                    bool policyApplied = false;
                    if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policy, "Reevaluate")) {
                    } else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policy, "Hide")) {
                        linesInModel[i].set(Model.Block.Line.value, new string[] {""});
                    } else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policy, "Replace")) {
                        string newValue = linesInModel[i].getStringAt(Model.Block.Line.printCapturePolicy, 1, "");
                        linesInModel[i].set(Model.Block.Line.value, new string[] {newValue});
                    } else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(policy, "Static")) {
                        policyApplied = true;
                    } else {
                        Demographic.logger.warn(policy + " is unsupported value for printCapturePolicy attribute in Demographic Activator Model. Using default policy");
                        policyApplied = true;
                    }

                    if (policyApplied) {
                        // Attaching to the print inset first lets format work from arguments
                        // resolved for that inset. value is then copied into the print model.
                        lines[i].attach(inset);
                        lines[i].format();
                        linesInModel[i].set(Model.Block.Line.value, new string[] {lines[i].value});
                        linesInModel[i].remove(Model.Block.Line.evaluator);
                    }
                }

                printModel = model;
                return printModel;
            }


            /// <summary>
            /// Builds a GraphicAnnotation dataset containing one text dataset based on the block's
            /// style. The origin needs two values, each in the range 0 to 1, or it becomes [0,0]. A
            /// size with fewer than two values becomes [1,0], and a height outside 0 to 1 becomes
            /// 0. A missing model uses the defaults Left and "#Style.Template".
            /// </summary>
            private lornevia.data.model.DataSet createAnnotation() {
                float[] origin;
                if (model != null) origin = (float[]) model.get(Model.Block.origin).toArray(); else origin = new float[] {};
                if (origin.Length < 2 || origin[0] < (float) 0 || origin[0] > (float) 1 || origin[1] < (float) 0 || origin[1] > (float) 1) {
                    Demographic.logger.error("Value format error - block origin. Using: [0,0]");
                    origin = new float[] {(float) 0, (float) 0};
                }

                float[] blockSize;
                if (model != null) blockSize = (float[]) model.get(Model.Block.size).toArray(); else blockSize = new float[] {};
                if (blockSize.Length < 2) {
                    Demographic.logger.error("Value format error - block size. Using: [1.0, 0.0]");
                    blockSize = new float[] {(float) 1, (float) 0};
                } else if (blockSize[1] < (float) 0 || blockSize[1] > (float) 1) {
                    Demographic.logger.error("Value error - block size. Using fixed size font.");
                    blockSize[1] = (float) 0;
                }

                // A null model gives -1 here, which is then logged and replaced with 1.
                int insetCapacity = model == null ? -1 : model.getIntAt(Model.Block.capacity, 0, 1);
                if (insetCapacity < 0) {
                    Demographic.logger.error("Value error - block capacity. Using: 1");
                    insetCapacity = 1;
                }

                // lineOrder "Top", the default, makes this flag true, which selects the Bottom
                // prefix and DOWN below. Any other lineOrder value selects Top and UP.
                bool isLineOrderReversed = model != null && com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(model.getStringAt(Model.Block.lineOrder, 0, "Top"), "Top");
                string horizontalJustification = model == null ? "Left" : model.getStringAt(Model.Block.horizontalJustification, 0, "Left");
                string styleName = model == null ? "#Style.Template" : model.getStringAt(Model.Block.style, 0, "#Style.Template");
                // Looks up the style in the activator model by matching tag 1074221056, the same
                // value as Model.Text.Template.name, against styleName. When nothing matches, an
                // error is logged and construction continues with the null style.
                lornevia.data.model.DataSet styleLine = Activator.seek(writer.demographic.getModel(), lornevia.data.dicom.Dicom.Text, 1074221056, styleName);
                if (styleLine == null) Demographic.logger.error("Value error - block line style undefined. Using default.");
                lornevia.data.model.DataSet line = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Text);
                line.replace(styleLine);
                // A height of 0 anchors the text at a point. Center shifts x by half the width and
                // Right by the full width. For example, origin [0.1,0.9] with size [0.4,0] and
                // Center gives the point [0.3,0.9].
                if (blockSize[1] == (float) 0) {
                    line.setAt(7340036, 0, "WINDOW");
                    float[] center = new float[] {origin[0], origin[1]};
                    if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(horizontalJustification, "Center")) {
                        center[0] = origin[0] + blockSize[0] / (float) 2;
                    } else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(horizontalJustification, "Right")) center[0] = origin[0] + blockSize[0];
                    line.set(7340052, center);
                    string hj = horizontalJustification;
                    // In point mode the justification written to tag 536940672 is swapped, with
                    // Right becoming Left and Left becoming Right, while Center is kept. It is
                    // then prefixed with the vertical word chosen above.
                    if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(hj, "Right"))
                        hj = "Left";
                    else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(horizontalJustification, "Left")) hj = "Right";
                    line.set(536940672, (isLineOrderReversed ? "Bottom" : "Top") + hj);
                } else {
                    // A non-zero height uses a bounding box. The first corner is the origin, and
                    // the second adds the width and either adds the height (when lineOrder is Top)
                    // or subtracts it. For example, origin [0.1,0.2] with size [0.5,0.3] and Top
                    // gives [0.6,0.5].
                    line.setAt(7340035, 0, "WINDOW");
                    line.set(7340050, horizontalJustification);
                    line.set(7340048, new float[] {origin[0], origin[1]});
                    line.set(7340049, new float[] {origin[0] + blockSize[0], origin[1] + (isLineOrderReversed ? blockSize[1] : -blockSize[1])});
                    // The style's own value for tag 537350200 is kept. "HORIZONTAL" is set only
                    // when the style lacks that tag.
                    if (!line.includes(537350200)) line.set(537350200, "HORIZONTAL");
                }

                line.set(536940710, new string[] {"NONE", isLineOrderReversed ? "DOWN" : "UP"});
                lornevia.data.model.DataSet full = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
                full.setAt(1074221440, 0, 0);
                full.add(7340040, line);
                return full;
            }


            /// <summary>
            /// True when any line has its live flag set. A block with no lines is never live.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual bool live() {
                bool retval = true;
                bool ret = false;
                for (int i = 0; i < lines.Length; i++) {
                    if (lines[i].live == retval) {
                        ret = true;
                        break;
                    }
                }

                return ret;
            }


            /// <summary>
            /// Reports whether the writer's current inset was marked incomplete by this block's
            /// last update.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual bool missingAttributes() {
                return incompleteInsets.contains(writer.inset);
            }


            /// <summary>
            /// Builds a cache key by appending '#' and this block's hash code in hex. Identical
            /// text in two blocks therefore gets separate entries: for example, "ABC" in a block
            /// with hash 0x1a2b becomes "ABC#1a2b". Null text gives a null key.
            /// </summary>
            private string text2key(string text) {
                string ret28;
                if (text == null) {
                    ret28 = null;
                } else {
                    AnnotationWriter.Block thisobj = this;
                    ret28 = text + "#" + java.lang.Integer.toHexString(thisobj.GetHashCode());
                }

                return ret28;
            }


            /// <summary>
            /// Rebuilds this block's annotation for the writer's inset. A rejecting filter hides
            /// the block. Otherwise the lines are attached, and their texts are joined with '\r'
            /// and padded to the block's capacity. The new text's key is then compared with the key
            /// of the displayed text: an equal key changes nothing in the inset, and a different
            /// key swaps in a cached, reused or new annotation.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void update() {
                if (filter != null && !filter.match(writer.inset.image())) {
                    hide();
                    return;
                }

                bool incomplete = false;
                var stringBuffer = new java.lang.StringBuffer();
                int i;
                for (i = 0; i < lines.Length; i++) {
                    lines[i].attach(writer.inset);
                    stringBuffer.append(lines[i].ToString());
                    if (i < lines.Length - 1) stringBuffer.append('\r');
                    if (!incomplete && lines[i].missingAttribute()) incomplete = true;
                }

                int capacity = model == null ? 1 : model.getIntAt(Model.Block.capacity, 0, 1);
                // The loop pads with empty lines up to capacity. For example, two lines with
                // capacity 4 give "L1\rL2\r\r". With capacity 1 or less, nothing is added.
                for (; i < capacity; i++) stringBuffer.append('\r');

                // Incompleteness is recorded only for blocks without live lines. A live block
                // already refreshes on every update.
                if (!live()) {
                    if (incomplete)
                        incompleteInsets.add(writer.inset);
                    else
                        incompleteInsets.remove(writer.inset);
                }

                lornevia.data.model.DataSet currentAnnotation = current();
                lornevia.data.model.DataSet line = currentAnnotation == null ? null : currentAnnotation.getDataSetAt(7340040, 0, null);
                string _current = text2key(line == null ? null : line.getStringAt(7340038, 0, ""));
                AnnotationWriter.Block thisobj = this;
                string _next = text2key(stringBuffer.ToString());
                lornevia.data.model.DataSet next = null;
                if (!"".Equals(stringBuffer.ToString())) {
                    // A cached annotation with exactly the new text is reused as it is.
                    next = writer.demographic.cachedAnnotations.get(writer.inset.viewer(), _next);
                    if (next == null) {
                        if (_current != null) next = writer.demographic.cachedAnnotations.get(writer.inset.viewer(), _current);
                        // Otherwise the current annotation is moved to the new key, but only when
                        // it is cached and either not shared or last tagged with the same
                        // changedSource. Failing that, a new annotation is built, with aspect 0
                        // set to this block (so current can find it) and aspect 1 set to the
                        // changed source.
                        if (next != null && (!writer.demographic.cachedAnnotations.isShared(writer.inset.viewer(), _current) || writer.inset.changedSource.Equals(next.aspects(writer.demographic).get(1)))) {
                            writer.demographic.cachedAnnotations.reposition(writer.inset.viewer(), _current, _next);
                            _current = _next;
                        } else {
                            next = thisobj.createAnnotation();
                            next.aspects(writer.demographic).set(1, writer.inset.changedSource);
                            next.aspects(writer.demographic).set(0, this);
                        }

                        // Only annotations that were moved or newly built get their text set. An
                        // annotation found under the new key already carries that text.
                        next.getDataSetAt(7340040, 0).setAt(7340038, 0, stringBuffer.ToString());
                    }
                }

                // When the keys differ and the chosen annotation is not already in the inset's
                // list, the old one is removed from the cache and list, and the new one is cached
                // and added. Empty text leaves next null, so the old annotation is only removed.
                if (_current == null || !_current.Equals(_next)) {
                    if (!((lornevia.data.model.SequenceAttribute) writer.inset.data.get(7340033)).contains(next)) {
                        remove(currentAnnotation, false);
                        if (next != null) {
                            writer.demographic.cachedAnnotations.add(writer.inset.viewer(), _next, next);
                            writer.inset.data.add(7340033, next);
                        }
                    }
                }

                // Clears the source tag on annotations that did not come from the current change,
                // so later changes from other sources will not move them.
                if (next != null && !writer.inset.changedSource.Equals(next.aspects(writer.demographic).get(1))) next.aspects(writer.demographic).set(1, null);

                _current = _next;
            }


            /// <summary>
            /// Clears every line's inset and arguments and starts a fresh incomplete-inset set.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void dispose() {
                for (int i = 0; i < lines.Length; i++) lines[i].dispose();
                incompleteInsets = new java.util.HashSet();
            }


            /// <summary>
            /// Removes item's cache entry, keyed from its own text, for the inset's viewer. Only
            /// when reset is false is it also taken out of the inset's annotation list. A null item
            /// does nothing, and the method needs a non-null writer inset.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void remove(lornevia.data.model.DataSet item, bool reset) {
                AnnotationWriter.Block ths = this;
                if (item == null) return;

                string key = null;
                if (item != null) {
                    lornevia.data.model.DataSet line = (lornevia.data.model.DataSet) item.getAt(7340040, 0);
                    key = ths.text2key(line.getStringAt(7340038, 0, ""));
                }

                writer.demographic.cachedAnnotations.remove(writer.inset.viewer(), key);
                if (!reset) {
                    lornevia.data.model.SequenceAttribute list = (lornevia.data.model.SequenceAttribute) writer.inset.data.get(7340033);
                    if (list.indexOf(item) >= 0) list.remove(list.indexOf(item));
                }
            }


            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void hide() {
                remove(current(), false);
            }


            /// <summary>
            /// Finds this block's annotation in the inset's sequence by checking aspect 0 for this
            /// exact Block instance. It returns null when the sequence is missing or holds no entry
            /// owned by this block, and null entries are skipped.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual lornevia.data.model.DataSet current() {
                lornevia.data.model.SequenceAttribute list = (lornevia.data.model.SequenceAttribute) writer.inset.data.get(7340033);
                lornevia.data.model.DataSet ret30;
                if (list == null) {
                    ret30 = null; return ret30;
                }

                for (int i = 0; i < list.size(); i++) {
                    lornevia.data.model.DataSet instance = list.get(i);
                    if (instance == null) continue;

                    if ((object)(instance.aspects(writer.demographic).get(0)) == (object)this) {
                        ret30 = instance;
                        return ret30;
                    }
                }

                ret30 = null; return ret30;
            }


            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);

                return base.MemberwiseClone();
            }


            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


            [com.ms.vjsharp.cor.InnerAttribute]
            [com.ms.vjsharp.cor.JavaFlags(32)]
            public partial class Line {
                /// <summary>
                /// One resolver per argument expression. For example, a value of ["{0} {1}", "a",
                /// "b"] gives formatPattern "{0} {1}" and two resolvers.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public lornevia.data.ArgumentResolver[] arguments;

                [com.ms.vjsharp.cor.JavaFlags(0)]
                public string[] exceptionPolicy;

                /// <summary>
                /// Read by Block.live. Any live line makes its whole block refresh on every
                /// non-reset update.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public bool live;

                /// <summary>
                /// Holds the text that createPrintModel copies into the print model after format.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public string value;

                [com.ms.vjsharp.cor.JavaFlags(0)]
                public string formatPattern;

                [com.ms.vjsharp.cor.JavaFlags(0)]
                public lornevia.data.model.DataSet model;

                [com.ms.vjsharp.cor.JavaFlags(0)]
                public lornevia.imaging.activator.Demographic.Evaluator evaluator;

                /// <summary>
                /// The inset the arguments were last resolved for. attach compares against it to
                /// decide whether to rebuild the arguments.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public lornevia.imaging.activator.Activator.Inset inset;

                /// <summary>
                /// The moniker passed to newArgumentResolver. It comes from the block, the layer or
                /// resolverMoniker.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public string resolver;

                /// <summary>
                /// Passed to the source dataset's traverse in attach to locate the attribute that
                /// corresponds to each argument's definition.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public lornevia.data.model.DataEntity.TraverseHandler handler;

                [com.ms.vjsharp.cor.JavaFlags(32770)]
                [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                private AnnotationWriter.Block block;

                /// <summary>
                /// Prefers the value attribute over wsvalue. A line with neither yields an empty
                /// array, which turns attach into a no-op.
                /// </summary>
                private string[] args() {
                    string[] value;
                    if (model.contains(Model.Block.Line.value))
                        value = (string[]) model.get(Model.Block.Line.value).toArray();
                    else if (model.contains(Model.Block.Line.wsvalue))
                        value = (string[]) model.get(Model.Block.Line.wsvalue).toArray();
                    else
                        value = new string[] {};

                    return value;
                }


                /// <summary>
                /// True when there are no arguments or when any argument's dad is null. A line
                /// whose value is only a pattern, such as ["Fixed"], therefore always counts as
                /// missing, and every attach rebuilds it.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public virtual bool missingAttribute() {
                    bool ret34;
                    if (arguments == null || arguments.Length == 0) {
                        ret34 = true;
                    } else {
                        int i;
                        for (i = 0; i < arguments.Length; i++) {
                            if (arguments[i].dad == null) {
                                ret34 = true;

                                return ret34;
                            }
                        }

                        ret34 = false;
                    }

                    return ret34;
                }


                /// <summary>
                /// Rebuilds the arguments when the inset differs from the last one (and is
                /// non-null) or when arguments are missing. Otherwise, when the inset's change
                /// context supplies a source dataset, each argument's definition is traced in that
                /// source, and a found attribute that is not the argument's current attribute by
                /// reference also forces a rebuild.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public virtual void attach(lornevia.imaging.activator.Activator.Inset inset) {
                    AnnotationWriter.Block.Line ths = this;
                    string[] args = ths.args();
                    if (args.Length == 0) return;

                    lornevia.imaging.activator.Activator.Inset.ChangeContext context = null;
                    if (inset != null) context = inset.getChangeContext();
                    lornevia.data.model.DataSet source = null;
                    if (context != null) source = context.getSourceDataSet();
                    bool changed = false;
                    if (inset != this.inset || missingAttribute()) {
                        this.inset = inset;
                        if (inset != null) changed = true;
                    } else if (context != null && source != null) {
                        for (int i = 0; i < arguments.Length; i++) {
                            lornevia.data.model.DataAttribute attr = (lornevia.data.model.DataAttribute) source.traverse(handler, arguments[i].dad);
                            if (attr != null && (object)attr != (object)arguments[i].da()) {
                                changed = true;
                                break;
                            }
                        }
                    }

                    if (changed) {
                        formatPattern = args[0];
                        // args holds at least one value here, because an empty array returned
                        // early. The pattern is args[0] and every later value becomes one
                        // resolver, so three values give two resolvers.
                        arguments = new lornevia.data.ArgumentResolver[java.lang.Math.max(0, args.Length - 1)];
                        // Resolvers see the presentation dataset first and then the image dataset.
                        lornevia.data.model.DataSet[] env = new lornevia.data.model.DataSet[] {inset.presentation(), inset.image()};
                        for (int i = 0; i < arguments.Length; i++) {
                            arguments[i] = this.block.writer.demographic.newArgumentResolver(resolver, env, args[1 + i]);
                        }
                    }
                }


                [com.ms.vjsharp.cor.JavaFlags(0)]
                public virtual void dispose() {
                    // After disposal the next attach always rebuilds, because the stored inset no
                    // longer matches.
                    inset = null;
                    arguments = Demographic.nilArguments;
                }


                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public virtual object MemberwiseClone() {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);

                    return base.MemberwiseClone();
                }


                [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
                [com.ms.vjsharp.cor.JavaFlags(32)]
                [com.ms.vjsharp.cor.InnerAttribute]
                public class DefinitionHandler : lornevia.data.model.DataEntity.TraverseHandler {
                    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
                    [com.ms.vjsharp.cor.JavaFlags(32770)]
                    private AnnotationWriter.Block.Line line;

                    /// <summary>
                    /// Returns the data attribute only when relay is an AttributeDefinition and
                    /// entity is a DataAttribute whose definition is that same instance by
                    /// reference. Every other pairing yields null.
                    /// </summary>
                    public virtual object handle(lornevia.data.model.DataEntity entity, object relay, java.util.List path) {
                        if (relay is lornevia.data.model.AttributeDefinition && entity is lornevia.data.model.DataAttribute) {
                            lornevia.data.model.AttributeDefinition ad = (lornevia.data.model.AttributeDefinition) relay;
                            lornevia.data.model.DataAttribute da = (lornevia.data.model.DataAttribute) entity;
                            if ((object)da.definition() == (object)ad) {
                                return da;
                            }
                        }

                        return null;
                    }


                    public DefinitionHandler(AnnotationWriter.Block.Line line) {
                        this.line = line;
                    }


                    [com.ms.vjsharp.cor.JavaFlags(4227077)]
                    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public virtual object MemberwiseClone() {
                        com.ms.vjsharp.lang.ObjectImpl.clone(this);

                        return base.MemberwiseClone();
                    }


                    [com.ms.vjsharp.cor.JavaFlags(4227073)]
                    public override string ToString() {
                        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Per-activation inset that keeps the block annotations in its data under tag 7340033. It
    /// turns presentation and image change events into writer updates.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(34)]
    [com.ms.vjsharp.cor.InnerAttribute]
    private class DemographicInset : lornevia.imaging.activator.Activator.Inset {
        /// <summary>
        /// A boxed hash code of the origin dataset behind the last triggering change, starting at
        /// 0. Block.update compares it with an annotation's aspect 1 to decide whether a shared
        /// cached annotation may be moved.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public object changedSource;

        [com.ms.vjsharp.cor.JavaFlags(32770)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private Demographic demographic;

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public DemographicInset(Demographic demographic, lornevia.imaging.viewer.Viewer.Activation activation)
            : base(activation, true) {
            this.demographic = demographic;
            changedSource = new java.lang.Integer(0);
            this.data.aspects(demographic);
            // Block.update and Block.remove cast this attribute without a null check, so it must
            // exist before the first update.
            if (!this.data.contains(7340033)) this.data.set(this.data.infospace().createDataAttribute(7340033));
        }


        /// <summary>
        /// The writer's reset pass runs first, while the old annotations are still in the list, so
        /// their cache keys can be computed from their text. A non-lazy reset then replaces the
        /// list with an empty attribute.
        /// </summary>
        private void reset(bool lazy) {
            demographic.annotationWriter.update(this, true);
            if (!lazy) this.data.set(this.data.infospace().createDataAttribute(7340033));
        }


        /// <summary>
        /// The base disposal runs first, and then the annotations are cleared, keeping the list
        /// when lazy is true.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void dispose(bool lazy) {
            var thisobj = this;
            base.dispose(lazy);
            thisobj.reset(lazy);
        }


        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void presentationChanged(object source, lornevia.data.model.StateChangeEvent e) {
            var thisobj = this;
            thisobj.sourceChanged(source, e);
        }


        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void imageChanged(object source, lornevia.data.model.StateChangeEvent e) {
            var thisobj = this;
            thisobj.sourceChanged(source, e);
        }


        /// <summary>
        /// Only attribute changes count. A change triggers an update when its tag is of interest,
        /// or when the source's origin holds a sequence at that tag. The first such change records
        /// the origin's hash code and updates once; the remaining changes in the event are not
        /// examined.
        /// </summary>
        private void sourceChanged(object source, lornevia.data.model.StateChangeEvent e) {
            for (int i = 0; i < e.size(); i++) {
                lornevia.data.model.StateChange change = e.get(i);
                if (!(change is lornevia.data.model.AttributeStateChange)) continue;

                int tag = ((lornevia.data.model.AttributeStateChange) change).tag();
                if (demographic.annotationWriter.attributeOfInterest(tag) || ((lornevia.data.model.DataSentry) source).origin().get(tag) is lornevia.data.model.SequenceAttribute) {
                    changedSource = new java.lang.Integer(((lornevia.data.model.DataSentry) source).origin().GetHashCode());
                    update(false);
                    break;
                }
            }
        }


        /// <summary>
        /// A reset clears and rebuilds everything, whether or not the inset is visible. Otherwise a
        /// hidden inset is only marked dirty and its annotations stay as they are.
        /// </summary>
        public override void update(bool reset) {
            var thisobj = this;
            if (reset) {
                thisobj.reset(false);
            } else if (!visible) {
                this.dirty = true;
                return;
            }

            demographic.annotationWriter.update(this, false);
        }
    }


    [com.ms.vjsharp.cor.JavaFlags(41)]
    [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/imaging/activator/Demographic+Evaluator;lornevia/data/model/Context;")]
    public partial class BaseEvaluator : lornevia.imaging.activator.Demographic.Evaluator, lornevia.data.model.Context {
        /// <summary>
        /// The aspect key under which getFormatter caches a line dataset's formatter for this
        /// evaluator.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(28)]
        public const int FORMATTER_INSTANCE = 8225;
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual string noFormat() {
            Demographic.logger.warn("WARNING: No format specified. Default to empty string.");
            return "";
        }


        /// <summary>
        /// Whatever the first exceptionPolicy value is, the result is the second value as a string,
        /// or "" when absent. The logged branch runs only if getStringAt returns null despite its
        /// non-null default.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual string noFormat(lornevia.data.model.DataSet line) {
            string ret43;
            if (line.getStringAt(Model.Block.Line.exceptionPolicy, 0, "ReplaceValue") != null) {
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(line.getStringAt(Model.Block.Line.exceptionPolicy, 0, "ReplaceValue"), "ReplaceLine"))
                    ret43 = line.getAt(Model.Block.Line.exceptionPolicy, 1, "").ToString();
                else
                    ret43 = line.getAt(Model.Block.Line.exceptionPolicy, 1, "").ToString();
            } else {
                Demographic.logger.warn("WARNING: No format and exception policy specified. Default to empty string.");
                ret43 = "";
            }

            return ret43;
        }


        /// <summary>
        /// Writes the second exceptionPolicy value into params[index]. It returns true only when
        /// the first value is ReplaceLine, compared case-insensitively; the default ReplaceValue
        /// gives false. For example, ["ReplaceLine","--"] stores "--" and returns true.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual bool applyException(lornevia.data.model.DataSet line, object[] @params, int index) {
            bool ret45;
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(line.getStringAt(Model.Block.Line.exceptionPolicy, 0, "ReplaceValue"), "ReplaceLine")) {
                @params[index] = line.getAt(Model.Block.Line.exceptionPolicy, 1, "");
                ret45 = true;
            } else {
                @params[index] = line.getAt(Model.Block.Line.exceptionPolicy, 1, "");
                ret45 = false;
            }

            return ret45;
        }


        /// <summary>
        /// Caches one TextFormat per line dataset. format is used only when nothing is cached yet,
        /// so a later call with a different pattern still gets the first formatter.
        /// </summary>
        public virtual java.text.MessageFormat getFormatter(lornevia.data.model.DataSet line, string format) {
            java.text.MessageFormat formatter;
            if (line.aspects(this).contains(FORMATTER_INSTANCE)) {
                formatter = (java.text.MessageFormat) line.aspects(this).get(FORMATTER_INSTANCE);
            } else {
                formatter = new TextFormat(format);
                line.aspects(this).set(FORMATTER_INSTANCE, formatter);
            }

            return formatter;
        }


        public virtual java.text.MessageFormat getFormatter(lornevia.data.model.DataSet line) {
            // The pattern is the line's first value. noFormat(line) is evaluated as the default
            // argument before the call, even when a value exists.
            return getFormatter(line, line.getStringAt(Model.Block.Line.value, 0, noFormat(line)));
        }


        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);

            return base.MemberwiseClone();
        }


        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }


    [com.ms.vjsharp.cor.InnerAttribute]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/Context;")]
    [com.ms.vjsharp.cor.JavaFlags(34)]
    private partial class FilterExpression : lornevia.data.model.Context {
        /// <summary>
        /// Filter text held by this expression. parse accepts the empty string or the simple form
        /// [attr='value'] or [attr!='value'], storing attr and value.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public string xpath;

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public lornevia.xml.xpath.XPathExpression xpathExp;

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public string attr;

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public string value;

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public bool equalsOp;

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public bool simple;

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public string sharedContext;

        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const int tag = 0;
        
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private Demographic demographic;

        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this) + "<" + xpath + ">";
        }


        /// <summary>
        /// Parses the filter text. The empty string is accepted. Otherwise the text must contain
        /// '[' and '=' and name an attribute the infospace defines, and the quoted value must be
        /// followed directly by ']'. For example, "[X='1']" gives attr "X" and value "1". When "!="
        /// appears after the start, equalsOp is set to false and the attribute name ends before the
        /// '!'.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual bool parse(string @string) {
            if ("".Equals(@string)) {
                return true;
            }

            int a = com.ms.vjsharp.lang.StringImpl.indexOf(@string, 91);
            int b = com.ms.vjsharp.lang.StringImpl.indexOf(@string, 61);
            if (a < 0 || b < 0) {
                return false;
            }

            if (com.ms.vjsharp.lang.StringImpl.indexOf(@string, "!=") > 0) {
                equalsOp = false;
                b = com.ms.vjsharp.lang.StringImpl.indexOf(@string, "!=");
            }

            attr = com.ms.vjsharp.lang.StringImpl.trim(com.ms.vjsharp.lang.StringImpl.substring(@string, a + 1, b));
            if (lornevia.core.ContextBroker.infospace().getAttributeDefinition(attr) == null) {
                return false;
            }

            // The value is taken between the first single quote after the operator and the next
            // single quote.
            a = com.ms.vjsharp.lang.StringImpl.indexOf(@string, 39, b);
            b = com.ms.vjsharp.lang.StringImpl.indexOf(@string, 39, a + 1);
            if (a < 0 || b < 0) {
                return false;
            }

            value = com.ms.vjsharp.lang.StringImpl.substring(@string, a + 1, b);
            if (com.ms.vjsharp.lang.StringImpl.charAt(@string, b + 1) == ']') {
                return true;
            } else {
                return false;
            }
        }


        /// <summary>
        /// Walks up from node to the nearest ancestor (or the node itself) whose local name equals
        /// sharedContext, ignoring case. When sharedContext is null or no such ancestor exists,
        /// node is returned unchanged.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual lornevia.data.model.DataNode sharedContextNode(lornevia.data.model.DataNode node) {
            if (sharedContext == null) {
                return node;
            }

            lornevia.data.model.DataNode xpathNode = node;
            while (xpathNode != null && !com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(xpathNode.localName(), sharedContext))
                xpathNode = xpathNode.getParent();
            if (xpathNode != null) {
                return xpathNode;
            } else {
                return node;
            }
        }


        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);

            return base.MemberwiseClone();
        }
    }


    [com.ms.vjsharp.cor.JavaFlags(41)]
    public partial class Model {
        public const string Name = "activator:Demographic";
        /// <summary>
        /// Attribute tags read from the activator model. layer and block are sequences walked by
        /// AnnotationWriter, and filter and filterSharedContextNode feed Demographic.filter.
        /// </summary>
        public const int layer = 1074222112;
        public const int block = 1074222080;
        public static readonly int match;
        public static readonly int resolver;
        public const int filter = 1074222088;
        public static readonly int level;
        public const int filterSharedContextNode = 1074222089;
        /// <summary>
        /// The source of every template copy. It is never handed out directly.
        /// </summary>
        private static readonly lornevia.data.model.DataSet cachedTemplate;
        
        /// <summary>
        /// Copying keeps callers from altering the cached template. When no template is cached, the
        /// result is null.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(25)]
        public static lornevia.data.model.DataSet template() {
            return (object) cachedTemplate != null ? (lornevia.data.model.DataSet) cachedTemplate.copy() : null;
        }


        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);

            return base.MemberwiseClone();
        }


        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }


        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Layer {
            public const string Name = "activator:Layer";
            public const int name = 1074221056;

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);

                return base.MemberwiseClone();
            }


            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }


        [com.ms.vjsharp.cor.JavaFlags(41)]
        public partial class Block {
            public const string Name = "activator:Block";
            /// <summary>
            /// Holds the same tag value as Layer.name and Text.Template.name, which
            /// createAnnotation uses as the literal style key.
            /// </summary>
            public const int name = 1074221056;
            public const int origin = 1074222081;
            public const int size = 1074222082;
            public const int lineOrder = 1074222083;
            /// <summary>
            /// The minimum line count of a block's text. update pads shorter blocks with empty
            /// lines, and createAnnotation replaces a negative value with 1.
            /// </summary>
            public const int capacity = 1074222084;
            public const int style = 1074222085;
            public const int horizontalJustification = 1074222086;
            public const int line = 1074222087;

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);

                return base.MemberwiseClone();
            }


            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


            [com.ms.vjsharp.cor.JavaFlags(41)]
            public class LineOrder {
                /// <summary>
                /// lineOrder values. Top, the default, selects the DOWN direction and bounding
                /// boxes that grow upward in createAnnotation.
                /// </summary>
                public const string top = "Top";
                public const string bottom = "Bottom";

                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public virtual object MemberwiseClone() {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);

                    return base.MemberwiseClone();
                }


                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString() {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }
            }


            [com.ms.vjsharp.cor.JavaFlags(41)]
            public class HorizontalJustification {
                public const string left = "Left";
                public const string right = "Right";
                public const string center = "Center";

                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public virtual object MemberwiseClone() {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);

                    return base.MemberwiseClone();
                }


                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString() {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }
            }


            [com.ms.vjsharp.cor.JavaFlags(41)]
            public partial class Line {
                public const string Name = "activator:Line";
                /// <summary>
                /// Line.args reads value first and uses wsvalue only when value is absent. The
                /// first item is the pattern and the rest are argument expressions.
                /// </summary>
                public const int value = 1074221060;
                public static readonly int wsvalue;
                public const int status = 1074222096;
                public const int exceptionPolicy = 1074222097;
                public const int evaluator = 1074222098;
                /// <summary>
                /// The first value selects the print policy. For Replace, the second value is the
                /// printed text.
                /// </summary>
                public const int printCapturePolicy = 1074222099;

                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                public virtual object MemberwiseClone() {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);

                    return base.MemberwiseClone();
                }


                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString() {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }


                [com.ms.vjsharp.cor.JavaFlags(41)]
                public class Status {
                    public const string statik = "Static";
                    public const string @dynamic = "Dynamic";

                    [com.ms.vjsharp.cor.JavaFlags(4227077)]
                    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public virtual object MemberwiseClone() {
                        com.ms.vjsharp.lang.ObjectImpl.clone(this);

                        return base.MemberwiseClone();
                    }


                    [com.ms.vjsharp.cor.JavaFlags(4227073)]
                    public override string ToString() {
                        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                    }
                }


                [com.ms.vjsharp.cor.JavaFlags(41)]
                public class ExceptionPolicy {
                    public const string replaceValue = "ReplaceValue";
                    /// <summary>
                    /// Compared case-insensitively by BaseEvaluator. Only replaceLine changes
                    /// applyException's return value.
                    /// </summary>
                    public const string replaceLine = "ReplaceLine";

                    [com.ms.vjsharp.cor.JavaFlags(4227077)]
                    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public virtual object MemberwiseClone() {
                        com.ms.vjsharp.lang.ObjectImpl.clone(this);

                        return base.MemberwiseClone();
                    }


                    [com.ms.vjsharp.cor.JavaFlags(4227073)]
                    public override string ToString() {
                        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                    }
                }


                [com.ms.vjsharp.cor.JavaFlags(41)]
                public class PrintCapturePolicy {
                    /// <summary>
                    /// The values createPrintModel recognizes, compared case-insensitively. An
                    /// unrecognized value is logged and treated as statik.
                    /// </summary>
                    public const string statik = "Static";
                    public const string reevaluate = "Reevaluate";
                    public const string hide = "Hide";
                    public const string replace = "Replace";

                    [com.ms.vjsharp.cor.JavaFlags(4227077)]
                    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public virtual object MemberwiseClone() {
                        com.ms.vjsharp.lang.ObjectImpl.clone(this);

                        return base.MemberwiseClone();
                    }


                    [com.ms.vjsharp.cor.JavaFlags(4227073)]
                    public override string ToString() {
                        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                    }
                }
            }


            [com.ms.vjsharp.cor.JavaFlags(42)]
            public class Aspects {
                /// <summary>
                /// Aspect index 0 holds the owning Block, which current matches by reference.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(24)]
                public const int block = 0;
                /// <summary>
                /// Aspect index 1 holds the changedSource value that created or last moved the
                /// annotation.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(24)]
                public const int relatedSource = 1;

                private Aspects() {
                }


                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                public virtual object MemberwiseClone() {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);

                    return base.MemberwiseClone();
                }


                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString() {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }
            }
        }


        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Text {
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);

                return base.MemberwiseClone();
            }


            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }


            [com.ms.vjsharp.cor.JavaFlags(41)]
            public class Template {
                public const int name = 1074221056;
                /// <summary>
                /// The default style name createAnnotation seeks when a block names no style.
                /// </summary>
                public const string Name = "#Style.Template";

                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public virtual object MemberwiseClone() {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);

                    return base.MemberwiseClone();
                }


                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString() {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }
            }
        }
    }


    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
    [com.ms.vjsharp.cor.InnerAttribute]
    public class DemographicDataQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        private Demographic demographic;

        /// <summary>
        /// Accepts every dataset, whatever its parent.
        /// </summary>
        public virtual bool belongs(lornevia.data.model.DataSet dataset, lornevia.data.model.DataSet parent) {
            return true;
        }


        public DemographicDataQualifier(Demographic demographic) {
            this.demographic = demographic;
        }


        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);

            return base.MemberwiseClone();
        }


        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }


    [com.ms.vjsharp.cor.JavaFlags(32)]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
    [com.ms.vjsharp.cor.InnerAttribute]
    public class DemographicImageQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private Demographic demographic;

        /// <summary>
        /// Accepts every dataset, whatever its parent.
        /// </summary>
        public virtual bool belongs(lornevia.data.model.DataSet dataset, lornevia.data.model.DataSet parent) {
            return true;
        }


        public DemographicImageQualifier(Demographic demographic) {
            this.demographic = demographic;
        }


        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);

            return base.MemberwiseClone();
        }


        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }


    [com.ms.vjsharp.cor.JavaFlags(1545)]
    [com.ms.vjsharp.cor.JavaInterface]
    public interface Evaluator {
        /// <summary>
        /// Produces a line's text from the line dataset, its argument resolvers and the viewer
        /// activation.
        /// </summary>
        string format(lornevia.data.model.DataSet line, lornevia.data.ArgumentResolver[] args, lornevia.imaging.viewer.Viewer.Activation activation);
    }
}
} // package lornevia.imaging.activator
