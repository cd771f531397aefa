/*
 * Validates image nodes of a data model and records, per series, why a series fails.
 * ImageValidation runs a fixed set of attribute checks on an image, and each failed check stores a
 * SeriesInfo holding a localized message as an aspect on the image's series, under a small integer
 * tag equal to one of SeriesInfo's ASPECTTAG constants. Only the first message stored under a tag
 * is kept. validateImage runs the checks and returns the tags present on the series, and
 * getSeriesInfo reads one entry back. SeriesInfo also formats a series' study date and description
 * for display.
 */
using System;
using lornevia.data.model;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using lornevia.util;
using lornevia.core;
using lornevia.application.data.utilities;
using lornevia.imaging;
using lornevia.toolkit.utility;
using lornevia.application.ui;

namespace lornevia.application.mirror.imaging.utilities
{
    /// <summary>
    /// Wraps a series node with an optional failure message; ImageValidation stores instances as
    /// aspects on the series, and the display getters read attributes of the series and its parent.
    /// </summary>
    public class SeriesInfo
    {
        /// <summary>
        /// A null value means the series passed; IsValid depends only on this field.
        /// </summary>
        private String errorMessage;

        public DataNode series;

        /// <summary>
        /// Tag values under which ImageValidation stores failures. The check methods pass the same
        /// numbers as literals, so changing a value here does not change what they store.
        /// </summary>
        public const int ASPECTTAG_INSTANCEUID = 1;

        public const int ASPECTTAG_SOPCLASSUID = 2;

        public const int ASPECTTAG_SOPINSTANCEUID = 3;

        public const int ASPECTTAG_ORIENTATIONATTRIBS = 4;

        public const int ASPECTTAG_ORIENTATIONVECTORS = 5;

        public const int ASPECTTAG_IMAGEPOSITION = 6;

        public const int ASPECTTAG_PIXELSPACING = 7;

        public const int ASPECTTAG_NONSQUAREPIXEL = 8;

        public const int ASPECTTAG_PHOTOMETRICINTERPRETATION = 9;

        public const int ASPECTTAG_NOROWS = 10;

        public const int ASPECTTAG_NOCOLUMNS = 11;

        public const int ASPECTTAG_NOBITSALLOCATED = 12;

        public const int ASPECTTAG_NOBITSSTORED = 13;

        public const int ASPECTTAG_NOHIGHBIT = 14;

        public const int ASPECTTAG_NOPIXREPRESENTATION = 15;

        public SeriesInfo(DataNode series)
        {
            this.series = series;
        }

        /// <summary>
        /// The message is stored as the error message, so an instance built this way reports
        /// IsValid false unless the message is null.
        /// </summary>
        public SeriesInfo(DataNode series, String warningMsg)
        {
            this.series = series;
            errorMessage = warningMsg;
        }

        public virtual String getErrorMessage()
        {
            return errorMessage;
        }

        public virtual void setErrorMessage(String msg)
        {
            errorMessage = msg;
        }

        public virtual bool IsValid()
        {
            return errorMessage == null;
        }

        public virtual String getSeriesInstanceUid()
        {
            // Returns null both when there is no series node and when attribute 2097166 is absent.
            if (series != null && series.contains(2097166))
                return series.getStringAt(2097166, 0);
            return null;
        }

        public virtual String getSeriesDescription()
        {
            // The read with a null default serves as the presence test; only a non-null value is
            // read again and returned.
            if (series != null && series.getStringAt(528446, 0, null) != null)
                return series.getStringAt(528446, 0);

            // Without a series or a description value, a localized placeholder is returned instead
            // of null.
            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            return localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "NoSeriesDescText");
        }

        public virtual String getStudyDate()
        {
            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            // The placeholder is fetched first because it serves both as the default for a missing
            // date attribute and as the final fallback.
            String noStudyText = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "NoStudyDateText");
            if (series != null)
            {
                DataNode study = series.getParent();
                // A series with no parent yields null, not the placeholder, so callers can get
                // either value.
                if (study == null)
                {
                    return null;
                }
                // If attribute 524320 is missing, the placeholder itself is passed to dicomDate;
                // the placeholder is returned only when dicomDate yields null.
                String str = ImageUtils.dicomDate(study.getStringAt(524320, 0, noStudyText), 3);
                if (str != null)
                    return str;
            }
            return noStudyText;
        }

        public virtual String getStudyDate_SeriesDescription()
        {
            String day = getStudyDate();
            String seriesDescription = getSeriesDescription();
            // C# treats a null operand as empty here, so a null date gives a result that starts
            // with the space, e.g. " Head".
            return day + " " + seriesDescription;
        }
    }

    public class ImageValidation : Context
    {
        /// <summary>
        /// Largest allowed absolute dot product of the two orientation vectors; for example 0.0005
        /// passes and 0.1 fails.
        /// </summary>
        private static double COMPARE_TOLERANCE = 0.001;

        /// <summary>
        /// Shared instance created on the first getInstance call; later calls return the same
        /// object, so all stored aspects are keyed to it.
        /// </summary>
        private static ImageValidation instance;

        public static ImageValidation getInstance()
        {
            if (instance == null)
                instance = new ImageValidation();
            return instance;
        }

        /// <summary>
        /// Returns true only for tags 5 and 8, the non-orthogonal orientation and non-square pixel
        /// failures; every other tag gives false.
        /// </summary>
        private bool needsToBeLogged(int tag)
        {
            switch (tag)
            {
                case 5:
                    {
                        return true;
                    }
                case 8:
                    {
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Wraps the message in a new SeriesInfo tied to the series and stores it under the tag.
        /// </summary>
        private void memorize(DataNode series, int tag, String msg)
        {
            SeriesInfo info = new SeriesInfo(series, msg);
            this.memorize(series, tag, info);
        }

        /// <summary>
        /// First message wins: if the series already has an aspect under this tag, for example tag
        /// 4 from an earlier image, the new one is dropped.
        /// </summary>
        private void memorize(DataNode series, int tag, SeriesInfo info)
        {
            if (series.getAspect(this, tag) == null)
                series.setAspect(this, tag, info);
        }

        /// <summary>
        /// Returns null when nothing is stored under the tag or the stored object is not a
        /// SeriesInfo.
        /// </summary>
        public virtual SeriesInfo getSeriesInfo(DataNode series, int tag)
        {
            object info = series.getAspect(this, tag);
            if (!(info is SeriesInfo))
                return null;
            SeriesInfo seriesInfo = (SeriesInfo)info;
            return seriesInfo;
        }

        /// <summary>
        /// Returns the series' UID when attribute 2097166 is present; otherwise records tag 1 on
        /// the series and returns null.
        /// </summary>
        public virtual String checkSeriesInstanceUID(DataNode image)
        {
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            if (series.contains(2097166))
                return series.getStringAt(2097166, 0);

            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckSeriesInstanceUIDMsg");
            memorize(series, 1, msg);
            return null;
        }

        /// <summary>
        /// Passes when the image holds attribute 524310; otherwise tag 2 is recorded on its series.
        /// </summary>
        public virtual Boolean checkSOPClassUID(DataNode image)
        {
            if (image.contains(524310))
                return true;

            DataNode series = DataModelUtil.getSeriesFromImage(image);
            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckSOPClassUIDMsg");
            memorize(series, 2, msg);
            return false;
        }

        /// <summary>
        /// Passes when the image holds attribute 524312; otherwise tag 3 is recorded.
        /// </summary>
        public virtual Boolean checkSOPInstanceUID(DataNode image)
        {
            if (image.contains(524312))
                return true;

            DataNode series = DataModelUtil.getSeriesFromImage(image);
            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckSOPInstanceUIDMsg");
            memorize(series, 3, msg);
            return false;
        }

        /// <summary>
        /// Needs attribute 2097207 to hold exactly six values, split into two three-component
        /// vectors that must be non-zero and orthogonal within COMPARE_TOLERANCE. Missing or zero
        /// vectors record tag 4, and a dot product at or above the tolerance records tag 5.
        /// </summary>
        public virtual Boolean checkOrientationParameters(DataNode image)
        {
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            // An image with children but without spatial slices passes at once and skips every
            // orientation check.
            if (image.children().size() > 0)
            {
                if (!ImageUtils.hasSpatialSlices(image))
                    return true;
                DataModelUtil.getAttributeFromImageOrP10(image, 1573000);
                DataModelUtil.getAttributeFromImageOrP10(image, 5505152);
            }
            // When the orientation attribute is absent but the SOP class attribute has a value, an
            // attribute definition and a modality definition are looked up, and the image-or-P10
            // lookup runs only when the affinity is not 1.
            if (!image.contains(2097207) && image.sizeOf(524310, 0) > 0)
            {
                AttributeDefinition attrDef = image.infospace().getAttributeDefinition(2097207);
                String SOPClassUID = image.getStringAt(524310, 0, "");
                ModalityDefinition modality = image.infoset().getModalityDefinition(SOPClassUID);
                if (attrDef.getAffinity(modality, image.definition()) != 1)
                {
                    DataModelUtil.getAttributeFromImageOrP10(image, 2097207);
                }
            }
            // The count must be exactly six; three or nine values fail the same way as a missing
            // attribute.
            if (!image.contains(2097207) || image.sizeOf(2097207) != 6)
            {
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ImageOrientationMsg");
                memorize(series, 4, msg);
                return false;
            }
            // Values 0 to 2 form the first vector and 3 to 5 the second.
            double[] data = (double[])image.get(2097207).toArray();
            Vector dir1 = new Vector(data[0], data[1], data[2]);
            Vector dir2 = new Vector(data[3], data[4], data[5]);
            if (dir1.isZero() || dir2.isZero())
            {
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "InvalidImageOrientationMsg");
                memorize(series, 4, msg);
                return false;
            }
            // Example: (1,0,0) and (0,1,0) give 0 and pass; (1,0,0) and (0.1,1,0) give 0.1, which
            // is at least 0.001, so tag 5 is recorded.
            if (Math.Abs(dir1.scalarproduct(dir2)) >= COMPARE_TOLERANCE)
            {
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "VectorOrientationMsg");
                memorize(series, 5, msg);
                return false;
            }
            return true;
        }

        public virtual Boolean checkImagePosition(DataNode image)
        {
            // Passes only when attribute 2097202 holds exactly three values; otherwise tag 6 is
            // recorded.
            if (image.contains(2097202) && image.sizeOf(2097202) == 3)
                return true;
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckImagePositionMsg");
            memorize(series, 6, msg);
            return false;
        }

        /// <summary>
        /// The series is resolved before the image node is replaced. Spacing defaults to -1,-1, so
        /// missing spacing fails the positivity test and records tag 7.
        /// </summary>
        public virtual Boolean checkPixels(DataNode image, double pixelSquarenessTolerance)
        {
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            image = DataModelUtil.getImageFromImage(image);
            double[] pixelSpacing = ImagingUtility.getPixelSpacing(image, new double[]{ -1, -1});
            if (pixelSpacing[0] > 0 && pixelSpacing[1] > 0)
            {
                // Example with tolerance 0.001: spacing 0.5 and 0.5005 differ by 0.0005 and pass;
                // 0.5 and 0.6 differ by 0.1 and record tag 8.
                if (Math.Abs(pixelSpacing[0] - pixelSpacing[1]) <= pixelSquarenessTolerance)
                    return true;
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ImagePixelsMsg");
                memorize(series, 8, msg);
                return false;
            }
            LocaleResourceManager localizer1 = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            String msg1 = localizer1.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "PixelSpacingMsg");
            memorize(series, 7, msg1);
            return false;
        }

        public virtual Boolean checkPhotometricInterpretation(DataNode image)
        {
            if (image.contains(2621444))
                return true;
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckPhotometricInterpretationMsg");
            memorize(series, 9, msg);
            return false;
        }

        /// <summary>
        /// Both attributes are checked without an early return, so an image missing rows and
        /// columns records both tag 10 and tag 11.
        /// </summary>
        public virtual Boolean checkRowsColumns(DataNode image)
        {
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            Boolean isOk = true;
            if (!image.contains(2621456))
            {
                isOk = false;
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckRowsMsg");
                memorize(series, 10, msg);
            }
            if (!image.contains(2621457))
            {
                isOk = false;
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckColumnsMsg");
                memorize(series, 11, msg);
            }
            return isOk;
        }

        /// <summary>
        /// Each of the three bit attributes is checked in turn, and every missing one records its
        /// own tag from 12 to 14.
        /// </summary>
        public virtual Boolean checkBits(DataNode image)
        {
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            Boolean isOk = true;
            if (!image.contains(2621696))
            {
                isOk = false;
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckBitsAllocatedMsg");
                memorize(series, 12, msg);
            }
            if (!image.contains(2621697))
            {
                isOk = false;
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckBitsStoredMsg");
                memorize(series, 13, msg);
            }
            if (!image.contains(2621698))
            {
                isOk = false;
                LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckHighBitsMsg");
                memorize(series, 14, msg);
            }
            return isOk;
        }

        /// <summary>
        /// Passes when attribute 2621699 is present; otherwise tag 15 is recorded.
        /// </summary>
        public virtual Boolean checkPixelRepresentation(DataNode image)
        {
            if (image.contains(2621699))
                return true;
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            String msg = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "CheckPixelRepresentationMsg");
            memorize(series, 15, msg);
            return false;
        }

        /// <summary>
        /// Runs the checks in a fixed order and ignores their return values; failures are read back
        /// from the series aspects. A node that yields no image gives an empty array.
        /// </summary>
        public virtual int[] validateImage(DataNode node, double pixelSquarenessTolerance)
        {
            DataNode image = DataModelUtil.getImageFromImage(node);
            if (image == null)
            {
                return new int[0];
            }
            Boolean isMRImage = false;
            // The SOP class check runs first because its value sets the flag, and the value is
            // read only when the attribute exists.
            if (checkSOPClassUID(image))
            {
                String SOPClassUID = image.getStringAt(524310, 0);
                // The match ignores case; when the flag is set, the orientation, position and
                // pixel spacing checks are skipped.
                if (String.Equals(SOPClassUID, "1.2.840.10008.5.1.4.1.1.7", StringComparison.OrdinalIgnoreCase))
                    isMRImage = true;
            }
            checkSOPInstanceUID(image);
            if (!isMRImage)
            {
                checkOrientationParameters(image);
                // Position is checked only for images without children.
                if (image.children().size() == 0)
                    checkImagePosition(image);
                checkPixels(image, pixelSquarenessTolerance);
            }
            checkPhotometricInterpretation(image);
            checkRowsColumns(image);
            checkBits(image);
            checkPixelRepresentation(image);
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            // Returns the tags stored on the series under this instance, which can include tags
            // recorded by earlier calls for other images of the same series.
            return series.aspects(this).tags();
        }
    }
}
