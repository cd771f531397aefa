/*
 * Carries clone and string helpers and a nested listener that completes a label edit started by
 * the context menu. LabelEditor is built with a graphic and its label, and when the text editor
 * reports an edit it writes the new text through ContourUtils. It then clears the graphic's
 * aspect-804 entry, which re-enables label editing in the menu.
 */
namespace lornevia.application.mirror.imaging.utilities
{
    using com.ms.vjsharp.cor;
    using lornevia.application.data;
    using lornevia.application.imaging.utilities;
    using lornevia.core;
    using lornevia.data.model;
    using java.awt;
    using java.lang;
    using java.util;

    public class ObjectContextMenuCore
    {
        /// <summary>
        /// Runs ObjectImpl.clone on this instance before returning the base shallow copy.
        /// </summary>
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }

        // Nested Types
        [JavaInterfaces("1;lornevia/application/mirror/imaging/utilities/MirrorTextInset+Listener;"), 
         JavaFlags(41)]
        public class LabelEditor : MirrorTextInset.Listener
        {
            // Fields
            private DataSet graphic;
            private DataSet label;
            private readonly ContextAspectFactory contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

            // Methods
            public LabelEditor(DataSet graphic, DataSet label)
            {
                this.graphic = graphic;
                this.label = label;                
            }

            /// <summary>
            /// Applies the edited text to the label through the aspect-800 dataset. It then removes
            /// the editor entry so a new edit can be started.
            /// </summary>
            public virtual void occurred(MirrorTextInset.TextEditEvent ev)
            {
                string labelText = ev.getText();                
                DataSet contour = (DataSet)graphic.aspects(contextAspect).get(800);
                ContourUtils.setGraphicLabel(contour, graphic, label, labelText);
                graphic.aspects(contextAspect).remove(804);
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
