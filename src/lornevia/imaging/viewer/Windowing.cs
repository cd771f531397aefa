/*
 * Keeps the ordered panes of a viewer window and applies bulk operations to them: update brackets,
 * suspend and resume, selection, border decoration and highlight thickness. It also keeps the live
 * InsetSites in step with a viewer model. consultInsets creates and disposes sites, refreshInsets
 * makes each site re-read its data set, and relocateInset is the callback sites use to enter or
 * leave a pane. Pixel spacing comes from a custom override or from a screen size found by monitor
 * index. Preference lookups are cached in a static map shared by all instances.
 */
using System;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.util;
using Color = java.awt.Color;
using Dimension = java.awt.Dimension;
using Point = java.awt.Point;
using Point2D = java.awt.geom.Point2D;

namespace lornevia.imaging.viewer {
    public abstract partial class Windowing : AtomicUpdateable {
        /// <summary>
        /// Index into panes of the selected pane; it may hold a value with no matching pane, and
        /// getPane then returns null for it.
        /// </summary>
        public int activePane;
        
        public List panes = new ArrayList();
        
        /** <code>true</code> iff the Viewer's decorator is visible.  If this
         *  is true, borders will be drawn around the edges of the decorator
         *  panes.  When this value changes, <code>applyBorderColors()</code>
         *  should be called to set the decorator pane borders to the
         *  corresponding colours.
         */
        private bool showBordersState = true;

        /** The default colour of a decorator pane. */
        public static readonly Color DEFAULT_COLOR =
                    new Color(0x6f, 0x71, 0x96); 
        private Color defaultColor = DEFAULT_COLOR;
        /** The focus colour of a decorator pane. */
        public static readonly Color FOCUS_COLOR =
                    new Color(0x6f, 0x71, 0x96); 
        private Color focusColor = FOCUS_COLOR;

        /** The select colour of a decorator pane. */
        public static readonly Color SELECT_COLOR =
                    new Color(0x6f, 0x71, 0x96); 
        private Color selectColor = SELECT_COLOR;

        /** The width of a decorator pane border, in pixels */
        public const int THICKNESS = 2;
        private int thickness = THICKNESS;

        /** <code>true</code> iff the decorator panes are given highlighted
         *  borders when their viewer gains focus.
         */
        public const bool AUTO_FOCUS_HIGHLIGHT = false;
        private bool autoFocusHighlight;
        
        public const double AUTO_FOCUS_HIGHLIGHT_FRACTION = 1.0;
        private double autoFocusHighlightFraction = AUTO_FOCUS_HIGHLIGHT_FRACTION;
        
        private readonly string SCREEN = "screen";

        /** The container holding the live InsetSites. */
        private HashSet insets = new HashSet();
        
        /// <summary>
        /// Static cache of preference strings, shared by every Windowing and keyed by preference
        /// key. A null result is cached too, since containsKey is true for a key stored with null.
        /// </summary>
        private static HashMap screenSizes = new HashMap();
        
        /** abstract accessor method for this windowing's dimension. */
        public abstract Dimension getSize();
        
        public abstract WindowPane addPane(int index);
        
        public abstract void removePane(int index);

        public abstract InsetSite createInset(ContextAspectFactory context,
                                      DataSet ds, Windowing win);

        public abstract WindowPane pointToPane(DataPoint dt, string pinName);

        public abstract WindowPane pointToPane(DataPoint dt);

        /// <summary>
        /// Each pane is hidden before its update begins; endUpdate does not show panes again.
        /// </summary>
        public virtual void beginUpdate() {
            for(int a = 0; a < panes.size(); a++) {
                WindowPane pane = (WindowPane) panes.get(a);
                pane.hide();
                pane.beginUpdate();
            }
        }
        
        public virtual void endUpdate() {
            for(int a = 0; a < panes.size(); a++) {
                WindowPane pane = (WindowPane) panes.get(a);
                pane.endUpdate();
            }
        }
        
        public virtual void suspend() {
            for(int a = 0; a < panes.size(); a++) {
                WindowPane pane = (WindowPane) panes.get(a);
                pane.suspend();
            }
        }
        
        public virtual void resume() {
            for(int a = 0; a < panes.size(); a++) {
                WindowPane pane = (WindowPane) panes.get(a);
                pane.resume();
            }
        }
        
        public virtual WindowPane getPane(int index) {
            return (index < 0 || index >= panes.size()) ? null :
                (WindowPane) panes.get(index);
        }
        
        public virtual WindowPane getPane(Point screenp) {
            for(int a = 0; a < panes.size(); a++) {
                WindowPane pane = (WindowPane) panes.get(a);
                if(pane.isHit(screenp))
                    return pane;
            }
            
            return null;
        }
        
        public virtual int getActivePaneIndex() {
            return this.activePane;
        }
        
        /// <summary>
        /// Setting the current index does nothing. Otherwise the old pane is unselected, and the
        /// new one is selected if the index is in range. An out-of-range index such as -1 is still
        /// stored, which leaves no pane selected.
        /// </summary>
        public virtual void setActivePaneIndex(int index) {
            if(this.activePane == index)
                return;

            WindowPane oldPane = this.getPane(this.activePane);

            if(oldPane != null)
                oldPane.unselect();
            
            this.activePane = index;
            
            WindowPane newPane = this.getPane(this.activePane);
                    
            if(newPane != null)
                newPane.select();
        }
        
        public virtual int count() {
            return this.panes.size();
        }
        
        /// <summary>
        /// Removes panes from the end through removePane until the count equals size. For example,
        /// 5 panes with size 3 removes indexes 4 then 3; a negative size or a size at or above the
        /// count does nothing.
        /// </summary>
        public virtual void trimToSize(int size) {
            if(size < 0)
                return;
            
            while(size < this.panes.size())
                this.removePane(this.panes.size() - 1);
        }

        virtual public void setDefaultColor(Color color) {
            this.defaultColor = color;
        }

        /// <summary>
        /// This getter and the select and focus getters return black while borders are hidden; the
        /// stored colours are kept and return after showBorders.
        /// </summary>
        virtual public Color getDefaultColor() {
            return this.showBordersState ? this.defaultColor : Color.BLACK;
        }
        virtual public void setSelectColor(Color color) {
            this.selectColor = color;
        }

        virtual public Color getSelectColor() {
            return this.showBordersState ? this.selectColor : Color.BLACK;
        }

        virtual public void setFocusColor(Color color) {
            this.focusColor = color;
        }

        virtual public Color getFocusColor() {
            return this.showBordersState ? this.focusColor : Color.BLACK;
        }

        virtual public void setBorderThickness(int size) {
            this.thickness = size;
        }

        virtual public int getBorderThickness() {
            return this.thickness;
        }
        
        virtual public void setAutoFocusHighlight(bool value) {
            this.autoFocusHighlight = value;
        }

        virtual public bool getAutoFocusHighlight() {
            return this.autoFocusHighlight;
        }
        
        virtual public void setAutoFocusHighlightFraction(double value) {
            // Clamps the value to the range 0 to 1; for example, 1.7 is stored as 1.0 and -0.2 as
            // 0.0.
            this.autoFocusHighlightFraction = Math.Max(0.0, Math.Min(1.0, value));
        }

        virtual public double getAutoFocusHighlightFraction() {
            return this.autoFocusHighlightFraction;
        }
        
        /** displays the borders of this windowing's decorator panes. */
        virtual public void showBorders() {
            this.showBordersState = true;
            this.applyBorderColors();
        }

        /** hides the borders of this windowing's decorator panes. */
        virtual public void hideBorders() {
            this.showBordersState = false;
            this.applyBorderColors();
        }

        virtual public bool getShowBordersState() {
            return this.showBordersState;
        }

        /** Redecorates every decorator pane so that its border shows the
         *  current colours.
         */
        virtual public void applyBorderColors() {
            // Each pane's decorator reads the colour getters, so this must run after any change to
            // the show-borders state or the colours.
            for(int a = 0; a < panes.size(); a++) {
                WindowPane pane = (WindowPane) panes.get(a);
                pane.decorator().decorate();
            }
        }

        virtual public void applyHighlightThickness() {
            for(int a = 0; a < panes.size(); a++) {
                WindowPane pane = (WindowPane) panes.get(a);
                pane.setHighlightThickness(this.getBorderThickness());
            }
        }

        virtual public void resetDecorator() {
            for(int a = 0; a < panes.size(); a++) {
                WindowPane pane = (WindowPane) panes.get(a);
                pane.resetDecorator();
            }
        }

        /*----------------------------------------------------------
         *  Insets
         */

        /** Refreshes the container holding the InsetSites according
         *  to the current model.
         */
        virtual public void consultInsets(ContextAspectFactory context,
                                          DataSet viewerModel) {
            /* remove deleted live insets from the container */
            if(viewerModel == null) {
                insets.clear();
                return;
            }
            // The model's insetSite entries are compared by reference with each site's data set,
            // both to keep old sites and to create new ones.
            DataSet[] insetdsa
                         = (DataSet[]) viewerModel.get(
                                           Viewer.Model.insetSite
                                       ).toArray();
            if(insetdsa == null) {
                insets.clear();
                return;
            }

            HashSet deadInsets = new HashSet();

            Iterator iterator = insets.iterator();
            while(iterator.hasNext()) {
                // The flag ends true only when no model entry is the site's data set; such a site
                // is disposed and collected, then removed after the loop so the set is not changed
                // while it is being iterated.
                bool stillLive = true;
                InsetSite candidate = (InsetSite) iterator.next();
                for(int i = 0; i < insetdsa.Length; i++)
                if(candidate.getDataSet() == insetdsa[i]) {
                    stillLive = false;
                    break;
                }
                if(stillLive) {
                    candidate.dispose();
                    deadInsets.add(candidate);
                }
            }
            insets.removeAll(deadInsets);

            /* add new insets to the container */
            HashSet newborns = new HashSet();
            // New sites are added only after this loop; they are not refreshed here, so
            // refreshInsets must run before their controls reach a pane.
            for(int i = 0; i < insetdsa.Length; i++) {
                bool exists = false;
                Iterator it2 = insets.iterator();
                while(it2.hasNext()) {
                    if(((InsetSite) it2.next()).getDataSet() == insetdsa[i]) {
                        exists = true;
                        break;
                    }
                }
                if(!exists) {
                    InsetSite newone = createInset(context,
                                                   insetdsa[i], this);
                    newborns.add(newone);
                }
            }
            insets.addAll(newborns);
        }

        /** This function needs to be called when insets are added or rearranged. */
        virtual public void refreshInsets() {
            Iterator iterator = insets.iterator();
            while(iterator.hasNext())
                ((InsetSite) iterator.next()).refresh();
        }

        /// <summary>
        /// Sites whose cell has a pane and a control get the control added to that pane. Every
        /// other site has its current cell written back into its data set at index 0.
        /// </summary>
        virtual public void updateInsets() {
            Iterator iterator = insets.iterator();
            while(iterator.hasNext()) {
                InsetSite si = (InsetSite) iterator.next();
                int cell = si.getCell();
                WindowPane pane = getPane(cell);
                if(pane != null && si.getControl() != null) {
                    pane.add(si.getControl());
                } else {
                    si.getDataSet().setAt(
                                 Viewer.Model.InsetSite.cell, 
                                     0, cell
                                 );
                }
            }
        }

        /// <summary>
        /// The guard tests the site's current control and cell, not the cell argument, so a site
        /// whose cell is negative is never moved. An argument with no pane does nothing either.
        /// </summary>
        virtual public void relocateInset(InsetSite site, int cell,
                                          bool add) {
            if(site.getControl() == null || site.getCell() < 0)
                return;

            WindowPane pane = getPane(cell);
            if(pane == null)
                return;
            
            if(add)
                pane.add(site.getControl());
            else
                pane.remove(site.getControl());
        }

        /*----------------------------------------------------------
         *  Pixel Spacing
         */

        virtual public Point2D getPixelSpacing(int monitorIndex, Dimension pixelSize) {
            // A valid custom spacing is returned before the arguments are checked, so bad
            // arguments throw only when there is no override.
            Point2D overridePs = getCustomPixelSpacing();
            if(overridePs != null)
                return overridePs;
            
            if(monitorIndex < 0 || pixelSize == null
                    || pixelSize.width == 0 || pixelSize.height == 0)
                throw new java.lang.IllegalArgumentException();

            Point2D result = null;

            Point2D screenSize
                = getScreenSize(SCREEN + "." + java.lang.Integer.toString(monitorIndex));          
            // Each axis is the screen size divided by the pixel count. For example, a size of
            // (400, 300) with 1600x1200 pixels gives (0.25, 0.25). A missing screen size gives
            // null.
            result = screenSize == null ? null :
                    new Point2D.Float((float)(screenSize.getX() / pixelSize.width),
                        (float)(screenSize.getY() / pixelSize.height));
            
            return result;
        }
        
        virtual public void setCustomPixelSpacing(Point2D pixelSpacing) {
            // A spacing is stored only when both components are positive; anything else, including
            // null, clears the override.
            if(pixelSpacing != null
                    && pixelSpacing.getX() > 0 && pixelSpacing.getY() > 0)
                this.customPixelSpacing = pixelSpacing;
            else
                this.customPixelSpacing = null;
        }
        
        virtual public Point2D getCustomPixelSpacing() {
            Point2D result;
            // The components are checked again when read, so a stored point whose coordinates
            // later become zero or negative is ignored.
            if(this.customPixelSpacing != null
                    && customPixelSpacing.getX() > 0
                    && customPixelSpacing.getY() > 0)
                result = this.customPixelSpacing;
            else
                result = null;
            
            return result;
        }
        
        private Point2D customPixelSpacing = null;

        /// <summary>
        /// The full key is tried first. If its cached or loaded value is null, the key is cut
        /// before its last dot, so "screen.1" falls back to "screen". A key without a dot makes
        /// Substring throw at that step. A null at both levels returns def.
        /// </summary>
        virtual public Object getPreference(String key, String def) {
            String val = null;
            if(screenSizes.containsKey(key))
                val = (String) screenSizes.get(key);
            else {
                val = Preference.getString(this.GetType(), key, null);
                screenSizes.put(key, val);
            }
            if(val == null) {
                key = key.Substring(0, key.LastIndexOf("."));
                if(screenSizes.containsKey(key))
                    val = (String) screenSizes.get(key);
                else {
                    val = Preference.getString(this.GetType(), key, null);
                    screenSizes.put(key, val);
                }
            }
            return val == null ? def : val;
        }
    } // end of Windowing
} // end of viewer
