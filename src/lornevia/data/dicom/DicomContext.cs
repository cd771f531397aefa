/*
 * Holds named, process-wide DICOM configuration contexts. getContext creates each named context
 * once, under contextMutex, and caches it in a static table so later calls with the same name get
 * the same object. Before it creates or returns any context, it first obtains the oe.dicom.base
 * license. Each context carries AE and messaging-service tables, text and VR encoders, a media
 * security filter, a TLS context, a postmaster and an index model, and the default context is
 * filled from a services file before it is stored. The license, the logger flag, the media AE
 * identity, the schema and the machine name are static and shared by all contexts; LicenseListener
 * drops the cached license so the next getContext asks the provider again.
 */
using System;
using System.Collections;
using System.Reflection;
using java.io;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.toolkit.licensing;
using lornevia.util;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	public partial class DicomContext
   {
      /// <summary>
      /// Hook a context holds through setVREncoder; given a value representation, a tag, a transfer
      /// syntax UID and a source object, it returns the representation to encode with.
      /// </summary>
      public interface VREncoder 
      {
         ValueRepresentation encodeVR(ValueRepresentation vr, int tag, string transferSyntax, object source);
      }
      
      /// <summary>
      /// Converts between raw DICOM string bytes and text; each context starts with a
      /// DicomCharset.DcmStringLocaleEncoder and can swap it with setTextEncoder.
      /// </summary>
      public interface DicomTextEncoder 
      {
         string decode(sbyte[] value, string defaultCharset);
         sbyte[] encode(StringAttribute value, java.util.ArrayList charsets, object originator);
         string decode(sbyte[] value, int offset, int len, string defaultCharset);
      }
      
      /// <summary>
      /// Supplies bulk data per frame; the returned ActiveBulk adds beginWrite and endWrite to
      /// Bulk, so a writer reports each chunk length and whether it is the last one.
      /// </summary>
      public interface BulkProvider 
      {
         ActiveBulk getBulk(int frame, int frameSize, string transferSyntax);

         public interface ActiveBulk : Bulk 
         {
            long beginWrite(int len);
            bool endWrite(int len, bool last);
         }
      }

      private TranscoderProvider _transcoderProvider;
      bool allowEncodeEmptyItems = false;       
      public virtual TranscoderProvider TranscoderProvider 
      {
         get 
         {
            return _transcoderProvider;
         }

         set 
         {
            if (value != _transcoderProvider) 
            {
               _transcoderProvider = value;
            }
         }
      }
      public virtual bool getAllowEncodeEmptyItems()
      {
         return allowEncodeEmptyItems;
      }  
      public virtual void setAllowEncodeEmptyItems(bool allowEncodeEmptyItems)
      {
         this.allowEncodeEmptyItems = allowEncodeEmptyItems;
      }
      /// <summary>
      /// Name that getContext treats specially: only this context gets the services file loaded
      /// before it is cached.
      /// </summary>
      public const string DEFAULT = "DicomDefault";

      /// <summary>
      /// Guards the contexts table, the cached license and the logger flag; getContext,
      /// contextExists, setDicomLogging and LicenseListener all lock on it.
      /// </summary>
      private static object contextMutex = new object();
      /// <summary>
      /// Shared by all contexts once acquired; LicenseListener sets it back to null so the next
      /// getContext fetches a license again.
      /// </summary>
      private static License dicomLic = null;
      private static Provider licProvider = null;

      /// <summary>
      /// Binds and configures the license provider on first call and returns the cached one
      /// afterwards; getContext calls it while holding contextMutex.
      /// </summary>
      private static Provider getProvider() 
      {
        if (licProvider == null) 
        {
          licProvider = (Provider) ContextBroker.bindToObject("#LicenseProvider");

          // Timeout, retries and host are read as trimmed strings with an empty default, and each
          // is passed to the provider only when non-empty, so an unset preference leaves the
          // provider's own setting in place.
          string timeout = Preference.getString(Class.FromType(typeof(lornevia.toolkit.licensing.Provider)), "Lic.ELM.Timeout", "").Trim();
          string retries = Preference.getString(Class.FromType(typeof(lornevia.toolkit.licensing.Provider)), "Lic.ELM.Retries", "").Trim();
          string host    = Preference.getString(Class.FromType(typeof(lornevia.toolkit.licensing.Provider)), "Lic.ELM.Host", "").Trim();
          if (retries.Length > 0) licProvider.setLicenseOption("Lic.ELM.Retries", retries);
          if (timeout.Length > 0) licProvider.setLicenseOption("Lic.ELM.Timeout", timeout);
          if (host.Length > 0)    licProvider.setLicenseOption("Lic.ELM.Host", host);
          licProvider.setLicenseShare(Provider.LicenseShare.UserAndHost);

          // where do we look for license files?
          string licPath = Preference.getString(Class.FromType(typeof(lornevia.toolkit.licensing.Provider)), "Lic.LicensePath", null);
          // An empty or missing Lic.LicensePath falls back to the toolkit path of Platform;
          // setDirectory is skipped only if that also yields null.
          if (licPath == null || licPath.Length == 0) 
          {
            licPath = Platform.getToolkitPath(Class.FromType(typeof(lornevia.util.Platform)));
          }
          if (licPath != null) 
          {
            licProvider.setDirectory(licPath);
          }
        }
        return licProvider;
      }
      
      /// <summary>
      /// Returns the one context for a name, creating it on first request. The license check runs
      /// on every call while no license is cached, so without a license UnlicensedException is
      /// thrown before any context is created or returned.
      /// </summary>
      public static DicomContext getContext(string name)
      {
         lock (contextMutex) 
         {
            if (dicomLic == null) 
            {
               Provider provider = getProvider();
               dicomLic = provider.getLicense("oe.dicom.base", 1, 0);
               if (dicomLic == null) throw new UnlicensedException("No license for oe.dicom.base 1.0 feature.");
               // The listener clears dicomLic when the license advises it, sending the next call
               // through this block again.
               dicomLic.addListener(new LicenseListener());
            }

            if (!contexts.containsKey(name))
            {
               DicomContext context = new DicomContext(name);
               // The default context gets the AEs and services of the file that the node editor's DcmServicesFile
               // preference names (by default the one that ships beside the node editor), before it is stored, so a
               // file that can't be read fails every use until it can.
               if (DEFAULT.Equals(name))
               {
                  Reader services = Preference.getReader(lornevia.application.core.utilities.ResourceHandler.asResource(lornevia.application.core.utilities.Locator.getAbsolutePath(
                     Preference.getString(Class.FromType(typeof(lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCore)), lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCore.DCMSERVICES_PREFERENCE, lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCore.DCMSERVICES_DEFAULT))));
                  DcmSCU.setServices(context, services);
                  services.close();
               }
               contexts.put(name, context);
            }
            return (DicomContext) contexts.get(name);
         }
      }

      /// <summary>
      /// Thrown by getContext when the provider returns no license; it is both an
      /// IllegalStateException and a License.Invalid.
      /// </summary>
      private sealed class UnlicensedException : IllegalStateException, License.Invalid 
      {
         public UnlicensedException(string reason) : base(reason) 
         {
         }
         /// <summary>
         /// Adds two fixed lines telling the user a license is required after the usual exception
         /// text.
         /// </summary>
         public override string ToString() 
         {
            return base.ToString() + "\n" + "A license is required to operate this software.\n" + "Please contact Contoso Imaging to obtain a license.\n";
         }
      }

      /// <summary>
      /// Bit flags for setDicomLogging and DcmLogger, combined with OR; for example LOG_ERROR_MSG |
      /// LOG_WARNING is 10.
      /// </summary>
      public const int LOG_NONE = 0;
      public const int LOG_ERROR_ENC = 1;
      public const int LOG_ERROR_MSG = 2;
      public const int LOG_ERROR_MED = 4;
      public const int LOG_WARNING   = 8;
      public const int LOG_TRACE_ASSOC = 16;
      public const int LOG_TRACE_MESSAGE = 32;
      public const int LOG_TRACE_PROTOCOL = 64;
      public const int LOG_TRACE_MEDIA = 128;

      /// <summary>
      /// Adapter that routes toolkit log messages to the logger named "lornevia.data.dicom".
      /// </summary>
      private sealed class DcmLogger : DcmDicomTk.DicomLogger 
      {
         private Logger logger;

         /// <summary>
         /// Takes the prefix from the first flag that matches, in the order ENC, MSG and MED
         /// errors, then association trace, then media trace. Anything else, such as
         /// LOG_TRACE_MESSAGE or LOG_TRACE_PROTOCOL alone, keeps "DCM UNKNOWN ". The level is
         /// chosen separately: the warning bit wins over error, and messages with neither are
         /// logged at info.
         /// </summary>
         override public void logDicomMessage(int type, string source, string message, string additionalMsg) 
         {
            string prefix = "DCM UNKNOWN ";
            bool error = false;
            bool warning = (type & LOG_WARNING) != 0;
            if ((type & LOG_ERROR_ENC) != 0) 
            {
               prefix = "DCM ENC ";
               error = true;
            }
            else if ((type & LOG_ERROR_MSG) != 0) 
            {
               prefix = "DCM MSG ";
               error = true;
            }
            else if ((type & LOG_ERROR_MED) != 0) 
            {
               prefix = "DCM MED ";
               error = true;
            }
            else if ((type & LOG_TRACE_ASSOC) != 0) 
            {
               prefix = "DCM MSG ";
            }
            else if ((type & LOG_TRACE_MEDIA) != 0) 
            {
               prefix = "DCM MED ";
            }

            StringBuffer buf = new StringBuffer(prefix);
            if (source != null && source.Length > 0) 
            {
               buf.append("(").append(source).append(") ");
            }
            // Both ToString calls read the same buffer, so the second includes the first. For type
            // LOG_ERROR_MSG, source "scu", message "open" and additional "refused", the result is
            // "DCM MSG (scu) open - refused".
            string fullMsg = buf.append(message).ToString();
            if (additionalMsg != null) 
            {
               fullMsg = buf.append(" - ").append(additionalMsg).ToString();
            }

            // Example: type 10 (LOG_ERROR_MSG | LOG_WARNING) gets the "DCM MSG " prefix but is
            // logged with warn, not error.
            if (warning) 
            {
               logger.warn(fullMsg);
            }
            else if (error) 
            {
               logger.error(fullMsg);
            }
            else 
            {
               logger.info(fullMsg);
            }
         }

         public DcmLogger() 
         {
            logger = Logger.getLogger("lornevia.data.dicom");
         }
      }

      /// <summary>
      /// Sets the toolkit's logging feature mask. Only the first call passes a new DcmLogger; every
      /// later call passes null as the logger argument, because loggerSet records that one has been
      /// handed over.
      /// </summary>
      public static void setDicomLogging(int featureSet) 
      {
         lock (contextMutex) 
         {
            DcmDicomTk.setLogging(featureSet, loggerSet ? null : new DcmLogger());
            loggerSet = true;
         }
      }
      /// <summary>
      /// Copies of the values last passed to setMediaAE, shared by all contexts; each is null until
      /// setMediaAE is called.
      /// </summary>
      private static string mediaLocalAETitle;
      private static string mediaImplClassUID;
      private static string mediaImplVersion; 
      private DcmTLSContext transportLayerSecurityContext = null;

      private static bool loggerSet = false;

      /// <summary>
      /// Per-context media filter. getMediaSecurityContext creates it on demand, clone and
      /// getMediaSecurityFilter hand out clones of it, and resetMediaSecurity drops it.
      /// </summary>
      public DcmIO mediaFilter = null;
      public readonly string name;

      public static string getMediaLocalAETitle() 
      {
         return mediaLocalAETitle;
      }
      public static string getMediaImplClassUID() 
      {
         return mediaImplClassUID;
      }
      public static string getMediaImplVersion() 
      {
         return mediaImplVersion;
      }
      /// <summary>
      /// Table mapping names to contexts; the methods here read and write it only under
      /// contextMutex.
      /// </summary>
      private static java.util.Hashtable contexts = new java.util.Hashtable();

      private DicomTextEncoder textEncoder = new DicomCharset.DcmStringLocaleEncoder();
      private VREncoder vrEncoder = null;
      private Postable postmaster = null;
      /// <summary>
      /// Keyed by the converted AE title, because AEInfo converts it in its constructor, so lookups
      /// must also go through convertAETitle, as getAE does.
      /// </summary>
      private java.util.Hashtable aeInfos = new java.util.Hashtable();
      /// <summary>
      /// Title of the first AE added; addMessagingService gives it to services that have no
      /// AETitle.
      /// </summary>
      private string localAE = null;
      /// <summary>
      /// Keyed by ServiceInfo.name; adding a service under an existing name replaces the earlier
      /// one.
      /// </summary>
      private java.util.Hashtable serviceInfos = new java.util.Hashtable();

      private IndexRecordDef indexDefRoot = null;
      // the name of this machine, found once (one element, locked while it is found)
      private static readonly string[] machineName = new string[1];
      private static DcmSchema schema = null;

      public static bool contextExists(string name) 
      {
         lock (contextMutex) 
         {
            return contexts.containsKey(name);
         }
      }
      
      protected DicomContext(string name)
      {
         this.name = name;
      }
      
      /// <summary>
      /// Builds or fetches the context named cloneName through getContext and copies this context's
      /// settings into it; if that name already exists, the existing context gets these AEs and
      /// services added on top. The media filter is cloned and services are copied with createCopy.
      /// The text encoder, VR encoder, index model and AEInfo objects are the same references, so
      /// changes to them show in both contexts.
      /// </summary>
      public virtual DicomContext clone(string cloneName) 
      {
         if (System.String.CompareOrdinal(name, cloneName) == 0) 
         {
            throw new java.security.InvalidParameterException("The name of the clone context can not be the same as the current one");
         }

         DicomContext ctx = DicomContext.getContext(cloneName);
         if (mediaFilter != null) 
         {
            ctx.mediaFilter = mediaFilter.getClone();
         }
         ctx.textEncoder = this.textEncoder;
         ctx.vrEncoder = this.vrEncoder;
         ctx.indexDefRoot = this.indexDefRoot;
         for (Iterator it = getAEs().iterator(); it.hasNext(); ) 
         {
            ctx.addAE((AEInfo) it.next());
         }
         for (Iterator it = getMessagingServices().iterator(); it.hasNext(); ) 
         {
            ctx.addMessagingService(((ServiceInfo) it.next()).createCopy());
         }
         return ctx;
      }
      /// <summary>
      /// Creates an empty DcmIO filter if none exists, so the returned security context wraps this
      /// context's own filter, not a clone.
      /// </summary>
      public virtual DcmSecurityContext getMediaSecurityContext() 
      {
         if (mediaFilter == null) 
         {
            mediaFilter = new DcmIO(null);
         }
         return new DcmSecurityContext(mediaFilter);
      }
      public virtual DcmTLSContext getTransportLayerSecurityContext() 
      {
         return transportLayerSecurityContext;
      }
      public virtual void setTransportLayerSecurityContext(DcmTLSContext context) 
      {
         transportLayerSecurityContext = context;
      }
      public virtual void resetMediaSecurity() 
      {
         mediaFilter = null;
      }
      /// <summary>
      /// Unlike getMediaSecurityContext, creates no filter: it returns null when none is set and
      /// otherwise a clone, so changes to the result don't reach this context.
      /// </summary>
      public virtual DcmIO getMediaSecurityFilter() 
      {
         DcmIO filter;
         if (mediaFilter == null) 
         {
            filter = null;
         }
         else 
         {
            filter = mediaFilter.getClone();
         }
         return filter;
      }
      /// <summary>
      /// Registers the transfer syntax with the toolkit as a whole; the method is static and not
      /// tied to any context.
      /// </summary>
      public static void defineTransferSyntax(string uid, bool littleEndian, bool @implicit, bool nativePixels) 
      {
         DcmDicomTk.encDefineTS(uid, littleEndian, @implicit, nativePixels);
      }
      /// <summary>
      /// Passes the identity to the toolkit and keeps copies for the static getters, so every
      /// context sees the same values.
      /// </summary>
      public static void setMediaAE(string localAETitle, string implClassUID, string implVersion) 
      {
         DcmDicomTk.setLocalAE(localAETitle, implClassUID, implVersion);
         mediaLocalAETitle = localAETitle;
         mediaImplClassUID = implClassUID;
         mediaImplVersion = implVersion;
      }
      /// <summary>
      /// Identity string of the object, then ".." and the context name.
      /// </summary>
      override public  string ToString() 
      {
         return com.ms.vjsharp.lang.ObjectImpl.jloToString(this) + ".." + name;
      }

      public virtual void setTextEncoder(DicomTextEncoder encoder) 
      {
         textEncoder = encoder;
      }
      public virtual DicomTextEncoder getTextEncoder() 
      {
         return textEncoder;
      }

      public virtual void setVREncoder(VREncoder encoder) 
      {
         vrEncoder = encoder;
      }
      public virtual VREncoder getVREncoder() 
      {
         return vrEncoder;
      }

      /// <summary>
      /// Binds "#Postmaster" through ContextBroker on first use unless setPostmaster supplied one;
      /// setting null later makes the next get bind again.
      /// </summary>
      public virtual Postable getPostmaster() 
      {
         if (postmaster == null) 
         {
            postmaster = (Postable) ContextBroker.bindToObject("#Postmaster");
         }
         return postmaster;
      }
      public virtual Postable Postmaster 
      {
         get 
         {
            return getPostmaster();
         }
         set 
         {
            setPostmaster(value);
         }
      }

        
      public virtual void setPostmaster(Postable postmaster) 
      {
         this.postmaster = postmaster;
      }
      /// <summary>
      /// The first AE added becomes the local AE. Later additions replace the stored entry with the
      /// same title but leave localAE unchanged.
      /// </summary>
      public virtual void addAE(AEInfo ae) 
      {
         if (localAE == null) 
         {
            localAE = ae.aeTitle;
         }
         aeInfos.put(ae.aeTitle, ae);
      }
      /// <summary>
      /// Removing the local AE leaves localAE null; no other AE takes its place, so services added
      /// afterwards without a title get none.
      /// </summary>
      public virtual void removeAE(AEInfo ae) 
      {
         if (ae != null) 
         {
            if (System.String.CompareOrdinal(localAE, ae.aeTitle)==0) 
            {
               localAE = null;
            }
            aeInfos.remove(ae.aeTitle);
         }
      }

      public virtual AEInfo getAE(string title) 
      {
         return (AEInfo) aeInfos.get(convertAETitle(title));
      }
      /// <summary>
      /// The host name of this machine, as the "LOCAL_MACHINE_NAME" AE title stands for it.
      /// </summary>
      public static string getMachineName() 
      {
         lock (machineName) 
         {
            if (machineName[0] == null) 
            {
               machineName[0] = System.Net.Dns.GetHostName();
            }
            return machineName[0];
         }
      }
      public static string MachineName 
      {
         get 
         {
            return getMachineName();
         }
      }
      /// <summary>
      /// Only the exact, case-sensitive string "LOCAL_MACHINE_NAME" is replaced; for a host named
      /// "ws01" it becomes "WS01". Any other title, null included, is returned unchanged.
      /// </summary>
      public static string convertAETitle(string title)
      {
         string result;
         if (System.String.CompareOrdinal("LOCAL_MACHINE_NAME", title) == 0) 
         {
            result = getMachineName().ToUpper();
         }
         else 
         {
            result = title;
         }
         return result;
      }

      /// <summary>
      /// Returns the table's live values view, so it reflects later adds and removes.
      /// </summary>
      public virtual java.util.Collection getAEs() 
      {
         return aeInfos.values();
      }
      public virtual IEnumerable ApplicationEntities 
      {
         get 
         {
            return new EnumerableImpl(getAEs());
        }
      }
      /// <summary>
      /// A service without an AETitle parameter takes localAE; when localAE is null, the addParam
      /// call removes nothing and the service stays without a title.
      /// </summary>
      public virtual void addMessagingService(ServiceInfo si) 
      {
         if (si.getAETitle() == null) 
         {
            si.addParam("AETitle", localAE);
         }
         serviceInfos.put(si.name, si);
      }
      public virtual void removeMessagingService(ServiceInfo si) 
      {
         if (si != null) 
         {
            serviceInfos.remove(si.name);
         }
      }

      /// <summary>
      /// Clears both tables but leaves localAE as it was. Services added afterwards still receive
      /// the earlier title, and a later addAE won't replace it because addAE sets localAE only
      /// while it is null.
      /// </summary>
      public virtual void resetMessagingServices() 
      {
         aeInfos.clear();
         serviceInfos.clear();
      }

      public virtual ServiceInfo getMessagingService(string name) 
      {
         return (ServiceInfo) serviceInfos.get(name);
      }
      [System.Runtime.CompilerServices.IndexerName("at")]
      public virtual ServiceInfo this[string name] 
      {
         get 
         {
            return getMessagingService(name);
         }
      }
      public virtual java.util.Collection getMessagingServices() 
      {
         return serviceInfos.values();
      }
      public virtual IEnumerable MessageServices 
      {
         get 
         {
            return new EnumerableImpl(getMessagingServices());
         }
      }
      /// <summary>
      /// Replaces the index model for this context only; getIndexModelRoot loads it from the
      /// DirRecordDef.xml resource beside DcmSchema when none has been set.
      /// </summary>
      public virtual void setIndexModel(Reader input) 
      {
         indexDefRoot = IndexRecordDef.readIndexModel(input);
      }
      public virtual IndexRecordDef getIndexModelRoot() 
      {
         if (indexDefRoot == null) 
         {
            setIndexModel(new InputStreamReader(Platform.getResourceStream(Class.FromType(typeof(lornevia.data.dicom.DcmSchema)), "DirRecordDef.xml")));
         }
         return indexDefRoot;
      }
      /// <summary>
      /// Built once from the "dicom" infoset and shared by all contexts.
      /// </summary>
      public static DcmSchema getDicomSchema() 
      {
         if (schema == null) 
         {
            schema = new DcmSchema(ContextBroker.infospace().getInfosetByPrefix("dicom"));
         }
         return schema;
      }
      public static DcmSchema DicomSchema 
      {
         get 
         {
            return getDicomSchema();
         }
      }
        
      /// <summary>
      /// String-keyed parameter map; a null value removes the key, so getParam returns null both
      /// for keys never set and for cleared ones.
      /// </summary>
      public class ParameterList 
      {
         private java.util.Hashtable _params;

         public virtual void addParam(string name, object value) 
         {
            if (value == null) 
            {
               _params.remove(name);
            }
            else 
            {
               _params.put(name, value);
            }
         }
         public virtual object getParam(string name) 
         {
            return _params.get(name);
         }

         [System.Runtime.CompilerServices.IndexerName("at")]
         public virtual object this[string name] 
         {
            get 
            {
               return getParam(name);
            }

            set 
            {
               addParam(name, value);
            }
         }

         /// <summary>
         /// Returns the live key set of the table.
         /// </summary>
         public virtual java.util.Collection getParamList() 
         {
            return _params.keySet();
         }
         public virtual IEnumerable Keys 
         {
            get { return new EnumerableImpl(getParamList()); }
         }

         public ParameterList() 
         {
            _params = new java.util.Hashtable();
         }
      }
      /// <summary>
      /// The title goes through convertAETitle on construction, so "LOCAL_MACHINE_NAME" is stored
      /// as the upper-case host name.
      /// </summary>
      public class AEInfo : ParameterList 
      {
         public readonly string aeTitle;
         public readonly string presAddress;
         public virtual string Title 
         {
            get 
            {
               return aeTitle;
            }
         }
         public virtual string Address 
         {
            get { return presAddress; }
         }

         public AEInfo(string title, string presentationAddress)
         {
            aeTitle = convertAETitle(title);
            presAddress = presentationAddress;
         }
         /// <summary>
         /// Parses the text after the first colon as the port, so "host:104" gives 104. An address
         /// with no colon is parsed whole, so "104" also gives 104. Integer.parseInt throws
         /// NumberFormatException for anything not numeric, "host:" included.
         /// </summary>
         public virtual int getPortNo()
         {
            int index = presAddress.IndexOf(':');
            if (index < 0) 
            {
               index = -1;
            }
            int portNo = java.lang.Integer.parseInt(presAddress.Substring(index + 1));
            return portNo;
         }

         public virtual int PortNumber 
         {
            get 
            {
               return getPortNo();
            }
         }
         public override string ToString()
         {
            string content = com.ms.vjsharp.lang.ObjectImpl.jloToString(this) + ".." + aeTitle + '@' + presAddress;
            return content;
         }
      }
      /// <summary>
      /// Named messaging service: its parameters, AETitle among them, and its presentation contexts
      /// in the order they were added.
      /// </summary>
      [DefaultMember("at")]
      public class ServiceInfo : ParameterList 
      {
         public readonly string name;
         java.util.ArrayList presContexts = new java.util.ArrayList();

         readonly HashMap contexts = new HashMap();

         public virtual string ServiceName 
         {
            get 
            {
               return name;
            }
         }

         public ServiceInfo(string serviceName) 
         {
            name = serviceName;
         }

         /// <summary>
         /// AETitle string values go through convertAETitle before they are stored; other names and
         /// non-string values pass straight to ParameterList.
         /// </summary>
         public override void addParam(string name, object value) 
         {
            if ("AETitle".Equals(name) && value is string) 
            {
               value = convertAETitle((string) value);
            }
            base.addParam(name, value);
         }
         public virtual string getAETitle() 
         {
            object result = getParam("AETitle");
            string aeTitle = result != null ? result.ToString() : null;
            return aeTitle;
         }
         public virtual string ApplicationEntityTitle 
         {
            get 
            {
               return getAETitle();
            }
         }

         /// <summary>
         /// One proposed abstract syntax with its transfer syntaxes; on construction each is passed
         /// through the lookup of StandardSOPClasses or StandardTransferSyntaxUID.
         /// </summary>
         public class PresentationContext 
         {
            public readonly string abstractSyntax;
            public readonly string[] ts;
            public readonly bool roleReversalSupported;

            public PresentationContext(string abstractSyntax, string[] transferSyntaxes, bool roleReversal) 
            {
               this.roleReversalSupported = roleReversal;
               this.abstractSyntax = StandardSOPClasses.lookup(abstractSyntax);
               int i = transferSyntaxes.Length;
               this.ts = new string[i];
               for (int j = 0; j < this.ts.Length; j++) 
               {
                  this.ts[j] = StandardTransferSyntaxUID.lookup(transferSyntaxes[j]);
               }
            }
            public PresentationContext(string abstractSyntax, params string[] transferSyntaxes) : this(abstractSyntax, transferSyntaxes, false) 
            {
            }
            /// <summary>
            /// With no transfer syntaxes given, uses the single UID "1.2.840.10008.1.2.1" and no
            /// role reversal.
            /// </summary>
            public PresentationContext(string abstractSyntax) : this(abstractSyntax, "1.2.840.10008.1.2.1") 
            {
            }
            public override string ToString() 
            {
               // Gives the abstract syntax name, then the transfer syntax names joined by commas
               // in brackets, then ", with reversal" if set, for example "X [A,B], with reversal".
               StringBuffer sb = new StringBuffer(StandardSOPClasses.getName(abstractSyntax));
               sb.append(" [");
               for (int i = 0; i < ts.Length; i++) 
               {
                  sb.append(StandardTransferSyntaxUID.getName(ts[i]));
                  if (i < ts.Length - 1) 
                  {
                     sb.append(",");
                  }
               }
               sb.append("]");
               if (roleReversalSupported) 
               {
                  sb.append(", with reversal");
               }
               return sb.ToString();
            }

            public virtual IEnumerable TransferSyntaxes 
            {
               get 
               {
                  return new EnumerableImpl(Arrays.asList(ts));
               }
            }
            public virtual string AbstractSyntax 
            {
               get 
               {
                  return abstractSyntax;
               }
            }
            public virtual bool RoleReversalSupported 
            {
               get 
               {
                  return roleReversalSupported;
               }
            }
         }
         /// <summary>
         /// The contexts map keeps only the last context for each abstract syntax, while
         /// presContexts keeps every one in order, duplicates included.
         /// </summary>
         public virtual void addPresContext(PresentationContext pc) 
         {
            contexts.put(pc.abstractSyntax, pc);
            presContexts.add(pc);
         }
         /// <summary>
         /// Returns the list itself, not a copy, so callers that change it change this service.
         /// </summary>
         public virtual java.util.Collection getPresContexts() 
         {
            return presContexts;
         }
         public virtual IEnumerable PresentationContexts 
         {
            get { return new EnumerableImpl(presContexts); }
         }

         /// <summary>
         /// Copies keep the same PresentationContext objects, whose fields are readonly, and re-add
         /// each parameter through addParam, so AETitle is converted again.
         /// </summary>
         public virtual ServiceInfo createCopy() 
         {
            ServiceInfo copy = createCopy(name);
            return copy;
         }
         public virtual ServiceInfo createCopy(string name) 
         {
            ServiceInfo copy = new ServiceInfo(name);
            Iterator it = presContexts.iterator();
            while (it.hasNext()) 
            {
               copy.addPresContext((PresentationContext) it.next());
            }

            it = getParamList().iterator();
            while (it.hasNext()) 
            {
               string paramName = (string) it.next();
               copy.addParam(paramName, getParam(paramName));
            }
            return copy;
         }
      }

      /// <summary>
      /// When advised, for any reason, clears the cached license under contextMutex so the next
      /// getContext requests one again; it always returns false.
      /// </summary>
      public class LicenseListener : License.Listener 
      {
         public virtual bool advise(License license, License.Reason reason) 
         {
            lock (contextMutex) 
            {
               dicomLic = null;
            }
            bool releaseDelegate = false;
            return releaseDelegate;
         }
      }
   }
}
