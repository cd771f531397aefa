/*
 * Keeps a filtered, sorted view of the Image and Frame nodes of a connected DataSource and lays
 * them out as a grid of DataPoints. Connecting the scope, matcher or model port sets state and
 * calls reconfigure; the full rebuild runs in reconcile when the outermost update ends. Change
 * events from the scope are applied one image at a time through add and remove. Each Dimension
 * sorts the distinct values of its tags into buckets, and an image's coordinate on that axis is
 * its bucket index. The point map is rebuilt lazily whenever shuffled is set, and presentations
 * are derived on first request and cached per image.
 */
using System;
using java.util;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.xml.xpath;

namespace lornevia.data 
{ 

using DataSet = lornevia.data.model.DataSet;
using DataNode = lornevia.data.model.DataNode;
using DataAttribute = lornevia.data.model.DataAttribute;
using DataEntity = lornevia.data.model.DataEntity;

using Actor = lornevia.core.Actor;
using Portal = lornevia.core.Portal;
using PortalImpl = lornevia.core.PortalImpl;

using ArrayList = java.util.ArrayList;
using Arrays = java.util.Arrays;
using Collections = java.util.Collections;
using Collection = java.util.Collection;
using HashMap = java.util.HashMap;
using Iterator = java.util.Iterator;
using List = java.util.List;
using Map = java.util.Map;

using XPathExpression = lornevia.xml.xpath.XPathExpression;

using Logger = lornevia.util.Logger;

public partial class DataViewActor : DataView, Actor, Portal
  { public const string SCOPE = "#DataScopePort";
    public const string MODEL = "#ModelPort";
    public const string MATCHER = "#MatcherPort";

    // service port interface conformance declarations (for all instances)
    public static readonly Port.Definition[] CONFORMANCE = new Port.Definition[] {
      new Port.Definition(SCOPE, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource)) }),
      new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
      new Port.Definition(MATCHER, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(Matcher)) }) };

    private readonly PortalImpl portal;

    /// <summary>
    /// Starts as one axis of length 0, so an empty view with no dimensions reports rank 1.
    /// </summary>
    private int[] dimlens = new int[1];

    // note the key is the image
    private Map image2tuple = new HashMap();

    // note point is a list of image object indices
    private Map pointMap = new HashMap();

    private readonly ArrayList dimensions = new ArrayList();

    /// <summary>
    /// Keeps the low 32 bits of a long, so -1 read from an attribute becomes 4294967295.
    /// </summary>
    private const long uint32mask = 0x00000000ffffffffL;

    private DataSource dataScope = null;   // data scope to pull from

    private XPathExpression filter = null;    // filtering expression

    /// <summary>
    /// Set when the layout may have moved and point2tuple must rebuild pointMap; reconfigure also
    /// uses it to ask reconcile for a full rebuild.
    /// </summary>
    private bool shuffled = false;

    private readonly DataSource.ChangeListener scopeSink;

    private readonly lornevia.data.model.StateChangeListener modelSink; 
      private Matcher matcher = null;
      private readonly Portal.Listener matcherPortSink;

      /// <summary>
      /// mapper is the one in use; softcopyMapper is the default it falls back to when the scope is
      /// not itself a PresentationMap.
      /// </summary>
      private PresentationMap softcopyMapper, mapper;

    private readonly Portal.Listener scopePortSink; 
    private readonly Portal.Listener modelPortSink;

    private readonly lornevia.data.model.DataSentry modelSentry;

      /// <summary>
      /// Pairs an image with its presentation, which is derived on demand and cached in state.
      /// </summary>
      private sealed class Tuple 
        { public readonly DataNode image;
          public DataNode state;

          public Tuple(DataNode image) { this.image = image; }
        }

      /// <summary>
      /// One sorted axis of the grid. Images that give equal values share a bucket, and the
      /// bucket's position in the sorted list is the coordinate.
      /// </summary>
      private sealed class Dimension 
        { public readonly int[]  tags;
          public readonly int[] index;
          public readonly int[] sign;

          internal readonly List buckets = new ArrayList();
          internal readonly Map image2value = new HashMap();

          /// <summary>
          /// Copies index up to the tag count and pads missing slots with 0. Signs default to 1 and
          /// become -1 where ascending is 0. With two tags, index {3} and ascending {0}, this gives
          /// index {3,0} and sign {-1,1}.
          /// </summary>
          public Dimension(int[] tags, int[] index, int[] ascending) 
            { this.tags = tags;
              int width;
              java.lang.System.arraycopy(index, 0, this.index = new int[width = tags.Length], 0, width >= index.Length ? index.Length : width);
              Arrays.fill(sign = new int[width = tags.Length], 1);
              for (int i = 0; i < width && i < ascending.Length; ++i) sign[i] = ascending[i] != 0 ? 1 : -1;
            }

          public void clear() { buckets.clear(); image2value.clear(); }

     /// <summary>
     /// Rebuilds from scratch. An image already seen in the collection is skipped, and each
     /// distinct Value gets one bucket counting its images. The sort at the end is what allows the
     /// binary searches in indexOf.
     /// </summary>
     internal void setup(Collection images)
            { this.clear();
              Map unique = new HashMap();
              for (Iterator i = images.iterator(); i.hasNext(); )  
                { DataNode image = (DataNode) i.next();
                  Value value = (Value) image2value.get(image); if (value != null) continue;
                  image2value.put(image, value = new Value(this, image));
                  Bucket bucket = (Bucket) unique.get(value);
                  if (bucket != null) bucket.count = bucket.count + 1;
                  else { unique.put(value, bucket = new Bucket(this, value)); buckets.add(bucket); }
                }
              Collections.sort(buckets);
            }

          public int length() { return buckets.size(); }
          /// <summary>
          /// Looks up the image's cached Value and binary-searches the sorted buckets for it.
          /// Bucket.compareTo accepts a Value as the key.
          /// </summary>
          public int indexOf(DataNode image) 
            { int index = Collections.binarySearch(buckets, image2value.get(image));
              return index;
            }
          public int indexOf(Value value)
            { int index = Collections.binarySearch(buckets, value);
              return index;
            }

          /// <summary>
          /// Returns true only when a new bucket is inserted, because only then do later buckets
          /// shift to new indices. It returns false when the image is already present or when it
          /// joins an existing bucket, which then counts one more image.
          /// </summary>
          public bool add(DataNode image) 
            { Value value = (Value) image2value.get(image);
              if (value != null) return false;

              image2value.put(image, value = new Value(this, image));
              int index = this.indexOf(value);
              if (index < 0) { buckets.add(-index - 1, new Bucket(this, value)); return true; }
              ((Bucket) buckets.get(index)).count = ((Bucket) buckets.get(index)).count + 1;
              return false;
            }
          /// <summary>
          /// Returns true whenever the image was present, even if its bucket survives. The bucket
          /// is dropped only when its count reaches 0.
          /// </summary>
          public bool remove(DataNode image)
            { Value value = (Value) image2value.get(image);
              if (value == null) return false;

              int index = this.indexOf(value);
              Bucket bucket = (Bucket) buckets.get(index);
              image2value.remove(image);
              if (--bucket.count == 0) buckets.remove(index);
              return true;
            }

    /// <summary>
    /// Tuple of attribute values for one image across a dimension's tags. Equality is defined by
    /// compareTo returning 0, and the hash is built to agree with it.
    /// </summary>
    internal sealed class Value : java.lang.Comparable
      {
        private readonly object[] values;
        private readonly int hashCode;

        private DataViewActor.Dimension dimension;
        public override int GetHashCode() { return this.hashCode; }
        public override bool Equals(object obj) { return this.compareTo(obj) == 0; }
        public Value(DataViewActor.Dimension dimension, DataNode image) {
          this.dimension = dimension;

          this.values = new object[dimension.tags.Length];

          // Hash starts at 17 and mixes each found value as 37*h + hash. Strings use their own
          // hash, and a missing value multiplies by 37.
          int h = 17;
          for (int i = 0; i < dimension.tags.Length; ++i) { int tag = dimension.tags[i], slot = dimension.index[i];
              // Walks from the image up through its parents and uses the nearest node that carries
              // the tag.
              for (DataNode data = image; data != null; data = data.getParent()) { DataAttribute attr = data.get(tag); if (attr == null) continue;
                // A negative slot takes the whole attribute as the value and hashes every element
                // of it.
                if (slot < 0) { 
                    if (attr.size() > 0) { for (int c = 0; c < attr.size(); ++c) { object o = attr.getAt(c); h = 37 * h + (o != null ? (o is string ? ((string) o).GetHashCode() : o.GetHashCode()) : 0); }
                        } else h = 37 * h;
                    values[i] = attr;
                    break; }
                object value = slot >= attr.size() ? null : attr.getAt(slot);
                // When the attribute's type code is 16, the value is masked to its low 32 bits
                // before being stored as a long.
                if (value != null && attr.typeCode() == 16) value = new java.lang.Long(((java.lang.Number) value).longValue() & uint32mask);
                if (value != null) h = 37 * h + (value is string ? ((string) value).GetHashCode() : value.GetHashCode());
                values[i] = value;
                break;
              }
              if (values[i] == null) h *= 37;  
            } 
          this.hashCode = h;
        }

        public int compareTo(object o) 
          { Value key = (Value) o;
            int result = 0;
            // Compares tag by tag until one differs, and multiplies each result by that tag's sign
            // so a descending tag flips the order.
            for (int i = 0; result == 0 && i < this.dimension.tags.Length; ++i)
              { object value1 = values[i], value2 = key.values[i];
                bool cmp1 = isComparable(value1), cmp2 = isComparable(value2);

                int sign = this.dimension.sign[i];
                // A comparable value sorts after a null one. When neither value is comparable,
                // nulls go first and equal references compare as 0. Other pairs are ordered by
                // identity hash, which is consistent only within one run.
                if (cmp1) result = ((value2 == null) ? 1 : compare(value1, value2)) * sign;
                else if (cmp2) result = ((value1 == null) ? -1 : compare(value1, value2)) * sign;
                else result = (value1 != value2) ? ((value1 == null) ? sign : (value2 == null) ? -sign : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(value1).CompareTo(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(value2)) * sign) : 0;
              }
            return result;
          }

        private static bool isComparable(object o) { return (o is java.lang.Comparable) || (o is IComparable); }

        /// <summary>
        /// Prefers java.lang.Comparable, compares two strings by ordinal character codes, and
        /// otherwise uses IComparable.
        /// </summary>
        private static int compare(object o1, object o2)
          { if (o1 is java.lang.Comparable) return ((java.lang.Comparable) o1).compareTo(o2);
            if ((o1 is string) && (o2 is string)) return string.CompareOrdinal((string) o1, (string) o2);
            return ((IComparable) o1).CompareTo(o2);
          }
      }

    /// <summary>
    /// Counts how many images share one Value. It starts at 1 for the image that created it.
    /// </summary>
    internal sealed class Bucket : java.lang.Comparable
      { private Value value;
        public int count;
        private DataViewActor.Dimension dimension;
        public Bucket(DataViewActor.Dimension dimension, DataViewActor.Dimension.Value value) { this.dimension = dimension;
            this.value = value; this.count = 1; }

        /// <summary>
        /// Accepts either another Bucket or a bare Value, so binary searches can use a Value as the
        /// key. Any other argument throws.
        /// </summary>
        public int compareTo(object o)
          { int result = (o is Bucket) ? this.value.compareTo(((Bucket) o).value) : (o is Value) ? this.value.compareTo(o) : 
              throw new java.lang.IllegalArgumentException();
            return result;
          }
      }

    }

  /// <summary>
  /// The sinks and mappers are created before the listeners are attached to the ports and the
  /// sentry, so every listener exists before any event can reach it.
  /// </summary>
  public DataViewActor() 
    { portal = new PortalImpl(this, CONFORMANCE);
      scopeSink = new ScopeChangeSink(this);
      modelSink = new ModelChangeSink(this);
      matcherPortSink = new MatcherPortListener(this);
      softcopyMapper = new SoftcopyMapper(this);
      mapper = softcopyMapper;
      scopePortSink = new ScopePortListener(this);
      modelPortSink = new ModelPortListener(this);
      modelSentry = new lornevia.data.model.DataDomainSentry(new ModelQualifier(this));
      portal.port(SCOPE).addListener(scopePortSink); portal.port(MODEL).addListener(modelPortSink); portal.port(MATCHER).addListener(matcherPortSink); modelSentry.addListener(modelSink); }

    /// <summary>
    /// Connecting through the port runs ScopePortListener.connected, which loads the scope's
    /// content.
    /// </summary>
    public DataViewActor(DataSource scope) : this() { if (scope != null) this.port(SCOPE).connect(scope); }

    /// <summary>
    /// Tag numbers under which the model and its dimension data sets store their settings. They are
    /// read by getTagArray and written by addDimension.
    /// </summary>
    public class Model
      { public const int filter = 537350310;
        public const int dimensionSequence = 537350312;

    public class Dimension
      { public static readonly string Name = Dicom.Dimension;
        public const int sortingTag = 537350313;
        public const int sortingTagName = 537350319;
        public const int sortingIndex = 537350314;
        public const int sortingOrder = 537350315;
        /// <summary>
        /// ASCENDING and DESCENDING match the Dimension constructor, which treats any non-zero
        /// order as ascending.
        /// </summary>
        public const int ASCENDING = 1, DESCENDING = 0;
      }
      }

    public override int rank() { return this.dimlens.Length; }
    public override int length(int dim) { return this.dimlens[dim]; }

      /// <summary>
      /// A point whose rank differs from the view's gives null. Looking up a point may rebuild the
      /// point map first.
      /// </summary>
      public override DataNode image(DataPoint point)
        { Tuple tuple = ((point != null) && (point.rank() == this.rank())) ? (Tuple) this.point2tuple().get(point) : null;
          return tuple != null ? tuple.image : null;
        }  
      public override DataNode presentation(DataPoint point)
        { return ((point != null) && (point.rank() == this.rank())) ? this.presentation((Tuple) this.point2tuple().get(point)) : null;
        }
      /// <summary>
      /// Derives the presentation through the current mapper only once and then returns the cached
      /// copy.
      /// </summary>
      private DataNode presentation(Tuple tuple)
        { if (tuple == null) return null;
          if (tuple.state != null) return tuple.state;
          return tuple.state = this.mapper.presentation(tuple.image);
        }
      public override DataNode image(String sopRef) 
        { return (this.dataScope == null) ? null : this.sopInstance(new SopReference(sopRef)); }
      /// <summary>
      /// Resolves the reference through the scope, then returns the node only if it is part of this
      /// view.
      /// </summary>
      public override DataNode sopInstance(SopReference sopref)
        { DataNode inst;
          return (this.dataScope == null) ? null : 
            (this.image2tuple.get(inst = this.dataScope.sopInstance(sopref)) != null ? inst : null);
        }
      public override DataNode presentation(DataNode image) 
        { return this.presentation((Tuple) this.image2tuple.get(image)); }

      public override bool contains(DataNode image) { return this.image2tuple.containsKey(image); }
      public virtual bool isPresentationMapped(DataNode image)
        { Tuple tuple = (Tuple) this.image2tuple.get(image); return (tuple != null) && (tuple.state != null); }
      public virtual DataSource scope() { return this.dataScope; }

      public override Infospace infospace() { return (this.dataScope == null) ? null : this.dataScope.infospace(); }
      public override java.util.Collection content() { return Collections.unmodifiableCollection(this.image2tuple.keySet()); }
 
        /// <summary>
        /// Reconciles before the base class closes the update, so changes recorded by the rebuild
        /// belong to this update.
        /// </summary>
        public override void endUpdate() { this.reconcile(true); base.endUpdate(); }

      private DataViewActor.Dimension dimension(int i) { return (DataViewActor.Dimension) this.dimensions.get(i); }
      /// <summary>
      /// With no dimensions, points are numbered 0..n-1 in the map's iteration order. Otherwise
      /// each image's coordinate on each axis is its bucket index in that dimension. The map is
      /// stored on the final axis.
      /// </summary>
      private Map point2tuple()
        { if (!this.shuffled) return this.pointMap;
          this.pointMap = new HashMap();
          int rank = this.dimensions.size();
          if (rank == 0) { // simpler case, list of images
              int count = 0;
              for (Iterator i = this.image2tuple.keySet().iterator(); i.hasNext(); )  
                { DataNode image = (DataNode) i.next(); // not sure we need in any particular order
                  this.pointMap.put(new DataPoint(count++), this.image2tuple.get(image));
                }
            }
          else
            { int[] indices = new int[rank];
              for (Iterator i = this.image2tuple.keySet().iterator(); i.hasNext(); )
                { DataNode image = (DataNode) i.next();
                  for (int d = 0; d < rank; ++d) 
                    { DataViewActor.Dimension dim = this.dimension(d);
                      indices[d] = dim.indexOf(image);
                      if (d + 1 == rank) { this.pointMap.put(new DataPoint(indices), this.image2tuple.get(image)); }
                    }
                }
            }
          this.shuffled = false;
          return this.pointMap;
        }

      /// <summary>
      /// Only marks the view. reconcile(false) never rebuilds, so the work happens at the enclosing
      /// endUpdate.
      /// </summary>
      private void reconfigure()
        { this.shuffled = true;
          this.reconcile(false);
        }

      private void reconcile(bool force)
        { if (!this.shuffled) return;
          // Rebuilds only when forced and deferral() equals 1. Its own beginUpdate/endUpdate pair
          // groups the changes it records.
          if (this.deferral() == 1 && force) { beginUpdate(); try {
              if (this.dataScope != null)
                { Map old = this.image2tuple;
                  this.image2tuple = new HashMap();
                  pointMap.clear();
                  for (Iterator i = this.dataScope.content().iterator(); i.hasNext(); )  
                    { DataNode image = (DataNode) i.next(); 
                      if (!this.isMatch(image)) continue;
                      Tuple tuple = (Tuple) old.get(image); if (tuple == null) tuple = new Tuple(image);
                      this.image2tuple.put(image, tuple);
                    }

                  int rank = this.dimensions.size();
                  if (rank == 0)
                    { this.dimlens = new int[]{this.image2tuple.size()};
                      recordChanges(this.image2tuple, old);
                    }
                  else 
                    { this.dimlens = new int[rank];
                      for (int i = 0; i < rank; ++i) { 
                          Dimension dimension = this.dimension(i); 
                          dimension.setup(this.image2tuple.keySet()); this.dimlens[i] = dimension.length(); }
                      recordChanges(this.image2tuple, old);
                      // With dimensions, a Modified change is also recorded, because coordinates
                      // may have moved even for images that stayed.
                      recordChange(model.StateTransition.Modified, null);
                    }
                }
              else 
                { bool bNotEmpty = this.image2tuple.size() > 0;
                  this.image2tuple.clear();
                  pointMap.clear();
                  int rank = this.dimensions.size();
                  if (rank == 0) this.dimlens = new int[1];
                  else { this.dimlens = new int[rank]; for (int i = 0; i < rank; ++i) this.dimension(i).clear(); }
                  // A Reset is recorded only if the view held images, so clearing an empty view
                  // records nothing.
                  if (bNotEmpty) { clearChanges(); recordChange(model.StateTransition.Reset, null); }
                }
              } finally { endUpdate(); }
            }
        }


      private void add(DataNode image)
        { if (image == null) return;
          if (!isMatch(image)) return;

          Tuple tuple = (Tuple) this.image2tuple.get(image); if (tuple != null) return;
          this.image2tuple.put(image, tuple = new Tuple(image));

          int rank = this.dimensions.size();
          // With no dimensions, the new image becomes the last point, at index size-1.
          if (rank == 0) { this.dimlens[0] = this.image2tuple.size(); this.pointMap.put(new DataPoint(this.dimlens[0] - 1), tuple); this.shuffled = true; }
          else 
             for (int i = 0; i < rank; ++i) { DataViewActor.Dimension dimension = this.dimension(i); dimension.add(image); this.dimlens[i] = dimension.length(); }
          this.shuffled = true;
          recordChange(model.StateTransition.Added, image); // not needed unless actual change (but careful for collection create)

          return;
        }

      private void remove(DataNode image)
        { if (image == null) return;

          Tuple tuple = (Tuple) this.image2tuple.get(image); if (tuple == null) return;
          this.image2tuple.remove(image);

          int rank = this.dimensions.size();
          if (rank == 0) { this.dimlens[0] = this.image2tuple.size(); this.shuffled = true; }
          else 
            for (int i = 0; i < rank; ++i) { DataViewActor.Dimension dimension = this.dimension(i); this.shuffled = dimension.remove(image) || this.shuffled; }
          recordChange(model.StateTransition.Removed, image);

          return;
        }

      /// <summary>
      /// Only nodes named Image or Frame qualify. A connected matcher takes precedence over the
      /// filter, and with neither, every such node matches.
      /// </summary>
      private bool isMatch(DataNode image) 
        { return (image == null) ? false : ((image.name() == Dicom.Image) || (image.name() == Dicom.Frame)) && 
            ((this.matcher != null) ? this.matcher.isMatch(image) : ((this.filter == null) || (image.select(this.filter).Length > 0)));
        }

      private int[] getIntArray(DataSet dim, int tag) 
        { DataAttribute attr = dim.get(tag); return (attr == null) ? new int[0] : (int[]) attr.toArray(); }
      /// <summary>
      /// Names are trimmed, then read in one of three ways: a name with ':' after its first
      /// character is resolved through the infospace, a name with a "0x" prefix is parsed as hex
      /// ("0x10" gives 16), and anything else is parsed as decimal.
      /// </summary>
      private int[] getTagArray(DataSet dim)
        { if (!dim.includes(Model.Dimension.sortingTagName)) return this.getIntArray(dim, Model.Dimension.sortingTag);
          StringAttribute name = (StringAttribute) dim.get(Model.Dimension.sortingTagName);
          int[] tags = new int[name.size()];
          for (int i = 0; i < tags.Length; ++i) 
            { string tag = name.get(i).Trim();
              tags[i] = (tag.IndexOf(':') > 0) ? ContextBroker.infospace().getAttributeDefinition(tag).getTag() :
                (tag.StartsWith("0x")) ? java.lang.Integer.parseInt(tag.Substring(2), 16) : java.lang.Integer.parseInt(tag);
            }
          return tags;
        }

    private lornevia.util.Logger logger() { return Logger.getLogger("lornevia.data"); }     

      /** Actor Interface **/

  public virtual Iterator ports() { return this.portal.ports(); }
  public virtual Port port(string name) { return this.portal.port(name); }
  public virtual void addPort(Port.Definition defn) { this.portal.addPort(defn); }
  public virtual bool containsPort(String role) { return this.portal.containsPort(role); }
  /// <summary>
  /// The update bracket makes any reconfiguration requested during portal.clear wait until the
  /// bracket closes.
  /// </summary>
  public virtual void clear() { this.beginUpdate(); this.portal.clear(); this.endUpdate(); }

  public virtual void addListener(Portal.Listener listener) { this.portal.addListener(listener); }
  public virtual void removeListener(Portal.Listener listener) { this.portal.removeListener(listener); }

  public virtual DataSet getModel() { return this.modelSentry.getDataSet(); }
  /// <summary>
  /// Returns early when the model is already set. Otherwise it disconnects the old model before
  /// connecting the new one, inside one update.
  /// </summary>
  public virtual void setModel(DataSet model)
    { DataSet extant = this.getModel(); if (extant == model) return;
      this.beginUpdate(); try {
        if (extant != null) this.port(MODEL).disconnect(extant);
        if (model != null) this.port(MODEL).connect(model);
      } finally { this.endUpdate(); }
    }

  /// <summary>
  /// With a null model, creates a Config.Element data set. It then appends a Dimension data set
  /// holding the tag, index and order arrays under the dimension sequence.
  /// </summary>
  public static DataSet addDimension(DataSet model, int[] tags, int[] index, int[] ascending)
    { // hm, should create data attributes for legibility
      if (model == null) model = ContextBroker.infospace().createDataSet(Config.Element);
      DataSet dim = model.infospace().createDataSet(Dicom.Dimension);
      dim.set(Model.Dimension.sortingTag, tags); dim.set(Model.Dimension.sortingIndex, index); dim.set(Model.Dimension.sortingOrder, ascending);
      model.add(Model.dimensionSequence, dim);
      return model;
    }

  /// <summary>
  /// Wraps the single tag, index and order in one-element arrays, with the bool order becoming 1 or
  /// 0.
  /// </summary>
  public static DataSet addDimension(DataSet model, int tag, int index, bool ascending)
    { return DataViewActor.addDimension(model, new int[]{ tag }, new int[]{ index }, new int[]{ ascending ? 1 : 0 }); }

  /// <summary>
  /// When connected on the matcher port, decides which images belong in the view in place of the
  /// filter expression.
  /// </summary>
  public interface Matcher 
    {
      bool isMatch(DataNode node);
    }

  #region Service Ports

      private sealed class ScopeChangeSink : DataSource.ChangeListener {
          private DataViewActor actor;
          /// <summary>
          /// Applies each change in order within one update. A non-matching non-null node is
          /// skipped, and a Modified change with a node is ignored. Any other change asks for a
          /// full rebuild and drops the remaining changes, because the rebuild covers them.
          /// </summary>
          public void occurred(DataSource sender, DataSource.ChangeEvent @event) {
            this.actor.beginUpdate();
            try {
            for (int i = 0; i < @event.size(); ++i)  
              { DataSource.Change change = @event.get(i); DataNode image = change.node();
              if ((image != null) && !this.actor.isMatch(image)) continue;
              StateTransition transition = change.transition();
              if (transition == lornevia.data.model.StateTransition.Added) this.actor.add(image);
              else if (transition == lornevia.data.model.StateTransition.Removed) this.actor.remove(image);
              else if ((transition == lornevia.data.model.StateTransition.Modified) && (image != null)) continue;
              else { this.actor.reconfigure(); return; }
              }
            } finally { this.actor.endUpdate(); }
          }
          public ScopeChangeSink(DataViewActor actor) { this.actor = actor; }
      }

public sealed partial class ModelChangeSink : lornevia.data.model.StateChangeListener {
 private DataViewActor actor;
public ModelChangeSink(DataViewActor actor) { this.actor = actor; }
}

      private sealed class MatcherPortListener : Portal.Listener { 
         private DataViewActor actor;
        /// <summary>
        /// The matcher replaces filtering at once, and the rebuild runs when this update ends.
        /// </summary>
        public void connected(lornevia.core.Pin connection) { this.actor.beginUpdate(); this.actor.matcher = (DataViewActor.Matcher) connection.wire(); 
this.actor.reconfigure(); this.actor.endUpdate(); }
        public void disconnected(lornevia.core.Pin connection) { this.actor.beginUpdate(); this.actor.matcher = null; this.actor.reconfigure(); this.actor.endUpdate(); }
        public MatcherPortListener(DataViewActor actor) { this.actor = actor; }
      }

    private sealed class SoftcopyMapper : PresentationMap { 
        private DataViewActor actor;
      /// <summary>
      /// Default mapper, which derives the presentation from the image.
      /// </summary>
      public DataNode presentation(DataNode image) { return SoftcopyPresentation.derive(image); }
      public SoftcopyMapper(DataViewActor actor) { this.actor = actor; }
    }

      private sealed class ScopePortListener : Portal.Listener { 
          private DataViewActor actor;
        /// <summary>
        /// dataScope is assigned even when the wire is null. The mapper, listener and rebuild are
        /// set up only for a non-null scope.
        /// </summary>
        public void connected(lornevia.core.Pin connection) 
          { this.actor.dataScope = (DataSource) connection.wire();
            if (this.actor.dataScope != null) {
            // A scope that is itself a PresentationMap supplies the presentations; otherwise the
            // softcopy mapper is used.
            this.actor.beginUpdate(); this.actor.mapper = this.actor.dataScope is PresentationMap ? ((PresentationMap) this.actor.dataScope) : this.actor.softcopyMapper; 
              this.actor.dataScope.addListener(actor.scopeSink); this.actor.reconfigure(); this.actor.endUpdate(); }
          }
        public void disconnected(lornevia.core.Pin connection)
          { if (this.actor.dataScope != null) {
              this.actor.beginUpdate(); 
              // The listener is removed before the scope reference is cleared, and the default
              // mapper is restored.
              this.actor.dataScope.removeListener(this.actor.scopeSink); this.actor.dataScope = null; this.actor.mapper = this.actor.softcopyMapper;
              this.actor.reconfigure(); this.actor.endUpdate(); 
            }
          }
        public ScopePortListener(DataViewActor actor) { this.actor = actor; }
      }

      private sealed class ModelPortListener : Portal.Listener { 
         private DataViewActor actor;
        /// <summary>
        /// Points the sentry at the new model and relays a null event to it.
        /// </summary>
        public void connected(lornevia.core.Pin pin) 
          { DataSet model = (DataSet) pin.wire();
            this.actor.modelSentry.setDataSet(model);
            this.actor.modelSentry.relay((lornevia.data.model.StateChangeEvent) null);
          }
        /// <summary>
        /// Clears the sentry's data set and notifies the model sink directly with a null event.
        /// </summary>
        public void disconnected(lornevia.core.Pin pin) { this.actor.modelSentry.setDataSet(null); this.actor.modelSink.occurred(this.actor.modelSentry, null); }
        public ModelPortListener(DataViewActor actor) { this.actor = actor; }
      }

    private sealed class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier { 
          private DataViewActor actor;
        /// <summary>
        /// Accepts every candidate, so the sentry covers any data set under the model.
        /// </summary>
        public bool belongs(DataSet candidate, DataSet parent) { return true; }
        public ModelQualifier(DataViewActor actor) { this.actor = actor; }
    }

  #endregion

  }
}
