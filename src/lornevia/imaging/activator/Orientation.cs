/*
 * Builds the orientation labels shown on the four sides of a viewer from a model of presets, side
 * names and label directions. When the model is set or changed, `sidesChanged` and
 * `presetsChanged` rebuild the `sides`, `presets` and `labelValues` lists, and `reset` clears the
 * shared annotation cache. Each `OrientationInset` reads the row and column vectors of its
 * presentation and resolves each shown side's direction against the presets. It joins the
 * resulting labels into a key and reuses or builds one graphic annotation per viewer and key.
 * `resolveBasis` projects a direction into the presentation's basis and keeps the presets it
 * points at most strongly.
 */
namespace lornevia.imaging.activator {

    using java.lang;
    using System = global::System;

    using lornevia.core;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.imaging.viewer;
    using lornevia.toolkit.utility;
    using lornevia.util;
    
    public class Orientation : Activator  {

        /// <summary>
        /// One entry per preset in the model, each a label with its direction vector; it starts
        /// empty, so resolving yields "" until presets are loaded.
        /// </summary>
        public Status[]
         presets;
        /// <summary>
        /// Always four slots after `sidesChanged`, indexed by each `Side`'s ordinal value; a null
        /// slot means that side shows no label.
        /// </summary>
        public java.util.ArrayList sides;
        /// <summary>
        /// Holds the label direction string for each side, with null where the side is hidden or
        /// has no label entry.
        /// </summary>
        public java.util.ArrayList labelValues;
        /// <summary>
        /// Set when the model lists at least one side; while false, insets skip building
        /// annotations entirely.
        /// </summary>
        private bool visibleLabel;
        
        public double degrees;
        public double discrimination;

        private const string Whitespace = " ";
        /// <summary>
        /// Joins resolved labels into the cache key, and `setup` splits the key on it again, so
        /// labels must not contain it.
        /// </summary>
        private const string DELIMITER = "\u0007";
        
        public override DataSet template() {
            
            return Model.template();
        }
        
        public virtual DataSet complete(DataSet model) {
            
            // Fills the given model from a fresh template copy and returns the same instance.
            model.complete(Model.template());
            return model;
        }
        
        public override bool onModelSet() {
            
            // Sides are rebuilt before presets; both steps end in `reset`, which rereads the
            // labels for the new sides.
            sidesChanged();
            presetsChanged();
            return true;
        }
        
        public override bool onModelChange(object source, AttributeStateChange asc) {
            
            bool eat = false;
            // Relayed changes are left unconsumed so they keep passing on; any other change
            // rebuilds the presets, and the sides as well, depending on its tag.
            if (asc.transition() == StateTransition.Relayed) {
                eat =  false;
            }
            else {
                // Model.value and Model.Preset.value share one tag, so a change under that tag
                // rebuilds both the sides and the presets.
                if (asc.tag() == Model.value)
                    sidesChanged(); 
                presetsChanged();
                eat = true;
            }
            return eat;
        }
        
        public override bool onModelChange(object source, AspectStateChange asc) {
            
            return false;
        }
        
        public override DataDomainSentry.Qualifier
         presentationQualifier() {
            
            return qualifier;
        }
        
        public override Inset newInset(Viewer.Activation activation) {
            
            return new OrientationInset(this, activation);
        }
        
        public virtual void sidesChanged() {

            // With no model, or no side list in it, the previous sides and label state stay as
            // they were.
            if (getModel() == null || !getModel().contains(Model.value)) 
                return; 
            
            string[] sidesValues = 
                getModel().contains(Model.value) ? (string[]) getModel().get(Model.value).toArray()
                :  new string[0]
                  ;
            
            visibleLabel = false;

            // The list is refilled with four nulls so that `set` can place each side at its
            // ordinal index.
            sides.clear();
            for (int index = 0; index < 4; index++)
                sides.add(null);

            for (int index = 0; index < sidesValues.Length; index++) {
                // Each side name lands in its own slot, so a name listed twice just fills the same
                // slot again.
                sides.set(Side.lookup(sidesValues[index]).value, Side.lookup(sidesValues[index]));
                visibleLabel = true;
            }
            
            this.reset();
        }
        
        public virtual void presetsChanged() {

            if (getModel() == null || !getModel().contains(Model.preset)) 
                return; 
            
            // The previous presets are replaced wholesale; each preset data set becomes a `Status`
            // with its decoded, normalised vector.
            DataSet[] presets = (DataSet[]) getModel().get(Model.preset).toArray();

            this.presets = new Status[presets.Length];
            for (int count = 0; count < presets.Length; count++) {
                this.presets[count] = 
                    new Status(presets[count]);
            }
            
            this.reset();
        }
        
        /* invalidate local cache when "orientation annotation" setup changes */
        private void reset() {

            // Cached annotations were built from the old sides and labels, so they are dropped
            // before the labels are reread.
            cachedAnnotations.clearAll();
            
            for (int i = 0; i < 4; ++i) {
                if (sides.get(i) == null) {
                    labelValues.add(i, null);
                    continue;
                }
                
                // A side's label is the text entry whose name is "#Label." followed by the side's
                // string form; its first value is the direction string.
                DataSet label =
                    Activator.seek(getModel(),
                                   Dicom.Text,
                                   Model.Text.Label.name,
                                   "#Label." + sides.get(i));

                if (label != null) {
                    labelValues.add(i, label.getStringAt(Model.Text.Label.value, 0));
                    continue;
                }                    
                labelValues.add(i, null);
            }            
        }

        static public lornevia.toolkit.utility.Vector decodeBasis(string basis) {

            // Parses a whitespace-separated direction such as "0 3 4", which becomes (0, 0.6, 0.8)
            // after normalising.
            Tokenizer tokenizer = new Tokenizer(basis, Whitespace);
            System.String[] list =
                new System.String[tokenizer.countTokens()];
            // Fewer than three tokens give a zero vector and no parsing; any tokens after the
            // third are ignored.
            if (list.Length < 3) 
                return new Vector(0, 0, 0);

            int ix = 0;
            while (tokenizer.hasMoreTokens()) {
                list[ix] = tokenizer.nextToken();
                ix++;
            }
            Vector vector = 
                new Vector(Double.parseDouble(list[0]), Double.parseDouble(list[1]), Double.parseDouble(list[2]));
            vector.normalize();
            return vector;
        }
        
        public virtual string resolveBasis(
            lornevia.toolkit.utility.Matrix basis, 
            lornevia.toolkit.utility.Vector dir
            ) {
            
            // Uses the model's separator, or "" if it has none, together with the current presets.
            string separator = getModel().getStringAt(Model.separator, 0, "");
            string label =
                resolveBasis(basis, dir, this.presets, separator);

            return label;
        }
        
        public static string resolve(
            Vector row, 
            Vector column, 
            Vector direction, 
            Status[] choices, 
            string separator) {
            
            // The row and column vectors become the matrix rows, and the transpose is applied
            // before projecting.
            Matrix basis = new Matrix(row, column);
            basis.transpose();
                             
            string label = 
                resolveBasis(basis, direction, choices, separator != null ? separator : "");
            
            return label;
        }

        static public string resolveBasis(
            lornevia.toolkit.utility.Matrix basis, 
            lornevia.toolkit.utility.Vector dir, 
            Status[] presets, 
            string separator
            ) {
            
            // The direction is mapped into the presentation basis, then each preset's weight is
            // the dot product with its vector.
            Vector vector =  Vector.multiply(basis, dir);

            java.util.ArrayList list = new java.util.ArrayList(6);
            
            for (int i = 0; i < presets.Length; ++i) {
                list.add(
                    new WeightedLabel(
                        presets[i]._label,
                        vector.scalarproduct(presets[i]._vector)
                    ));
            }
          

            // Sorting puts the weights in descending order, so the loop below counts the leading
            // labels that reach 0.5 and stops at the first one that does not.
            java.util.Collections.sort(list);
            int count = 0;
            for (java.util.Iterator i = list.iterator(); i.hasNext(); ) {
               
                WeightedLabel label = (WeightedLabel) i.next();
                if (label.weight < 0.5)
                    break;
                count++;
            }
                          
            // The counted labels are joined with the separator. For example, a vector (0.8, 0.6,
            // 0) against presets A (1,0,0), B (0,1,0) and C (0,0,1) has weights 0.8, 0.6 and 0,
            // which gives "A" + separator + "B".
            StringBuffer buf = new StringBuffer();
            for (int i = 0; i < count; ++i) {
                WeightedLabel item = (WeightedLabel) list.get(i);
                buf.append(item.name);
                if (i < count - 1)
                    buf.append(separator);
            }

            return buf.ToString();
        }

        private class Side : Ordinal {
            
            /// <summary>
            /// Every `Side` registers itself here through the base constructor, and `lookup`
            /// searches this registry by name.
            /// </summary>
            private static java.util.Vector ordinals = new java.util.Vector();
                          
            public static readonly Side
                Left = new Side("Left", 0), 
                Right = new Side("Right", 1),
                Top = new Side("Top", 2), 
                Bottom = new Side("Bottom", 3),
                Unknown = new Side("Unknown", -1);

            private Side(string name, int value) : base(name, value, ordinals) {}
           
            // lookup Ordinal according to name, as one of: {Left, Right, Top, Bottom}.
            public static Side lookup(string name) {
                object that = lookup(name, ordinals);
                // Names that are not registered map to `Unknown`, whose value is -1.
                return (that is Side) ? ((Side) that) : Unknown;
            }
        }
       
        public class Status {
 
            public string _label;
            public lornevia.toolkit.utility.Vector _vector;

            /// <summary>
            /// Takes the preset's label from the name tag and decodes its direction from the value
            /// tag.
            /// </summary>
            public Status(DataSet spec) : 
               this
                  (spec.getStringAt(Model.Preset.name, 0), decodeBasis(spec.getStringAt(Model.Preset.value, 0))) 
            
            {}
            
            public Status(string label, Vector vector) {
                _label = label;
                // The vector is stored wrapped in `Vector.Immutable`; only the `DataSet`
                // constructor normalises it, through `decodeBasis`.
                _vector = new Vector.Immutable(vector);
            }

            virtual  public string Label {
                get {
                    return _label; 
                }
            }
             
            virtual  public Vector Vector {
                get {
                    return _vector;       
                }
            }
        }
        
        public  class WeightedLabel : Comparable {
            private const double multiplier = 1000;
            public readonly string name;
            public readonly double weight;

            public WeightedLabel(string name, double weight) {
                this.weight = weight;
                this.name = name;
            }

            /// <summary>
            /// Orders by descending weight, so the strongest match comes first, and breaks ties by
            /// ordinal name comparison so the order is deterministic.
            /// </summary>
            public virtual int compareTo(object that) {
                
                WeightedLabel other = (WeightedLabel) that;
                int ans = new Double(other.weight).compareTo(new Double(this.weight));
                return ans != 0 ? ans : string.CompareOrdinal(name, other.name);

            }
        }


        private
         class OrientationInset : Activator.Inset {
                 
            public object annotationKey;
            private Orientation orientation;

            public OrientationInset(Orientation orientation, Viewer.Activation activation) 
                : base(activation, true) 
            { 
                this.orientation = orientation;
                // Creates the inset's annotation sequence attribute if the inset data lacks it,
                // since `update` and `reset` cast and use it unconditionally.
                if (!data.contains(7340033)) {
                    data.set(
                        data.infospace().createDataAttribute(7340033)); 
                }
            }

            /// <summary>
            /// The labels follow the orientation the viewport reports for the presentation (its
            /// row and column directions); annotations are cached per viewer under the resolved
            /// labels, so insets showing the same labels share one.
            /// </summary>
            public override void update(bool reset) {

                // A reset request always clears the sequence first; otherwise a hidden inset is
                // only marked dirty and does no work.
                if (reset)
                    this.reset(false);
                else if (!visible) {
                    dirty = true;
                    return;
                }
                if (!orientation.visibleLabel)
                    return;

                Matrix basis = null;
                DataNode state = presentation();
                // The basis is used only when the presentation gives exactly two non-null vectors;
                // otherwise it stays null and every shown label becomes "?".
                Vector[] orient = state == null ? null : (Vector[]) state.aspects(context()).get(537350928);
                if (orient != null && orient.Length == 2 && orient[0] != null && orient[1] != null) {
                    basis = new Matrix(orient[0], orient[1]);
                    basis.transpose();
                }
                // Insets whose presentations resolve to the same labels get the same key, so they
                // can find one cached annotation.
                object key = getHashKey(basis);
                DataSet ga = orientation.cachedAnnotations.get(viewer(), key);
                // On a cache miss, a new annotation is built and its text entries are filled from
                // the key's labels.
                if (ga == null) {
                    OrientationGraphicAnnotation annotation = new OrientationGraphicAnnotation(orientation);
                    annotation.setup((string) key);
                    ga = annotation.data;
                }
                // When the key has changed and the sequence lacks this annotation, the old
                // contents are cleared, then the annotation is cached and added.
                if (annotationKey == null || !annotationKey.Equals(key)) {
                    if (!((SequenceAttribute) data.get(7340033)).contains(ga)) {
                        this.reset(false);
                        orientation.cachedAnnotations.add(viewer(), key, ga);
                        ((SequenceAttribute) data.get(7340033)).add(ga);
                    }
                }
                // Remembering the key lets the next `update` skip the replacement when the labels
                // are unchanged.
                annotationKey = key;
            }

            public override void presentationChanged(object source, StateChangeEvent e) { 
                
                // Only the first matching aspect change triggers an update, and this tag is the
                // same one `update` reads the vectors from.
                for (int i = 0; i < e.size(); ++i) {
                    
                    StateChange c = e.get(i);
                    if (c is AspectStateChange 
                            && ((ContentStateChange) ((AspectStateChange) c)).tag() == 537350928) {
                        
                        update(false);
                        break;
                    }
                }
            }


            private void reset(bool lazy) {
                
                // The cache entry is removed only if it is the annotation this inset currently
                // shows, matched by reference.
                if (data.getDataSetAt(7340033, 0, null) == orientation.cachedAnnotations.get(viewer(), annotationKey)) 
                    orientation.cachedAnnotations.remove(viewer(), annotationKey);
                annotationKey = null;
                
                // A lazy reset forgets the key but leaves the sequence contents in place.
                if (!lazy) {
                    
                    SequenceAttribute seq = (SequenceAttribute) data.get(7340033);
                    while (seq.size() > 0) {
                        seq.remove(0);
                    }
                }
            }

            public override void dispose(bool lazy) { 
                
                base.dispose(lazy);
                // The base disposal runs first, and then the cached annotation and, unless lazy,
                // the sequence are released.
                reset(lazy);
            }
            
            private object getHashKey(lornevia.toolkit.utility.Matrix basis) {
                
                StringBuffer buf = new StringBuffer();
                for (int i = 0; i < 4; ++i) {
                    
                    // Sides are only read up to the list's current size, because `sides` is empty
                    // before the model is set.
                    if (i >= orientation.sides.size())
                        break;
                    
                    if (orientation.sides.get(i) == null)
                        continue;
                    
                    // A side with no label direction, or with no basis, contributes "?", so with
                    // two shown sides and no basis the key is "?" and the delimiter, twice.
                    string label = "?";

                    if (orientation.labelValues.get(i) != null) {

                        Vector dir = decodeBasis((string) orientation.labelValues.get(i));
                        if (basis != null)
                            label = orientation.resolveBasis(basis, dir);
                    }
                    // A delimiter follows each label, including the last, so splitting the key
                    // gives one token per shown side plus a trailing empty one.
                    buf.append(label).append(DELIMITER);
                }
                
                return buf.ToString();
            }
        } // class inset.


        private class OrientationGraphicAnnotation {

            public DataSet data;
            private Orientation orientation;

            public OrientationGraphicAnnotation(Orientation orientation) {

                this.orientation = orientation;
                data = (ContextBroker.infospace()).createDataSet(Dicom.GraphicAnnotation);
                // The text sequence starts empty, and one entry is added per shown side, in side
                // order.
                data.set(7340040, (object) null);
                // The shared template text entry is looked up once and applied to every side's
                // text.
                DataSet d = Activator.seek(orientation.getModel(), Dicom.Text, Model.Text.Template.name, Model.Text.Template.Name);

                for (int side = 0; side < 4; ++side) {
                    
                    if (orientation.sides.get(side) == null)
                        continue;
                    
                    DataSet e = ContextBroker.infospace().createDataSet(Dicom.Text);

                    // The shared label definition is copied before it is merged into e; if no
                    // label exists for a shown side, only the template is applied.
                    DataSet found = Activator.seek(orientation.getModel(), Dicom.Text, Model.Text.Label.name, "#Label." + orientation.sides.get(side));
                    DataSet s = found != null ? (DataSet) found.MemberwiseClone() : null;

                    if (s != null)
                        e.complete(s);
                    e.complete(d);
                    // Each side's text is set to "WINDOW" under this tag before it is appended.
                    e.setAt(7340036, 0, "WINDOW");
                    data.add(7340040, e);
                }
                data.setAt(1074221440, 0, 0);
            }

            public virtual void setup(string key) {

                DataSet[] list =
                    (DataSet[]) data.get(7340040).toArray();

                // Tokens are matched to text entries in the same side order the constructor used,
                // skipping hidden sides on both sides of the match.
                string[] tokens = key.Split(DELIMITER.ToCharArray());
                int ix = 0;
                int tx = 0;
                for (int side = 0; side < 4; ++side) {
                    
                    if (orientation.sides.get(side) == null)
                        continue;
                 
                    // Stops once the text entries or the tokens run out, so a shorter key leaves
                    // the remaining texts unchanged.
                    if (ix >= list.Length || tx >= tokens.Length)
                        break;
                    
                    list[ix++].setAt(7340038, 0, tokens[tx++]);
                }
            }
        } // class.

        public class Model {
            public static readonly string Name = "activator:Orientation";
            public const int value = 0x40075004;
            public static readonly int preset = Activator.Infoset.tag("preset");
            public static readonly int separator = Activator.Infoset.tag("separator");

            /// <summary>
            /// A one-element array serves both as the lazily filled slot and as the lock object.
            /// </summary>
            static private readonly DataSet[] _template = new DataSet[1];

            static public DataSet template() {

               // Double-checked locking loads the template resource only once across threads.
               if (_template[0] == null) {
                  lock (_template) {
                     if (_template[0] == null) {
                        _template[0] = LocaleResourceManager.getTemplate(
                                 java.lang.Class.FromType(typeof(Orientation)),
                                 "Orientation.model",
                                 "Orientation.graft",
                                 "orientation.xml"
                                 );
                     }
                  }
               }
               
               // Each caller gets its own copy, so changes to the returned model never reach the
               // shared template.
               DataSet clone =
                  (DataSet) _template[0].copy();
               return clone;
            }

            public class Preset {
                public const string Name = "activator:Preset";
                public const int name = 0x40075000;
                /// <summary>
                /// This equals `Model.value` and `Text.Label.value`, so presets, sides and label
                /// texts are all read under one tag.
                /// </summary>
                public const int value = 0x40075004;
            }

            public class Text {
                public class Label {
                    public const int name = 0x40075000;
                    public const int value = 0x40075004;
                }
                public class Template {
                    public const int name = 0x40075000;
                    public const string Name = "#Label.Template";
                }
            }
        }
       
        public class ParentlessQualifier : DataDomainSentry.Qualifier {

            private Orientation orientation;

            public ParentlessQualifier(Orientation orientation) {
                this.orientation = orientation;
            }

            public virtual bool belongs(DataSet dataset, DataSet parent) {
                
                // Returns true only when there is no parent data set.
                return 0 != ((parent) != null ? 0 : 1);
            }
        }
        
        public
         Orientation() {
            
            presets = new Status[0]; 
            sides = new java.util.ArrayList(4);
            labelValues = new java.util.ArrayList(4);
            // The default for `degrees` is 5.
            degrees = 5;

            qualifier = new ParentlessQualifier(this);
        }

        private DataDomainSentry.Qualifier qualifier;
    } // orientation.

}  // namespace.
