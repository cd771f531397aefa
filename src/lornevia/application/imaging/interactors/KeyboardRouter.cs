/*
 * Interactor that reacts to key events at the start phase. In the "default" mode it stores the
 * pressed key code in the model's registers data set. In any other mode it switches the
 * interaction scheme to the interaction named by the mode. The scheme is reached through the
 * interactor manager wired to the viewer. The model is completed from a localized graft template
 * through KernelInteractorExt.complete.
 */
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System;

namespace lornevia.application.imaging.interactors
{

public class KeyboardRouter : KernelInteractor 
{

    public const String currentKeyName = "currentKey";

    /// <summary>
    /// Tag at which action writes the key code inside the registers data set.
    /// </summary>
    public const int currentKeyTag = 1074221892;
    	
	/// <summary>
	/// Loaded once for the type and shared by the complete call of every instance.
	/// </summary>
	private static readonly DataSet graft = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(KeyboardRouter)), "KeyboardRouter.model", "KeyboardRouter.graft", "keyboardrouter.xml");

    private Logger bpLogger = null;

    public KeyboardRouter() {
        bpLogger = Log.getLogger(this);
    }

    [JavaFlags(4)]
    public override DataSet complete(DataSet model) {
            return KernelInteractorExt.complete(model, graft);
        }

    [JavaFlags(4)]
    public override String solicit(String[] candidates) {
        // Picks the first candidate; an empty array gives null.
        return candidates.Length > 0 ? candidates[0] : null;
    }

    /// <summary>
    /// Returns false on every path, whether or not the event was acted on.
    /// </summary>
    [JavaFlags(4)]
    public override bool action(String mode, String phase) {
        Event @event = this.getEvent();
        if (@event != null) {
            if (@event is KeyEvent) {
                InteractionScheme scheme = this.getInteractionScheme();
                // Without an interaction scheme nothing is done, not even the key register update.
                if (scheme == null) {
                    return false;
                }
                object model = this.getModel();
                // registers is null when there is no model; the key code is then dropped without
                // error.
                DataSet registers = (model != null) ? ((DataSet)model).getDataSetAt(1074221985, 0) : null;
                // Phase is compared ignoring case and mode case-sensitively; for example, phase
                // "#START" with mode "default" and key code 65 writes 65 at currentKeyTag, while
                // mode "pan" calls setCurrentInteraction("pan").
                if (StringImpl.equalsIgnoreCase(phase, "#start")) {
                    if (StringImpl.equals(mode, "default")) {
                        if (registers != null) {
                            KeyEvent keyEvent = (KeyEvent)@event;
                            registers.setAt(currentKeyTag, 0, keyEvent.getKeyCode());
                        }
                    } else {
                        scheme.setCurrentInteraction(mode);
                    }
                }
            }
        }
        return false;
    }

    private InteractionScheme getInteractionScheme() {
        InteractionScheme scheme = null;
        Viewer viewer = this.getViewer();
        InteractorManager manager = (InteractorManager)viewer.port("#InteractorManagerPort").pin(0).wire();
        // Returns null unless the manager's arbitrator is an InteractionScheme.
        if (manager.getInteractorArbitrator() is InteractionScheme) {
            scheme = (InteractionScheme)manager.getInteractorArbitrator();
        }
        return scheme;
    }

    [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public override Object MemberwiseClone() {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }

    [JavaFlags(4227073)]
    public override String ToString() {
        return ObjectImpl.jloToString(this);
    }
}
}
