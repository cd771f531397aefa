using System;
using System.Collections.Generic;

using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;

namespace lornevia.data.imagemanager
{
    /// <summary>
    /// Data transformer.
    /// <para>Constructs a composite data object from a sequence of callbacks.</para>
    /// </summary>
    
    public class CompositeTransformer : DataTransformer {

    /// <summary>
    /// Private tags that carry the frame number and frame bulk; they are collected into frames and
    /// never stored as ordinary attributes.
    /// </summary>
    private const int TAG_FRAME_NUMBER = 0x2001107C;
    private const int TAG_FRAME_BULK   = 0x2001107D;

    private DataSet                 dataSet;
    private int frameNumber;
    /// <summary>
    /// Holds a single Bulk or a Bulk[]; only a single Bulk is filed per frame at the end of a
    /// dataset.
    /// </summary>
    private object /*Bulk or Bulk[]*/ frameBulk;

    private java.util.HashMap frames; 
    private int                     updateCount;
    private java.util.Stack         sequences;
    private int inSequenceCount;

    /// <summary>
    /// When ignoreSequences is true, sequences stays null and attributes inside sequences are
    /// dropped.
    /// </summary>
    public CompositeTransformer (bool ignoreSequences) {
      dataSet = null;
      frameNumber = 1;
      frameBulk = null;
      frames = new java.util.HashMap();
      updateCount = 0;
      sequences = null;
      inSequenceCount = 0;
      if (!ignoreSequences) {
        sequences = new java.util.Stack();
      }
    }

    public DataSet getData () {
      return dataSet;
    }

    public void beginDataset (String type) {
      // Only the first beginDataset creates the data set; later ones reuse it and only reset the
      // frame state.
      if (dataSet == null) {
        dataSet = ContextBroker.infospace().createDataSet(
          Dicom.Image);
      }
      frameNumber = 1;
      frameBulk = null;
    }
    public void endDataset () {
      // A Bulk[] value is not filed here; it survives to endUpdate, which stores it when no frames
      // were collected.
      if (frameBulk != null && frameBulk is Bulk) {
        frames.put(new java.lang.Integer(frameNumber),frameBulk);
        frameBulk = null;
      }
    }
    public bool beginSequence (int tag) {
      // Counted even when sequences are ignored, so addAttribute can tell it is inside one.
      inSequenceCount++;
      if (sequences == null) {
        return true;
      }
      AttributeDefinition def = dataSet.infospace().getAttributeDefinition(tag);
      if (def == null) {
        // A tag without a definition is refused, and the count stays incremented until
        // endSequence.
        sequences.push(dataSet);
        return false;
      } 
      SequenceAttribute seq = (SequenceAttribute)
        dataSet.get(tag);
      if (seq == null) {
        // Ensure only one attribute type, will replace existing
        // sequence attribute with same tag.
        dataSet.set(tag, null);
        seq = (SequenceAttribute)dataSet.get(tag);
      }
      // The parent is pushed so endSequence can restore it; nested attributes then go into the new
      // item.
      sequences.push(dataSet);
      DataSetDefinition ds = null;
      // If nested data sets are defined use the first nested definition,
      // otherwise use the generic "Code" data set definition.
      if(def.getNestedDataSetDefinitions().Length > 0) {
        ds = def.getNestedDataSetDefinitions()[0];
      }
      else {
        ds = def.getInfoset().getDataSetDefinition("Code");
      }
      dataSet = new DataSet(ds);
      seq.add(dataSet);
      return true;
    }
    public void endSequence () { 
      inSequenceCount--;
      if (sequences == null) {
        return;
      }
      if (sequences.size() == 0) {
        // An endSequence with no matching beginSequence fails here instead of popping an empty
        // stack.
        throw new java.lang.IllegalStateException();
      }
      dataSet = (DataSet)sequences.pop();
    }

    public void addAttribute (int tag, object value) { 
      if (sequences == null && inSequenceCount > 0) {
        // Ignore attributes in sequence.
      } else if (tag == TAG_FRAME_NUMBER) {
        if (value is DataAttribute) {
          // Frame numbers order the frames in their array in endUpdate.
          frameNumber = ((java.lang.Number)((DataAttribute)value).getAt(0)).intValue();
        } else if (value is java.lang.Number) {
          frameNumber = ((java.lang.Number)value).intValue();
        } else {
          frameNumber = 1;
        }
      } else if (tag == TAG_FRAME_BULK) {
        if (value is DataAttribute) {
          frameBulk = (Bulk)((DataAttribute)value).getAt(0);
        } else if (value is Bulk) {
          frameBulk = (Bulk)value;
        } else if (value is Bulk[]) {
          frameBulk = value;
        } else {
          frameBulk = null;
        }
      } else if (value is DataAttribute) {
        dataSet.set((DataAttribute)value);
      } else {
        DataEntity entity = dataSet;
        AttributeDefinition def = entity.infoset().getAttributeDefinition(tag);
        if (def == null) {
          // Tags the infoset does not define are skipped silently.
          return; 
        }
        dataSet.set(DataCluster.createAttribute(def,value));
      }
    }

    public void reset () { 
      inSequenceCount = 0;
      dataSet = null;
      frameNumber = 1;
      frameBulk = null;
      frames.clear();
      if (sequences != null) {
        sequences.clear();
      }
    }

    /// <summary>
    /// Nested updates are counted; only the outermost endUpdate stores the frames.
    /// </summary>
    public void beginUpdate () {
      updateCount++;
    }

    public void endUpdate () {
      updateCount--;
      if (updateCount != 0) {
        // block nested updates.
        return;
      }
      
      if (frames.size() > 0) {
        int len = frames.size();
        // The frames fill the slots in the order of their numbers, whatever the numbers are:
        // frames {0,1,2} or {1,2,5} fill a 3-slot array in that order.
        var bulks = new Bulk[len];
        // (create a sorted list of frames.)
        var it = new java.util.TreeMap(frames).keySet().iterator();
        int f = 0;
        while (it.hasNext()) {
          var n = (java.lang.Integer)it.next();
          bulks[f++] = (Bulk)frames.get(n);
        }
        dataSet.set(TAG_FRAME_BULK,bulks);
      } else if (frameBulk != null) {
        dataSet.set(TAG_FRAME_BULK,frameBulk);
      }
      frameNumber = 1;
      frameBulk = null;
      frames.clear();
    }
  }

}
