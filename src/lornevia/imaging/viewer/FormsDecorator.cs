/*
 * Shows a viewer cell's state on its Windows Forms control by setting the control's background
 * and, optionally, drawing corner brackets. The canvas control must also be the cell's
 * DrawableArea. Focus, selection and mouse state, plus colors and settings, come from that area's
 * Windowing. decorate picks the background and stores it as BackColor; when auto focus highlight
 * is on, it then draws the brackets.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.awt;
using java.lang;

namespace lornevia.imaging.viewer
{
    [JavaInterfaces("1;lornevia/imaging/viewer/Viewer+Cell+Decorator;")]
    public class FormsDecorator : Viewer.Cell.Decorator
    {
        [JavaFlags(4)]
        public System.Windows.Forms.UserControl canvas;

        /// <summary>
        /// The control must be a UserControl or this cast throws InvalidCastException. decorate and
        /// highlightMouseFocus later cast the same object back to DrawableArea.
        /// </summary>
        public FormsDecorator(Viewer.Cell.DrawableArea control)
        {
            this.canvas = (System.Windows.Forms.UserControl)(System.Object)control;
        }

        [JavaFlags(4)]
        public virtual void setHighlightColor(Color color)
        {
            System.Windows.Forms.UserControl userControl = this.canvas;
            System.Drawing.Color color2 = System.Drawing.Color.FromArgb(color.getRed(), color.getGreen(), color.getBlue());
            userControl.BackColor = color2;
        }

        /// <summary>
        /// Reads the color back from BackColor, so it returns whatever was last set there, with
        /// alpha dropped.
        /// </summary>
        [JavaFlags(4)]
        public virtual Color getHighlightColor()
        {
            System.Drawing.Color backColor = this.canvas.BackColor;
            return new Color((int)backColor.R, (int)backColor.G, (int)backColor.B);
        }

        /// <summary>
        /// Background priority is as follows: the focus color only when auto focus highlight is off
        /// and the area has focus, then the select color for a selected area, else the default
        /// color. With auto focus highlight on, keyboard focus never shows in the background.
        /// </summary>
        public virtual void decorate()
        {
            Viewer.Cell.DrawableArea area = (Viewer.Cell.DrawableArea)(System.Object)this.canvas;
            Windowing windowing = area.windowing();
            if (!windowing.getAutoFocusHighlight() && area.hasFocus())
            {
                Color focusColor = windowing.getFocusColor();
                setHighlightColor(focusColor);
            }
            else
            {
                if (area.isSelected())
                {
                    Color selectColor = windowing.getSelectColor();
                    setHighlightColor(selectColor);
                }
                else
                {
                    Color defaultColor = windowing.getDefaultColor();
                    setHighlightColor(defaultColor);
                }
            }
            if (windowing.getAutoFocusHighlight())
            {
                highlightMouseFocus();
            }
        }

        [JavaFlags(4)]
        public virtual void highlightMouseFocus()
        {
            // Draws through a Graphics created for the control and disposed afterwards, so this
            // works outside a paint handler. Nothing is drawn if no Graphics is returned.
            System.Drawing.Graphics graphics = this.canvas.CreateGraphics();
            if (graphics != null)
            {
                highlightMouseFocus(graphics);
                graphics.Dispose();
            }
        }

        [JavaFlags(4)]
        public virtual void highlightMouseFocus(System.Drawing.Graphics g)
        {
            Viewer.Cell.DrawableArea area = (Viewer.Cell.DrawableArea)(System.Object)this.canvas;
            Windowing windowing = area.windowing();
            bool flag = !windowing.getAutoFocusHighlight();
            bool flag2 = flag;
            if (!flag2)
            {
                // With the mouse over the area the brackets use the focus color. Otherwise they
                // take the current background, which paints over brackets drawn earlier in the
                // focus color.
                Color color = !area.hasMouse() ? getHighlightColor() : windowing.getFocusColor();
                System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(color.getRed(), color.getGreen(), color.getBlue()));
                System.Drawing.Size size = this.canvas.Size;
                // Arm length is the larger of width and height times the fraction, as an int. For
                // example, a 200 by 100 control with fraction 0.1 gives max(20, 10) = 20.
                int num = Utilities.doubleToInt(java.lang.Math.max(size.Width * windowing.getAutoFocusHighlightFraction(), size.Height * windowing.getAutoFocusHighlightFraction()));
                int right = size.Width - 1;
                int bottom = size.Height - 1;

                // Each corner is a three-point polyline sharing its corner pixel, with left and
                // top arms at 1 and right and bottom at the last pixel. In the 200 by 100 example,
                // the top-left bracket runs (1,20), (1,1), (20,1) and the top-right one runs
                // (179,1), (199,1), (199,20).
                System.Drawing.Point[] topLeft = new System.Drawing.Point[3];
                topLeft[0] = new System.Drawing.Point(1, num);
                topLeft[1] = new System.Drawing.Point(1, 1);
                topLeft[2] = new System.Drawing.Point(num, 1);
                g.DrawLines(pen, topLeft);

                System.Drawing.Point[] topRight = new System.Drawing.Point[3];
                topRight[0] = new System.Drawing.Point(right - num, 1);
                topRight[1] = new System.Drawing.Point(right, 1);
                topRight[2] = new System.Drawing.Point(right, num);
                g.DrawLines(pen, topRight);

                System.Drawing.Point[] bottomLeft = new System.Drawing.Point[3];
                bottomLeft[0] = new System.Drawing.Point(1, bottom - num);
                bottomLeft[1] = new System.Drawing.Point(1, bottom);
                bottomLeft[2] = new System.Drawing.Point(num, bottom);
                g.DrawLines(pen, bottomLeft);

                System.Drawing.Point[] bottomRight = new System.Drawing.Point[3];
                bottomRight[0] = new System.Drawing.Point(right - num, bottom);
                bottomRight[1] = new System.Drawing.Point(right, bottom);
                bottomRight[2] = new System.Drawing.Point(right, bottom - num);
                g.DrawLines(pen, bottomRight);
            }
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            System.Object obj = base.MemberwiseClone();
            return (System.Object)obj;
        }

        [JavaFlags(4227073)]
        public override System.String ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}
