namespace lornevia.imaging.activator {

public partial class Demographic {
    static Demographic() {
        logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(lornevia.imaging.activator.Demographic)));
        resolverMoniker = java.lang.Class.FromType(typeof(lornevia.data.LocaleArgumentResolver)).getName();
        _CTOR = java.lang.Class.FromType(typeof(lornevia.data.LocaleArgumentResolver)).getConstructor(new java.lang.Class[] {java.lang.Class.FromType(typeof(lornevia.data.model.DataSet[])), java.lang.Class.FromType(typeof(string))});
        _policy = "FIRST";
        nilArguments = new lornevia.data.ArgumentResolver[0];
        defaultEvaluator = new BaseEvaluator();
        // The template block and line complete the blocks and lines of a model; the block is kept
        // without lines, so completing a block never adds the template's lines to it.
        lornevia.data.model.DataSet template = Model.template();
        lornevia.data.model.DataSet block = template == null ? null : template.getDataSetAt(Model.block, 0, null);
        if (block != null) {
            cachedTemplateLine = block.getDataSetAt(Model.Block.line, 0, null);
            cachedTemplateBlock = (lornevia.data.model.DataSet) block.copy();
            cachedTemplateBlock.remove(Model.Block.line);
        }
    }


    /// <summary>
    /// The model of a printed copy: the model without its live layers and blocks, with one layer
    /// for each activation of the map (activation to the selector of the image it shows), holding
    /// the text its inset shows now and filtered by the selector, so each printed image keeps its
    /// own text. Activations without an inset here are left out.
    /// </summary>
    public virtual lornevia.data.model.DataSet getPrintModel(java.util.Map activations) {
        lornevia.data.model.DataSet model = getModel();
        if (model == null) return null;
        lornevia.data.model.DataSet printModel = (lornevia.data.model.DataSet) model.copy();
        printModel.remove(Model.layer);
        printModel.remove(Model.block);
        for (java.util.Iterator it = activations.keySet().iterator(); it.hasNext();) {
            lornevia.imaging.viewer.Viewer.Activation activation = (lornevia.imaging.viewer.Viewer.Activation) it.next();
            Inset applied = inset(activation);
            if (applied != null)
                printModel.add(Model.layer, annotationWriter.createLayerPrintModel(applied, (string) activations.get(activation)));
        }
        return printModel;
    }


    /// <summary>
    /// Fills in what the blocks and lines of the model leave out from the template block and
    /// line.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(0)]
    public virtual void complete(lornevia.data.model.DataSet model) {
        if (model == null || !model.contains(Model.block)) return;

        lornevia.data.model.DataSet[] blocks = (lornevia.data.model.DataSet[]) model.get(Model.block).toArray();
        for (int b = 0; b < blocks.Length; b++) {
            if (blocks[b] == null) continue;

            if (cachedTemplateBlock != null) blocks[b].complete(cachedTemplateBlock);
            if (cachedTemplateLine == null || !blocks[b].contains(Model.Block.line)) continue;

            lornevia.data.model.DataSet[] lines = (lornevia.data.model.DataSet[]) blocks[b].get(Model.Block.line).toArray();
            for (int l = 0; l < lines.Length; l++) {
                if (lines[l] != null) lines[l].complete(cachedTemplateLine);
            }
        }
    }


    /// <summary>
    /// Builds the resolver of one line argument with the constructor (candidates, attribute) of
    /// the named resolver class; a class that cannot be had is reported once and the default
    /// resolver is used instead.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(0)]
    public virtual lornevia.data.ArgumentResolver newArgumentResolver(string resolver, lornevia.data.model.DataSet[] env, string attr) {
        if (resolver == null) resolver = resolverMoniker;
        if (!resolver.Equals(_moniker)) {
            _moniker = resolver;
            try {
                _ctor = lornevia.core.ContextBroker.getClass(resolver).getConstructor(new java.lang.Class[] {java.lang.Class.FromType(typeof(lornevia.data.model.DataSet[])), java.lang.Class.FromType(typeof(string))});
            } catch (java.lang.Exception x) {
                LogRecord.warn(resolver, x);
                _ctor = _CTOR;
            }
        }

        try {
            return (lornevia.data.ArgumentResolver) _ctor.newInstance(new object[] {env, attr});
        } catch (java.lang.Exception x) {
            LogRecord.warn(resolver, x);
            return (lornevia.data.ArgumentResolver) _CTOR.newInstance(new object[] {env, attr});
        }
    }


    private partial class AnnotationWriter {
        /// <summary>
        /// Evaluators are shared per class name; a line without one, or with one that cannot be
        /// made, uses the default evaluator.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual Demographic.Evaluator evaluator(string name) {
            if (name == null || "".Equals(com.ms.vjsharp.lang.StringImpl.trim(name))) return Demographic.defaultEvaluator;

            if (evaluators == null) evaluators = new java.util.Hashtable();
            Demographic.Evaluator evaluator = (Demographic.Evaluator) evaluators.get(name);
            if (evaluator == null) {
                try {
                    evaluator = (Demographic.Evaluator) lornevia.core.ContextBroker.getClass(name).newInstance();
                } catch (java.lang.Exception x) {
                    LogRecord.warn(name, x);
                    evaluator = Demographic.defaultEvaluator;
                }

                evaluators.put(name, evaluator);
            }

            return evaluator;
        }


        public partial class Block {
            public partial class Line {
                /// <summary>
                /// The line keeps its model and resolver; the attributes its arguments name become
                /// attributes of interest, so changes to them redraw the annotation.
                /// </summary>
                public Line(AnnotationWriter.Block block, lornevia.data.model.DataSet model, string resolver) {
                    this.block = block;
                    this.model = model;
                    this.resolver = resolver;
                    handler = new DefinitionHandler(this);
                    arguments = Demographic.nilArguments;
                    value = "";
                    live = com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(model.getStringAt(Model.Block.Line.status, 0, Model.Block.Line.Status.statik), Model.Block.Line.Status.@dynamic);
                    exceptionPolicy = model.contains(Model.Block.Line.exceptionPolicy) ? (string[]) model.get(Model.Block.Line.exceptionPolicy).toArray() : new string[0];
                    evaluator = block.writer.evaluator(model.getStringAt(Model.Block.Line.evaluator, 0, null));
                    string[] args = this.args();
                    for (int i = 1; i < args.Length; i++) {
                        lornevia.data.model.AttributeDefinition definition = lornevia.core.ContextBroker.infospace().getAttributeDefinition(com.ms.vjsharp.lang.StringImpl.trim(args[i]));
                        if (definition != null) block.writer.attributesOfInterest.add(new java.lang.Integer(definition.getTag()));
                    }
                }


                /// <summary>
                /// The text of the line for the inset it is attached to, as its evaluator gives it.
                /// </summary>
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public virtual void format() {
                    value = evaluator.format(model, arguments, inset == null ? null : inset.activation);
                    if (value == null) value = "";
                }


                public override string ToString() {
                    format();
                    return value;
                }
            }
        }
    }


    public partial class BaseEvaluator {
        /// <summary>
        /// Formats the line's pattern with the first value of each argument; a missing value takes
        /// the exception policy's replacement, and ReplaceLine gives the replacement as the whole
        /// line.
        /// </summary>
        public virtual string format(lornevia.data.model.DataSet line, lornevia.data.ArgumentResolver[] args, lornevia.imaging.viewer.Viewer.Activation activation) {
            java.text.MessageFormat formatter = getFormatter(line);
            object[] @params = new object[args.Length];
            for (int i = 0; i < args.Length; i++) {
                lornevia.data.model.DataAttribute da = args[i] == null ? null : args[i].da();
                if (da == null || da.size() == 0) {
                    if (applyException(line, @params, i)) {
                        return @params[i].ToString();
                    }
                } else {
                    @params[i] = args[i].translate(da.getAt(0));
                }
            }

            return formatter.format((object) @params);
        }


        public BaseEvaluator() {
        }
    }


    private partial class FilterExpression {
        /// <summary>
        /// A filter of the simple form [attr='value'] (or !=) is tested directly on the image;
        /// any other text is an XPath query that must select something from the shared context
        /// node.
        /// </summary>
        public FilterExpression(Demographic demographic, string xpath, string sharedContext) {
            this.demographic = demographic;
            this.xpath = xpath;
            this.sharedContext = sharedContext;
            equalsOp = true;
            attr = "";
            simple = parse(xpath);
            if (!simple) xpathExp = lornevia.data.model.XPathEngine.compile(lornevia.core.ContextBroker.infospace().nullDataSet, xpath);
        }


        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual bool match(lornevia.data.model.DataNode image) {
            if (image == null) return false;

            if ("".Equals(xpath)) return true;

            if (simple) {
                lornevia.data.model.DataAttribute da = image.get(attr);
                bool equal = da != null && value.Equals(da.toDcmString());
                return equalsOp ? equal : !equal;
            }

            return lornevia.data.model.XPathEngine.select(sharedContextNode(image), xpathExp).size() > 0;
        }
    }


    public partial class Model {
        static Model() {
            match = Activator.Infoset.tag("match");
            resolver = Activator.Infoset.tag("resolver");
            level = Activator.Infoset.tag("level");
            cachedTemplate = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(lornevia.imaging.activator.Demographic)), "Demographic.model", "Demographic.graft", "demographic.xml");
        }


        public partial class Block {
            public partial class Line {
                static Line() {
                    wsvalue = Activator.Infoset.tag("wsvalue");
                }
            }
        }
    }
}
} // package lornevia.imaging.activator
