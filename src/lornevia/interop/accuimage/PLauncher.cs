using System;
using System.IO;
using System.Xml.Xsl;

using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.imaging;

using lornevia.toolkit;
using lornevia.toolkit.utility;

using java.util;
using java.lang;

namespace lornevia.interop.accuimage
{
    public class PLauncher : AccuPlug
    {
	private static Infospace infospace;
	private static ImagingContext context;
	private static Postmaster postmaster;

	private static readonly Logger iz;

	// Bulk mappings for data prepared for a call to the DLL
	private HashMap bulkMappings;
	// The images referenced by each plugin
	private HashMap plugin2Images;
	
	// An array of attibutes pointing to images
	private ArrayList images;

	// BulkMapping of secondary captures to the original images. An original image can be deleted
	// after the explicit pixel representation conversion since all the necessary information is
	// available from the DeferredBulk secondary captures. 
	private static HashMap sCapture2Source = new HashMap();
	private ArrayList imagesInProcess;

	// Bulk Reply to query for pixel data from the front-end. Keeps track of all the localized queries.
	private bool cancel;
	private BulkAsyncReply bulkReply;

	// Keep track of the plugins which are currently being launched
	private HashMap plugin2Status;

	// Flag to define wether to use the original or converted images
	// in case where explict pixel representation conversion is enabled
	private bool inPlace;
	private bool convert;
	private bool deleteFiles;
	private const int MAX_REQUESTS = 10;
	private const int TIMEOUT = 30000;
	private const bool BLOCKUI = false;

	public static readonly int[] requiredPatientTags;
	public static readonly int[] requiredStudyTags;
	public static readonly int[] requiredSeriesTags;
	public static readonly int[] requiredImageTags;
	public static readonly int[] requiredFrameTags;

	static PLauncher()
	{
	    infospace = lornevia.core.ContextBroker.infospace();
	    context = (ImagingContext) lornevia.core.ContextBroker.bindToObject("#ImagingContext");
	    postmaster = (Postmaster) lornevia.core.ContextBroker.bindToObject("#Postmaster");
	    iz = Logger.getLogger(java.lang.Class.FromType(typeof(PLauncher)));

	    requiredPatientTags = new int[] {
		0x00100010,	// PatientName
		0x00100020,	// PatientID
		0x00100030,	// PatientBirthDate
		0x00100040	// PatientSex
	    };
	    requiredStudyTags = new int[] {
		0x0020000D,	// StudyInstanceUID
		0x00200010,	// StudyID
		0x00080020,	// StudyDate
		0x00080030,	// StudyTime
		0x00080050,	// AccessionNumber
		0x00080090,	// ReferringPhysicianName
		0x00081030	// StudyDescription
	    };
	    requiredSeriesTags = new int[] {
		0x0020000E,	// SeriesInstanceUID
		0x00200011,	// SeriesNumber
		0x00080060,	// Modality
		0x0008103E,	// SeriesDescription
		0x00200052,	// FrameOfReferenceUID
		0x00180015	// BodyPartExamined
	    };
	    requiredImageTags = new int[] {
		0x00080016,	// SOPClassUID
		0x00080018,	// SOPInstanceUID
		0x00080008,	// ImageType
		0x00200013,	// InstanceNumber
		0x00200032,	// ImagePositionPatient
		0x00200037,	// ImageOrientationPatient
		0x00201041,	// SliceLocation
		0x00180050,	// SliceThickness
		0x00280030,	// PixelSpacing
		0x00280002,	// SamplesPerPixel
		0x00280004,	// PhotometricInterpretation
		0x00280006,	// PlanarConfiguration
		0x00280008,	// NumberOfFrames
		0x00280010,	// Rows
		0x00280011,	// Columns
		0x00280100,	// BitsAllocated
		0x00280101,	// BitsStored
		0x00280102,	// HighBit
		0x00281053,	// RescaleSlope
		0x00281050,	// WindowCenter
		0x00281051,	// WindowWidth
		0x00700041,	// ImageHorizontalFlip
		0x00700042,	// ImageRotation
		0x7FE00010	// PixelData (with RescaleIntercept and PixelRepresentation)
	    };
	    requiredFrameTags = new int[] {
		0x00200032,	// ImagePositionPatient
		0x00200037,	// ImageOrientationPatient
		0x00201041,	// SliceLocation
		0x00280030	// PixelSpacing
	    };
	}

 
//---------------------------------------------------------------------
// member methods
//---------------------------------------------------------------------

	// Constructor
	public PLauncher(string dllspath) : base(dllspath, false)
	{
	    this.bulkMappings = new HashMap();
	    this.plugin2Images = new HashMap();

	    this.images = new ArrayList();
	    this.imagesInProcess = new ArrayList();

	    this.cancel = false;
	    this.bulkReply = null;
	    this.plugin2Status = new HashMap();

	    this.inPlace = false;
	    this.convert = true;
	    this.deleteFiles = true;
	}

	// Create an Unicode Plug object
	public PLauncher(string dllspath, bool unicode) : base(dllspath, unicode)
	{
	    this.bulkMappings = new HashMap();
	    this.plugin2Images = new HashMap();

	    this.images = new ArrayList();
	    this.imagesInProcess = new ArrayList();

	    this.cancel = false;
	    this.bulkReply = null;
	    this.plugin2Status = new HashMap();

	    this.inPlace = false;
	    this.convert = true;
	    this.deleteFiles = true;
	}

	public override void onDataChanged(DataSource.ChangeEvent e)
	{
	    this.images.clear();
	    DataViewActor viewActor = this.data();
	    if (viewActor == null)
		return;
        
	    for (int i = 0; i < viewActor.length(0); i++) {
		DataNode image = viewActor.image(new DataPoint(i));
		if (image == null) {
		    iz.error("Empty image at the DataPoint: " + i);
		    continue;
		}
		this.images.add(image);
	    }
	}

	// Enable/Disable in-place conversion of the pixel representation
	public virtual void inPlaceConversion(bool inPlace)
	{
	    // In-place conversion only makes sense while sign conversion is enabled. Otherwise the
	    // request is ignored and the flag stays unchanged.
	    if (inPlace && !this.convert) {
		iz.warn("The sign conversion is not required.");
		return;
	    }

	    this.inPlace = inPlace;
	}

	// Enable/Disable the sign conversion for signed images
	// stored with the unsigned pixel representation
	public override void enableConversion(bool convert)
	{
	    base.enableConversion(convert);
	    this.convert = convert;
	}

	// Enable/Disable deleting of imported DICOM images
	public override void deleteImportedFiles(bool deleteFiles)
	{
	    base.deleteImportedFiles(deleteFiles);
	    this.deleteFiles = deleteFiles;
	}

	// Set the images to be shared with the other application
	// Note: a multiframe image is required to be loaded 
	public virtual bool setDataStructure()
	{
	    //pre condition
	    reset();

	    if (this.images == null || this.images.size() == 0)
		return false;
    
	    long time;
	    try {      
		time = java.lang.System.currentTimeMillis();
		iz.debug("Start obtaining BulkMappings...");

		imagesInProcess.clear();
		bool success = obtainBulkMappings(this.images);

		iz.debug("Finished obtaining BulkMappings..." + (0.001 * (java.lang.System.currentTimeMillis() - time)));
      
		// A failed or cancelled mapping step drops only the mappings started in this call.
		// Mappings from earlier calls stay in place.
		if (this.cancel || !success) {
		    removeBulkMappings(imagesInProcess);
		    return false;
		}
		
		time = java.lang.System.currentTimeMillis();
		iz.debug("Start preparing the data structure for plugins...");
		nibeginupdate(peer(), this.images.size());

		for (int i = 0; i < this.images.size(); i++) {
		    if (this.cancel) {
			removeBulkMappings(imagesInProcess);
			reset();
			return false;
		    }


		    DataNode image = (DataNode) this.images.get(i);
		    if (image == null)
			continue;

		    // A frame node sits one level below its image. The parent chain therefore starts one
		    // step higher, so that series, study and patient are found.
		    DataNode frame = isFrame(image) ? image : null;
		    DataNode imageParent = (frame != null) ? image.getParent() : image;
		    DataNode seriesNode = imageParent.getParent();
		    DataNode studyNode = seriesNode.getParent();
		    DataNode patientNode = studyNode.getParent();

		    // Begin image in the list
		    nibeginimage(peer());
		
		    SopReference sopRef = new SopReference(image);
		    if (!sopRef.isValid()) {
			iz.error("Invalid Sop Reference for image: " + i);
		    } else {
			string fileName = getFileName(image);
			if ((fileName == null) || (fileName.Length == 0))
			    iz.warn("File name is missing for image: " + sopRef.ToString() + ". The file name is required for some plugins (e.g. IlumiView).");
			// A missing file name is still sent, with length 0, so that the tag is always present.
			niaddstring(peer(), 0x65092002, fileName, (fileName == null) ? 0 : fileName.Length);	// File name

			// Add frame tags
			addRequiredImageFrameTags(frame, i, sopRef, requiredFrameTags);
		    
			// Add Image tags
			addRequiredImageFrameTags(imageParent, i, sopRef, requiredImageTags);

			// Add Series-level tags
			addRequiredTags(seriesNode, sopRef, requiredSeriesTags);
			    
			// Add Study-level tags
			addRequiredTags(studyNode, sopRef, requiredStudyTags);
			    
			// Add Patient-level tags
			addRequiredTags(patientNode, sopRef, requiredPatientTags);

			// Add optional tags defined by a subclass
			addOptionalTags();
		
			// End of image in the list
			niendimage(peer());
		    }
		}
	    }
	    catch(System.Exception e) {
		Throwable t  = ThrowableWrapper.wrapThrowable(e);
		iz.error("Failed to create a data structure for plugin: " + t);
		// The update is closed on the failure path as well, so the native side never keeps an open
		// update.
		niendupdate(peer());

		return false;
	    }

	    iz.debug("setDataStructure: Finished updating the data structure.");
	    niendupdate(peer());
	    iz.debug("Finished preparing the data structure for plugins..." + (0.001 * (java.lang.System.currentTimeMillis() - time)));

	    return true;
	}
      
	// Note: For later expansion
	public virtual void addOptionalTags()
	{
	}

	// Need to be run asynchronously in a separate task
	public virtual bool obtainBulkMappings(ArrayList images)
	{
	    if (images == null)
		return false;

	    int nImages = images.size();

            // Make localized queries
	    int processed = 0;
	    try {
		// Images are mapped in batches of MAX_REQUESTS. Each batch is waited on for up to TIMEOUT
		// before the next batch starts, and the cancel flag is checked between the steps.
		for (int offset = 0; offset < nImages && !this.cancel; offset += MAX_REQUESTS) {
		    HashMap seq2bulk = new HashMap();
		    ArrayList objs = new ArrayList();

		    // Each batch covers at most MAX_REQUESTS images. With 25 images the batches are
		    // [0,10), [10,20) and [20,25), because the last batch is clamped to nImages.
		    int next = (MAX_REQUESTS >= nImages - offset) ? nImages : offset + MAX_REQUESTS;
		    List subImages = images.subList(offset, next);

		    for (int i = 0; i < subImages.size() && !this.cancel; i++) {
			DataNode image = (DataNode)subImages.get(i);
			if (image == null)
			    continue;

			SopReference sopRef = new SopReference(image);
			if (!sopRef.isValid()) {
			    iz.warn("Invalid Sop Reference for image: " + i);
			} else {
			    // Check if the bulk mapping is already known
			    if (this.bulkMappings.containsKey(sopRef))
				continue;
		    
			    // Request the bulk mapping
			    MemoryBulk bulkMapping = getBulk(image, sopRef);
			    if (bulkMapping == null)
				continue;

			    seq2bulk.put(sopRef, bulkMapping);
			}
		    }
	   
		    Iterator it = seq2bulk.keySet().iterator();
		    while (it.hasNext() && !this.cancel) {
			SopReference sopRef = (SopReference) it.next();
			MemoryBulk bulkMapping = (MemoryBulk) seq2bulk.get(sopRef);
			if (bulkMapping == null)
			    continue;

			// Every started operation is recorded in imagesInProcess. A cancel or a failure can
			// then roll back only the mappings made during this call.
			AsyncResult result = bulkMapping.obtain(null, true);
			if (result == null) {
			    continue;
			}

			// Keep track of the processed images
			this.imagesInProcess.add(sopRef);
			// A new Reference starts with nRef 0. A plugin only holds the mapping once
			// AddReference has been called for it.
			this.bulkMappings.put(sopRef, new Reference(this, result));
			objs.add(result);
		    }
		
		    // Check if any tasks have been started
		    if (objs.size() == 0)
			continue;

		    if (!this.cancel) {
			this.bulkReply = new BulkAsyncReply(this, objs);

			// This blocks until every job in the batch has completed, the reply is cancelled, or
			// TIMEOUT (30 s) runs out. If the batch did not complete and no cancel was requested,
			// the whole call fails with an exception.
			postmaster.wait(this.bulkReply, TIMEOUT, BLOCKUI);
	    
			if (!bulkReply.isCompleted() && !this.cancel) {
			    iz.error("Waiting too long to complete all the queries");
			    throw new IllegalStateException("Waiting too long to complete all the queries");
			}
		    }

		    if(this.cancel) {
			this.removeBulkMappings(this.imagesInProcess);
		    
			return false;
		    }
		
		    // Update the progress bar
		    processed += subImages.size();
		    updateProgress(processed, nImages);	
		}
	    }
	    catch(System.Exception e) {
		Throwable t  = ThrowableWrapper.wrapThrowable(e);
		iz.error("Exception occured during memory mapping: " + t.getMessage());
		return false;
	    }

	    return true;	    
	}

	private void removeBulkMappings(ArrayList sopRefs)
	{ 
	    for (int i = 0; i < sopRefs.size(); i++) {
		object @ref = sopRefs.get(i);
		if (!this.bulkMappings.containsKey(@ref))
		    continue;
		
		this.bulkMappings.remove(@ref);
	    }
	}

	private void addRequiredTags(DataNode node, SopReference sopRef, int[] tags)
	{
	    if (node == null || tags == null || !sopRef.isValid())
		return;

	    for (int i = 0; i < tags.Length; i++) {
		int tag = tags[i];
		if (!node.contains(tag))
		    continue;

		DataAttribute attribute = node.get(tag);
		addAttribute(tag, attribute);
	    }
	}

	// Update the progress bar
	public virtual void updateProgress(int completed, int total)
	{
	    ;
	}

	public virtual BulkMapping getMapping(SopReference sopRef)
	{
	    if (!this.bulkMappings.containsKey(sopRef)) {
		iz.warn("No bulk mapping associated with image: " + sopRef.ToString());
		return null;
	    }
	    
	    AsyncResult result = ((Reference) this.bulkMappings.get(sopRef)).result;
	    // A mapping is returned only after its asynchronous operation has completed.
	    if (result == null || !result.isCompleted()) {
		iz.error("Invalid asynchronous reply for image: " + sopRef.ToString());
	       	return null;
	    }

	    BulkMapping mapping = (BulkMapping) result.state();
	    if (mapping == null)
		iz.error("Failed to obtain the bulk mapping for image: " + sopRef);
	    return mapping;
	}

	private DataNode presentationState(int point)
	{
	    DataViewActor view = this.data();
	    return (view == null) ? null : view.presentation(new DataPoint(point));
	}

	// Note: frame and image can be the same node in case of non multiframe image
	private void addRequiredImageFrameTags(DataNode image, int point, SopReference sopRef, int[] tags)
	{
	    if (image == null || tags == null || !sopRef.isValid())
		return;
	    
	    DataNode d = presentationState(point);
	    DataSet presentation = null;
	    // When present, the first item of the presentation state's VOI LUT sequence gives the
	    // window values. These override the image's own window values.
	    if (d != null && d.contains(0x00283110)) {		// SoftcopyVOILUTSequence
		SequenceAttribute attr = (SequenceAttribute) d.get(0x00283110);
		presentation = attr.get(0);
	    }
	    
	    for (int i = 0; i < tags.Length; i++) {
		int tag = tags[i];

		switch (tag) {
		    // Add the pixel data together with the rescale intercept and pixel representation
		    case 0x7FE00010:		// PixelData
		    case 0x2001107D:
			    // The intercept and representation are computed before the pixel data is added.
			    // Both depend on the node's PixelRepresentation, which in-place conversion resets
			    // to 0 in the same step.
			    addRescaleIntercept(image, sopRef);
			    addPixelRepresentation(image, sopRef);
			    addPixelData(sopRef);
			    break;
		    // Add the presentation tags
		    case 0x00281050:		// WindowCenter
		    case 0x00281051:		// WindowWidth
			    if (presentation != null && presentation.contains(tag))
				    addAttribute(tag, presentation.get(tag));
		            else if (image.contains(tag)) 
				addAttribute(tag, image.get(tag));
			    break;
		    // Add the image display specific tags
		    case 0x00700041:		// ImageHorizontalFlip
			    addImageFlip(d);
			    break;
		    case 0x00700042:		// ImageRotation
			    addImageRotation(d);
			    break;
		    default:
			    if (image.contains(tag)) {
				DataAttribute attribute = image.get(tag);
				addAttribute(tag, attribute);
			    }
			    break;
		}
	    }
	}

	private bool isConverted(DataNode node, SopReference sopRef)
	{
	    // An image counts as converted only when conversion is on, the image is stored as signed
	    // (PixelRepresentation 1), and at least one plugin holds a reference to its mapping.
	    return (convert &&
		    bulkMappings.containsKey(sopRef) &&
		    node.getIntAt(0x00280103, 0, 0) == 1 &&		// PixelRepresentation
		    ((Reference) this.bulkMappings.get(sopRef)).nRef > 0) ? true : false;
	}

	private void addPixelRepresentation(DataNode node, SopReference sopRef)
	{
	    int value = node.getIntAt(0x00280103, 0, 0);		// PixelRepresentation
	    // If the image is converted
	    if (isConverted(node, sopRef))
		value = 0;

	    niaddshort(peer(), 0x00280103, new System.Int16[1] {(System.Int16)value}, 1);
	    
	    // Set the original image 
	    if (value == 1 && inPlace && convert)
		node.setAt(0x00280103, 0, 0);
	}

	private void addRescaleIntercept(DataNode node, SopReference sopRef)
	{
	    int repr = node.getIntAt(0x00280103, 0, 0);		// PixelRepresentation
	    double intercept = node.getDoubleAt(0x00281052, 0, 0.0);	// RescaleIntercept

	    if (isConverted(node, sopRef)) {
		// Get the original bits stored
		int bitsAlloc = node.getIntAt(0x00280101, 0, 8);	// BitsStored
		// The stored values are shifted by 2^(bits-1), so the intercept is lowered by the same
		// amount to keep real values unchanged. For example, with 12 bits the offset is 2048 and
		// an intercept of -1024 becomes -3072. With the default of 8 bits the offset is 128.
		int offset = Utilities.doubleToInt(java.lang.Math.pow(2, bitsAlloc - 1));
		intercept -= offset;
	    }
	    
	    niadddouble(peer(), 0x00281052, new double[1] {intercept}, 1);

	    // Set the original image 
	    if (repr == 1 && inPlace && convert) {
		if (!isConverted(node, sopRef)) {
		    int bitsAlloc = node.getIntAt(0x00280101, 0, 8);
		    int offset = Utilities.doubleToInt(java.lang.Math.pow(2, bitsAlloc - 1));
		    intercept -= offset;
		}
		node.setAt(0x00281052, 0, intercept);
	    }
	}

	private void addImageRotation(DataNode node)
	{
	    if (node == null || !node.contains(0x2001106A))
		return;
 
	    DataSet item = node.getDataSetAt(0x2001106A, 0, null);
	    if (item != null) {
		    System.Int16 rotation = 0;
		    if (item.contains(0x20075094)) {
			// Convert degrees to a short and normalize
			    double degrees = item.getDoubleAt(0x20075094, 0);
			    rotation = (new java.lang.Double(degrees).shortValue());
			    // The rotation is normalized into 0..360. For example, -90 becomes 270 and 450
			    // becomes 90, while exactly 360 is left as it is.
			    while (rotation < 0)
				    rotation += 360;
			    while (rotation > 360)
				    rotation -= 360;
		    } else if (item.contains(0x00700042)) {		// ImageRotation
			    rotation = (System.Int16) item.getIntAt(0x00700042, 0);
		    }
		    niaddshort(peer(), 0x00700042, new System.Int16[1] {rotation}, 1);
	    }
	}

	private void addImageFlip(DataNode node)
	{
	    if (node == null || !node.contains(0x2001106A))
		return;

	    DataSet item = node.getDataSetAt(0x2001106A, 0);
	    addAttribute(0x00700041, item.get(0x00700041));		// ImageHorizontalFlip
	}

	private string getFileName(DataNode node)
	{	
	    int offset = isFrame(node) ? 0x2001107D : 0x7FE00010;

	    BulkMapping blk = null;
	    // The result is an empty string when the bulk type is not recognised or the lookup throws.
	    String fileName = "";
	    try {
		Bulk bulk = node.getBulkAt(offset, 0, null);
		if (bulk is BulkMapping) {
		    blk = (BulkMapping) bulk;
		    fileName = blk.getFileName();
		}
		else if (bulk is BulkStreaming) {
		    BulkStreaming blk_s = (BulkStreaming) bulk;
		    fileName = blk_s.getFileName();
		}
		else if (bulk is DeferredBulk) {
		    DeferredBulk blk_d = (DeferredBulk) bulk;
		    fileName = blk_d.getFileName();
		}
		else if (bulk is ProgressiveBulk) {
		    ProgressiveBulk blk_p = (ProgressiveBulk) bulk;
		    fileName = blk_p.getFileName();
		}
	    }
	    catch(System.Exception e) {
		Throwable t  = ThrowableWrapper.wrapThrowable(e);
		iz.error("Unable to retrieve a file name.");
	    }
	    
	    return fileName;
	}

	// Add the attribute pointing to a bulk mapping
	// The address of the bulk mapping is obtained with obtainAddress
	// The sop reference is used to keep track of the bulk maps associated with the file being loaded
	private void addPixelData(SopReference sopRef)
	{
	    BulkMapping bulkMapping = getMapping(sopRef);
	    if (bulkMapping == null)
		return;
	    
	    try {
		long address = bulkMapping.obtainAddress();
		long length = bulkMapping.getLength();
		// A zero address or a zero length is treated as an unusable mapping, and no pixel data is
		// sent.
		if (address == 0 || length == 0) {
		    iz.error("Invalid mapping for image: " + sopRef.ToString());
		    return;
		}	
		niaddbulk(peer(), 0x7FE00010, address, length);		// PixelData
	    }
	    catch(System.Exception e) {
		Throwable t  = ThrowableWrapper.wrapThrowable(e);
		iz.error("Failed to obtain memory mapping adress: " + t.getMessage());
	    }
	}

	// Increase the number of references to the sop reference in the global mapping table
	// this.plugin2images keeps track of the mapping from the plugins to the objects being loaded
	public override void AddReference(string uid, int frame, string pname)
	{
	    SopReference sopRef = new SopReference(uid, frame);
	    if (!bulkMappings.containsKey(sopRef))
		return;

	    Reference bulkMapping = (Reference) bulkMappings.get(sopRef);
	    // Each call adds one reference, and the same image may be listed more than once for a
	    // plugin. RemoveReference then removes one reference per listed entry.
	    bulkMapping.nRef += 1;

	    ArrayList imageList;
	    if (this.plugin2Images.containsKey(pname))
		imageList = (ArrayList) this.plugin2Images.get(pname);
	    else {
		imageList = new ArrayList();
		this.plugin2Images.put(pname, imageList);
	    }
	    imageList.add(sopRef);
	}

	// Remove the plugin from the mapping table
	public override void RemoveReference(string pname)
	{
	    if (!this.plugin2Images.containsKey(pname))
		return;

	    ArrayList imageList = (ArrayList) this.plugin2Images.get(pname);
	    for (int i = 0; i < imageList.size(); i++)
		removeReference((SopReference) imageList.get(i));
	    
	    this.plugin2Images.remove(pname);
	}

	public virtual void removeReference(SopReference sopRef)
	{
	    if (!bulkMappings.containsKey(sopRef))
		return;

	    Reference bulkMapping = (Reference) bulkMappings.get(sopRef);
	    bulkMapping.nRef -= 1;
	
	    // If no plugin uses this image release the memory mapping
	    if (bulkMapping.nRef <= 0) {
		BulkMapping blk = getMapping(sopRef);
		if (blk != null) {
		    blk.releaseAddress();
		    this.bulkMappings.remove(sopRef);
		}
	    }
	}

	public virtual void addAttribute(int tag, DataAttribute value)
	{
	    if (value == null || value.size() == 0)
		return;
	    
	    // Process a string attribute
	    if (value is StringAttribute) {
		for (int i = 0; i < value.size(); i++) {
		    String s = (string) value.getAt(i);
		    // Empty or null string values are skipped. A multi-valued string is sent as one call
		    // per value.
		    if (s == null || (s != null && s.Length == 0))
			continue;

		    niaddstring(peer(), tag, s, s.Length);
		}
	    } else if (value is IntAttribute) {
		niaddinteger(peer(), tag, (int[]) value.toArray(), value.size());
	    } else if (value is ShortAttribute) {	 
		niaddshort(peer(), tag, (short[]) value.toArray(), value.size());   
	    } else if (value is DoubleAttribute) {	 
		niadddouble(peer(), tag, (double[]) value.toArray(), value.size());   
	    } else if (value is FloatAttribute) {	 
		niaddfloat(peer(), tag, (float[]) value.toArray(), value.size());
	    }
	}

	// Make a copy of the image with converted sign if the conversion is required
	private MemoryBulk getBulk(DataNode node, SopReference @ref)
	{
	    DataNode image = isFrame(node) ? node.getParent() : node;

	    int repr = image.getIntAt(0x00280103, 0, 0);		// PixelRepresentation
	    MemoryBulk bulk;
	    try {
		// When converting without in-place, a copy is bound as a secondary capture, so the loaded
		// original keeps its signed pixels. The original's bulk is remembered so it can be
		// unloaded once the capture finishes.
		if (repr == 1 && !inPlace && convert) {
		    DataNode copy = (DataNode) node.copy();
		
		    // If the node is a frame set the corrct parent
		    if (isFrame(node))
			copy.setParent(node.getParent());
		
		    SecondaryCapture sCapture = (SecondaryCapture) context.bind(copy, "SecondaryCapture");
		    if (sCapture != null)
			sCapture.setSource(node);

		    MemoryBulk source = (MemoryBulk) context.bind(node);
		    sCapture2Source.put(sCapture, source);
		    bulk = sCapture;
		} else {
		    bulk = (MemoryBulk) context.bind(node);
		}
	    }
	    catch (System.Exception e) {
		Throwable t = ThrowableWrapper.wrapThrowable(e);
		iz.error("Image: " + @ref.ToString() + ". Failed to obtain the bulk mapping: " + t.ToString());
		return null;
	    }

	    if (bulk == null)
		iz.error("The bulk is empty for image: " + @ref.ToString());
	    return bulk;
	}

	public override void launchPlugin(string pname)
	{ 
	    // Only one plugin can be launched at a time. Any entry in plugin2Status means a launch is
	    // still running.
	    if (!this.plugin2Status.isEmpty()) {
		iz.warn("The other plugin instance is being launched now.");
		return;
	    }
	    
	    iz.debug("Launch plugin: " + pname);
	    this.plugin2Status.put(pname, java.lang.Boolean.TRUE);

	    // Set the data structure and wait until the loading is completed
            bool success = setDataStructure();
	    if (!cancel)
		if (success) { 
		    iz.debug("Load the plugin DLL: " + pname);
		    base.launchPlugin(pname);
		}

	    this.plugin2Status.remove(pname);
	    this.imagesInProcess.clear();
	    
	    // The cancel flag is cleared here, so the next launch starts fresh. onPluginStopped is
	    // reported only when the launch was actually cancelled.
	    if (cancel) {
		this.cancel = false;
		onPluginStopped(pname);
	    }
	}

	public virtual void stopLaunchingPlugin(string pname)
	{
	    iz.debug("Stop launching plugin: " + pname);
	    // If no launch is running for this plugin, there is nothing to cancel, and the stop is
	    // reported right away.
	    if (!this.plugin2Status.containsKey(pname) ||
		(java.lang.Boolean) this.plugin2Status.get(pname) == java.lang.Boolean.FALSE) {
                onPluginStopped(pname);
                return;
            }

	    // Cancelling the pending reply wakes the wait in obtainBulkMappings. The cancel flag then
	    // makes the loops unwind and roll back their mappings.
	    if (this.bulkReply != null && !this.bulkReply.isCompleted())
		this.bulkReply.cancel();

	    this.cancel = true;
	}

	public virtual void onPluginStopped(string pname)
	{
	    iz.debug("onPluginStopped: " + pname);
	}

	public override void LoadSeries(string seriesUid, string studyUid, string pname)
	{
	    reset();
	    loadPluginData(pname);
	}
	
	public override void GetSeriesList(string patientId, string modality, string studyDate, string pname)
	{
	    iz.debug("Going to search for all series for \n patientID : "+ patientId + ", \n modality = " + modality + ", studyDate = " + studyDate);

	    DataNode[] seriesList = getSeries(patientId, modality, studyDate);
	    addSeriesList(seriesList, patientId, modality, studyDate, pname);
	}
	
	public virtual DataNode[] getSeries(string patientId, string modality, string studyDate)
	{
	    return null;
	}

	// Set the series attributes of interest for plugins
	private void addSeriesList(DataNode[] seriesList, string patientId, string modality, string studyDate, string pname)
	{
	    if (seriesList == null)
		return;

	    iz.debug("Start preparing the series list for plugins...");
	    nibeginseriesupdate(peer(), seriesList.Length);
	    
	    for (int i = 0; i < seriesList.Length; i++) {
		DataNode series = seriesList[i];
		if (series == null || !series.definition().isDerivedFrom(infospace.getDataSetDefinition(Dicom.Series))) {
		    iz.warn("Only Series DataSets are required.");
		    continue;
		}

		nibeginseries(peer(), pname);

		// Get a number of images
		int images = series.children().size();
		niaddseriesinteger(peer(), 0x00540081, new int[1] {images}, 1);  // NumberOfSlices

		// A series with no images stops here, after its slice count has been sent.
		if (images <= 0)
		    continue;

		// Get any image from the series
		DataNode image = (DataNode) series.children().get(0);
		DataNode studyNode = series.getParent();
		DataNode patientNode = studyNode.getParent();
		
		// A series is sent only if its patient ID, modality and study date all match the request,
		// ignoring case. An empty attribute matches only an empty argument.
		if (!StringImpl.equalsIgnoreCase(patientNode.getStringAt(0x00100020, 0, ""), patientId) ||	// PatientID
		    !StringImpl.equalsIgnoreCase(series.getStringAt(0x00080060, 0, ""), modality) ||		// Modality
		    !StringImpl.equalsIgnoreCase(studyNode.getStringAt(0x00080020, 0, ""), studyDate))		// StudyDate
		    continue;
		
		addSeriesAttribute(0x00200037, image.get(0x00200037));		// ImageOrientationPatient
		addSeriesAttribute(0x00200010, studyNode.get(0x00200010));	// StudyID
		addSeriesAttribute(0x0020000D, studyNode.get(0x0020000D));	// StudyInstanceUID
		addSeriesAttribute(0x00080020, studyNode.get(0x00080020));	// StudyDate
		
		addSeriesAttribute(0x00100020, patientNode.get(0x00100020));	// PatientID
		
		addSeriesAttribute(0x00200011, series.get(0x00200011));		// SeriesNumber
		addSeriesAttribute(0x0020000E, series.get(0x0020000E));		// SeriesInstanceUID
		addSeriesAttribute(0x00080060, series.get(0x00080060));		// Modality
		
		niendseries(peer(), pname);
	    }
	    niendseriesupdate(peer(), pname);
	}


	// Add series attributes to the plugin-series mapping
	private void addSeriesAttribute(int tag, DataAttribute value)
	{
	    if (value == null || value.size() == 0)
		return;

	    if (value is DoubleAttribute) {
		niaddseriesdouble(peer(), tag, (double[]) value.toArray(), value.size());
		return;
	    }
	    
	    if (value is IntAttribute) {
		niaddseriesinteger(peer(), tag, (int[]) value.toArray(), value.size());
		return;
	    }
	    
	    // Any attribute that is neither double nor integer is sent as strings, one call per value.
	    String 	seriesValue = ((Object) value.getAt(0)).ToString();
	    niaddseriesstring(peer(), tag, seriesValue, seriesValue.Length);
	    
	    if (value.size() > 1) {
		for (int i = 1; i < value.size(); i++) {
		    String value_i = ((Object) value.getAt(i)).ToString();
		    niaddseriesstring(peer(), tag, value_i, value_i.Length);
		}
	    }
	}

	public override void ImportImages(string dirName)
	{
	    iz.debug("PLauncher:ImportImages: dirName = " + dirName);
	}

	private bool isFrame(DataNode node)
	{
	    return (node != null && node.definition().isDerivedFrom(infospace.getDataSetDefinition(Dicom.Frame))) ? true : false;
	}

	public virtual Logger logger()
	{
	    return iz;
	}

	// Counts the plugin references to an obtained bulk mapping
	public class Reference
	{
	    public AsyncResult result;
	    public int nRef;

	    public Reference(PLauncher launcher, AsyncResult result)
	    {
		this.result = result;
		nRef = 0;
	    }
	}

	public class BulkAsyncReply : AsyncReply
	{
	    // List of async operations
	    private ArrayList jobs;
	    AsyncResult.Listener bulkListener;

	    public BulkAsyncReply(object source, ArrayList results)  : base(source)
	    {
		this.jobs = new java.util.ArrayList();

		bulkListener = new JobListener(this);

		if ((results == null) || (results.size() == 0))
		    return;

		// All jobs are added to the list before any listener is registered. A job that finishes at
		// once is then found and removed, instead of completing the reply while the list is still
		// partly filled.
		lock (jobs) {
		    // Add all the async. opertions to the list
		    for (int i = 0; i < results.size(); i++) {
			AsyncResult result = (AsyncResult) results.get(i);
			jobs.add(result);
		    }
	    
		    // Register callback to know when op finishes
		    for (int i = 0; i < jobs.size(); i++) {
			AsyncResult result = (AsyncResult)jobs.get(i);
			result.notify(bulkListener);
		    }
		}
	    }
      
	    // Poll whether all the async. operations have been finished
	    public override bool isCompleted()
	    {
		lock(jobs) {
		    return jobs.isEmpty();
		}
	    }

	    public virtual void cancel()
	    {
		lock(jobs) {
		    jobs.clear();
		    this.complete();
		}
	    }

	    // Removes a finished operation and completes the reply when none is left
	    public class JobListener : AsyncResult.Listener
	    {
		private readonly object mutex;
		private BulkAsyncReply reply;

		public JobListener(BulkAsyncReply reply)
		{
		    this.reply = reply;
		    this.mutex = new object();
		}

		public virtual void completed(AsyncResult r)
		{
		    lock (mutex) {
			// Release the original image of a finished secondary capture
			MemoryBulk bulk = (MemoryBulk) r.identity();
			if (bulk != null && bulk is SecondaryCapture) {
			    MemoryBulk source = (MemoryBulk) PLauncher.sCapture2Source.get(bulk);
			    if (source != null) {
				PLauncher.sCapture2Source.remove(bulk);
				source.unload();
			    }
			}

			// The reply completes only when the last outstanding job has been removed. cancel()
			// clears the list, so jobs that finish later find nothing left to remove.
			lock (reply.jobs) {
			    if (reply.jobs.contains(r))
				reply.jobs.remove((object) r);
			    if (reply.jobs.isEmpty())
				reply.complete();
			}
		    }
		}
	    }
	}
    }
}
