/*
 * Implements CoreManager's hooks with Windows Forms. createSurface builds a Form, places it with
 * setLocationSize, and stores it on the descriptor as the composite instance, which reaches
 * setComposite through setModel or CompositeSink. setComposite makes that control the site, lays
 * it out, binds a control for each cell and member through the binder, and reruns the layout
 * whenever the site changes size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using java.util;
using lornevia.data.model;
using Rectangle = java.awt.Rectangle;

namespace lornevia.imaging.protocol
{
    public class FormsManager : CoreManager
    {
        /// <summary>
        /// Shared zero-length argument array, used when setComponent receives null.
        /// </summary>
        private static object[] emptyArgs;
        private Screen[] screens;

        public FormsManager(Context context, DataSet descriptor,  Binder binder)
            : base(context, descriptor, binder)
        {
            screens = null;
        }

        static FormsManager()
        {
            emptyArgs = new object[0];
        }

        public override void createSurface(DataSet surface)
        {
            Form form = new Form();
            // A manual start position makes Windows keep the location that setLocationSize assigns
            // instead of choosing its own.
            form.StartPosition = FormStartPosition.Manual;
            setLocationSize(surface, form);
            if (surface.contains(PresentationEngine.Model.Composite.Surface.title))
            {
                string title = (string)surface.get(PresentationEngine.Model.Composite.Surface.title).getAt(0);
                form.Text = title;
            }

            // Storing the form here is what lets setModel or CompositeSink pass it to setComposite
            // as the site.
            descriptor.aspects(context).set(PresentationEngine.Model.Context.compositeInstance, form);
            form.Show();
        }

        private Rectangle getRectangle(Screen screen)
        {
            // WorkingArea leaves out taskbars and docked bars.
            System.Drawing.Rectangle rectangle = screen.WorkingArea;
            return new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        

        public override Rectangle[] getSurfaces()
        {
            FormsManager formsManager = this;
            if (screens == null)
                screens = Screen.AllScreens;
            // Slot 0 is the primary screen and slots 1 onward follow AllScreens. With two screens
            // the array has three entries, and surface unit 0 means the primary screen.
            Rectangle[] rectangleArray = new Rectangle[screens.Length + 1];
            rectangleArray[0] = formsManager.getRectangle(Screen.PrimaryScreen);
            for (int index = 0; index < screens.Length; ++index)
                rectangleArray[index + 1] = formsManager.getRectangle(screens[index]);
            return rectangleArray;
        }

        public override void move(object child, Rectangle rc)
        {
            ((Control)child).Location = new Point(rc.x, rc.y);
            ((Control)child).Size = new Size(rc.width, rc.height);
            ((Control)child).BringToFront();
        }

        public override void removeControl(object child)
        {
            ((Control)child).Parent.Controls.Remove((Control)child);
        }

        public override Rectangle getPosition(object c)
        {
            Point point = ((Control)c).Location;
            // ClientSize is the inner area, so cells are laid out inside the borders and title
            // bar.
            System.Drawing.Size size = ((Control)c).ClientSize;
            return new Rectangle(point.X, point.Y, size.Width, size.Height);
        }

        private void controlResized(object sender, EventArgs e)
        {
            // Any size change of the site reflows all cells.
            this.regenerate();
        }

        public override void setComposite(object site, object[] args)
        {
            FormsManager formsManager = this;
            if (site != null)
            {
                // site is set before regenerate because regenerate reads the site's bounds through
                // getPosition.
                formsManager.site = site;
                formsManager.regenerate();
                Iterator iterator = formsManager.cellmap.keySet().iterator();
                // setComponent returns null and adds nothing for cell names with no mapped
                // content.
                while (iterator.hasNext())
                    formsManager.setComponent((string)iterator.next(), args);
                Iterator memberIterator = formsManager.members.iterator();
                while (memberIterator.hasNext())
                    formsManager.setComponent((string)memberIterator.next(), args);
                ((Control)site).SizeChanged += new EventHandler(formsManager.controlResized);
            }
            else
            {
                // Clearing the site unhooks the resize handler and removes all its child controls.
                // Removing through a new delegate works because delegates with the same target and
                // method compare equal.
                if (formsManager.site != null)
                {
                    Control control = (Control)formsManager.site;
                    control.SizeChanged -= new EventHandler(formsManager.controlResized);
                    control.Controls.Clear();
                }
            }
            formsManager.site = site;
        }

        public override object setComponent(string name, object[] args)
        {
            object set;
            if (site == null)
            {
                set = (object)null;
            }
            else
            {
                // nameBind always receives an array, never null.
                if (args == null)
                    args = FormsManager.emptyArgs;
                Control control = (Control)site;
                if (contentToCellMap.containsKey((object)name) || members.contains((object)name))
                {
                    // The bound control joins the site's controls and is returned so callers can
                    // move it.
                    object unit = binder.nameBind(name, args);
                    control.Controls.Add((Control)unit);
                    set = unit;
                }
                else
                    set = (object)null;
            }
            return set;
        }
    }
}
