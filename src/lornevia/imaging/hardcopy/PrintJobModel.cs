/*
 * Wraps a job-wide options DataSet and a per-sheet options DataSet, with typed getters and setters
 * that read and write property entries in them, mostly through ConfigHelper. Printer, custodian,
 * priority, sheet count and shared files live in the job options. Orientation, header and footer
 * settings, and header and footer data sources live in the sheet options. Header and footer values
 * go through getHeaderRoot or getFooterRoot, which pick a #Landscape or #Portrait child from the
 * current orientation, so set the orientation before writing header or footer values. Static
 * helpers read from a root that is already resolved, and generateDataImage builds an image node
 * with an icon copy of a source's Dicom attributes.
 */
namespace lornevia.imaging.hardcopy {
    
    
    /// <summary>
    /// The model keeps no state beyond the two DataSet references. Every accessor reads or writes
    /// through them on each call, so changes made to those DataSets elsewhere show up immediately.
    /// </summary>
    public class PrintJobModel {
        
        /// <summary>
        /// Per-sheet options: orientation, the #Portrait and #Landscape children, header and footer
        /// flags, and data sources. The field is public and can be reassigned, so it may be null
        /// until a setter or the two-argument constructor supplies one.
        /// </summary>
        public lornevia.@data.model.DataSet sheetOptions;
        
        /// <summary>
        /// Job-wide options: printer, custodian, priority, sheet count and the sharedFiles
        /// property.
        /// </summary>
        public lornevia.@data.model.DataSet jobOptions;
        
        private static readonly lornevia.@util.Logger logger;
        
        /// <summary>
        /// isDebug is true only when this equals the DEBUG level's int value exactly; no other
        /// level turns on the shared-file log line.
        /// </summary>
        private static int trace;
        
        /// <summary>
        /// Called only to guard the debug message in addSharedFile.
        /// </summary>
        private static bool isDebug() {
            return ((int)(trace)) == ((lornevia.@util.IntEnum)(lornevia.@util.Logger.Level.DEBUG)).intValue();
        }
        
        /// <summary>
        /// Leaves both option sets null. The caller must supply them through setJobOptions and
        /// setSheetOptions before using accessors such as setPriority, which call methods on them
        /// directly.
        /// </summary>
        public PrintJobModel() : 
                this(null, null) {
        }
        
        /// <summary>
        /// Both assignments go through the virtual setters, so a subclass override runs here,
        /// before the subclass's own constructor body.
        /// </summary>
        public PrintJobModel(lornevia.@data.model.DataSet jobOptions, lornevia.@data.model.DataSet sheetOptions) {
            this.setJobOptions(jobOptions);
            this.setSheetOptions(sheetOptions);
        }
        
        /// <summary>
        /// <para>Sets the job options.</para>
        /// </summary>
        public virtual void setJobOptions(lornevia.@data.model.DataSet options) {
            // Stores the reference without copying it, so every later setter writes into the
            // caller's DataSet.
            jobOptions = options;
        }
        
        /// <summary>
        /// A job model template: empty job options and sheet options, whose getters give the
        /// defaults.
        /// </summary>
        protected static lornevia.@data.model.DataSet newTemplate() {
            // Builds the skeleton in the infospace returned by ContextBroker. The two children are
            // attached under Job.Model.jobOptions and Job.Model.sheetOptions and start with no
            // properties, so every getter reading them falls back to its default.
            lornevia.@data.model.Infospace infospace = lornevia.core.ContextBroker.infospace();
            lornevia.@data.model.DataSet template = infospace.createDataSet(lornevia.@data.Config.Element);
            template.set(Job.Model.jobOptions, infospace.createDataSet(Job.Model.JobOptions));
            template.set(Job.Model.sheetOptions, infospace.createDataSet(Job.Model.SheetOptions));
            return template;
        }

        public virtual lornevia.@data.model.DataSet getJobOptions() {
            // Returns the live reference, not a copy; edits to the result change this model.
            lornevia.@data.model.DataSet ret = jobOptions;
            
            return ret;
        }
        
        public virtual void setSheetOptions(lornevia.@data.model.DataSet sheetOptions) {
            this.sheetOptions = sheetOptions;
        }
        
        public virtual lornevia.@data.model.DataSet getSheetOptions() {
            lornevia.@data.model.DataSet ret = this.sheetOptions;
            
            return ret;
        }
        
        public virtual void setJobCustodian(string klass) {
            // Stored as a string property named "custodian" in jobOptions. getJobCustodian reads
            // the same key and returns "" when it is absent.
            lornevia.@util.ConfigHelper.setProperty(jobOptions, 1074221089, "custodian", klass);
        }
        
        public virtual string getJobCustodian() {
            return lornevia.@util.ConfigHelper.getString(jobOptions, 1074221089, "custodian", "");
        }
        
        public virtual string getPrinter() {
            // The "#Printer" literal matches Property.PRINTER, which setPrinter uses, so both
            // address the same entry. Returns "" when none is set.
            return lornevia.@util.ConfigHelper.getString(jobOptions, 1074221089, "#Printer", "");
        }
        
        public virtual void setPriority(int priority) {
            // Priority is a one-element int array attribute, set directly on jobOptions rather
            // than through ConfigHelper.
            jobOptions.set(Job.Model.priority, new int[] {
                        priority});
        }
        
        public virtual int getPriority() {
            // Reads element 0 of that attribute, passing -1 as the fallback value.
            return jobOptions.getIntAt(Job.Model.priority, 0, -1);
        }
        
        public virtual void setPrinter(string printer) {
            lornevia.@util.ConfigHelper.setProperty(jobOptions, 1074221089, PrintJobModel.Property.PRINTER, printer);
        }
        
        public virtual void setHeaderImage(string filepath) {
            // The header image lives under the header root, which depends on orientation, so the
            // same call writes to different nodes in portrait and landscape.
            lornevia.@data.model.DataSet parentNode = this.getHeaderRoot();
            
            lornevia.@util.ConfigHelper.setProperty(parentNode, 1074221089, PrintJobModel.Property.IMAGE, filepath);
        }
        
        public virtual string getHeaderImage() {
            lornevia.@data.model.DataSet parentNode = this.getHeaderRoot();
            // Returns "" when the root has no image entry.
            string ret = lornevia.@util.ConfigHelper.getString(parentNode, 1074221089, PrintJobModel.Property.IMAGE, "");
            
            return ret;
        }
        
        public virtual void setFooterImage(string filepath) {
            lornevia.@data.model.DataSet parentNode = this.getFooterRoot();
            
            lornevia.@util.ConfigHelper.setProperty(parentNode, 1074221089, PrintJobModel.Property.IMAGE, filepath);
        }
        
        public virtual string getFooterImage() {
            lornevia.@data.model.DataSet parentNode = this.getFooterRoot();
            string ret = lornevia.@util.ConfigHelper.getString(parentNode, 1074221089, PrintJobModel.Property.IMAGE, "");
            
            return ret;
        }
        
        public virtual lornevia.@data.model.DataSet getHeaderRoot() {
            lornevia.@data.model.DataSet nodeOrientation = null;
            
            // Only a case-insensitive match on "LANDSCAPE" selects the landscape node. Any other
            // value, including the "" that getMediumOrientation returns when unset, selects
            // #Portrait. Example: "landscape" picks #Landscape, while "Portrait" or "" picks
            // #Portrait.
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(this.getMediumOrientation(), PrintJobModel.Property.MediumOrientation.LANDSCAPE)) {
                nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.LANDSCAPE_ROOT);
            }
            else {
                nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.PORTRAIT_ROOT);
            }
            lornevia.@data.model.DataSet parentNode;
            
            // Without an orientation node, #Header is looked up directly in sheetOptions, so sheet
            // options without #Portrait or #Landscape children still resolve a header.
            if ((nodeOrientation == null)) {
                parentNode = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.HEADER);
            }
            else {
                parentNode = lornevia.@util.ConfigHelper.getPropertyDataSet(nodeOrientation, PrintJobModel.Property.HEADER);
            }
            // Whatever getPropertyDataSet gives for a missing #Header is returned as is;
            // setHeaderImage, setHeaderSpan and setHeaderDemographicModel pass it on unchanged.
            return parentNode;
        }
        
        public virtual lornevia.@data.model.DataSet getFooterRoot() {
            // Same resolution as getHeaderRoot, looking up #Footer instead of #Header.
            lornevia.@data.model.DataSet nodeOrientation = null;
            
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(this.getMediumOrientation(), PrintJobModel.Property.MediumOrientation.LANDSCAPE)) {
                nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.LANDSCAPE_ROOT);
            }
            else {
                nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.PORTRAIT_ROOT);
            }
            lornevia.@data.model.DataSet parentNode;
            
            if ((nodeOrientation == null)) {
                parentNode = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.FOOTER);
            }
            else {
                parentNode = lornevia.@util.ConfigHelper.getPropertyDataSet(nodeOrientation, PrintJobModel.Property.FOOTER);
            }
            return parentNode;
        }
        
        public virtual string getMediumOrientation() {
            // Stored as a plain string property of sheetOptions. It is "" when unset, which the
            // root lookups treat as portrait.
            return lornevia.@util.ConfigHelper.getString(sheetOptions, 1074221089, PrintJobModel.Property.MEDIUM_ORIENTATION, "");
        }
        
        public virtual void setMediumOrientation(string orient) {
            // A change here changes which node every later header and footer accessor uses. Values
            // already stored under the other orientation node stay there but are no longer read.
            lornevia.@util.ConfigHelper.setProperty(sheetOptions, 1074221089, PrintJobModel.Property.MEDIUM_ORIENTATION, orient);
        }
        
        public virtual void addSharedFile(string filePath) {
            // The shared file list is a property DataSet named "sharedFiles", created on the first
            // add.
            lornevia.@data.model.DataSet files = lornevia.@util.ConfigHelper.getPropertyDataSet(jobOptions, "sharedFiles");
            
            if ((files == null)) {
                // The new node gets its name through attribute 1074221056 and is attached to
                // jobOptions under 1074221063, the same pattern setHeaderSource uses for
                // #HeaderData.
                files = lornevia.@core.ContextBroker.infospace().createDataSet(lornevia.@data.Config.Property);
                files.set(1074221056, "sharedFiles");
                jobOptions.add(1074221063, files);
            }
            if (PrintJobModel.isDebug()) {
                logger.debug(new java.lang.StringBuffer().append("shared file added: ").append(filePath).ToString());
            }
            // Each call adds the path under 1074221060 without checking for an existing entry.
            files.add(1074221060, filePath);
        }
        
        public virtual string[] getSharedFiles() {
            // Reads the same entry addSharedFile fills and casts it to a string array.
            string[] sharedFiles = ((string[])(lornevia.@util.ConfigHelper.getProperty(jobOptions, 1074221060, "sharedFiles")));
            string[] ret;
            
            if ((sharedFiles == null)) {
                // Callers get an empty array, not null, when nothing has been added.
                ret = new string[0];
            }
            else {
                ret = sharedFiles;
            }
            return ret;
        }
        
        public virtual void setSharedFiles(string[] files) {
            // Writes the whole array at once through ConfigHelper, under the same key
            // getSharedFiles reads.
            lornevia.@util.ConfigHelper.setProperty(jobOptions, 1074221060, "sharedFiles", files);
        }
        
        public virtual bool getApplyHeader() {
            // A top-level #ApplyHeader in sheetOptions takes precedence, and the -1 fallback marks
            // it as absent. Example: a stored 2 gives true, 0 gives false, and no entry moves on
            // to the orientation node.
            int apply = lornevia.@util.ConfigHelper.getInt(this.sheetOptions, 1074221074, "#ApplyHeader", -1);
            bool ret;
            
            if ((apply != -1)) {
                ret = ((apply != 0) ? true : false);
            }
            else {
                lornevia.@data.model.DataSet nodeOrientation = null;
                
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(this.getMediumOrientation(), PrintJobModel.Property.MediumOrientation.LANDSCAPE)) {
                    nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.LANDSCAPE_ROOT);
                }
                else {
                    nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.PORTRAIT_ROOT);
                }
                // No orientation node means no header. A node that lacks the flag also yields
                // false, through the 0 fallback.
                if ((nodeOrientation == null)) {
                    ret = false;
                }
                else {
                    ret = ((lornevia.@util.ConfigHelper.getInt(nodeOrientation, 1074221074, "#ApplyHeader", 0) != 0) ? true : false);
                }
            }
            return ret;
        }
        
        public virtual void setApplyHeader(bool apply) {
            lornevia.@data.model.DataSet nodeOrientation = null;
            
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(this.getMediumOrientation(), PrintJobModel.Property.MediumOrientation.LANDSCAPE)) {
                nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.LANDSCAPE_ROOT);
            }
            else {
                nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.PORTRAIT_ROOT);
            }
            // Writes into the current orientation node when it exists, otherwise at the top level.
            // The getter checks the top level first, so a top-level value written while no
            // orientation node existed still overrides the orientation node's value later.
            if ((nodeOrientation == null)) {
                lornevia.@util.ConfigHelper.setProperty(this.sheetOptions, 1074221074, "#ApplyHeader", new int[] {
                            (apply ? 1 : 0)});
            }
            else {
                lornevia.@util.ConfigHelper.setProperty(nodeOrientation, 1074221074, "#ApplyHeader", new int[] {
                            (apply ? 1 : 0)});
            }
        }
        
        public virtual bool getApplyFooter() {
            // Same precedence as getApplyHeader: the top-level #ApplyFooter first, then the
            // current orientation node, then false.
            int apply = lornevia.@util.ConfigHelper.getInt(this.sheetOptions, 1074221074, "#ApplyFooter", -1);
            bool ret;
            
            if ((apply != -1)) {
                ret = ((apply != 0) ? true : false);
            }
            else {
                lornevia.@data.model.DataSet nodeOrientation = null;
                
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(this.getMediumOrientation(), PrintJobModel.Property.MediumOrientation.LANDSCAPE)) {
                    nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.LANDSCAPE_ROOT);
                }
                else {
                    nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.PORTRAIT_ROOT);
                }
                if ((nodeOrientation == null)) {
                    ret = false;
                }
                else {
                    ret = ((lornevia.@util.ConfigHelper.getInt(nodeOrientation, 1074221074, "#ApplyFooter", 0) != 0) ? true : false);
                }
            }
            return ret;
        }
        
        public virtual void setApplyFooter(bool apply) {
            lornevia.@data.model.DataSet nodeOrientation = null;
            
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(this.getMediumOrientation(), PrintJobModel.Property.MediumOrientation.LANDSCAPE)) {
                nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.LANDSCAPE_ROOT);
            }
            else {
                nodeOrientation = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.PORTRAIT_ROOT);
            }
            // Mirrors setApplyHeader and stores 1 or 0 as a one-element int array.
            if ((nodeOrientation == null)) {
                lornevia.@util.ConfigHelper.setProperty(this.sheetOptions, 1074221074, "#ApplyFooter", new int[] {
                            (apply ? 1 : 0)});
            }
            else {
                lornevia.@util.ConfigHelper.setProperty(nodeOrientation, 1074221074, "#ApplyFooter", new int[] {
                            (apply ? 1 : 0)});
            }
        }
        
        public virtual void setApplyFontScaleToCell(bool apply) {
            lornevia.@data.model.DataSet node = null;
            
            // Looks for a property DataSet named #FontScaleToCell. If one exists, its value is
            // overwritten in place at index 0 of attribute 1074221074; otherwise a new property is
            // written through ConfigHelper.
            node = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, "#FontScaleToCell");
            if ((node == null)) {
                lornevia.@util.ConfigHelper.setProperty(this.sheetOptions, 1074221074, "#FontScaleToCell", new int[] {
                            (apply ? 1 : 0)});
            }
            else {
                node.setAt(1074221074, 0, (apply ? 1 : 0));
            }
        }
        
        public virtual bool getApplyFontScaleToCell() {
            // -1 means nothing was found at the top level of sheetOptions. In that case the named
            // property node, if present, is read with a 0 fallback, and a missing node gives
            // false.
            int apply = lornevia.@util.ConfigHelper.getInt(this.sheetOptions, 1074221074, "#FontScaleToCell", -1);
            bool ret;
            
            if ((apply != -1)) {
                ret = ((apply != 0) ? true : false);
            }
            else {
                lornevia.@data.model.DataSet node = null;
                
                node = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, "#FontScaleToCell");
                if ((node == null)) {
                    ret = false;
                }
                else {
                    ret = ((lornevia.@util.ConfigHelper.getInt(node, 1074221074, "#FontScaleToCell", 0) != 0) ? true : false);
                }
            }
            return ret;
        }
        
        /// <returns>
        /// A DataSet, null if no demographic model is specified
        /// for the header or footer node.
        /// </returns>
        public static lornevia.@data.model.DataSet getDemographicModel(lornevia.@data.model.DataSet headerFooterRoot) {
            // headerFooterRoot is normally the result of getHeaderRoot or getFooterRoot, and the
            // result is the #Demographic property DataSet under it.
            lornevia.@data.model.DataSet node = lornevia.@util.ConfigHelper.getPropertyDataSet(headerFooterRoot, PrintJobModel.Property.DEMOGRAPHIC);
            
            return node;
        }
        
        public virtual void setHeaderDemographicModel(lornevia.@data.model.DataSet model) {
            // Stored under key 1074221062 beneath the current header root.
            // getHeaderDemographicModel reads it back with null as the fallback.
            lornevia.@util.ConfigHelper.setProperty(this.getHeaderRoot(), 1074221062, PrintJobModel.Property.DEMOGRAPHIC, model);
        }
        
        public virtual lornevia.@data.model.DataSet getHeaderDemographicModel() {
            lornevia.@data.model.DataSet ret = lornevia.@util.ConfigHelper.getDataSet(this.getHeaderRoot(), 1074221062, PrintJobModel.Property.DEMOGRAPHIC, null);
            return ret;
        }
        
        public virtual void setFooterDemographicModel(lornevia.@data.model.DataSet model) {
            // Same as the header version, but under the footer root of the current orientation.
            lornevia.@util.ConfigHelper.setProperty(this.getFooterRoot(), 1074221062, PrintJobModel.Property.DEMOGRAPHIC, model);
        }
        
        public virtual lornevia.@data.model.DataSet getFooterDemographicModel() {
            lornevia.@data.model.DataSet ret = lornevia.@util.ConfigHelper.getDataSet(this.getFooterRoot(), 1074221062, PrintJobModel.Property.DEMOGRAPHIC, null);
            return ret;
        }
        
        /// <summary>
        /// Static, so a caller holding a resolved root can read the span without a model. A null
        /// root gives 0, and so does a root without #Span.
        /// </summary>
        public static int getSpan(lornevia.@data.model.DataSet headerFooterRoot) {
            int ret;
            
            if ((headerFooterRoot == null)) {
                ret = 0;
            }
            else {
                ret = lornevia.@util.ConfigHelper.getInt(headerFooterRoot, 1074221074, PrintJobModel.Property.SPAN, 0);
            }
            return ret;
        }
        
        public static string getImageFile(lornevia.@data.model.DataSet headerFooterRoot) {
            string file;
            
            // A null root gives null, but a root with no #Image entry gives "", so callers must
            // test for both.
            if ((headerFooterRoot == null)) {
                file = null;
            }
            else {
                file = lornevia.@util.ConfigHelper.getString(headerFooterRoot, 1074221089, PrintJobModel.Property.IMAGE, "");
            }
            return file;
        }
        
        public virtual void setHeaderSpan(int span) {
            // Span is stored as a one-element int array under the current header root;
            // getHeaderSpan returns 0 when none is set.
            lornevia.@util.ConfigHelper.setProperty(this.getHeaderRoot(), 1074221074, PrintJobModel.Property.SPAN, new int[] {
                        span});
        }
        
        public virtual int getHeaderSpan() {
            return lornevia.@util.ConfigHelper.getInt(this.getHeaderRoot(), 1074221074, PrintJobModel.Property.SPAN, 0);
        }
        
        public virtual void setFooterSpan(int span) {
            // Same storage as setHeaderSpan, under the current footer root.
            lornevia.@util.ConfigHelper.setProperty(this.getFooterRoot(), 1074221074, PrintJobModel.Property.SPAN, new int[] {
                        span});
        }
        
        public virtual int getFooterSpan() {
            return lornevia.@util.ConfigHelper.getInt(this.getFooterRoot(), 1074221074, PrintJobModel.Property.SPAN, 0);
        }
        
        public virtual void setNumSheets(int num) {
            // Sheet count is a job-level int property, and getNumSheets returns 0 when it is
            // unset.
            lornevia.@util.ConfigHelper.setProperty(jobOptions, 1074221074, PrintJobModel.Property.NUM_SHEETS, new int[] {
                        num});
        }
        
        public virtual int getNumSheets() {
            return lornevia.@util.ConfigHelper.getInt(jobOptions, 1074221074, PrintJobModel.Property.NUM_SHEETS, 0);
        }
        
        public virtual lornevia.@data.model.DataNode getHeaderSource() {
            // The header data source lives in the #HeaderData property node of sheetOptions and
            // does not depend on orientation.
            lornevia.@data.model.DataSet node = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.HEADER_DATA);
            lornevia.@data.model.DataNode ret;
            
            if ((node == null)) {
                ret = null;
            }
            else {
                // The attribute that setHeaderSource uses for images, 532754, is checked first.
                // Attribute 536973312 is read only when the first is missing or empty, so an empty
                // attribute counts as unset.
                lornevia.@data.model.DataAttribute attr = node.get(532754);
                
                if (((attr == null) 
                            || (attr.size() == 0))) {
                    attr = node.get(536973312);
                }
                if (((attr == null) 
                            || (attr.size() == 0))) {
                    ret = null;
                }
                else {
                    // Only the first element is returned, cast to DataNode.
                    ret = ((lornevia.@data.model.DataNode)(attr.getAt(0)));
                }
            }
            return ret;
        }
        
        public virtual lornevia.@data.model.DataNode getFooterSource() {
            // Same lookup as getHeaderSource, made against #FooterData.
            lornevia.@data.model.DataSet node = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.FOOTER_DATA);
            lornevia.@data.model.DataNode ret;
            
            if ((node == null)) {
                ret = null;
            }
            else {
                lornevia.@data.model.DataAttribute attr = node.get(532754);
                
                if (((attr == null) 
                            || (attr.size() == 0))) {
                    attr = node.get(536973312);
                }
                if (((attr == null) 
                            || (attr.size() == 0))) {
                    ret = null;
                }
                else {
                    ret = ((lornevia.@data.model.DataNode)(attr.getAt(0)));
                }
            }
            return ret;
        }
        
        public virtual void setHeaderSource(lornevia.@data.model.DataNode src) {
            lornevia.@data.model.DataSet node = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.HEADER_DATA);
            
            // The #HeaderData node is created and attached even when the call then throws for an
            // unsupported source.
            if ((node == null)) {
                node = lornevia.@core.ContextBroker.infospace().createDataSet(lornevia.@data.Config.Property);
                node.set(1074221056, PrintJobModel.Property.HEADER_DATA);
                this.sheetOptions.add(1074221063, node);
            }
            int aid;
            
            // A null source clears both attributes, so getHeaderSource returns null afterwards.
            if ((src == null)) {
                aid = 0;
            }
            else {
                // Node names are compared exactly and case-sensitively. A Frame is replaced by its
                // parent and stored like an Image, and a PresentationState goes into attribute
                // 536973312.
                if ((src.name().Equals("dicom:Image") 
                            == true)) {
                    aid = 532754;
                }
                else if ((src.name().Equals("dicom:Frame") 
                            == true)) {
                    src = src.getParent();
                    aid = 532754;
                }
                else if ((src.name().Equals("dicom:PresentationState") 
                            == true)) {
                    aid = 536973312;
                }
                else {
                    throw new java.lang.IllegalArgumentException("source must be a Dicom.Image, Dicom.Frame or Dicom.PresentationState node");
                }
            }
            if ((aid == 0)) {
                node.remove(532754);
                node.remove(536973312);
            }
            else {
                // Setting one kind leaves the other attribute in place. If both are present,
                // getHeaderSource returns the image one because it checks that first.
                lornevia.@data.model.DataAttribute attr = node.get(aid);
                
                if ((attr == null)) {
                    attr = lornevia.@core.ContextBroker.infospace().createDataAttribute(aid);
                    node.set(attr);
                }
                attr.set(src);
            }
        }
        
        public virtual void setFooterSource(lornevia.@data.model.DataNode src) {
            // Mirrors setHeaderSource for #FooterData, including the node created before a
            // possible exception.
            lornevia.@data.model.DataSet node = lornevia.@util.ConfigHelper.getPropertyDataSet(this.sheetOptions, PrintJobModel.Property.FOOTER_DATA);
            
            if ((node == null)) {
                node = lornevia.@core.ContextBroker.infospace().createDataSet(lornevia.@data.Config.Property);
                node.set(1074221056, PrintJobModel.Property.FOOTER_DATA);
                this.sheetOptions.add(1074221063, node);
            }
            int aid;
            
            if ((src == null)) {
                aid = 0;
            }
            else {
                if ((src.name().Equals("dicom:Image") 
                            == true)) {
                    aid = 532754;
                }
                else if ((src.name().Equals("dicom:Frame") 
                            == true)) {
                    src = src.getParent();
                    aid = 532754;
                }
                else if ((src.name().Equals("dicom:PresentationState") 
                            == true)) {
                    aid = 536973312;
                }
                else {
                    throw new java.lang.IllegalArgumentException("source must be a Dicom.Image, Dicom.Frame or Dicom.PresentationState node");
                }
            }
            if ((aid == 0)) {
                node.remove(532754);
                node.remove(536973312);
            }
            else {
                lornevia.@data.model.DataAttribute attr = node.get(aid);
                
                if ((attr == null)) {
                    attr = lornevia.@core.ContextBroker.infospace().createDataAttribute(aid);
                    node.set(attr);
                }
                attr.set(src);
            }
        }
        
        public static lornevia.@data.model.DataNode generateDataImage(lornevia.@data.model.DataNode source) {
            // The blank image is created before the null check, so a null source still creates
            // one, which is then discarded.
            lornevia.@data.model.DataNode image = DataUtilities.generateBlankImage();
            lornevia.@data.model.DataNode ret;
            
            if ((source == null)) {
                ret = null;
            }
            else {
                // A source whose definition derives from Dicom.Frame is replaced by its parent
                // before copying.
                lornevia.@data.model.DataSetDefinition info = source.infospace().getDataSetDefinition(lornevia.@data.dicom.Dicom.Frame);
                
                if (((lornevia.@data.model.DataSet)(source)).definition().isDerivedFrom(info)) {
                    source = source.getParent();
                }
                // The icon is created in the source's infospace and added to the new image under
                // 8913408.
                lornevia.@data.model.DataSet icon = source.infospace().createDataSet(lornevia.@data.dicom.Dicom.IconImage);
                
                ((lornevia.@data.model.DataSet)(image)).add(8913408, icon);
                for (int i = 0; (i < ((lornevia.@data.model.DataSet)(source)).size()); i = (i + 1)) {
                    lornevia.@data.model.DataAttribute attr = ((lornevia.@data.model.DataSet)(source)).getAt(i);
                    
                    // Copies into the icon each top-level attribute of the source whose definition
                    // belongs to the Dicom namespace, except dicom:pixelData. Each one is copied
                    // through copy() rather than shared.
                    if (((((lornevia.@data.model.EntityDefinitionImpl)(attr.definition())).getInfoset().getNamespace().Equals("urn:lornevia.data.dicom.Dicom/Dicom.xml") 
                                    == true) 
                                && (attr.name().Equals("dicom:pixelData") == false))) {
                        icon.set(((lornevia.@data.model.DataAttribute)(attr.copy())));
                    }
                }
                // Once the icon is filled, the source's hierarchy is copied onto the image, and
                // the image is returned.
                DataUtilities.copyHierarchy(source, image);
                ret = image;
            }
            return ret;
        }
        
        /// <summary>
        /// String keys for the property entries that the accessors read and write. Some accessors
        /// use identical literals instead of these constants, so renaming a constant alone does not
        /// change every use.
        /// </summary>
        public sealed class Property {
            
            public const string MEDIUM_ORIENTATION = "#MediumOrientation";
            
            /// <summary>
            /// <para>Printer options defined for portrait orientation.</para>
            /// </summary>
            public const string PORTRAIT_ROOT = "#Portrait";
            
            public const string LANDSCAPE_ROOT = "#Landscape";
            
            public const string NUM_SHEETS = "#NumSheets";
            
            public const string PRINTER = "#Printer";
            
            /// <summary>
            /// <para>Header properties, defined in portrait and landscape.</para>
            /// </summary>
            public const string HEADER = "#Header";
            
            /// <summary>
            /// <para>Footer properties, defined in portrait and landscape.</para>
            /// </summary>
            public const string FOOTER = "#Footer";
            
            /// <summary>
            /// Holds the header source node that setHeaderSource creates. Unlike #Header, it is not
            /// placed under an orientation root.
            /// </summary>
            public const string HEADER_DATA = "#HeaderData";
            
            public const string FOOTER_DATA = "#FooterData";
            
            /// <summary>
            /// <para>PRINTER.PORTRAIT.APPLY_HEADER and PRINTER.LANDSCAPE.APPLY_HEADER determine whether
            /// header or footer are printed in portrait or landscape mode.</para>
            /// </summary>
            public const string APPLY_HEADER = "#ApplyHeader";
            
            public const string APPLY_FOOTER = "#ApplyFooter";
            
            public const string FONT_SCALE_TO_CELL = "#FontScaleToCell";
            
            public const string SPAN = "#Span";
            
            public const string IMAGE = "#Image";
            
            public const string DEMOGRAPHIC = "#Demographic";
            
            public Property() {
            }
            
            /// <summary>
            /// Values for #MediumOrientation. The accessors compare only LANDSCAPE,
            /// case-insensitively, so any other stored value acts as portrait.
            /// </summary>
            public class MediumOrientation {
                
                public const string PORTRAIT = "PORTRAIT";
                
                public const string LANDSCAPE = "LANDSCAPE";
                
                public MediumOrientation() {
                }
            }
        }
    }
}
