/*
 * Collects patient, study, series and image attributes for the image shown in a viewer's selected
 * cell and stores them as display text in public fields. updatePatientInfo goes through every pin
 * of the viewer's "#DataPort" and takes the image each wired DataView holds at the selected cell's
 * data point. It climbs from that image to its series, study and patient nodes and reads each
 * attribute from one fixed level. The first usable image sets every field; each later image
 * appends a value, joined with SEPARATOR, only where it differs from the field's current text.
 * getViewerType and isViewportEmpty both use getDataView to classify the viewer, and hasImages
 * filters out pixel-less nodes in 3D viewers.
 */
namespace lornevia.application.ui.patientinformation {
    using System;
    using DialogResult = System.Windows.Forms.DialogResult;
    using lornevia.application.ui;
    using System.Resources;
    using System.Drawing;
    using System.Windows.Forms;
    using lornevia.core;
    using lornevia.imaging.viewer;
    using lornevia.application.data.utilities;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.imaging;
    using lornevia.application.core.utilities;
    using lornevia.application.imaging.utilities;

    public partial class PatientInformationDialogCore {

        /// <summary>
        /// Integer codes returned by getViewerType. NoViewer is the fallback whenever the viewer
        /// cannot be classified as 2D, volume or reformat.
        /// </summary>
        public class ViewerType
        {
            public const int NoViewer = 0;
            public const int Viewer2D = 1;
            public const int Reformatter = 2;
            public const int Volume = 3;
        }

        /// <summary>
        /// Joins differing values from several images into one field, written as space, backslash,
        /// space; for example "DOE" followed by "ROE" gives "DOE \ ROE".
        /// </summary>
        private const String SEPARATOR = " \\ ";

        /// <summary>
        /// Dialog UI handed to the constructor and kept for the lifetime of this object.
        /// </summary>
        private readonly PatientInformationDialogUI ui;

        /// <summary>
        /// Each public field holds the display text of one attribute. It is null until a call to
        /// updatePatientInfo reaches a usable image, is overwritten from scratch by each such call,
        /// and keeps its old text when a call finds no image.
        /// </summary>
        public String patientName;

        public String patientSex;

        public String patientID;

        public String patientBirthDate;

        public String patientAge;

        /// <summary>
        /// Weight and height are read from the study node rather than the patient node, and are
        /// stored as Java-formatted doubles, so 70 becomes "70.0".
        /// </summary>
        public String patientWeight;

        public String patientHeight;

        public String studyDate;

        public String studyTime;

        public String studyID;

        public String accessionNum;

        public String referringPhys;

        public String institutionName;

        public String institutionAddress;

        public String departmentName;

        public String stationName;

        public String procedure;

        public String procedureDesc;

        public String radiologist;

        public String scanner;

        public String @operator;

        public String diagnosis;

        public String seriesDate;

        public String seriesTime;

        public String seriesNum;

        public String seriesDesc;

        public String modality;

        public String patientPosition;

        public String patientOrientation;

        public String bodyPart;

        public String protocol;

        public String frameUID;

        /// <summary>
        /// Written as the first and second pixel spacing joined by " x ", for example "0.5 x 0.5".
        /// </summary>
        public String pixelSize;

        public String scanMode;

        /// <summary>
        /// Text produced by PatientInfoUtilities from the DataView and the image, so the same image
        /// can give different counts in different views.
        /// </summary>
        public String numberOfImages;

        public String imageNumber;

        public String Position;

        public String anatomicalRef;

        public String contrast;

        public String matrix;

        public String algorithm;

        public String thickness;

        public String tilt;

        public String compression;

        public String compressionRatio;

        public String imageComments;

        public String photoInter;

        public String samplesPixel;

        public String pixelAspectRatio;

        public String bitsAllocated;

        public String bitsStored;

        public String highBit;

        public String rescaleSlope;

        public String rescaleIntercept;

        public String imageOrientation;

        public String manufacturer;

        public String dose;

        /// <summary>
        /// Only stores the UI reference; no attribute is read until updatePatientInfo runs.
        /// </summary>
        public PatientInformationDialogCore(PatientInformationDialogUI ui)
            : base() {
            this.ui = ui;
        }

        /// <summary>
        /// Fills the public fields from the images wired to the viewer's data port. It returns
        /// without touching any field when the viewer or its selected cell is null, or when no pin
        /// yields a usable image. The first usable image overwrites every field. Each later image
        /// goes through the else branch, which appends only the values that differ.
        /// </summary>
        public virtual void updatePatientInfo(Viewer viewer) {
            if (viewer == null) {
                return;
            }

            // Uses the selected cell, while getViewerType always inspects cell 0; the data point
            // of this cell picks the image in every DataView below.
            Viewer.Cell cell = ViewerInfo.getSelectedCell(viewer);
            if (cell == null) {
                return;
            }

            // isAxial is true only for Volume and Reformatter viewers. In those viewers, image
            // nodes without pixel rows are skipped so that only real images contribute.
            bool isAxial = false;
            // Each getViewerType call classifies the viewer again from cell 0 and the active data
            // view.
            if (getViewerType(viewer) == ViewerType.Volume || getViewerType(viewer) == ViewerType.Reformatter) {
                isAxial = true;
            }

            /* Ensure proper initializations of patient data */
            bool firstImage = true;

            // The empty array supplies the element type for toArray, and the array returned
            // replaces it.
            Pin[] _dataPinArray = {};
            Port dataPort = viewer.port("#DataPort");
            _dataPinArray = (Pin []) dataPort.pins().toArray(_dataPinArray);

            if (_dataPinArray != null) {

                // Walks every pin of the data port, not only the active one that getDataView
                // chooses, so several views can each contribute an image.
                for (var i = 0; i < _dataPinArray.Length; i++) {
                    // Each pin's wire is cast to DataView. A pin with no wire gives null and is
                    // skipped.
                    DataView dataView = (DataView) _dataPinArray[i].wire();

                    if (dataView == null) {
                        continue;
                    }

                    // The same data point can resolve to a different image, or to none, in each
                    // DataView.
                    DataNode imageNode = dataView.image(cell.getDataPoint());

                    if (imageNode == null) {
                        continue;
                    }

                    // In a volume or reformat viewer, a node whose rows value is 0 or missing is
                    // passed over, and the next pin is tried for the first image.
                    if (isAxial && !hasImages(imageNode)) {
                        continue;
                    }
                    // Info from the Image Node
                    DataNode seriesNode = DataModelUtil.getSeriesFromImage(imageNode);
                    // The study is the series' parent and the patient is the study's parent. The
                    // three nodes are the sources for the study-level and patient-level fields.
                    DataNode studyNode = seriesNode.getParent();
                    DataNode patientNode = studyNode.getParent();

                    // firstImage is a local, so every call starts over: the first usable image of
                    // each call resets all fields instead of appending to old text.
                    if (firstImage) // the first time through we actually set the
                                    // values
                    {
                        firstImage = false;
                        // Each read takes value index 0 and passes an empty string as the
                        // fallback, so a missing attribute is stored as "".
                        patientName = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientName, 0, "");
                        patientSex = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientSex, 0, "");
                        patientID = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientId, 0, "");
                        patientBirthDate = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientBirthDate, 0, "");
                        // The raw date is passed through setDicomDate before it is stored. The
                        // else branch formats its dates the same way before comparing, so equal
                        // dates match.
                        patientBirthDate = PatientInfoUtilities.setDicomDate(patientBirthDate);
                        patientAge = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientAge, 0, "");
                        // A missing weight falls back to 0 and is stored as "0.0".
                        double weight = studyNode.getDoubleAt(lornevia.data.dicom.Dicom.patientWeight, 0, 0);
                        patientWeight = java.lang.Double.toString(weight);
                        double height = studyNode.getDoubleAt(lornevia.data.dicom.Dicom.patientSize, 0, 0);
                        patientHeight = java.lang.Double.toString(height);
                        studyDate = studyNode.getStringAt(lornevia.data.dicom.Dicom.studyDate, 0, "");
                        studyDate = PatientInfoUtilities.setDicomDate(studyDate);
                        studyTime = studyNode.getStringAt(lornevia.data.dicom.Dicom.studyTime, 0, "");
                        // Study and series times go through setDicomTime in both branches, so
                        // comparisons in the else branch are made between formatted times.
                        studyTime = PatientInfoUtilities.setDicomTime(studyTime);
                        studyID = studyNode.getStringAt(lornevia.data.dicom.Dicom.studyId, 0, "");
                        accessionNum = studyNode.getStringAt(lornevia.data.dicom.Dicom.accessionNumber, 0, "");
                        referringPhys = studyNode.getStringAt(lornevia.data.dicom.Dicom.referringPhysicianName, 0, "");
                        institutionName = seriesNode.getStringAt(lornevia.data.dicom.Dicom.institutionName, 0, "");
                        institutionAddress = seriesNode.getStringAt(lornevia.data.dicom.Dicom.institutionAddress, 0, "");
                        departmentName = seriesNode.getStringAt(lornevia.data.dicom.Dicom.institutionalDepartmentName, 0, "");
                        stationName = seriesNode.getStringAt(lornevia.data.dicom.Dicom.stationName, 0, "");
                        // procedure and protocol read the same numeric tag; procedure takes it
                        // from the study node and protocol from the series node.
                        procedure = studyNode.getStringAt(0x00181030, 0, "");
                        procedureDesc = studyNode.getStringAt(lornevia.data.dicom.Dicom.studyDescription, 0, "");
                        radiologist = studyNode.getStringAt(lornevia.data.dicom.Dicom.nameOfPhysiciansReadingStudy, 0, "");
                        // scanner comes from a numeric tag on the series node, read at index 0
                        // with an empty fallback.
                        scanner = seriesNode.getStringAt(0x00081090, 0, "");
                        @operator = seriesNode.getStringAt(lornevia.data.dicom.Dicom.operatorsName, 0, "");
                        diagnosis = studyNode.getStringAt(lornevia.data.dicom.Dicom.admittingDiagnosesDescription, 0, "");
                        seriesDate = seriesNode.getStringAt(lornevia.data.dicom.Dicom.seriesDate, 0, "");
                        seriesDate = PatientInfoUtilities.setDicomDate(seriesDate);
                        seriesTime = seriesNode.getStringAt(lornevia.data.dicom.Dicom.seriesTime, 0, "");
                        seriesTime = PatientInfoUtilities.setDicomTime(seriesTime);
                        int num = seriesNode.getIntAt(lornevia.data.dicom.Dicom.seriesNumber, 0, 0);
                        // A missing series number falls back to 0 and is shown as "0".
                        seriesNum = Convert.ToString(num);
                        seriesDesc = seriesNode.getStringAt(lornevia.data.dicom.Dicom.seriesDescription, 0, "");
                        modality = seriesNode.getStringAt(lornevia.data.dicom.Dicom.modality, 0, "");
                        patientPosition = seriesNode.getStringAt(lornevia.data.dicom.Dicom.patientPosition, 0, "");
                        bodyPart = seriesNode.getStringAt(lornevia.data.dicom.Dicom.bodyPartExamined, 0, "");
                        protocol = seriesNode.getStringAt(0x00181030, 0, "");
                        frameUID = seriesNode.getStringAt(lornevia.data.dicom.Dicom.frameOfReferenceUid, 0, "");
                        // Orientation is built from the first two values of one tag joined by a
                        // backslash. For example, "L" and "F" give "L\F". When the first value is
                        // empty, only the second is kept.
                        patientOrientation = seriesNode.getStringAt(0x00200020, 0, "");
                        if (!patientOrientation.Equals("")) {
                            patientOrientation = patientOrientation + "\\";
                        }

                        patientOrientation = patientOrientation + seriesNode.getStringAt(0x00200020, 1, "");
                        // numberOfImages depends on both the DataView and the image, so it is one
                        // of the few fields that needs the view as well as the node.
                        numberOfImages = PatientInfoUtilities.getNumImages(dataView, imageNode);
                        anatomicalRef = seriesNode.getStringAt(0x00201040, 0, "");
                        contrast = seriesNode.getStringAt(lornevia.data.dicom.Dicom.contrastBolusAgent, 0, "");
                        // When the spacing cannot be read, {1, 1} is used, which is shown as "1.0
                        // x 1.0".
                        double[] pixelSpacing = ImagingUtility.getPixelSpacing(imageNode, new double[] { 1, 1 });
                        pixelSize = java.lang.Double.toString(pixelSpacing[0]) + " x " + java.lang.Double.toString(pixelSpacing[1]);
                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.instanceNumber, 0, 0);
                        imageNumber = Convert.ToString(num);
                        // A missing thickness falls back to 0 and is shown as "0.0"; algorithm
                        // comes from another numeric tag on the image node.
                        double thick = imageNode.getDoubleAt(0x00180050, 0, 0);
                        thickness = java.lang.Double.toString(thick);
                        algorithm = imageNode.getStringAt(0x00181210, 0, "");
                        // scanMode is reset first, so an image without the attribute, or with a
                        // DB-null value, shows an empty scan mode instead of the previous text.
                        scanMode = "";

                        // The value is read only when the node both contains the tag and does not
                        // hold a DB null there.
                        if (imageNode.contains(0x00911009) && !imageNode.isDBNull(0x00911009)) {
                            scanMode = imageNode.getAt(0x00911009, 0).ToString();
                        }

                        if (scanMode != null) {
                            // The match ignores case and surrounding spaces, so " spiral " becomes
                            // "Helical" and "SEQUENCED" becomes "Axial". Any other text is kept
                            // unchanged.
                            if (scanMode.Trim().ToUpper().Equals("SEQUENCED") != false) {
                                scanMode = "Axial";
                            } else if (scanMode.Trim().ToUpper().Equals("SPIRAL") != false) {
                                scanMode = "Helical";
                            }
                        }

                        // Position, matrix and tilt are computed from the image node by
                        // PatientInfoUtilities; these three, together with orientation and dose,
                        // are the derived rather than directly read values.
                        Position = PatientInfoUtilities.calculateImagePosition(imageNode);
                        matrix = PatientInfoUtilities.calculateMatrix(imageNode);
                        tilt = PatientInfoUtilities.calculateGantryTilt(imageNode);
                        compression = imageNode.getStringAt(lornevia.data.dicom.Dicom.lossyImageCompression, 0, "");
                        // ratio stays null unless the ratio array is actually read; the fallback
                        // after the next block tests this null.
                        double[] ratio = null;
                        compressionRatio = "";

                        // The ratio is read only when the compression text is exactly "01"
                        // (ToUpper has no effect on digits) and the ratio attribute is present.
                        // For example, a stored ratio of 12.5 gives "12.5:1".
                        if (compression != null && !compression.Equals("") && compression.ToUpper().Equals("01") != false && imageNode.contains(lornevia.data.dicom.Dicom.lossyImageCompressionRatio) != false) {
                            ratio = (double[]) imageNode.get(lornevia.data.dicom.Dicom.lossyImageCompressionRatio).toArray();
                            // A ratio array of length 0 leaves compressionRatio empty; because
                            // ratio is then not null, the fallback below is skipped as well.
                            if (ratio != null && ratio.Length > 0) {
                                compressionRatio = java.lang.Double.toString(ratio[0]) + ":1";
                            }
                        }

                        // When no ratio array was read, the text of a different attribute is used
                        // instead. If neither source supplies a value, compressionRatio stays
                        // empty.
                        if (ratio == null && imageNode.contains(0x00082111) != false) {
                            compressionRatio = imageNode.getStringAt(0x00082111, 0, "");
                        }

                        imageComments = imageNode.getStringAt(lornevia.data.dicom.Dicom.imageComments, 0, "");
                        photoInter = imageNode.getStringAt(lornevia.data.dicom.Dicom.photometricInterpretation, 0, "");
                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.samplesPerPixel, 0, 0);
                        samplesPixel = Convert.ToString(num);
                        // Both parts of the aspect ratio fall back to 1, so a missing attribute
                        // shows "1 x 1"; stored values 4 and 3 give "4 x 3".
                        int aspectWidth = imageNode.getIntAt(lornevia.data.dicom.Dicom.pixelAspectRatio, 0, 1);
                        int aspectHeight = imageNode.getIntAt(lornevia.data.dicom.Dicom.pixelAspectRatio, 1, 1);
                        pixelAspectRatio = Convert.ToString(aspectWidth) + " x " + Convert.ToString(aspectHeight);
                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.bitsAllocated, 0, 0);
                        bitsAllocated = Convert.ToString(num);
                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.bitsStored, 0, 0);
                        bitsStored = Convert.ToString(num);
                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.highBit, 0, 0);
                        highBit = Convert.ToString(num);
                        // The slope falls back to 1 and the intercept to 0, so an image without
                        // rescale attributes shows "1.0" and "0.0".
                        double slope = imageNode.getDoubleAt(lornevia.data.dicom.Dicom.rescaleSlope, 0, 1);
                        rescaleSlope = java.lang.Double.toString(slope);
                        double intercept = imageNode.getDoubleAt(lornevia.data.dicom.Dicom.rescaleIntercept, 0, 0);
                        rescaleIntercept = java.lang.Double.toString(intercept);
                        // Orientation text is derived by PatientInfoUtilities rather than read as
                        // a raw attribute.
                        imageOrientation = PatientInfoUtilities.calculateOrientation(imageNode);
                        manufacturer = seriesNode.getStringAt(lornevia.data.dicom.Dicom.manufacturer, 0, "");
                        double doseInCGY = PatientInfoUtilities.getDoseFromImage(imageNode);
                        // The value from getDoseFromImage is divided by 1,000,000 before it is
                        // formatted, so 2500000 becomes "2.5".
                        dose = java.lang.Double.toString(doseInCGY / 1000000.0);
                    } else {
                        // Multiple patients are not handled so this code
                        // appends any new values to the patient field
                        String name = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientName, 0, "");
                        // Every check in this branch compares the new value with the whole
                        // accumulated text, not with each earlier value. Names "A", "B", "A"
                        // therefore give "A \ B" and then "A \ B \ A", because "A" differs from "A
                        // \ B".
                        if (!name.Equals(patientName)) {
                            patientName = patientName + SEPARATOR + name;
                        }

                        String sex = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientSex, 0, "");
                        if (!sex.Equals(patientSex)) {
                            patientSex = patientSex + SEPARATOR + sex;
                        }

                        // Weight and height are compared as formatted strings, so 70 and 70.0 both
                        // become "70.0" and are treated as equal.
                        double wTemp = studyNode.getDoubleAt(lornevia.data.dicom.Dicom.patientWeight, 0, 0);
                        String weight = java.lang.Double.toString(wTemp);

                        if (!weight.Equals(patientWeight)) {
                            patientWeight = patientWeight + SEPARATOR + weight;
                        }

                        double hTemp = studyNode.getDoubleAt(lornevia.data.dicom.Dicom.patientSize, 0, 0);
                        String height = java.lang.Double.toString(hTemp);

                        if (!height.Equals(patientHeight)) {
                            patientHeight = patientHeight + SEPARATOR + height;
                        }

                        String id = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientId, 0, "");

                        if (!id.Equals(patientID)) {
                            patientID = patientID + SEPARATOR + id;
                        }

                        String birthdate = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientBirthDate, 0, "");
                        // Formatting comes before the comparison, matching the first-image path,
                        // so the same date in both images is not appended twice.
                        birthdate = PatientInfoUtilities.setDicomDate(birthdate);

                        if (!birthdate.Equals(patientBirthDate)) {
                            patientBirthDate = patientBirthDate + SEPARATOR + birthdate;
                        }

                        String age = patientNode.getStringAt(lornevia.data.dicom.Dicom.patientAge, 0, "");

                        if (!age.Equals(patientAge)) {
                            patientAge = patientAge + SEPARATOR + age;
                        }

                        String sDate = studyNode.getStringAt(lornevia.data.dicom.Dicom.studyDate, 0, "");
                        sDate = PatientInfoUtilities.setDicomDate(sDate);

                        if (!sDate.Equals(studyDate)) {
                            studyDate = studyDate + SEPARATOR + sDate;
                        }

                        String sTime = studyNode.getStringAt(lornevia.data.dicom.Dicom.studyTime, 0, "");
                        sTime = PatientInfoUtilities.setDicomTime(sTime);

                        if (!sTime.Equals(studyTime)) {
                            studyTime = studyTime + SEPARATOR + sTime;
                        }

                        String studid = studyNode.getStringAt(lornevia.data.dicom.Dicom.studyId, 0, "");

                        if (!studid.Equals(studyID)) {
                            studyID = studyID + SEPARATOR + studid;
                        }

                        String accession = studyNode.getStringAt(lornevia.data.dicom.Dicom.accessionNumber, 0, "");

                        if (!accession.Equals(accessionNum)) {
                            accessionNum = accessionNum + SEPARATOR + accession;
                        }

                        String referPhys = studyNode.getStringAt(lornevia.data.dicom.Dicom.referringPhysicianName, 0, "");

                        if (!referPhys.Equals(referringPhys)) {
                            referringPhys = referringPhys + SEPARATOR + referPhys;
                        }

                        String iName = seriesNode.getStringAt(lornevia.data.dicom.Dicom.institutionName, 0, "");

                        if (!iName.Equals(institutionName)) {
                            institutionName = institutionName + SEPARATOR + iName;
                        }

                        String sName = seriesNode.getStringAt(lornevia.data.dicom.Dicom.stationName, 0, "");

                        if (!sName.Equals(stationName)) {
                            stationName = stationName + SEPARATOR + sName;
                        }

                        String iAddress = seriesNode.getStringAt(lornevia.data.dicom.Dicom.institutionAddress, 0, "");

                        if (!iAddress.Equals(institutionAddress)) {
                            institutionAddress = institutionAddress + SEPARATOR + iAddress;
                        }

                        String dName = seriesNode.getStringAt(lornevia.data.dicom.Dicom.institutionalDepartmentName, 0, "");

                        if (!dName.Equals(departmentName)) {
                            departmentName = departmentName + SEPARATOR + dName;
                        }

                        // Uses the same tag and study node as the first-image path, so procedure
                        // and protocol keep pairing the study and series sources.
                        String proc = studyNode.getStringAt(0x00181030, 0, "");

                        if (!proc.Equals(procedure)) {
                            procedure = procedure + SEPARATOR + proc;
                        }

                        String pDesc = studyNode.getStringAt(lornevia.data.dicom.Dicom.studyDescription, 0, "");

                        if (!pDesc.Equals(procedureDesc)) {
                            procedureDesc = procedureDesc + SEPARATOR + pDesc;
                        }

                        String radio = studyNode.getStringAt(lornevia.data.dicom.Dicom.nameOfPhysiciansReadingStudy, 0, "");

                        if (!radio.Equals(radiologist)) {
                            radiologist = radiologist + SEPARATOR + radio;
                        }

                        String scan = seriesNode.getStringAt(0x00081090, 0, "");

                        if (!scan.Equals(scanner)) {
                            scanner = scanner + SEPARATOR + scan;
                        }

                        String oper = seriesNode.getStringAt(lornevia.data.dicom.Dicom.operatorsName, 0, "");

                        if (!oper.Equals(@operator)) {
                            @operator = @operator + SEPARATOR + oper;
                        }

                        String diag = studyNode.getStringAt(lornevia.data.dicom.Dicom.admittingDiagnosesDescription, 0, "");

                        if (!diag.Equals(diagnosis)) {
                            diagnosis = diagnosis + SEPARATOR + diag;
                        }

                        String sDateTemp = seriesNode.getStringAt(lornevia.data.dicom.Dicom.seriesDate, 0, "");
                        sDateTemp = PatientInfoUtilities.setDicomDate(sDateTemp);
                        if (!sDateTemp.Equals(seriesDate)) {
                            seriesDate = seriesDate + SEPARATOR + sDateTemp;
                        }

                        String sTimeTemp = seriesNode.getStringAt(lornevia.data.dicom.Dicom.seriesTime, 0, "");
                        sTimeTemp = PatientInfoUtilities.setDicomTime(sTimeTemp);

                        if (!sTimeTemp.Equals(seriesTime)) {
                            seriesTime = seriesTime + SEPARATOR + sTimeTemp;
                        }

                        // A series without a number compares as "0". An image with series 0 after
                        // one with series 3 gives "3 \ 0".
                        int num = seriesNode.getIntAt(lornevia.data.dicom.Dicom.seriesNumber, 0, 0);
                        String sNumber = Convert.ToString(num);

                        if (!sNumber.Equals(seriesNum)) {
                            seriesNum = seriesNum + SEPARATOR + sNumber;
                        }

                        String sDesc = seriesNode.getStringAt(lornevia.data.dicom.Dicom.seriesDescription, 0, "");

                        if (!sDesc.Equals(seriesDesc)) {
                            seriesDesc = seriesDesc + SEPARATOR + sDesc;
                        }

                        String mod = seriesNode.getStringAt(lornevia.data.dicom.Dicom.modality, 0, "");

                        if (!mod.Equals(modality)) {
                            modality = modality + SEPARATOR + mod;
                        }

                        String pPosition = seriesNode.getStringAt(lornevia.data.dicom.Dicom.patientPosition, 0, "");

                        if (!pPosition.Equals(patientPosition)) {
                            patientPosition = patientPosition + SEPARATOR + pPosition;
                        }

                        String body = seriesNode.getStringAt(lornevia.data.dicom.Dicom.bodyPartExamined, 0, "");

                        if (!body.Equals(bodyPart)) {
                            bodyPart = bodyPart + SEPARATOR + body;
                        }

                        String proto = seriesNode.getStringAt(0x00181030, 0, "");

                        if (!proto.Equals(protocol)) {
                            protocol = protocol + SEPARATOR + proto;
                        }

                        String uid = seriesNode.getStringAt(lornevia.data.dicom.Dicom.frameOfReferenceUid, 0, "");

                        if (!uid.Equals(frameUID)) {
                            frameUID = frameUID + SEPARATOR + uid;
                        }

                        // Spacing is formatted exactly as in the first pass before comparing, with
                        // the same {1, 1} fallback.
                        double[] pSpacing = ImagingUtility.getPixelSpacing(imageNode, new double[] { 1, 1 });
                        String pSize = java.lang.Double.toString(pSpacing[0]) + " x " + java.lang.Double.toString(pSpacing[1]);

                        if (!pSize.Equals(pixelSize)) {
                            pixelSize = pixelSize + SEPARATOR + pSize;
                        }

                        // Orientation is rebuilt the same way as on the first image, so identical
                        // orientation pairs compare equal.
                        String pOrientation = seriesNode.getStringAt(0x00200020, 0, "");
                        if (!pOrientation.Equals("")) {
                            pOrientation = pOrientation + "\\";
                        }
                        pOrientation = pOrientation + seriesNode.getStringAt(0x00200020, 1, "");

                        if (!pOrientation.Equals(patientOrientation)) {
                            patientOrientation = patientOrientation + SEPARATOR + pOrientation;
                        }

                        // The count is computed again for this image's own DataView, so two views
                        // of one series can show different counts.
                        String numimgs = PatientInfoUtilities.getNumImages(dataView, imageNode);

                        if (!numimgs.Equals(numberOfImages)) {
                            numberOfImages = numberOfImages + SEPARATOR + numimgs;
                        }

                        String refer = seriesNode.getStringAt(0x00201040, 0, "");

                        if (!refer.Equals(anatomicalRef)) {
                            anatomicalRef = anatomicalRef + SEPARATOR + refer;
                        }

                        String cont = seriesNode.getStringAt(lornevia.data.dicom.Dicom.contrastBolusAgent, 0, "");

                        if (!cont.Equals(contrast)) {
                            contrast = contrast + SEPARATOR + cont;
                        }

                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.instanceNumber, 0, 0);
                        String imgNumber = Convert.ToString(num);

                        if (!imgNumber.Equals(imageNumber)) {
                            imageNumber = imageNumber + SEPARATOR + imgNumber;
                        }

                        double thick = imageNode.getDoubleAt(0x00180050, 0, 0);
                        String thickn = java.lang.Double.toString(thick);

                        if (!thickn.Equals(thickness)) {
                            thickness = thickness + SEPARATOR + thickn;
                        }

                        String recon = imageNode.getStringAt(0x00181210, 0, "");

                        if (!recon.Equals(algorithm)) {
                            algorithm = algorithm + SEPARATOR + recon;
                        }

                        // wide holds this image's scan mode and is normalized with the same rules
                        // as scanMode before the comparison below.
                        String wide = "";

                        if (imageNode.contains(0x00911009) && !imageNode.isDBNull(0x00911009)) {
                            wide = imageNode.getAt(0x00911009, 0).ToString();
                        }

                        if (wide != null) {
                            if (wide.Trim().ToUpper().Equals("SEQUENCED") != false) {
                                wide = "Axial";
                            } else if (wide.Trim().ToUpper().Equals("SPIRAL") != false) {
                                wide = "Helical";
                            }
                        }

                        if (!wide.Equals(scanMode)) {
                            scanMode = scanMode + SEPARATOR + wide;
                        }

                        String position = PatientInfoUtilities.calculateImagePosition(imageNode);

                        if (!position.Equals(Position)) {
                            Position = Position + SEPARATOR + position;
                        }

                        String mat = PatientInfoUtilities.calculateMatrix(imageNode);

                        if (!mat.Equals(matrix)) {
                            matrix = matrix + SEPARATOR + mat;
                        }

                        String til = PatientInfoUtilities.calculateGantryTilt(imageNode);

                        if (!til.Equals(tilt)) {
                            tilt = tilt + SEPARATOR + til;
                        }

                        // Compression text and ratio are worked out per image. The compression
                        // text is appended at the next check whether or not a ratio was found.
                        String comp = imageNode.getStringAt(lornevia.data.dicom.Dicom.lossyImageCompression, 0, "");
                        double[] ratioTemp = null;
                        String compressRatio = "";

                        if (comp != null && !comp.Equals("") && comp.ToUpper().Equals("01") != false && imageNode.contains(lornevia.data.dicom.Dicom.lossyImageCompressionRatio) != false) {
                            ratioTemp = (double[]) imageNode.get(lornevia.data.dicom.Dicom.lossyImageCompressionRatio).toArray();
                            if (ratioTemp != null && ratioTemp.Length > 0) {
                                compressRatio = java.lang.Double.toString(ratioTemp[0]) + ":1";
                            }
                        }

                        if (!comp.Equals(compression)) {
                            compression = compression + SEPARATOR + comp;
                        }

                        // Same fallback as on the first image: when no ratio array was read, the
                        // text of the other attribute is used if present.
                        if (ratioTemp == null && imageNode.contains(0x00082111) != false) {
                            compressRatio = imageNode.getStringAt(0x00082111, 0, "");
                        }

                        // An empty first value still takes part: "" followed by "10.0:1" gives " \
                        // 10.0:1", with a leading separator.
                        if (!compressRatio.Equals(compressionRatio)) {
                            compressionRatio = compressionRatio + SEPARATOR + compressRatio;
                        }

                        String comments = imageNode.getStringAt(lornevia.data.dicom.Dicom.imageComments, 0, "");

                        if (!comments.Equals(imageComments)) {
                            imageComments = imageComments + SEPARATOR + comments;
                        }

                        String photo = imageNode.getStringAt(lornevia.data.dicom.Dicom.photometricInterpretation, 0, "");

                        if (!photo.Equals(photoInter)) {
                            photoInter = photoInter + SEPARATOR + photo;
                        }

                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.samplesPerPixel, 0, 0);
                        String pixels = Convert.ToString(num);

                        if (!pixels.Equals(samplesPixel)) {
                            samplesPixel = samplesPixel + SEPARATOR + pixels;
                        }

                        // The aspect parts fall back to 1 as on the first image, so images without
                        // the attribute compare as "1 x 1".
                        int aWidth = imageNode.getIntAt(lornevia.data.dicom.Dicom.pixelAspectRatio, 0, 1);
                        int aHeight = imageNode.getIntAt(lornevia.data.dicom.Dicom.pixelAspectRatio, 1, 1);
                        String aspect = Convert.ToString(aWidth) + " x " + Convert.ToString(aHeight);

                        if (!aspect.Equals(pixelAspectRatio)) {
                            pixelAspectRatio = pixelAspectRatio + SEPARATOR + aspect;
                        }

                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.bitsAllocated, 0, 0);
                        String allocated = Convert.ToString(num);

                        if (!allocated.Equals(bitsAllocated)) {
                            bitsAllocated = bitsAllocated + SEPARATOR + allocated;
                        }

                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.bitsStored, 0, 0);
                        String stored = Convert.ToString(num);

                        if (!stored.Equals(bitsStored)) {
                            bitsStored = bitsStored + SEPARATOR + stored;
                        }

                        num = imageNode.getIntAt(lornevia.data.dicom.Dicom.highBit, 0, 0);
                        String high = Convert.ToString(num);

                        if (!high.Equals(highBit)) {
                            highBit = highBit + SEPARATOR + high;
                        }

                        // The slope and intercept fallbacks match the first pass, so images
                        // missing these attributes compare equal to each other.
                        double slope = imageNode.getDoubleAt(lornevia.data.dicom.Dicom.rescaleSlope, 0, 1);
                        String sloper = java.lang.Double.toString(slope);

                        if (!sloper.Equals(rescaleSlope)) {
                            rescaleSlope = rescaleSlope + SEPARATOR + sloper;
                        }

                        double intercept = imageNode.getDoubleAt(lornevia.data.dicom.Dicom.rescaleIntercept, 0, 0);
                        String interceptor = java.lang.Double.toString(intercept);

                        if (!interceptor.Equals(rescaleIntercept)) {
                            rescaleIntercept = rescaleIntercept + SEPARATOR + interceptor;
                        }

                        String orient = PatientInfoUtilities.calculateOrientation(imageNode);

                        if (!orient.Equals(imageOrientation)) {
                            imageOrientation = imageOrientation + SEPARATOR + orient;
                        }

                        String manu = seriesNode.getStringAt(lornevia.data.dicom.Dicom.manufacturer, 0, "");

                        if (!manu.Equals(manufacturer)) {
                            manufacturer = manufacturer + SEPARATOR + manu;
                        }

                        // Dose is scaled by the same 1,000,000 divisor as on the first image
                        // before the comparison.
                        double doseImage = PatientInfoUtilities.getDoseFromImage(imageNode);
                        String doseStr = java.lang.Double.toString(doseImage / 1000000.0);

                        if (!doseStr.Equals(dose)) {
                            dose = dose + SEPARATOR + doseStr;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies the viewer from the image in cell 0 of the active data view. An image without
        /// the 3D marker tag gives Viewer2D. A 3D image gives Volume or Reformatter from its
        /// Render3D state, and anything else gives NoViewer.
        /// </summary>
        public static int getViewerType(Viewer viewer) {
            // Always inspects cell 0, whatever cell is selected; updatePatientInfo and
            // isViewportEmpty use the selected cell instead.
            Viewer.Cell cell = viewer.cell(0);

            if (cell != null) {
                DataView dataView = getDataView(viewer);
                if (dataView != null) {
                    DataNode displayImageDataNode = dataView.image(cell.getDataPoint());

                    if (displayImageDataNode != null) {
                        // The presence of this tag marks a 3D image; its absence is enough to
                        // report Viewer2D.
                        if (displayImageDataNode.contains(0x20075101)) {
                            // Takes the first node matching the ".//volume:Render3D" path and
                            // casts it to DataSet.
                            DataSet render3D = (DataSet) displayImageDataNode.select(".//volume:Render3D")[0];
                            if (render3D != null) {
                                // The state text is compared in lower case, so "Volume" and
                                // "REFORMAT" both match. A missing state reads as "" and falls
                                // through to NoViewer.
                                String state = render3D.getStringAt(0x20075149, 0, "");
                                if (state.ToLower().Equals("volume")) {
                                    return ViewerType.Volume;
                                } else if (state.ToLower().Equals("reformat")) {
                                    return ViewerType.Reformatter;
                                }
                            }
                        } else {
                            return ViewerType.Viewer2D;
                        }
                    }
                }
            }

            // Reached when cell 0, the data view or the image is null, or when a 3D image has an
            // unrecognized state.
            return ViewerType.NoViewer;
        }

        /// <summary>
        /// Returns the DataView wired to the first active pin that belongs to the "#DataPort" port.
        /// It returns null for a null viewer, when no active pin belongs to that port, or when the
        /// port or pin lookup gives null.
        /// </summary>
        public static DataView getDataView(Viewer viewer) {
            DataView aView = null;

            // Return null if there is no viewer selected.
            if (viewer == null) {
                return aView;
            }

            String[] aPinArray = null;
            // Active pin names come from ViewerInfo; they are matched by name against the data
            // port below.
            aPinArray = ViewerInfo.getActivePins(viewer);

            for (int i = 0; i < aPinArray.Length; i++) {
                // Names that belong to other ports are skipped, so only a data-port pin can supply
                // the view.
                if (viewer.port("#DataPort").contains(aPinArray[i]) == false) {
                    continue;
                }

                Port dataPort = viewer.port("#DataPort");

                if (dataPort == null) {
                    return aView;
                }

                Pin aPin = dataPort.pin(aPinArray[i]);

                if (aPin == null) {
                    return aView;
                }

                aView = (DataView) aPin.wire();

                // Returns on the first match, so active data pins after it are never used.
                return aView;
            }

            return aView;
        }

        /// <summary>
        /// The viewport counts as empty unless the selected cell shows a 2D image, or a 3D image
        /// whose volume view has at least one entry.
        /// </summary>
        /// <summary>Whether a node under a cell carries an image (pixel rows), not only a volume around it.</summary>
        private static bool hasImages(DataNode node) {
            // The rows value is read at index 0 with a fallback of 0, so a node with 512 rows
            // counts as an image and a node without the attribute does not.
            return node.getIntAt(lornevia.data.dicom.Dicom.rows, 0, 0) > 0;
        }

        /// <summary>
        /// Uses the selected cell and the active view from getDataView, the same view getViewerType
        /// inspects.
        /// </summary>
        public static bool isViewportEmpty(Viewer viewer) {
            if (viewer != null) {
                Viewer.Cell cell = ViewerInfo.getSelectedCell(viewer);

                if (cell != null) {
                    DataView dataView = getDataView(viewer);

                    if (dataView != null) {
                        DataNode image = dataView.image(cell.getDataPoint());

                        if (image != null) {
                            // For a 3D image, Render3dModel supplies the Render3D set and the
                            // series, and any null along that chain leaves the viewport reported
                            // as empty.
                            if (image.contains(0x20075101)) {
                                DataSet render3D = Render3dModel.getRender3D(image);
                                if (render3D != null) {
                                    DataSet volume = Render3dModel.getSeries(image);
                                    if (volume != null) {
                                        // The aspect at index 1 of the series' aspects for the
                                        // volume context replaces dataView. A positive length(0)
                                        // on it means the volume has content.
                                        dataView = (DataView) volume.aspects(Singletons.getVolumeContext()).get(1);
                                        if (dataView != null && dataView.length(0) > 0) {
                                            return false;
                                        }
                                    }
                                }
                            } else {
                                // If we have a viewer and an image than we are not empty
                                return false;
                            }
                        }
                    }
                }
            }

            // Reached for a null viewer, a missing cell, view or image, or a 3D image whose volume
            // view is null or has length 0.
            return true;
        }
    }
}
