/*
 * Lets a user move a data registration's images by hand and then turns those moves into new
 * registration values. When the model's active flag turns on, every member of the first wired
 * registration is disabled. Copies of each member image's base-plane origin and axis vectors, and
 * of its presentation render-window bounds, are then cached. When the flag turns off, each
 * activation entry other than the member's own is given a translation, scale and rotation worked
 * out from how the watched attributes now differ from those copies. After that the cache is
 * cleared and the members are enabled again. Control comes in through the model-port and
 * registration-port listeners and through a state listener on the model. Status changes go out to
 * ManualRegistrationListener subscribers held in a multicaster created on first use.
 */
namespace lornevia.application.ui.manualregistration {
   using System;
   using System.Collections;
   using System.ComponentModel;
   using System.Windows.Forms;

   using com.ms.vjsharp.cor;
   using com.ms.vjsharp.lang;
   using com.ms.vjsharp.util;

   using lornevia.application.core.interfaces;
   using lornevia.application.data.utilities;
   using lornevia.application.imaging.utilities;
   using lornevia.application.interop;
   using lornevia.application.ui.manualregistration.events;
   using lornevia.core;
   using lornevia.data;
   using lornevia.data.model;
   using lornevia.imaging;
   using lornevia.toolkit.utility;
   using lornevia.util;

   /// <summary>
   /// Port-driven component for manual registration: it holds no registration of its own and reads
   /// and writes the data sets wired to its model and registration ports.
   /// </summary>
   [JavaInterfaces("1;lornevia/application/ui/manualregistration/ManualRegistration;")]
   public class ManualRegistrationCore : PortalImpl, ManualRegistration {
      /// <summary>
      /// Attribute tags used with get, getStringAt and setAt on the registration's member,
      /// activation, servant and director data sets; the CS_ tags address a base plane's origin and
      /// axis vectors, and the PS_ tags address the presentation state and its render-window
      /// bounds.
      /// </summary>
      private const System.Int32 MEMBERS = 1695093140;
      private const System.Int32 ACTIVE_NAME = 1695093141;
      private const System.Int32 MEMBER_ENABLED = 1695093142;
      private const System.Int32 MEMBER_NAME = 1695093143;
      private const System.Int32 MEMBER_CORRECTION = 1695093144;
      private const System.Int32 MEMBER_ACTIVES = 1695093145;
      private const System.Int32 MEMBER_SERVANTS = 1695093146;
      private const System.Int32 ACTIVE_SCALE = 1695093147;
      private const System.Int32 ACTIVE_TRANSLATION = 1695093148;
      private const System.Int32 ACTIVE_ROTATION = 1695093149;
      private const System.Int32 SERVANT_DIRECTORS = 1695093150;
      private const System.Int32 DATA_NAME = 1695093151;
      private const System.Int32 POINT = 1695093152;
      private const System.Int32 DIRECTOR_NAME = 1695093153;
      private const System.Int32 CS_ORIGIN = 537350422;
      private const System.Int32 CS_Y_VECTOR = 537350423;
      private const System.Int32 CS_X_VECTOR = 537350424;
      private const System.Int32 PS_STATE = 7340122;
      private const System.Int32 PS_RW_MIN = 7340114;
      private const System.Int32 PS_RW_MAX = 7340115;

      /// <summary>
      /// Listener for connect and disconnect on the model port; it hands the wired data set to the
      /// sentry and reports a status change.
      /// </summary>
      private Portal.Listener modelPortSink;
      /// <summary>
      /// Sentry that watches the wired model data set; it is built with AnyQualifier, so no
      /// candidate is filtered out, and it forwards changes to modelSink.
      /// </summary>
      private readonly DataSentry model;
      private readonly StateChangeListener modelSink;
      /// <summary>
      /// Listener for the registration port; it only logs and reports a status change, with no
      /// registration work done on connect.
      /// </summary>
      private Portal.Listener registrationPortSink;
      private readonly lornevia.application.core.interfaces.Logger logger;
      /// <summary>
      /// Null while nobody listens: addListener creates it and removeListener drops it again once
      /// it is empty, so raiseEvent must check it.
      /// </summary>
      private EventMulticaster multicaster;
      /// <summary>
      /// Snapshot store filled by startRegistration and emptied by stopRegistration. Keys are the
      /// live attribute objects taken from the images; values are the copies made at start, which
      /// the getNew methods compare against.
      /// </summary>
      private java.util.Map cache;

      /// <summary>
      /// Manual registration on a model port and a data registration (the first one wired) whose
      /// members it moves by hand.
      /// </summary>
      public ManualRegistrationCore(Portal owner)
         : base(owner, new Port.Definition[] {
            new Port.Definition(ManualRegistration.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) }),
            new Port.Definition(ManualRegistration.REGISTRATION, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataRegistration)) }) }) {
         // The listeners are created before they are added to the ports and the sentry, so every
         // field they reach through their outer reference already exists.
         logger = lornevia.application.core.utilities.Log.getLogger(this);
         cache = new java.util.HashMap();
         modelPortSink = new ModelPortListener(this);
         model = new DataDomainSentry(new AnyQualifier(this));
         modelSink = new ModelStateListener(this);
         registrationPortSink = new RegistrationPortListener(this);
         // From here on, wiring a data set or a registration to these ports calls into the
         // listener classes below.
         port(ManualRegistration.MODEL).addListener(modelPortSink);
         port(ManualRegistration.REGISTRATION).addListener(registrationPortSink);
         model.addListener(modelSink);
      }
      /// <summary>
      /// True only when a model is wired and a registration is wired that has a model of its own;
      /// it only reports this and does not stop the start and stop paths from running without it.
      /// </summary>
      public virtual bool isAvailable() {
         System.Boolean available;
         if ((this.getModel() == null) || (this.getRegistration() == null) || (this.getRegistration().getModel() == null))
            available = false;
         else
            available = true;
         return available;
      }

      /// <summary>
      /// The active attribute is read as a string with default "true" and compared
      /// case-insensitively, so a wired model with no active value counts as active, "TRUE" counts
      /// as active, and any other text such as "no" counts as inactive; with no model wired the
      /// result is false.
      /// </summary>
      public virtual bool isActive() {
         System.Boolean active;
         if ((this.getModel() == null) || !StringImpl.equalsIgnoreCase(this.getModel().getStringAt(ManualRegistration.Model.active, 0, "true"), "true"))
            active = false;
         else
            active = true;
         return active;
      }

      /// <summary>
      /// Does nothing without a wired model. It writes the flag as the string "true" or "false",
      /// which is the form isActive reads; starting and stopping do not run here but in
      /// ModelStateListener when it sees the active tag change.
      /// </summary>
      public virtual void setActive(System.Boolean active) {
         if (this.getModel() != null)
            this.getModel().setAt(ManualRegistration.Model.active, 0, !active ? "false" : "true");
      }

      /// <summary>
      /// Writes the integer 1 into the correction attribute at index 0 of each member in the
      /// registration's MEMBERS sequence; with no registration, no registration model or no member
      /// sequence it does nothing.
      /// </summary>
      public virtual void clearRegistration() {
         if ((this.getRegistration() != null) && (this.getRegistration().getModel() != null)) {
            lornevia.data.model.SequenceAttribute members = ((lornevia.data.model.SequenceAttribute)(this.getRegistration().getModel().get(MEMBERS)));
            if (members != null) {
               for (System.Int32 i = 0; i < members.size(); i++) {
                  lornevia.data.model.DataSet member = members.get(i);
                  member.setAt(MEMBER_CORRECTION, 0, 1);
               }
            }

         }
      }
      /// <summary>
      /// The first wired registration is used; with no pin the result is null, which the start and
      /// stop paths check.
      /// </summary>
      private DataRegistration getRegistration() {
         System.Object registration;
         if (this.port("#RegistrationPort").count() > 0)
            registration = this.port("#RegistrationPort").pin(0).wire();
         else
            registration = null;
         return ((DataRegistration)registration);
      }

      /// <summary>
      /// Dispatches on the flag's value at the time of the change: an active model starts a manual
      /// session, anything else ends it. It runs once for each change of the active tag that
      /// ModelStateListener receives.
      /// </summary>
      private void activeChanged() {
         this.logger.debug("Manual Registration turned..." + (!this.isActive() ? "off" : "on"));
         if (this.isActive())
            this.startRegistration();
         else
            this.stopRegistration();
      }

      /// <summary>
      /// Writes "true" or "false" into the enabled attribute of each member, so the start path can
      /// switch automatic registration off while the user moves images and the stop path can switch
      /// it back on.
      /// </summary>
      private void enableRegistration(System.Boolean enable) {
         if ((this.getRegistration() != null) && (this.getRegistration().getModel() != null)) {
            lornevia.data.model.SequenceAttribute members = ((lornevia.data.model.SequenceAttribute)(this.getRegistration().getModel().get(MEMBERS)));
            if (members != null) {
               for (System.Int32 i = 0; i < members.size(); i++) {
                  lornevia.data.model.DataSet member = members.get(i);
                  member.setAt(MEMBER_ENABLED, 0, !enable ? "false" : "true");
               }
            }

         }
      }

      /// <summary>
      /// Disabling comes first so that members are switched off before their current positions are
      /// copied into the cache.
      /// </summary>
      private void startRegistration() {
         this.enableRegistration(false);
         // Members for the snapshot are found with a select query on the registration model, while
         // the other paths walk the MEMBERS sequence; a missing registration or registration model
         // gives null, so the loop is skipped.
         lornevia.data.model.DataEntity[] queried = ((this.getRegistration() == null) || (this.getRegistration().getModel() == null)) ? null : this.getRegistration().getModel().select("//dataregistration:Member");
         if (queried != null) {
            for (System.Int32 i = 0; i < queried.Length; i++) {
               lornevia.data.model.DataSet member = ((lornevia.data.model.DataSet)(queried[i]));
               // Each member names a data view through its data name and a position through its
               // point; both image and presentation come from that view and point, and either may
               // be null.
               lornevia.data.model.DataNode image = this.getImage(member);
               lornevia.data.model.DataNode presentation = this.getPresentation(member);
               // Without a base plane, no origin or axis copies are taken for this image, so the
               // translation and rotation paths later find no snapshot for it and treat it as
               // unchanged.
               lornevia.data.model.DataSet baseplane = Render3dModel.getBasePlane(image);
               if (baseplane != null) {
                  lornevia.data.model.DataAttribute origin = baseplane.get(CS_ORIGIN);
                  // The copy is stored under the live attribute object; the getNew methods later
                  // fetch the attribute from the base plane again and compare its current value
                  // with this copy.
                  this.cache.put(origin, ((DataAttribute)(origin.copy())));

                  lornevia.data.model.DataAttribute xVector = baseplane.get(CS_X_VECTOR);
                  this.cache.put(xVector, ((DataAttribute)(xVector.copy())));

                  lornevia.data.model.DataAttribute yVector = baseplane.get(CS_Y_VECTOR);
                  this.cache.put(yVector, ((DataAttribute)(yVector.copy())));
               }

               if (presentation != null) {
                  // Only the presentation state at index 0 is read; its render-window minimum and
                  // maximum are copied so that a change in window size can later be read as a
                  // change of scale.
                  lornevia.data.model.DataSet registeredPresentationState = presentation.getDataSetAt(PS_STATE, 0);
                  if (registeredPresentationState != null) {
                     lornevia.data.model.DataAttribute rWMin = registeredPresentationState.get(PS_RW_MIN);
                     this.cache.put(rWMin, ((DataAttribute)(rWMin.copy())));

                     lornevia.data.model.DataAttribute rWMax = registeredPresentationState.get(PS_RW_MAX);
                     this.cache.put(rWMax, ((DataAttribute)(rWMax.copy())));
                  }

               }
            }

         }
      }

      /// <summary>
      /// Every new value must be worked out while the cache still holds the start snapshot, so the
      /// cache is cleared and the members re-enabled only after all activation entries have been
      /// written.
      /// </summary>
      private void stopRegistration() {
         lornevia.data.model.SequenceAttribute members = ((this.getRegistration() == null) || (this.getRegistration().getModel() == null)) ? null : ((lornevia.data.model.SequenceAttribute)(this.getRegistration().getModel().get(MEMBERS)));
         if (members != null) {
            for (System.Int32 i = 0; i < members.size(); i++) {
               lornevia.data.model.DataSet member = members.get(i);
               // The member's own name marks its reference activation; that entry is skipped
               // below, and only the other activations get new values.
               System.String referencedActivationName = member.getStringAt(MEMBER_NAME, 0, "");
               lornevia.data.model.SequenceAttribute attachables = ((lornevia.data.model.SequenceAttribute)(member.get(MEMBER_ACTIVES)));
               if (attachables != null) {
                  for (System.Int32 j = 0; j < attachables.size(); j++) {
                     lornevia.data.model.DataSet attachable = attachables.get(j);
                     System.String activationName = attachable.getStringAt(ACTIVE_NAME, 0, "");
                     if (!StringImpl.equals(activationName, referencedActivationName)) {
                        // Each getNew call searches the whole registration and returns the first
                        // servant whose director images moved, or null when none did. A null
                        // result leaves the matching attribute as it was.
                        double[] t = this.getNewTranslation(activationName);
                        double[] scale = this.getNewScale(activationName);
                        double[] r = this.getNewRotation(activationName);
                        // The writes of translation, scale and rotation are bracketed between
                        // beginUpdate and endUpdate on the same activation entry.
                        attachable.beginUpdate();
                        if (t != null)
                           attachable.set(ACTIVE_TRANSLATION, t);


                        if (scale != null)
                           attachable.set(ACTIVE_SCALE, scale);


                        if (r != null)
                           attachable.set(ACTIVE_ROTATION, r);


                        attachable.endUpdate();
                     }

                  }
               }

            }
         }

         // Emptying the cache ends the session: without a fresh start, the getNew methods find no
         // snapshots and return null.
         this.cache.clear();
         this.enableRegistration(true);
      }

      /// <summary>
      /// Expects a registration and a registration model to be present, because it reads MEMBERS
      /// from them without a null check; stopRegistration calls it only after finding a non-null
      /// member sequence there.
      /// </summary>
      private double[] getNewTranslation(System.String activationName) {
         lornevia.data.model.SequenceAttribute members = ((lornevia.data.model.SequenceAttribute)(this.getRegistration().getModel().get(MEMBERS)));
         if (members != null) {
            for (System.Int32 i = 0; i < members.size(); i++) {
               lornevia.data.model.DataSet member = members.get(i);
               System.String referencedActivationName = member.getStringAt(MEMBER_NAME, 0, "");
               lornevia.data.model.SequenceAttribute servants = ((lornevia.data.model.SequenceAttribute)(member.get(MEMBER_SERVANTS)));
               if (servants != null) {
                  for (System.Int32 j = 0; j < servants.size(); j++) {
                     lornevia.data.model.DataSet servant = servants.get(j);
                     System.Boolean changed = false;
                     lornevia.data.model.DataAttribute referencedOrigin = null;
                     lornevia.data.model.DataAttribute servantOrigin = null;
                     lornevia.data.model.SequenceAttribute directors = ((lornevia.data.model.SequenceAttribute)(servant.get(SERVANT_DIRECTORS)));
                     if (directors != null) {
                        for (System.Int32 k = 0; k < directors.size(); k++) {
                           lornevia.data.model.DataSet director = directors.get(k);
                           System.String name = director.getStringAt(DIRECTOR_NAME, 0, "");
                           // A servant's directors are matched against two names: the member's
                           // reference activation and the activation being updated. The base-plane
                           // origin of each match is taken from its director image.
                           if (StringImpl.equals(name, referencedActivationName) || StringImpl.equals(name, activationName)) {
                              lornevia.data.model.DataNode image = this.getImage(director);
                              lornevia.data.model.DataSet baseplane = Render3dModel.getBasePlane(image);
                              if (baseplane != null) {
                                 lornevia.data.model.DataAttribute origin = baseplane.get(CS_ORIGIN);
                                 lornevia.data.model.DataAttribute cached = ((DataAttribute)(this.cache.get(origin)));
                                 // A director with no snapshot counts as unchanged; one with a
                                 // snapshot is marked as moved as soon as its origin differs from
                                 // the copy, and one moved director is enough for the whole
                                 // servant.
                                 if ((cached != null) && !origin.Equals(cached))
                                    changed = true;

                                 if (StringImpl.equals(name, referencedActivationName))
                                    referencedOrigin = origin;
                                 else
                                    servantOrigin = origin;
                              }

                           }

                        }
                     }

                     // Both origins must be found and at least one must have moved. Otherwise the
                     // search goes on with the next servant and member, and ends in null.
                     if (changed && (referencedOrigin != null) && (servantOrigin != null)) {
                        Vector servantVector = new Vector(((double[])(servantOrigin.getInnerArray())));
                        Vector referencedVector = new Vector(((double[])(referencedOrigin.getInnerArray())));
                        // The result is the servant origin minus the reference origin, component
                        // by component: a servant at (10, 5, 0) and a reference at (2, 1, 0) give
                        // the translation (8, 4, 0).
                        return new double[] { servantVector.x() - referencedVector.x(), servantVector.y() - referencedVector.y(), servantVector.z() - referencedVector.z() };
                     }

                  }
               }

            }
         }

         return null;
      }

      /// <summary>
      /// Follows the same member, servant and director search as getNewTranslation, with the same
      /// precondition on the registration model, but it looks for a change in the size of a
      /// director's render window rather than in its origin.
      /// </summary>
      private double[] getNewScale(System.String activationName) {
         lornevia.data.model.SequenceAttribute members = ((lornevia.data.model.SequenceAttribute)(this.getRegistration().getModel().get(MEMBERS)));
         if (members != null) {
            for (System.Int32 i = 0; i < members.size(); i++) {
               lornevia.data.model.DataSet member = members.get(i);
               System.String referencedActivationName = member.getStringAt(MEMBER_NAME, 0, "");
               lornevia.data.model.SequenceAttribute servants = ((lornevia.data.model.SequenceAttribute)(member.get(MEMBER_SERVANTS)));
               if (servants != null) {
                  for (System.Int32 j = 0; j < servants.size(); j++) {
                     lornevia.data.model.DataSet servant = servants.get(j);
                     System.Boolean changed = false;
                     lornevia.data.model.DataNode referencedImage = null;
                     lornevia.data.model.DataNode referencedPresentation = null;
                     lornevia.data.model.DataNode servantImage = null;
                     lornevia.data.model.DataNode servantPresentation = null;
                     lornevia.data.model.SequenceAttribute directors = ((lornevia.data.model.SequenceAttribute)(servant.get(SERVANT_DIRECTORS)));
                     if (directors != null) {
                        for (System.Int32 k = 0; k < directors.size(); k++) {
                           lornevia.data.model.DataSet director = directors.get(k);
                           System.String name = director.getStringAt(DIRECTOR_NAME, 0, "");
                           if (StringImpl.equals(name, referencedActivationName) || StringImpl.equals(name, activationName)) {
                              lornevia.data.model.DataNode image = this.getImage(director);
                              lornevia.data.model.DataNode presentation = this.getPresentation(director);
                              if (presentation != null) {
                                 lornevia.data.model.DataSet presentationState = presentation.getDataSetAt(PS_STATE, 0);
                                 if (presentationState != null) {
                                    lornevia.data.model.DataAttribute rWMin = presentationState.get(PS_RW_MIN);
                                    lornevia.data.model.DataAttribute cachedRWMin = ((DataAttribute)(this.cache.get(rWMin)));

                                    lornevia.data.model.DataAttribute rWMax = presentationState.get(PS_RW_MAX);
                                    lornevia.data.model.DataAttribute cachedRWMax = ((DataAttribute)(this.cache.get(rWMax)));
                                    // Because && binds tighter than ||, this reads as "min has a
                                    // snapshot and differs, or max has a snapshot and differs";
                                    // the size is then compared, so a window that only shifted
                                    // keeps the same width and height and does not count as a
                                    // change.
                                    if ((cachedRWMin != null) && !rWMin.Equals(cachedRWMin) || (cachedRWMax != null) && !rWMax.Equals(cachedRWMax)) {
                                       System.Int32[] rWMinArray = ((System.Int32[])(rWMin.getInnerArray()));
                                       System.Int32[] rWMaxArray = ((System.Int32[])(rWMax.getInnerArray()));
                                       System.Int32[] cachedRWMinArray = ((System.Int32[])(cachedRWMin.getInnerArray()));
                                       System.Int32[] cachedRWMaxArray = ((System.Int32[])(cachedRWMax.getInnerArray()));
                                       // Width and height come from elements 0 and 1 of max minus
                                       // min: min (10, 20) and max (110, 70) give width 100 and
                                       // height 50, compared against the same sums taken from the
                                       // cached copies.
                                       System.Int32 width = rWMaxArray[0] - rWMinArray[0];
                                       System.Int32 height = rWMaxArray[1] - rWMinArray[1];
                                       System.Int32 cachedWidth = cachedRWMaxArray[0] - cachedRWMinArray[0];
                                       System.Int32 cachedHeight = cachedRWMaxArray[1] - cachedRWMinArray[1];
                                       if (width != cachedWidth || height != cachedHeight)
                                          changed = true;

                                    }

                                 }

                                 if (StringImpl.equals(name, referencedActivationName)) {
                                    referencedImage = image;
                                    referencedPresentation = presentation;
                                 } else {
                                    servantImage = image;
                                    servantPresentation = presentation;
                                 }
                              }

                           }

                        }
                     }

                     // Needs both sides' images and presentations, not only a change, because each
                     // side's width in millimetres is built from its own pixel spacing and render
                     // window.
                     if (changed && (referencedImage != null) && (referencedPresentation != null) && (servantImage != null) && (servantPresentation != null)) {
                        double spacingLocal = ImagingUtility.getPixelSpacing(referencedImage, new double[] { 0, 0 })[0];
                        lornevia.data.model.DataSet referencedPresentationState = referencedPresentation.getDataSetAt(PS_STATE, 0);
                        // The window bounds are read here with getIntAt at index 1 and default 0.
                        // Only the first pixel-spacing value is used, with a spacing of (0, 0)
                        // passed to getPixelSpacing as the second argument.
                        System.Int32 referencedRWMin = referencedPresentationState.getIntAt(PS_RW_MIN, 1, 0);
                        System.Int32 referencedRWMax = referencedPresentationState.getIntAt(PS_RW_MAX, 1, 0);

                        System.Double referencedWidthMM = spacingLocal * (referencedRWMax - referencedRWMin);
                        double spacingServant = ImagingUtility.getPixelSpacing(servantImage, new double[] { 0, 0 })[0];
                        lornevia.data.model.DataSet servantPresentationState = servantPresentation.getDataSetAt(PS_STATE, 0);
                        System.Int32 servantRWMin = servantPresentationState.getIntAt(PS_RW_MIN, 1, 0);
                        System.Int32 servantRWMax = servantPresentationState.getIntAt(PS_RW_MAX, 1, 0);
                        System.Double servantWidthMM = spacingServant * (servantRWMax - servantRWMin);

                        // The scale is the reference width over the servant width: a spacing of
                        // 0.5 over 100 to 300 gives 100 mm, and a spacing of 0.25 over 0 to 200
                        // gives 50 mm, so the scale is 2.0. A servant width of zero gives Infinity
                        // or NaN here, because this is floating-point division.
                        return new double[] { referencedWidthMM / servantWidthMM };
                     }

                  }
               }

            }
         }

         return null;
      }

      /// <summary>
      /// Uses the same member, servant and director search and precondition as the other getNew
      /// methods, but marks a servant as changed when either base-plane axis vector of a matching
      /// director differs from its snapshot.
      /// </summary>
      private double[] getNewRotation(System.String activationName) {
         lornevia.data.model.SequenceAttribute members = ((lornevia.data.model.SequenceAttribute)(this.getRegistration().getModel().get(MEMBERS)));
         if (members != null) {
            for (System.Int32 i = 0; i < members.size(); i++) {
               lornevia.data.model.DataSet member = members.get(i);
               System.String referencedActivationName = member.getStringAt(MEMBER_NAME, 0, "");
               lornevia.data.model.SequenceAttribute servants = ((lornevia.data.model.SequenceAttribute)(member.get(MEMBER_SERVANTS)));
               if (servants != null) {
                  for (System.Int32 j = 0; j < servants.size(); j++) {
                     lornevia.data.model.DataSet servant = servants.get(j);
                     System.Boolean changed = false;
                     lornevia.data.model.DataAttribute referencedXVector = null;
                     lornevia.data.model.DataAttribute referencedYVector = null;
                     lornevia.data.model.DataAttribute servantXVector = null;
                     lornevia.data.model.DataAttribute servantYVector = null;
                     lornevia.data.model.SequenceAttribute directors = ((lornevia.data.model.SequenceAttribute)(servant.get(SERVANT_DIRECTORS)));
                     if (directors != null) {
                        for (System.Int32 k = 0; k < directors.size(); k++) {
                           lornevia.data.model.DataSet director = directors.get(k);
                           System.String name = director.getStringAt(DIRECTOR_NAME, 0, "");
                           if (StringImpl.equals(name, referencedActivationName) || StringImpl.equals(name, activationName)) {
                              lornevia.data.model.DataNode image = this.getImage(director);
                              lornevia.data.model.DataSet baseplane = Render3dModel.getBasePlane(image);
                              if (baseplane != null) {
                                 lornevia.data.model.DataAttribute xVector = baseplane.get(CS_X_VECTOR);
                                 lornevia.data.model.DataAttribute cachedXVector = ((DataAttribute)(this.cache.get(xVector)));
                                 lornevia.data.model.DataAttribute yVector = baseplane.get(CS_Y_VECTOR);
                                 lornevia.data.model.DataAttribute cachedYVector = ((DataAttribute)(this.cache.get(yVector)));
                                 // As with the render window, each test needs a snapshot: an axis
                                 // with no cached copy never counts as rotated, even if its value
                                 // differs.
                                 if ((cachedXVector != null) && !xVector.Equals(cachedXVector) || (cachedYVector != null) && !yVector.Equals(cachedYVector))
                                    changed = true;

                                 if (StringImpl.equals(name, referencedActivationName)) {
                                    referencedXVector = xVector;
                                    referencedYVector = yVector;
                                 } else {
                                    servantXVector = xVector;
                                    servantYVector = yVector;
                                 }
                              }

                           }

                        }
                     }

                     // All four axis vectors must be present, two for the reference and two for
                     // the servant, or this servant is skipped.
                     if (changed && (referencedXVector != null) && (referencedYVector != null) && (servantXVector != null) && (servantYVector != null)) {
                        Vector referencedX = new Vector(((double[])(referencedXVector.getInnerArray())));
                        Vector referencedSamY = new Vector(((double[])(referencedYVector.getInnerArray())));
                        // Define model coordinate system by calculating
                        // the vector product of X-vector and Y-vector
                        Vector serchZ = new Vector(referencedX);
                        Vector referencedSamZ = new Vector(referencedSamY);
                        // The product is taken from the raw axis vectors and normalized
                        // afterwards, so only its direction matters and the input lengths have no
                        // effect on it.
                        Vector referencedSamVectorProductZ = new Vector(Vector.vectorproduct(serchZ, referencedSamZ));
                        // X-vector and Y-vector should be normalized, too.
                        serchZ.normalize();
                        referencedSamZ.normalize();
                        referencedSamVectorProductZ.normalize();
                        Vector servantX = new Vector(((double[])(servantXVector.getInnerArray())));
                        Vector servantSamY = new Vector(((double[])(servantYVector.getInnerArray())));
                        // Define sample plane coordinate 
                        // system by calculating the vector product of X-vector and Y-vector
                        Vector samZ = new Vector(servantX);
                        Vector samSamZ = new Vector(servantSamY);
                        Vector samVectorProductZ = new Vector(Vector.vectorproduct(samZ, samSamZ));
                        // X-vector and Y-vector should be normalized, too.
                        samZ.normalize();
                        samSamZ.normalize();
                        samVectorProductZ.normalize();
                        // Each side's matrix is built from its normalized normal and its
                        // normalized X axis; the same constructor is used on both sides, so the
                        // two frames are built alike.
                        Matrix modell = new Matrix(referencedSamVectorProductZ, serchZ);
                        Matrix mint = new Matrix(samVectorProductZ, samZ);
                        // The transform is the inverse of the reference frame times the servant
                        // frame, which gives the servant's orientation relative to the reference.
                        Matrix transform = Matrix.multiply(modell.inverse(), mint);
                        // switch columns and rows
                        double[][] updatedMatrix = Matrix.toArray(transform.transpose());
                        // The 3 by 3 result is flattened row by row, so row x and column y go to
                        // index x * 3 + y: row 1, column 2 lands at index 5.
                        double[] values = new double[9];
                        for (System.Int32 x = 0; x < 3; x++)
                           for (System.Int32 y = 0; y < 3; y++)
                              values[x * 3 + y] = updatedMatrix[x][y];

                        return values;
                     }

                  }
               }

            }
         }

         return null;
      }

      /// <summary>
      /// The member's data name picks a named pin on the registration's data port; the wired
      /// DataView is returned, or null when the member is null or no pin has that name.
      /// </summary>
      private lornevia.data.DataView getDataView(lornevia.data.model.DataSet member) {
         if (member != null) {
            System.String memberName = member.getStringAt(DATA_NAME, 0, "");

            // Calls getRegistration without a null check, so a registration must be wired; every
            // caller reaches here from a member that came from the registration's model.
            if (this.getRegistration().port("#DataPort").contains(memberName)) 
               return ((lornevia.data.DataView)(this.getRegistration().port("#DataPort").pin(memberName).wire()));


         }

         return null;
      }

      private lornevia.data.DataPoint getDataPoint(lornevia.data.model.DataSet member) {
         if (member != null && member.contains(POINT)) {
            // The point attribute is turned into an int array; a missing attribute or an empty
            // array falls through to the default below.
            System.Int32[] position = ((System.Int32[])(member.get(POINT).toArray()));
            if (position.Length > 0)
               return new DataPoint(position);

         }

         // default position is only zero
         return new DataPoint(0);
      }

      /// <summary>
      /// Resolves the member's view and point separately, then asks the view for the image at that
      /// point; without a view the result is null, whatever the point.
      /// </summary>
      private lornevia.data.model.DataNode getImage(lornevia.data.model.DataSet member) {
         lornevia.data.DataView dataView = this.getDataView(member);
         lornevia.data.DataPoint point = this.getDataPoint(member);
         if (dataView != null)
            return dataView.image(point);

         return null;
      }

      /// <summary>
      /// Same lookup as getImage, but returns the presentation node at the point, which the scale
      /// path reads render-window bounds from.
      /// </summary>
      private lornevia.data.model.DataNode getPresentation(lornevia.data.model.DataSet member) {
         lornevia.data.DataView dataView = this.getDataView(member);
         lornevia.data.DataPoint point = this.getDataPoint(member);
         if (dataView != null)
            return dataView.presentation(point);

         return null;
      }

      /// <summary>
      /// Linear search of the registration's activations by name; the first entry whose name
      /// matches is returned, and null comes back for a null registration, a missing sequence or no
      /// match.
      /// </summary>
      private lornevia.data.model.DataSet getActivation(lornevia.data.model.DataSet registration, System.String name) {
         if (registration != null) {
            lornevia.data.model.SequenceAttribute activations = ((lornevia.data.model.SequenceAttribute)(registration.get(MEMBER_ACTIVES)));
            if (activations != null) {
               for (System.Int32 i = 0; i < activations.size(); i++) {
                  lornevia.data.model.DataSet activation = activations.get(i);
                  System.String activationName = activation.getStringAt(ACTIVE_NAME, 0, "");
                  if (StringImpl.equals(activationName, name))
                     return activation;

               }
            }

         }

         return null;
      }

      /// <summary>
      /// Called after model connect and disconnect, registration connect and disconnect, and each
      /// change of the active flag, so listeners can read isAvailable and isActive again.
      /// </summary>
      private void statusChanged() {
         logger.debug("Status changing...");
         this.raiseEvent(new ManualRegistrationStatusChangedEvent(this));
         logger.debug("Status change complete.");
      }

      /// <summary>
      /// Each invocation is cast to ManualRegistrationListener; addListener only accepts that type,
      /// so every entry the multicaster holds came in through it.
      /// </summary>
      private void raiseEvent(ManualRegistrationEvent e) {
         if (multicaster != null)
            for (System.Collections.IEnumerator invocation = multicaster.invocations().GetEnumerator(); invocation.MoveNext(); ) {
               java.util.EventListener listener = ((java.util.EventListener)(invocation.Current));
               ((ManualRegistrationListener)(listener)).occurred(e);
            }

      }

      /// <summary>
      /// Null listeners are ignored; the multicaster is created by the first non-null add.
      /// </summary>
      public virtual void addListener(ManualRegistrationListener listener) {
         if (listener != null) {
            if (multicaster == null)
               multicaster = new EventMulticaster();

            multicaster.add(listener);
         }

      }

      public virtual void removeListener(ManualRegistrationListener listener) {
         if ((listener != null) && (multicaster != null)) {
            multicaster.remove(listener);
            // An empty multicaster is dropped so that raiseEvent can skip the loop with a single
            // null check.
            if (multicaster.isEmpty())
               multicaster = null;

         }

      }

      /// <summary>
      /// Only pin 0 of the model port is read, and its wire is cast to a DataSet; with no pin the
      /// result is null.
      /// </summary>
      public virtual lornevia.data.model.DataSet getModel() {
         Port port = this.port("#ModelPort");
         System.Object wired = port.count() <= 0 ? null : port.pin(0).wire();
         return ((lornevia.data.model.DataSet)(wired));
      }

      /// <summary>
      /// Compared by reference, so passing the data set that is already wired does nothing;
      /// otherwise the old set is disconnected before a non-null new one is connected, and passing
      /// null only disconnects.
      /// </summary>
      public virtual void setModel(lornevia.data.model.DataSet model) {
         if (this.getModel() == model)
            return;

         if (this.getModel() != null)
            this.port("#ModelPort").disconnect(this.getModel());

         if (model != null)
            this.port("#ModelPort").connect(model);

      }

      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      [JavaFlags(0x408005)]
      public override object MemberwiseClone() {
         // Calls ObjectImpl.clone on this instance before returning the member-wise copy from the
         // base class.
         ObjectImpl.clone(this);
         return base.MemberwiseClone();
      }

      /// <summary>
      /// Reacts to data sets wired to or removed from the model port; it reaches the component
      /// through outer, set in its constructor.
      /// </summary>
      [InnerAttribute][JavaInterfaces("1;lornevia/core/Portal+Listener;")][JavaFlags(0x20)]
      public class ModelPortListener : Portal.Listener {
         [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][JavaFlags(0x8002)]
         private ManualRegistrationCore outer;
         public virtual void connected(lornevia.core.Pin pin) {
            outer.logger.info("Model set.");
            // A null wire is ignored with no status change, so only a real data set starts being
            // watched.
            lornevia.data.model.DataSet modell = (lornevia.data.model.DataSet)pin.wire();
            if (modell == null)
               return;

            // The wired set is completed against the Model template before the sentry watches it.
            modell.complete(ManualRegistration.Model.template());
            outer.model.setDataSet(modell);
            outer.statusChanged();
            return;
         }

         /// <summary>
         /// Stops the sentry from watching any data set; an active session is not stopped here, and
         /// its cache keeps its snapshots until the next stop.
         /// </summary>
         public virtual void disconnected(lornevia.core.Pin pin) {
            outer.logger.info("Model unset.");
            outer.model.setDataSet(null);
            outer.statusChanged();
         }

         public ModelPortListener(ManualRegistrationCore outer) {
            this.outer = outer;
            if (outer == null)
               ObjectImpl.getClass(outer);

         }

         [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
         [JavaFlags(0x408005)]
         public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }

         [JavaFlags(0x408001)]
         public override System.String ToString() {
            return ObjectImpl.jloToString(this);
         }
      }

      /// <summary>
      /// Qualifier for the model sentry that accepts every candidate data set under every parent.
      /// </summary>
      [InnerAttribute][JavaFlags(0x20)][JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
      public class AnyQualifier : DataDomainSentry.Qualifier {
         [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][JavaFlags(0x8002)]
         private ManualRegistrationCore outer;
         public virtual System.Boolean belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent) {
            return true;
         }

         public AnyQualifier(ManualRegistrationCore outer) {
            this.outer = outer;
            if (outer == null)
               ObjectImpl.getClass(outer);

         }

         [JavaFlags(0x408005)]
         [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
         public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }

         [JavaFlags(0x408001)]
         public override System.String ToString() {
            return ObjectImpl.jloToString(this);
         }
      }

      /// <summary>
      /// Turns changes in the watched model into calls to start or stop the session and into status
      /// events.
      /// </summary>
      [InnerAttribute][JavaFlags(0x20)][JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
      public class ModelStateListener : StateChangeListener {
         [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][JavaFlags(0x8002)]
         private ManualRegistrationCore outer;
         public virtual void occurred(object source, StateChangeEvent e) {
            for (System.Int32 i = 0; i < e.size(); i++) {
               // A single event can carry several changes; only attribute changes are looked at,
               // and each one that carries the active tag triggers its own activeChanged and
               // statusChanged.
               if (e.get(i) is AttributeStateChange) {
                  AttributeStateChange sc = ((AttributeStateChange)(e.get(i)));
                  System.Int32 tag = sc.tag();

                  if (tag == ManualRegistration.Model.active) {
                     outer.activeChanged();
                     outer.statusChanged();
                  }
               }
            }
         }

         public ModelStateListener(ManualRegistrationCore outer) {
            this.outer = outer;
            if (outer == null)
               ObjectImpl.getClass(outer);

         }

         [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
         [JavaFlags(0x408005)]
         public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }

         [JavaFlags(0x408001)]
         public override System.String ToString() {
            return ObjectImpl.jloToString(this);
         }
      }

      /// <summary>
      /// Tracks connect and disconnect on the registration port for status only; which registration
      /// is used is decided each time through getRegistration.
      /// </summary>
      [InnerAttribute][JavaInterfaces("1;lornevia/core/Portal+Listener;")][JavaFlags(0x20)]
      public class RegistrationPortListener : Portal.Listener {
         [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][JavaFlags(0x8002)]
         private ManualRegistrationCore outer;
         public virtual void connected(lornevia.core.Pin pin) {
            outer.logger.info("Registration object connected.");
            outer.statusChanged();
         }

         public virtual void disconnected(lornevia.core.Pin pin) {
            outer.logger.info("Registration object disconnected.");
            outer.statusChanged();
         }

         public RegistrationPortListener(ManualRegistrationCore outer) {
            this.outer = outer;
            if (outer == null)
               ObjectImpl.getClass(outer);

         }

         [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
         [JavaFlags(0x408005)]
         public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }

         [JavaFlags(0x408001)]
         public override System.String ToString() {
            return ObjectImpl.jloToString(this);
         }
      }
   }
}
