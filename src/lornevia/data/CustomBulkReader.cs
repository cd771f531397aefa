/*
 * Reads a DICOM channel into a transformer and, for image or frame data sets, can hand the pixel
 * bulk to a Factory instead of loading it. When the bulk path applies, the reader first reads the
 * channel on its own, then transfers to pixel data with this object as transformer. Its callbacks
 * forward to the outer transformer and meanwhile record the modality's terminal definition,
 * sequence depth and top-level SOP Instance UID. If the factory declines, the channel is rewound
 * and read in full. Otherwise read delegates straight to the reader.
 */
using com.ms.vjsharp.cor;

namespace lornevia.data
{
[JavaInterfaces("1;lornevia/data/DataTransformer;")]
public class CustomBulkReader : DataTransformer
{
   /// <summary>
   /// With no factory, read skips the bulk path and reads every channel directly into the
   /// transformer.
   /// </summary>
   private Factory factory;
   private readonly lornevia.data.dicom.codec.DcmChannelReader reader;
   private readonly lornevia.data.dicom.DcmSchema schema;
   /// <summary>
   /// The definition that ends the current modality, set by beginDataset and compared by reference
   /// with the image and frame definitions.
   /// </summary>
   private lornevia.data.model.DataSetDefinition terminal;
   private int depth;
   private DataTransformer outer;
   private string sopInstanceUid;
   /// <summary>
   /// Looked up once for the class; terminal must be one of these two instances before the factory
   /// is tried.
   /// </summary>
   private static lornevia.data.model.DataSetDefinition dsdImage = lornevia.core.ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Image);
   private static lornevia.data.model.DataSetDefinition dsdFrame = lornevia.core.ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Frame);

   public CustomBulkReader(Factory factory, lornevia.data.dicom.codec.DcmChannelReader reader)
      : this(factory, reader, null)
   {
   }
   public CustomBulkReader(Factory factory, lornevia.data.dicom.codec.DcmChannelReader reader, lornevia.data.dicom.DcmSchema schema)
   {
      this.factory = factory;
      this.reader = reader;
      this.schema = (schema == null) ? new lornevia.data.dicom.DcmSchema(lornevia.core.ContextBroker.infospace().getInfosetByPrefix("dicom")) : schema;
   }

   [JavaThrownExceptions("1;java/io/IOException;")]
   public virtual void read(DataTransformer transformer, lornevia.data.dicom.channels.DcmInputChannel channel)
   {
      CustomBulkReader _this = this;
      // The bulk path needs a factory, a DataSource to find the instance node, a seekable channel
      // to rewind and a non-blank URI.
      if (factory != null && transformer is DataSource && channel.canSeek() && hasUri(channel))
      {
         outer = transformer;
                transformer.beginUpdate();
         try
         {
            reader.read(channel);
            // Passes this as the transformer, so callbacks to it reach outer through the methods
            // below and can set terminal and sopInstanceUid before the check.
            lornevia.data.dicom.codec.DcmChannelReader.BulkInfo bi = reader.transferToPixelData(this);
            if (terminal == dsdImage || terminal == dsdFrame)
            {
               if (!factory.create(((DataSource) transformer).sopInstance(sopInstanceUid, 0), bi))
               {
                  // When the factory declines, the channel is rewound to position 0 and read again
                  // in full into the transformer.
                  channel.position(0L);
                  reader.read(transformer, channel);
               }
            }
         }
         finally
         {
                    // Runs even when reading throws: it ends the update and clears the per-read
                    // state so the next read starts fresh.
                    transformer.endUpdate();
	      _this.clear();
         }
      }
      else
      {
         reader.read(transformer, channel);
      }
   }

   private bool hasUri(lornevia.data.dicom.channels.DcmInputChannel channel)
   {
      string src1 =
       channel.uri()
       ;
      // A null, empty or whitespace-only URI counts as absent.
      return src1 != null && src1.Trim().Length > 0;
   }

   public virtual void beginDataset(string type)
   {
      lornevia.data.model.ModalityDefinition modality =
       schema.getModalityDefintion(type)
       ;
      terminal =
      modality.getTerminal().getOrigin()
       ;
      outer.beginDataset(type);
   }

   /// <summary>
   /// Depth counts only sequences the outer transformer accepted.
   /// </summary>
   public virtual bool beginSequence(int tag)
   {
      bool r;
      if (outer.beginSequence(tag))
      {
         depth++;
         r = true;
      }
      else r = false;
      return r;
   }

   public virtual void endSequence()
   {
      depth--;
      outer.endSequence();
   }

   public virtual void addAttribute(int tag, object value)
   {
      // Records only the top-level SOP Instance UID (0008,0018). The same tag inside a sequence
      // item, at depth 1 or more, is forwarded but not stored.
      if (depth == 0 && tag == 0x00080018)
      {
                sopInstanceUid = ((lornevia.data.model.DataAttribute)value).toDcmString();
      }
      outer.addAttribute(tag, value);
   }

   public virtual void reset()
   {
      outer.reset();
   }

   public virtual void endDataset()
   {
      outer.endDataset();
   }

   public virtual void beginUpdate()
   {
            outer.beginUpdate();
   }

   public virtual void endUpdate()
   {
            outer.endUpdate();
   }

   private void clear()
   {
      depth = 0;
      outer = null;
      terminal = null;
      sopInstanceUid = null;
   }

   /// <summary>
   /// create returns true when it has taken over the bulk for the node; false makes read fall back
   /// to a full second pass.
   /// </summary>
   [JavaInterface]
   [JavaFlags(1545)]
   public interface Factory
   {
      [JavaThrownExceptions("1;java/io/IOException;")]
      bool create(lornevia.data.model.DataNode node, lornevia.data.dicom.codec.DcmChannelReader.BulkInfo info);
   }
}

}
