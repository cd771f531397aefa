/*
 * Holds named integer status codes and turns a status value into a short English description.
 * getStatusDescription is a pure static lookup: each listed code returns a fixed phrase, and any
 * other value returns its hexadecimal form prefixed with "0x". Several constants share a value, so
 * one number can carry more than one name while the lookup gives it one text at most.
 */
using System;

using java.util;
using java.lang;

namespace lornevia.data.dicom {
    public class DicomStatus {
        public const int SUCCESS = 0;
        public const int PENDING = 65280;
        public const int PENDING_PARTIAL = 65281;
        public const int CANCELLED = 65024;
        public const int ATTRIB_LIST_ERROR = 263;
        public const int ATTRIB_VALUE_OUT_OF_RANGE = 278;
        /// <summary>
        /// C_STORE_WARNING_COERCION, C_MOVE_ONEORMOREFAILURES and WARNING_MASK all equal 45056. The
        /// switch has no case for 45056, so getStatusDescription(45056) goes to the default branch
        /// and returns "0xb000".
        /// </summary>
        public const int C_STORE_WARNING_COERCION = 45056;
        public const int C_STORE_WARNING_DATASETNOMATCH = 45063;
        public const int C_STORE_WARNING_ELEMENTSDISCARDED = 45062;
        public const int C_MOVE_ONEORMOREFAILURES = 45056;
        public const int WARNING_MASK = 45056;
        public const int SOP_CLASS_NOT_SUPPORTED = 290;
        public const int CLASS_INSTANCE_CONFLICT = 281;
        public const int DUPLICATE_SOP_INSTANCE = 273;
        public const int DUPLICATE_INVOCATION = 528;
        public const int INVALID_ARG_VALUE = 277;
        public const int INVALID_ATTRIB_VALUE = 262;
        public const int INVALID_SOP_INSTANCE = 279;
        public const int MISSING_ATTRIB = 288;
        public const int MISSING_ATTRIB_VALUE = 289;
        public const int MISTYPED_ARGUMENT = 530;
        public const int NO_SUCH_ARGUMENT = 276;
        public const int NO_SUCH_ATTRIB = 261;
        public const int NO_SUCH_EVENT_TYPE = 275;
        public const int NO_SUCH_INSTANCE = 274;
        public const int NO_SUCH_SOPCLASS = 280;
        public const int PROCESSING_FAILURE = 272;
        public const int RESOURCE_LIMITATION = 531;
        public const int UNRECOGNIZED_OPERATION = 529;
        public const int NO_SUCH_ACTION_TYPE = 291;
        /// <summary>
        /// GENERAL_ERROR and UNABLE_TO_PROCESS_MASK are both 49152, and the lookup gives
        /// "Processing error" for either name.
        /// </summary>
        public const int GENERAL_ERROR = 49152;
        public const int CAN_NOT_UNDERSTAND = 49153;
        public const int UNABLE_TO_PROCESS_MASK = 49152;
        public const int OUT_OF_RESOURCES = 42753;
        public const int CAN_NOT_SUBOPERATIONS = 42754;
        public const int DESTINATION_UNKNOWN = 43009;
        public const int DATASET_NOT_MATCH_SOPCLASS = 43264;
        /// <summary>
        /// Each listed case returns at once; ret is assigned only in the default branch, so the
        /// result is never null. Example: status 1 gives "0x1", and -1 gives "0xffffffff" because
        /// Integer.toHexString prints the unsigned 32-bit form.
        /// </summary>
        public static string getStatusDescription(int status) {
            string ret = null;
            switch(status) {
            case 0: {
                return "Success";
            }
            
            // PENDING and PENDING_PARTIAL share one text, so the description cannot tell them
            // apart.
            case 65280:
            case 65281: {
                return "Pending";
            }
            
            case 65024: {
                return "Cancelled";
            }
            
            // 263 and 278 are described as warnings even though their constant names have no
            // WARNING prefix.
            case 263: {
                return "Warning, attribute list error";
            }
            
            case 278: {
                return "Warning, attribute Value Out of Range";
            }
            
            // 45063 is reported as a warning, while 43264 (DATASET_NOT_MATCH_SOPCLASS) gets
            // similar text without the warning prefix. To tell them apart, keep the code, not the
            // text.
            case 45063: {
                return "Warning, data Set does not match SOP Class";
            }
            
            case 45062: {
                return "Warning, elements Discarded";
            }
            
            case 290: {
                return "SOP class not supported";
            }
            
            case 281: {
                return "Class-instance conflict";
            }
            
            case 273: {
                return "Duplicate SOP instance";
            }
            
            case 528: {
                return "Duplicate invocation";
            }
            
            case 277: {
                return "Invalid argument value";
            }
            
            case 262: {
                return "Invalid attribute value";
            }
            
            case 279: {
                return "Invalid object instance";
            }
            
            case 288: {
                return "Missing attribute";
            }
            
            case 289: {
                return "Missing attribute value";
            }
            
            case 530: {
                return "Mistyped argument";
            }
            
            case 276: {
                return "No such argument";
            }
            
            case 261: {
                return "No such attribute";
            }
            
            case 275: {
                return "No such event type";
            }
            
            case 274: {
                return "No Such object instance";
            }
            
            case 280: {
                return "No Such SOP class";
            }
            
            case 272: {
                return "Processing failure";
            }
            
            case 531: {
                return "Resource limitation";
            }
            
            case 529: {
                return "Unrecognized operation";
            }
            
            case 291: {
                return "No such action type";
            }
            
            case 49152: {
                return "Processing error";
            }
            
            case 49153: {
                return "Can not understand";
            }
            
            case 42753: {
                return "Out of resources";
            }
            
            case 42754: {
                return "Unable to perform suboperations";
            }
            
            case 43009: {
                return "Destination unknown";
            }
            
            case 43264: {
                return "Data Set does not match SOP Class";
            }

            // Unlisted codes come out in lowercase hex with no zero padding; for example, 256
            // becomes "0x100".
            default: {
                ret = new StringBuffer().append("0x").append(Integer.toHexString(status)).ToString();
                break;
            }
            }
            return ret;
        }

        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        /// <summary>
        /// Text comes from the ObjectImpl helper, not from getStatusDescription, so it describes
        /// the instance rather than any status code.
        /// </summary>
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
