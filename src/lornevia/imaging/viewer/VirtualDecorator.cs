/*
 * Picks the border color for one virtual pane from its windowing's focus, select and default
 * colors, and pushes it to the shared canvas. decorate() chooses the color, and
 * setHighlightColor() stores it and, once the pane has a bound window, redraws that window's
 * border at the windowing's border thickness.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.viewer {
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/viewer/Viewer+Cell+Decorator;")]
    public class VirtualDecorator : Viewer.Cell.Decorator {
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public VirtualWindowing.Pane pane;
    
        private java.awt.Color highlightColor;
    
        /// <summary>
        /// The drawable must be a VirtualWindowing.Pane, or the cast fails. The highlight color
        /// starts as gray until decorate() runs.
        /// </summary>
        public VirtualDecorator(Viewer.Cell.DrawableArea drawable) {
            this.highlightColor = java.awt.Color.gray;
            this.pane = (VirtualWindowing.Pane) drawable;
        }
    
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void setHighlightColor(java.awt.Color color) {
            VirtualWindowing windowing = (VirtualWindowing) pane.windowing();
            this.highlightColor = color;
            // Before the pane is bound there is no window to draw on, so the color is only
            // remembered.
            if (pane != null && pane.vp != null) {
                windowing.canvas().setBorder(pane.vp, windowing.getBorderThickness(), getHighlightColor());
            }
        }
    
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual java.awt.Color getHighlightColor() {
            return highlightColor;
        }
    
        public virtual void decorate() {
            Windowing windowing = pane.windowing();
            // Focus outranks selection only when auto focus highlight is off. With it on, a
            // focused pane falls through to the select or default color, and highlightMouseFocus()
            // then runs, which does nothing here.
            if (!windowing.getAutoFocusHighlight() && pane.hasFocus()) {
                setHighlightColor(windowing.getFocusColor());
            }
            else if (pane.isSelected()) {
                setHighlightColor(windowing.getSelectColor());
            }
            else {
                setHighlightColor(windowing.getDefaultColor());
            }
            if (windowing.getAutoFocusHighlight()) {
                highlightMouseFocus();
            }
        }
    
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void highlightMouseFocus() {
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override String ToString() {
            return ObjectImpl.jloToString(this);
        }
    }

}
