namespace lornevia.data.dicom.codec
{

   using com.ms.vjsharp.cor;
   using java.nio;
   using java.nio.channels;
   using java.nio.channels.spi;
   using java.util;

   /// <summary>
   /// A <tt>DcmChannelEncoder</tt> writes and encodes a DICOM-Dataset to a channel. It reorder DICOM element if necessary, e.g. 
   /// to write the elements in a sequence in ascending tag order and it encodes the length of the DICOM groups correct. Moreover it 
   /// calculates the length of item- and sequence-elements before it writes the dataset to the channel and supports PixelData frame offsets. In this 
   /// case the offset table will be corrected separately, because its length fits the values of the offsets calculated after all 
   /// DICOM-elements of the PixelData sequence are written. 
   /// <para>
   /// A <tt>DcmChannelEncoder</tt> allows the automatic calculation of the itemlength of sequence items and of the sequence length. 
   /// Default is, that no item length is calculated. The time to decode a dataset will be signifikant grown by the usage of this flag. 
   /// By default the decoder don't calculate the item length. 
   /// 
   /// <DD>
   /// A <tt>DcmChannelEncoder</tt> is used to encode a DICOM-Dataset. It is an intermediate object between any client application and the 
   /// output channel. Any DICOM-Dataset element which shall be written to the target output channel have to be added to 
   /// the encoder using the method <tt>writeNext()</tt>. The last member of the dataset have to be specified with a <tt>writeNext()</tt> 
   /// statement with true as last-parameter. In this case the encoder writes the complete dataset to the channel. 
   /// <DD>
   /// The client application have to use the <tt>flushOutput()</tt> function of the <tt>DcmChannelEncoder</tt> to flush the content of the output 
   /// buffer to the target channel. The encoder object need to be reseted before the next dataset can be encoded. 
   /// </para>
   /// </summary>
   public class DcmChannelEncoder : DcmChannelCodec
   {
      /// <summary>
      /// Creates a <tt>DcmChannelEncoder</tt> object to write and encode the DICOM-dataset to the channel. 
      /// </summary>
      /// <param name="output">
      /// destination channel
      /// </param>
      public DcmChannelEncoder(java.nio.channels.WritableByteChannel output) : base()
      {
         this.writeState = WriteState.INITIAL;
         this.encoding = Encoding.ImplicitLittleEndian;
         this.transferSyntUid = encoding.uid;
         this.writingMultiset = false;
         this.calculateItemSeqLength = false;
         this.root = new DataElementNode(this, null);
         this.pixelInfo = new PixelInfo();
         // The preamble buffer holds 128 bytes, which stay zero, followed by a 4-byte marker
         // written little endian. That is 132 bytes in total.
         PREAMBLE_OFFSET = 128;
         pixelElement = null;
         parent = root;
         // Every write goes through a 16 KB cache. Data reaches the channel only on flushOutput,
         // on the last element or at close.
         this.output = new WriteCache(output);
         headerBuffer = ByteBuffer.allocate(12);
         const int DICM = 1296255300;
         int preambleLength = PREAMBLE_OFFSET + 4;
         preambleBuffer = ByteBuffer.allocate(preambleLength);
         preambleBuffer.order(ByteOrder.LITTLE_ENDIAN);
         preambleBuffer.position(PREAMBLE_OFFSET);
         preambleBuffer.putInt(DICM);
         preambleBuffer.rewind();
      }

      /// <summary>
      /// Gets the current level of the DICOM group hierarchy. 
      /// </summary>
      /// <returns>
      /// current level of DICOM group hierarchy.
      /// </returns>
      public virtual int getCurrentLevel()
      {
         return currentLevel;
      }

      /// <summary>
      /// Checks whether the encoder calculates the contentlength of itemtag-group and sequence-tag. 
      /// If false (the default) the length calculation will be skipped, which results in performance gain.
      /// </summary>
      /// <returns>
      /// state of the calculation flag
      /// </returns>
      public virtual bool isCalculateItemSeqLength()
      {
         return calculateItemSeqLength;
      }

      /// <summary>
      /// Sets a flag, which specifies if the content length of a sequence-tag or a itemtag will be calculated by the encoder. 
      /// </summary>
      /// <param name="calculateItemSeqLength">
      /// </param>
      public virtual void setCalculateItemSeqLength(bool calculateItemSeqLength)
      {
         this.calculateItemSeqLength = calculateItemSeqLength;
      }

      public virtual PixelInfo getPixelInfo()
      {
         return pixelInfo;
      }

      /// <summary>
      /// Sets the transfer synatx UID to be used for encoding the data.
      /// </summary>
      /// <param name="transferSyntUid">
      /// the UID denoting the transfer syntax encoding
      /// </param>
      public virtual void setTransferSyntUid(string transferSyntUid)
      {
         this.transferSyntUid = transferSyntUid;
         encoding = Encoding.fromString(transferSyntUid);
      }

      /// <summary>
      /// Gets the transfer synatx UID.
      /// </summary>
      /// <returns>
      /// the UID denoting the transfer synatx UID.
      /// <DD>
      /// Default value is the ImplicitVRLittleEndian  
      /// </returns>
      public virtual string getTransferSyntUid()
      {
         return transferSyntUid;
      }

      /// <summary>
      /// Sets the file meta information version. 
      /// <DD>
      /// <quote>
      /// '@GrE; First byte: Always 0<BR>'@GrE; Second byte: Always 1<DD>
      /// </quote>
      /// </summary>
      /// <param name="metaInfoVersion">
      /// </param>
      public virtual void setFileMetaInfoVersion(sbyte[] metaInfoVersion)
      {
         this.metaInformationVersion = metaInfoVersion;
      }

      public virtual sbyte[] getFileMetaInfoVersion()
      {
         return metaInformationVersion;
      }

      public virtual void setWritingMultiset(bool multiset)
      {
         writingMultiset = multiset;
      }

      public virtual bool getWritingMultiset()
      {
         return writingMultiset;
      }

      private DcmChannelEncoder.WriteState writeState;

      private DcmChannelCodec.Encoding encoding;

      private string transferSyntUid;

      private sbyte[] metaInformationVersion;

      private bool writingMultiset;

      private bool calculateItemSeqLength;

      private DcmChannelEncoder.DataElementNode root;

      private DcmChannelEncoder.DataElementNode parent;

      private int currentLevel;

      private java.nio.channels.WritableByteChannel output;

      private DcmChannelCodec.PixelInfo pixelInfo;

      private java.nio.ByteBuffer preambleBuffer;

      private java.nio.ByteBuffer headerBuffer;

      private int PREAMBLE_OFFSET;

      // the node of the pixel data element, once it has been added
      private DcmChannelEncoder.DataElementNode pixelElement;

      [JavaFlags(8)]
      public static DcmChannelCodec.DataElement seqDelimitation = new DataElement(DataElement.SEQ_DELIMITATION_ITEM_TAG, 0, 0L, 0L);

      [JavaFlags(8)]
      public static DcmChannelCodec.DataElement itemDelimitation = new DataElement(DataElement.ITEM_DELIMITATION_ITEM_TAG, 0, 0L, 0L);

      [JavaFlags(8)]
      public static DcmChannelCodec.DataElement datasetEnd = new DataElement(DataElement.DATASET_END_TAG, 0, 0L, 0L);

      [JavaFlags(4)]
      public virtual java.nio.channels.WritableByteChannel getOutput()
      {
         return output;
      }

      /// <summary>
      /// Reset this <tt>DcmEncoder</tt> to prepare writing the next dataset. 
      /// </summary>
      public virtual void reset()
      {
         // Multiset mode, the item and sequence length flag and the output channel are kept across
         // a reset. Everything else describing the dataset is reset.
         preambleBuffer.rewind();
         currentLevel = 0;
         writeState = WriteState.INITIAL;
         root = new DataElementNode(this, null);
         parent = root;
         pixelElement = null;
         encoding = Encoding.ImplicitLittleEndian;
         transferSyntUid = encoding.uid;
         metaInformationVersion = null;
         pixelInfo = new PixelInfo();
      }

      /// <exception cref="java.io.IOException">if an I/O error occurs
      /// </exception>
      [JavaThrownExceptions("1;java/io/IOException;")]
      [JavaFlags(4)]
      public virtual void WritePreamble()
      {
         if (!(writeState == WriteState.INITIAL))
            throw new java.io.IOException("WritePreamble(): Invalid write state");
         if (!output.isOpen())
         {
            writeState = WriteState.CLOSED;
            throw new ClosedChannelException();
         }
         // In multiset mode the 128-byte preamble is skipped, and only the 4-byte marker is
         // written before each following dataset's meta information.
         if (writingMultiset)
         {
            preambleBuffer.position(PREAMBLE_OFFSET);
         }
         output.write(preambleBuffer);
         // The buffer is rewound so that the next dataset writes the preamble again from the
         // start.
         preambleBuffer.rewind();
      }

      /// <exception cref="java.io.IOException">if an I/O error occurs
      /// </exception>
      [JavaThrownExceptions("1;java/io/IOException;")]
      [JavaFlags(4)]
      public virtual void WriteElement(DataElement element)
      {
         Encoding enc = encoding;
         // Group 2 is always written with explicit VR little endian, whatever the transfer syntax.
         // calcHeaderLength has to make the same choice so that the sizes agree.
         if (element.getGroup() == 2)
         {

            // group 2 of file meta info is always little endian explicit
            enc = Encoding.LittleEndian;
         }

         headerBuffer.clear();
         headerBuffer.order((enc == Encoding.BigEndian ? ByteOrder.BIG_ENDIAN : ByteOrder.LITTLE_ENDIAN));
         if (element.isImplicitHeader() || enc == Encoding.ImplicitLittleEndian)
         {
            {
               headerBuffer.putShort((short)((element.getGroup() & 65535)));
               headerBuffer.putShort((short)((element.getTag() & 65535)));
               // An implicit header is tag plus a 32-bit length, 8 bytes. A length of -1 is
               // written as 0xFFFFFFFF, the marker for undefined length.
               headerBuffer.putInt((int)((element.getLength() & 4294967295L)));
               headerBuffer.limit(8);
            }
         }
         else
         {
            {
               headerBuffer.putShort((short)((element.getGroup() & 65535)));
               headerBuffer.putShort((short)((element.getTag() & 65535)));
               headerBuffer.put((sbyte)(element.getVr() & 255));
               headerBuffer.put((sbyte)((element.getVr() >> 8) & 255));
               int vr = element.getVr();
               // For the VRs listed below, the explicit header has 2 reserved bytes and a 32-bit
               // length, 12 bytes in all. Other VRs have a 16-bit length, 8 bytes in all, so their
               // values must fit in 65535 bytes.
               if ((vr == 17999) || (vr == 16975) || (vr == 22351) || (vr == 20819) || (vr == 21589) || (vr == 20053))
               {
                  // OF, OB, OW, SQ, UT, UN
                  headerBuffer.putShort(0);
                  headerBuffer.putInt((int)((element.getLength() & 4294967295L)));
                  headerBuffer.limit(12);
               }
               else
               {
                  headerBuffer.putShort((short)((element.getLength() & 65535L)));
                  headerBuffer.limit(8);
               }
            }
         }
         headerBuffer.rewind();
         output.write(headerBuffer);
         ByteBuffer value = element.getValue();
         if (value != null)
         {
            output.write(value);
         }
      }

      /// <summary>
      /// Writes the pixel data element of an uncompressed transfer syntax.
      /// </summary>
      /// <param name="element">
      /// </param>
      /// <exception cref="java.io.IOException">
      /// </exception>
      [JavaThrownExceptions("1;java/io/IOException;")]
      [JavaFlags(4)]
      public virtual void WritePixelData(DataElement element)
      {
         // Only the three uncompressed transfer syntaxes are accepted here. Pixel data of defined
         // length under any other syntax is rejected.
         if (Encoding.LittleEndian.uid.Equals(transferSyntUid) ||
             Encoding.BigEndian.uid.Equals(transferSyntUid) ||
             Encoding.ImplicitLittleEndian.uid.Equals(transferSyntUid))
         {
            WriteElement(element);
         }
         else
         {
            throw new java.lang.IllegalArgumentException("WritePixelData: Compression is not supported here");
         }
      }

      /// <exception cref="java.io.IOException">
      /// </exception>
      [JavaThrownExceptions("1;java/io/IOException;")]
      public virtual void writeNext(DataElement element, bool last)
      {
         writeNext(element, last, true);
      }

      /// <exception cref="java.io.IOException">if an I/O occurs
      /// </exception>
      [JavaThrownExceptions("1;java/io/IOException;")]
      public virtual void flushOutput()
      {
         if (output is WriteCache)
         {
            ((WriteCache)output).flush();
         }
      }

      /// <exception cref="java.io.IOException">
      /// </exception>
      [JavaThrownExceptions("1;java/io/IOException;")]
      public virtual void writeNext(DataElement element, bool last, bool cloneElement)
      {
         if (element != null)
         {
            if (element.getGroup() == 2)
            {
               // For this group 2 tag, the string value sets the transfer syntax, and that in turn
               // picks the dataset encoding for everything written afterwards.
               if (element.getTag() == Dicom.transferSyntaxUid)
               {
                  setTransferSyntUid(element.getStringValue());
               }
               // The bytes of this element are stored as the file meta information version. The
               // buffer's backing array is used directly, without being copied.
               if (element.getTag() == Dicom.fileMetaInformationVersion)
               {
                  ByteBuffer buf = element.getValue();
                  if (buf != null)
                  {
                     setFileMetaInfoVersion(element.getValue().array());
                  }
               }
            }
            // Group 40 elements are passed to pixelInfo, so it is filled from the dataset
            // attributes as they are added.
            if (element.getGroup() == 40)
            {
               pixelInfo.set(element);
            }
            // insert a leaf element as a simple data element, a sequence or a item begin a sub tree.
            if (element.getType() == DataElement.Type.SEQUENCE)
            {
               // the parent is on a deeper level  
               currentLevel++;
               DataElementNode child = new DataElementNode(this, parent, element, cloneElement);
               parent.addChild(child);
               parent = child;
            }
            else if (element.getType() == DataElement.Type.SEQUENCE_END_MARK)
            {
               // the parent is on a higher level, unless the writestate is PIXELDATA
               if (!parent.getInnerElement().isSequence())
                  throw new java.lang.IllegalStateException("End of sequence without a seqence");
               // An encapsulated pixel stream has no sequence end mark. While in the PIXELDATA
               // state, a sequence end mark leaves the level unchanged.
               if (writeState != WriteState.PIXELDATA)
               {
                  // only on pixel encapsulated formats no sequene end mark exists.
                  currentLevel += -1;
                  parent = parent.getParent();
               }
            }
            else if (element.getType() == DataElement.Type.ITEM)
            {
               // the parent is on a deeper level  
               if (!parent.getInnerElement().isSequence())
                  throw new java.lang.IllegalStateException("item without a seqence");
               currentLevel++;
               DataElementNode itemChild = new DataElementNode(this, parent, element, cloneElement);
               parent.addChild(itemChild);
               parent = itemChild;
            }
            else if (element.getType() == DataElement.Type.ITEM_END_MARK)
            {
               // the parent is on a higher level  
               if (!parent.getInnerElement().isItem())
                  throw new java.lang.IllegalStateException("End of item without an item");
               currentLevel += -1;
               parent = parent.getParent();
            }
            else if ((element.getType() == DataElement.Type.PIXEL_DATA) && element.isUndefinedLength())
            {
               //for JPEG, etc the parent is on a deeper level  
               currentLevel++;
               DataElementNode pixelChild = new DataElementNode(this, parent, element, cloneElement);
               parent.addChild(pixelChild);
               parent = pixelChild;
               if (currentLevel == 1)
                  pixelElement = pixelChild;
            }
            else if (element.getType() == DataElement.Type.PIXEL_FRAME)
            {
               // parent stays in the same hierarchy-level
               DataElementNode frameChild = new DataElementNode(this, parent, element, cloneElement);
               parent.addChild(frameChild);
            }
            else if (element.getType() == DataElement.Type.END_OF_PIXEL_FRAMES)
            {
               // The end-of-frames mark is added as the last child before the level is closed, so
               // updateOffsetTable can count it as one of the two non-frame children.
               DataElementNode endChild = new DataElementNode(this, parent, element, cloneElement);
               parent.addChild(endChild);
               currentLevel += -1;
               parent = parent.getParent();
            }
            else
            {
               // add the element to the current parent
               DataElementNode dataChild = new DataElementNode(this, parent, element, cloneElement);
               parent.addChild(dataChild);
               // Uncompressed pixel data stays a leaf. It is remembered only at root level, so
               // writeFrames refuses a second set of pixel data.
               if ((element.getType() == DataElement.Type.PIXEL_DATA) && (currentLevel == 0))
               {
                  // set the pixel element for finding length in pixel composition context
                  pixelElement = dataChild;
               }
            }
         }
         if (parent == null)
            throw new java.lang.IllegalStateException("no parent");
         // Nothing goes to the channel until the call with last set. At that point the whole tree
         // is sized, sorted and written in a single pass.
         if (last)
         {
            // check and update length of the root after the last element
            if (currentLevel != 0)
               throw new java.lang.IllegalStateException("The last element shall be on the root level");
            root.updateLength();
            writeNodes(root, true);
         }
      }

      /// <exception cref="java.io.IOException">
      /// </exception>
      [JavaThrownExceptions("1;java/io/IOException;")]
      public virtual void writeDataSetEndMark()
      {
         writeToStream(datasetEnd, true);
      }

      private void updateGroupLength(DataElementNode elementNode)
      {
         // A group length element holds the summed encoded size, header plus value, of all its
         // siblings in the same group, but not its own size.
         if (elementNode.getInnerElement().getType() == DataElement.Type.GROUP_LENGTH)
         {
            int group = elementNode.getInnerElement().getGroup();
            DataElementNode parentNode = elementNode.getParent();
            long groupLength = 0L;
            for (int i = 0; i < parentNode.getNumChildren(); i++)
            {
               DataElementNode sibling = parentNode.getChild(i);
               if (sibling.getInnerElement().getGroup() == group && sibling != elementNode)
               {
                  groupLength += sibling.getSize();
               }
            }
            // The result is stored as a 4-byte UL in the dataset byte order. Note that for group 2
            // this order is always little endian.
            elementNode.putULvalue(groupLength);
         }
      }

      [JavaThrownExceptions("1;java/io/IOException;")]
      private void writeNodes(DataElementNode elementNode, bool flush)
      {
         if (!elementNode.hasChildren())
         {
            if (elementNode.getInnerElement().getType() == DataElement.Type.GROUP_LENGTH)
            {
               updateGroupLength(elementNode);
            }
            // Items without children are left out entirely, and so is their delimiter. PIXEL_FRAME
            // elements are leaves of item type, so they are excluded from this rule and are still
            // written.
            if (elementNode.getInnerElement().isItem() && elementNode.getInnerElement().getType() != DataElement.Type.PIXEL_FRAME)
            {
               // empty items are not written
               return;
            }
            writeToStream(elementNode.getInnerElement(), flush);
         }
         else
         {
            if (!elementNode.isRoot())
            {
               // Container headers are written before their children and without flushing. A flush
               // happens only after the whole subtree has been written.
               writeToStream(elementNode.getInnerElement(), false);
            }
            // The children of a sequence keep the order they were added in, because item order
            // matters. The root and all other nodes are written in ascending tag order.
            if (elementNode.isRoot() || !elementNode.getInnerElement().isSequence())
            {
               elementNode.sortChildren();
            }
            // The offset table is rebuilt before the children are written, so the first child goes
            // out with offsets that match the frames after it.
            if (!elementNode.isRoot() && elementNode.getInnerElement().isPixelData())
            {
               updateOffsetTable(elementNode);
            }
            for (int i = 0; i < elementNode.getNumChildren(); i++)
            {
               writeNodes(elementNode.getChild(i), false);
            }
            if (flush && output is WriteCache)
            {
               ((WriteCache)output).flush();
            }
         }
         // Sequences and items of undefined length are closed with the matching delimitation
         // element after their children.
         if (!elementNode.isRoot() && elementNode.getInnerElement().isUndefinedLength())
         {
            if (elementNode.getInnerElement().isSequence())
            {
               writeToStream(seqDelimitation, flush);
            }
            else if (elementNode.getInnerElement().isItem())
            {
               writeToStream(itemDelimitation, flush);
            }
         }
      }

      [JavaThrownExceptions("1;java/io/IOException;")]
      private WriteState writeToStream(DataElement element, bool last)
      {
         if (!output.isOpen())
         {
            writeState = WriteState.CLOSED;
            throw new ClosedChannelException();
         }
         switch (writeState.getState())
         {
            case WriteState.Code.INITIAL:
               if (element.getGroup() == 2)
               {
                  WritePreamble();
                  writeState = WriteState.METAINFO;
                  if (element.getType() != DataElement.Type.GROUP_LENGTH)
                  {
                     // the file meta information starts with its group length
                     DataElementNode groupLength = new DataElementNode(this, root, new DataElement(131072, 19541, 0L, 0L), false);
                     // A node created with root as its parent is not added to root's children, so
                     // it does not count itself in the sum.
                     updateGroupLength(groupLength);
                     WriteElement(groupLength.getInnerElement());
                  }
               }
               else
               {
                  writeState = WriteState.DATASET;
               }
               WriteElement(element);
               break;
            case WriteState.Code.METAINFO:
               if (element.getGroup() != 2)
               {
                  writeState = WriteState.DATASET;
                  // The meta information is flushed while the cache is still little endian, and
                  // only then does the cache switch to the dataset byte order.
                  if (output is WriteCache)
                  {
                     ((WriteCache)output).flush();
                     ((WriteCache)output).order(encoding == Encoding.BigEndian ? ByteOrder.BIG_ENDIAN : ByteOrder.LITTLE_ENDIAN);
                  }
               }
               WriteElement(element);
               break;
            case WriteState.Code.DATASET:
            case WriteState.Code.PIXELDATA:
               // This tag is the one writeFrames uses for pixel data. Once it is seen, the state
               // stays PIXELDATA for the rest of the dataset.
               if (element.getTag() == Dicom.pixelData)
               {
                  writeState = WriteState.PIXELDATA;
                  // The root pixel data with a defined length is checked to be uncompressed. Pixel
                  // data of undefined length is written like any other header, and its frames
                  // follow as child items.
                  if (!element.isUndefinedLength() && pixelElement != null && pixelElement.getInnerElement() == element)
                  {
                     WritePixelData(element);
                     break;
                  }
               }
               WriteElement(element);
               if (last && output is WriteCache)
               {
                  ((WriteCache)output).flush();
               }
               break;
         }
         return writeState;
      }

      public virtual bool isEncapsulatedPixelData()
      {
         return isEncapsulatedPixelData(transferSyntUid);
      }

      private void updateOffsetTable(DataElementNode pixelElementNode)
      {
         if (pixelElementNode.getInnerElement().isPixelData() && pixelElementNode.hasChildren())
         {
            // Children of an encapsulated pixel node are the offset table at index 0, then the
            // frames, then the end-of-frames mark, so the frame count leaves out those two. For
            // example, four children give two frames.
            int frameCount = pixelElementNode.getNumChildren() - 2;
            // Offsets are always little endian, whatever the dataset byte order.
            ByteBuffer offsets = ByteBuffer.allocate(frameCount * 4);
            offsets.order(ByteOrder.LITTLE_ENDIAN);
            DataElementNode offsetTable = pixelElementNode.getChild(0);
            int offset = 0;
            for (int i = 1; i < frameCount + 1; i++)
            {
               offsets.putInt(offset);
               // Each offset is where a frame's item begins, counted from the first frame: the
               // previous offset plus that frame's value length plus its 8-byte item header.
               // Frames of 100 and 200 bytes give offsets 0 and 108.
               offset = (int)(offset + (pixelElementNode.getChild(i).getInnerElement().getLength() + 8L));
            }
            // The offset table only gets its values here, while the tree is being written and
            // after every frame has been added. Frames added later would not appear in it.
            offsetTable.getInnerElement().setValue(offsets);
         }
      }

      public static bool isEncapsulatedPixelData(string tscUID)
      {
         if (tscUID == null)
         {
            return false;
         }
         // Matching against the ToString forms of the three uncompressed encodings means every
         // other UID, including unknown ones, counts as encapsulated. Null does not.
         bool uncompressed = tscUID.Equals(Encoding.ImplicitLittleEndian.ToString()) ||
                             tscUID.Equals(Encoding.LittleEndian.ToString()) ||
                             tscUID.Equals(Encoding.BigEndian.ToString());
         return !uncompressed;
      }

      [JavaThrownExceptions("1;java/io/IOException;")]
      public virtual void writeIconPixelData(java.nio.ByteBuffer icon, string transferSyntaxUid)
      {
         if (transferSyntaxUid != null && isEncapsulatedPixelData(transferSyntaxUid))
         {
            writeEncPixelHeader(null);
            // The icon is written as encapsulated pixel data with an empty offset table, a single
            // frame and an end mark. last is false, so the dataset is written later.
            DataElement frame = new DataElement(-73728, 0, icon.remaining(), 0L);
            frame.setValue(icon);
            frame.type = DataElement.Type.PIXEL_FRAME;
            writeNext(frame, false, false);
            DataElement endMark = new DataElement(-73507, 0, 0L, 0L);
            endMark.type = DataElement.Type.END_OF_PIXEL_FRAMES;
            writeNext(endMark, false, false);
         }
         else
         {
            DataElement pixelData = new DataElement();
            pixelData.setTag(Dicom.pixelData);
            pixelData.setVr(16975);
            pixelData.setValue(icon);
            writeNext(pixelData, false, false);
         }
      }

      [JavaThrownExceptions("1;java/io/IOException;")]
      public virtual void writeFrames(java.nio.ByteBuffer[] frames)
      {
         if (pixelElement != null)
         {
            throw new java.lang.IllegalStateException("Pixel data already written");
         }
         if (isEncapsulatedPixelData())
         {
            writeEncPixelHeader(null);
            for (int i = 0; i < frames.Length; i++)
            {
               // Frames are added without cloning, so the encoder keeps and later reads the
               // caller's buffers.
               ByteBuffer frameBuffer = frames[i];
               DataElement frame = new DataElement(-73728, 0, frameBuffer.remaining(), 0L);
               frame.setValue(frameBuffer);
               frame.type = DataElement.Type.PIXEL_FRAME;
               writeNext(frame, false, false);
            }
            DataElement endMark = new DataElement(-73507, 0, 0L, 0L);
            endMark.type = DataElement.Type.END_OF_PIXEL_FRAMES;
            // The end-of-frames mark is sent with last set, so the whole dataset, including the
            // recalculated offset table, is written to the channel here.
            writeNext(endMark, true, false);
         }
         else
         {
            // The length is the first frame's size times the number of frames, so all frames must
            // be the same size and the array must not be empty.
            int length = frames[0].remaining() * frames.Length;
            DataElement pixelData = new DataElement(Dicom.pixelData, 16975, length, 0L);
            ByteBuffer pixels = ByteBuffer.allocate(length);
            for (int i = 0; i < frames.Length; i++)
            {
               // Putting a frame consumes its buffer, so the frame buffers are left fully read
               // afterwards.
               pixels.put(frames[i]);
            }
            // setValue rewinds this value after the puts, so all of its bytes are the ones the
            // size and write code will use.
            pixelData.setValue(pixels);
            writeNext(pixelData, true, false);
         }
      }

      [JavaThrownExceptions("1;java/io/IOException;")]
      private void writeEncPixelHeader(int[] offsets)
      {
         // With null offsets, the offset table is an empty item. updateOffsetTable fills it when
         // the tree is written.
         int count = offsets != null ? offsets.Length : 0;
         // Pixel data of undefined length (-1) opens the encapsulated subtree in writeNext.
         DataElement pixelData = new DataElement(Dicom.pixelData, 16975, -1L, 0L);
         writeNext(pixelData, false, false);
         DataElement offsetTable = new DataElement(-73728, 0, count, 0L);
         if (count > 0)
         {
            ByteBuffer offsetBuffer = ByteBuffer.allocate(count * 4);
            offsetBuffer.order(ByteOrder.LITTLE_ENDIAN);
            for (int i = 0; i < count; i++)
            {
               offsetBuffer.putInt(offsets[i]);
            }
            offsetTable.setValue(offsetBuffer);
         }
         offsetTable.type = DataElement.Type.PIXEL_FRAME;
         writeNext(offsetTable, false, false);
      }

      [JavaInterfaces("1;java/nio/channels/WritableByteChannel;")]
      [JavaFlags(42)]
      private class WriteCache : AbstractInterruptibleChannel, WritableByteChannel
      {
         public WriteCache(java.nio.channels.WritableByteChannel channel)
         {
            this.channel = channel;
            cache = ByteBuffer.allocate(CACHE_SIZE);
         }

         [JavaThrownExceptions("1;java/io/IOException;")]
         public virtual void flush()
         {
            // Only the bytes put so far are written. After this the cache is empty and ready for
            // new puts.
            cache.limit(cache.position());
            cache.rewind();
            channel.write(cache);
            cache.clear();
         }

         public virtual void order(java.nio.ByteOrder bo)
         {
            cache.order(bo);
         }

         [JavaThrownExceptions("1;java/io/IOException;")]
         public virtual int write(java.nio.ByteBuffer src)
         {
            // A source larger than the free space flushes the cache first. If it is still larger
            // than the whole 16384-byte cache, it is written straight to the channel, which keeps
            // the byte order of the output.
            if (src.remaining() > cache.remaining())
            {
               flush();
               if (src.remaining() > cache.remaining())
               {
                  return channel.write(src);
               }
            }
            int position = cache.position();
            // The return value is the number of bytes copied into the cache, which is always all
            // of src.
            return ((cache.put(src)).position() - position);
         }

         [JavaFlags(4)]
         [JavaThrownExceptions("1;java/io/IOException;")]
         public override void implCloseChannel()
         {
            // Closing flushes whatever is still cached before the underlying channel is closed.
            // This happens only once, while that channel is open.
            if (channel.isOpen())
            {
               flush();
               channel.close();
            }
         }

         private java.nio.channels.WritableByteChannel channel;

         private java.nio.ByteBuffer cache;

         private const int CACHE_SIZE = 16384;
      }

      [InnerAttribute]
      [JavaFlags(34)]
      private class DataElementNode
      {
         public DataElementNode(DcmChannelEncoder _enclosing, DcmChannelEncoder.DataElementNode parent, DataElement element, bool cloneElement)
         {
            this._enclosing = _enclosing;
            this.children = new java.util.ArrayList();
            // maps the tags of the data elements in this node to the existing node
            this.childMap = new lornevia.util.IntHashtable();
            this.comparator = new TagComparator(this);
            this.parent = parent;
            // The element header is always copied, so later changes to length or value on the node
            // do not touch the caller's DataElement object.
            this.innerElement = new DataElement(element);
            ByteBuffer value = innerElement.getValue();
            if (value != null)
            {
               // check for odd buffers
               if ((value.remaining() > 0) && !updatePadding())
               {
                  // only create copies if we don't have to update padding
                  if (cloneElement)
                  {
                     ByteBuffer clone = ByteBuffer.allocate(value.remaining());
                     clone.order(value.order());
                     clone.put(value);
                     innerElement.setValue(clone);
                  }
               }
            }
            this.lengthValid = false;
         }

         /// <summary>Creates a data element node without a parent, e.g. the ROOT-node.</summary>
         /// <param name="element">the inner element which is represented by this node</param>
         public DataElementNode(DcmChannelEncoder _enclosing, DataElement element)
         {
            this._enclosing = _enclosing;
            this.children = new java.util.ArrayList();
            this.childMap = new lornevia.util.IntHashtable();
            this.comparator = new TagComparator(this);
            this.parent = null;
            this.innerElement = element;
            this.lengthValid = false;
         }

         [JavaFlags(4)]
         public virtual bool isLengthValid()
         {
            return lengthValid;
         }

         [JavaFlags(4)]
         public virtual void setLengthValid(bool lengthValid)
         {
            this.lengthValid = lengthValid;
         }

         [JavaFlags(17)]
         public bool isRoot()
         {
            return innerElement == null;
         }

         [JavaFlags(17)]
         public DcmChannelEncoder.DataElementNode getParent()
         {
            return parent;
         }

         [JavaFlags(17)]
         public bool hasChildren()
         {
            return (children.isEmpty() != true);
         }

         [JavaFlags(17)]
         public void addChild(DcmChannelEncoder.DataElementNode child)
         {
            // Only plain DATA elements are de-duplicated by tag. A later element with the same tag
            // replaces the earlier one in the same slot. Items, sequences and frames are always
            // appended, so repeated item tags are kept.
            if ((child.getInnerElement() != null) &&
                (child.getInnerElement().getType() == DataElement.Type.DATA))
            {
               // don't add twice an element with the same tag. 
               DataElementNode lastChild = (DataElementNode)childMap.get(child.getInnerElement().getTag());
               if (lastChild == null)
               {
                  // first time
                  children.add(child);
               }
               else
               {
                  // second time: replace the former element
                  int idx = children.indexOf(lastChild);
                  children.set(idx, child);
               }
               childMap.put(child.getInnerElement().getTag(), child); // maps the tag of the dataset element to the element-object.
            }
            else
            {
               children.add(child);
            }
            // Adding a child marks this node and every ancestor up to the root as needing a new
            // length, because their content sizes have changed.
            lengthValid = false;
            DataElementNode parentNode = getParent();
            while (parentNode != null)
            {
               // update all parents up to root
               parentNode.lengthValid = false;
               parentNode = parentNode.getParent();
            }
         }

         [JavaFlags(17)]
         public DataElement getInnerElement()
         {
            return innerElement;
         }

         [JavaFlags(17)]
         public int getNumChildren()
         {
            return children.size();
         }

         [JavaFlags(17)]
         public DcmChannelEncoder.DataElementNode getChild(int index)
         {
            return (DataElementNode)children.get(index);
         }

         [JavaFlags(17)]
         public void putULvalue(long value)
         {
            ByteBuffer valBuf = ByteBuffer.allocate(4);
            valBuf.order(innerElement.getGroup() == 2 ? ByteOrder.LITTLE_ENDIAN : _enclosing.encoding.order);
            valBuf.putInt((int)(value & 4294967295L));
            valBuf.rewind();
            innerElement.setValue(valBuf);
            updateLength();
         }

         // sorts the children nodes of this element node
         [JavaFlags(18)]
         public void sortChildren()
         {
            // A PixelData node keeps its children in insertion order, so the offset table stays
            // first and the end-of-frames mark stays last.
            if (innerElement != null && innerElement.type == DataElement.Type.PIXEL_DATA)
            {
               // Leave the PixelData element at its place in the middle of the children 
            }
            else
            {
               Collections.sort(children, comparator);
            }
         }

         [JavaFlags(4)]
         public virtual int getSize()
         {
            DataElementNode _this = this;
            int length = 0;
            if (innerElement != null)
            {
               // Padding must be applied before the value is measured, or an odd value would be
               // counted one byte short.
               _this.updatePadding();
               updateLength();
               length = calcHeaderLength();
               if (innerElement.isValueValid() && innerElement.getValue() != null)
               {
                  length += innerElement.getValue().remaining();
               }
            }
            length += _this.getChildrenSize();
            return length;
         }

         private int getChildrenSize()
         {
            int length = 0;
            for (int i = 0; i < children.size(); i++)
            {
               DataElementNode child = (DataElementNode)children.get(i);
               int l = child.getSize();
               // Every child is sized even if it is then skipped, because getSize updates padding
               // and length as a side effect. An empty item adds nothing, which matches writeNodes
               // not writing it.
               if (child.innerElement != null && child.innerElement.isItem() && !child.hasChildren())
               {
                  // ignore empty item-elements
                  continue;
               }
               length += l;
            }
            return length;
         }

         private bool updatePadding()
         {
            ByteBuffer value = innerElement.getValue();
            if (value != null && (value.remaining() > 0))
            {
               if (((value.remaining()) & 1) == 1)
               {
                  // buffer length is odd
                  ByteBuffer newBuf = ByteBuffer.allocate(value.remaining() + 1);
                  newBuf.order(value.order());
                  newBuf.put(value);
                  // Values of the VRs named below are padded with a zero byte and all others with
                  // a space, which gives every value an even length. For example, a 5-byte value
                  // becomes 6 bytes.
                  if (innerElement.getVr() == 18773 || innerElement.getVr() == 16975 || innerElement.getVr() == 22351)
                  {
                     // VR is UI, OB, OW
                     newBuf.put(0);
                  }
                  else
                  {
                     newBuf.put(32);
                  }
                  innerElement.setValue(newBuf);
                  // The value has grown by one byte, so the stored length must be worked out
                  // again.
                  lengthValid = false;
                  return true;
               }
            }
            return false;
         }

         /// <summary>
         /// Update the internal length field of the inner element of this node to the actual 
         /// size of this element. 
         /// </summary>
         [JavaFlags(2)]
         public virtual void updateLength()
         {
            DataElementNode _this = this;
            if (lengthValid)
            {
               return;
            }
            if (_this.isRoot())
            {
               // the length of a 'root' equals the size of its content and have no attributes
               //    itself (length field == 0) 
               _this.getChildrenSize();
               return;
            }
            if (innerElement != null)
            {
               if (innerElement.getType() == DataElement.Type.ITEM || innerElement.getType() == DataElement.Type.SEQUENCE)
               {
                  // When calculateItemSeqLength is off, items and sequences are given undefined
                  // length (-1). They are then closed with delimitation elements instead of an
                  // explicit length.
                  if (!_this._enclosing.calculateItemSeqLength)
                  {
                     innerElement.setLength(-1);
                  }
               }
            }
            if (!innerElement.isUndefinedLength())
            {
               ByteBuffer value = innerElement.getValue();
               // The length of PixelData is set by its creator, such as writeFrames or
               // writeEncPixelHeader, and is never recomputed from its value or its children.
               if (innerElement.isPixelData())
               {
                  // the length of the PixelData element havn't to be updated here
                  return;
               }
               if (value != null && (value.remaining() > 0))
               {
                  innerElement.setLength(value.remaining());
               }
               else if (!_this.hasChildren())
               {
                  innerElement.setLength(0);
               }
               else
               {
                  // A node with children but no value, such as an item or sequence of defined
                  // length, takes the summed size of its children.
                  innerElement.setLength(_this.getChildrenSize());
               }
            }
            lengthValid = true;
         }

         /// <summary>
         /// Calculate the length of the header in bytes. 
         /// </summary>
         /// <returns>Length in bytes of the DICOM-element header</returns>
         public virtual int calcHeaderLength()
         {
            int length = 0;
            Encoding enc = _enclosing.encoding;
            if (innerElement.getGroup() == 2)
            {
               enc = Encoding.LittleEndian;
            }
            // The header size here must match what WriteElement writes: 8 bytes for implicit, 12
            // or 8 bytes for explicit depending on the VR.
            if (innerElement.isImplicitHeader() || enc == Encoding.ImplicitLittleEndian)
            {
               {
                  length += (2 + 2 + 4);
               }
            }
            else
            {
               {
                  int vr = innerElement.getVr();
                  if ((vr == 17999) || (vr == 16975) || (vr == 22351) || (vr == 20819) || (vr == 21589) || (vr == 20053))
                  {
                     // OF, OB, OW, SQ, UT, UN
                     length += (2 + 2 + 2 + 2 + 4);
                  }
                  else
                  {
                     length += (2 + 2 + 2 + 2);
                  }
               }
            }
            return length;
         }

         [JavaFlags(32770)]
         [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
         private DcmChannelEncoder _enclosing;

         // holds references to the parent and the inner dicom element.
         private DcmChannelEncoder.DataElementNode parent;

         private DcmChannelCodec.DataElement innerElement;

         // child nodes of this element in the dataset hierarchy
         private java.util.ArrayList children;

         private lornevia.util.IntHashtable childMap;

         // indicates if the length of innerElement is valid after length is changed of a child element or a update of the content length
         private bool lengthValid;

         /// <summary>Helper class to sort the children list sorted by tag.</summary>
         [InnerAttribute]
         [JavaFlags(32)]
         [JavaInterfaces("1;java/util/Comparator;")]
         public class TagComparator : Comparator
         {
            public virtual int compare(System.Object o1, System.Object o2)
            {
               int result;
               if (o1 == o2)
               {
                  result = 0;
               }
               else if (o1 == null)
               {
                  result = -1;
               }
               else if (o2 == null)
               {
                  result = 1;
               }
               else
               {
                  DataElementNode e1 = (DataElementNode)o1;
                  DataElementNode e2 = (DataElementNode)o2;
                  // Masking with 0xFFFFFFFF widens the tag without sign extension.
                  long tag1 = e1.getInnerElement().getTag() & 0xFFFFFFFFL;
                  long tag2 = e2.getInnerElement().getTag() & 0xFFFFFFFFL;
                  // Tags are compared as unsigned 32-bit values, so tags with the high bit set,
                  // which are negative ints, sort after all the others.
                  int order = tag1 < tag2 ? -1 : (tag1 <= tag2 ? 0 : 1);
                  result = order;
               }
               return result;
            }

            public TagComparator(DataElementNode enclosing)
            {
               this.enclosing = enclosing;
            }

            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private DataElementNode enclosing;
         }

         private readonly Comparator comparator;
      }

      [JavaFlags(57)]
      public sealed class WriteState : lornevia.util.IntEnum
      {
         private WriteState(string name, int value) : base(name, value)
         {
         }

         [JavaFlags(17)]
         public int getState()
         {
            return intValue();
         }

         [JavaFlags(57)]
         public sealed class Code
         {
            public const int INITIAL = 0;

            public const int METAINFO = 1;

            public const int DATASET = 2;

            public const int PIXELDATA = 3;

            public const int CLOSED = 4;

            public const int ERROR = 5;
         }

         public static readonly lornevia.data.dicom.codec.DcmChannelEncoder.WriteState INITIAL = new WriteState("INITIAL", Code.INITIAL);

         public static readonly lornevia.data.dicom.codec.DcmChannelEncoder.WriteState METAINFO = new WriteState("METAINFO", Code.METAINFO);

         public static readonly lornevia.data.dicom.codec.DcmChannelEncoder.WriteState DATASET = new WriteState("DATASET", Code.DATASET);

         public static readonly lornevia.data.dicom.codec.DcmChannelEncoder.WriteState PIXELDATA = new WriteState("PIXELDATA", Code.PIXELDATA);

         public static readonly lornevia.data.dicom.codec.DcmChannelEncoder.WriteState CLOSED = new WriteState("CLOSED", Code.CLOSED);

         public static readonly lornevia.data.dicom.codec.DcmChannelEncoder.WriteState ERROR = new WriteState("ERROR", Code.ERROR);
      }
   }
}
