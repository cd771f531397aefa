/*
 * Keeps an ordered list of print sheets, each bound to a window site from the WindowingWrapper,
 * and tracks the viewed sheet both as a Page reference and as an index. A sheet is either a layout
 * page, with one viewer, occupancy flag and CurrencyListener per cell, or an external page that
 * wraps a PresentationEngine and has no cells of its own. Each edit call validates an Object[]
 * argument array, changes pages or cells, then calls updatePreviewOptions to write the current
 * sheet, sheet count, layout and empty-cell count back into the preview options dataset. Two
 * DataDomainSentry instances watch the preview and editor datasets. Preview changes move the
 * viewed sheet through updateFromPreviewOptions, and the updatingPreviewModel flag stops the
 * controller's own write-backs from re-entering it.
 */
namespace lornevia.imaging.hardcopy {
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.CompilerServices;
using lornevia.imaging.viewer;
using lornevia.imaging.protocol;
using lornevia.util;
using lornevia.data.model;
using lornevia.core;
using lornevia.data;
using com.ms.vjsharp.cor;

public sealed partial class ProtocolPreviewController : PrintPreview, PrintJobEditor {

    private static readonly Logger logger = Logger.getLogger("ProtocolPreviewController");

    public interface WindowingWrapper {
        object getNewSite();
        void setActiveSite(object site);
        void removeSite(object site);
    }

    public interface StatusSync {
        void statusUpdate(int percent);
    }

	private partial class Page { 
        /// <summary>
        /// Set only for pages built from a PresentationEngine in insert. Such pages get zero-length
        /// cellOccupied and currencyListeners arrays, so every per-cell loop skips them. Cell
        /// shifting in insert and delete stops when it reaches one.
        /// </summary>
        public bool externalProtocol = false;
        public string compositeName = null;
        public string layout = null;
        public Object site = null;
		/// <summary>
		/// -1 means no cell is selected. CurrencyListener.occurred sets it to the listener's index.
		/// insert, delete and replace use it as the default cell when they are given a String
		/// instead of an index.
		/// </summary>
		public int selectedCell = -1;
		public ProtocolWrapper wrapper = null;
		/// <summary>
		/// Indexed the same as cellOccupied, one entry per layout cell. Most loops skip null
		/// entries.
		/// </summary>
		public CurrencyListener[] currencyListeners = null;
        /// <summary>
        /// Parallel to currencyListeners. updatePreviewOptions counts the false entries as empty
        /// cells.
        /// </summary>
        public bool[] cellOccupied = null;
        /**
         * A list of DataNode instances which point to DICOM image objects referenced
         * by the content of a print page.
         */
        public java.util.ArrayList referencedImageList = new java.util.ArrayList();
		public void beginUpdate() {
			if (externalProtocol) {
			}
            else {
			}
		}
		public void endUpdate() {
			if (externalProtocol) {
			}
            else {
			}
		}
		/// <summary>
		/// Returns the first index of the trailing run of empty cells. For
		/// [true,false,true,false,false] the scan sets result to 4 and then 3, meets the occupied
		/// cell 2 and stops, so it returns 3. If every cell is occupied, or the array is empty,
		/// result stays at Length and -1 is returned. If every cell is empty, it returns 0.
		/// </summary>
		public int findLastEmptyCell() {
			if (externalProtocol) {
				return -1;
			}
			int result = cellOccupied.Length;
			for (int i = cellOccupied.Length-1; i >=0 ; i--) {
				if (cellOccupied[i]) {
					break;
				}
				else {
					result = i;
				}
			}
			if (result == cellOccupied.Length) {
				return -1;
			}
			return result;
		}
        /// <summary>
        /// Detaches each non-null listener from its currency dataset, then drops every reference.
        /// After this the page cannot be used, so deleteSheet removes it from pages at the same
        /// time.
        /// </summary>
        public void dispose() {
            for (int i = 0; i < currencyListeners.Length; i++) {
                if (currencyListeners[i] == null) {
                    continue;
                }
                currencyListeners[i].dispose();
            }
            currencyListeners = null;
            wrapper = null;
            cellOccupied = null;
            compositeName = null;
            layout = null;
            site = null;
            cellOccupied = null;
            referencedImageList.clear();
            referencedImageList = null;
        }
        public string[] getLayoutCellNames() {
            return wrapper.getCellNames();
        }
        /// <summary>
        /// Exact, case-sensitive linear search of the wrapper's cell names that returns the first
        /// match. It returns -1 for a null or empty name, a missing wrapper, a null name array, or
        /// no match.
        /// </summary>
        public int findCellByName(string name) {
			if (name != null && name.Length > 0 && wrapper != null) {
				string[] names = wrapper.getCellNames();
                if (names != null) {
                    for (int i = 0; i < names.Length; i++) {
                        if (name.Equals(names[i])) {
                            return i;
                        }
                    }
                }
			}
            return -1;
        }
    } // class Page

    /// <summary>
    /// Links one layout cell's viewer to the page selection. The constructor subscribes to a nested
    /// currency dataset read from the viewer's model. select and unselect each write a pair of
    /// values to that dataset between its beginUpdate and endUpdate.
    /// </summary>
    private class CurrencyListener : StateChangeListener {

        public readonly Viewer viewer;
        public readonly int index;
        public readonly string cellName;
        public readonly DataSet currency;
        private readonly ProtocolPreviewController controller;

        public CurrencyListener(ProtocolPreviewController controller, Viewer viewer, string cellName, int index) {
            this.controller = controller;
            this.viewer = viewer;
            this.cellName = cellName;
            this.index = index;
            // The first value under this tag of the viewer model must be a DataSet. Otherwise the
            // cast throws while the page is being built.
            currency = (DataSet)viewer.getModel().getAt(1074221314, 0);
            currency.addListener(this);
        }

        public void unselect() {
            currency.beginUpdate();
            currency.setAt(1074221068, 0, -1);
            currency.setAt(1074221316, 0, "N");
            currency.endUpdate();
        }

        public void select() {
            currency.beginUpdate();
            currency.setAt(1074221068, 0, 0);
            currency.setAt(1074221316, 0, "Y");
            currency.endUpdate();
        }

        public void dispose() {
            currency.removeListener(this);
        }

        /// <summary>
        /// When any attribute change in the event has one of the two watched tags, this cell
        /// becomes selectedCell on the controller's current page and every other non-null listener
        /// is unselected. updatingCurrency is static, so it is shared by every controller instance.
        /// It guards against re-entry: each unselect changes another listener's currency dataset,
        /// and that listener would otherwise handle the change and unselect the rest in turn.
        /// </summary>
        public void occurred(Object source, StateChangeEvent @event) {
            if (updatingCurrency || controller.curPage == null) {
                return;
            }
            bool select = false;
            for (int i = 0; i < @event.size(); i++) {
                StateChange ch = @event.get(i);
                if (ch is AttributeStateChange) {
                    AttributeStateChange change = (AttributeStateChange)ch;
                    if (change.definition().getTag() == 1074221057 || change.definition().getTag() == 1074221068) {
                        select = true;
                        break;
                    }
                }
            }
            if (!select) {
                return;
            }
            updatingCurrency = true;
            controller.curPage.selectedCell = index;
            for (int i = 0; i < controller.curPage.currencyListeners.Length; i++) {
                if (controller.curPage.currencyListeners[i] == this) {
                    continue;
                }
                if (controller.curPage.currencyListeners[i] == null) {
                    continue;
                }
                controller.curPage.currencyListeners[i].unselect();
            }
            updatingCurrency = false;
        }
    } // class CurrencyListener

    /// <summary>
    /// The sentries have no datasets until setPreviewOptions or setEditorOptions is called, so both
    /// update methods return early before then. parent must be set, because every page creation and
    /// sheet change calls it.
    /// </summary>
    public ProtocolPreviewController(WindowingWrapper parent) {
        previewSentry = new DataDomainSentry(new PreviewSentryQualifier(this));
        editorSentry = new DataDomainSentry(new EditorSentryQualifier(this));
        previewListener = new PreviewOptionsListener(this);
        editorListener = new EditorOptionsListener(this);
        this.parent = parent;
        previewSentry.setRecursive(true);
        editorSentry.setRecursive(true);
        previewSentry.addListener(previewListener);
        editorSentry.addListener(editorListener);
    }

    /// <summary>
    /// The position of a page in this list is its sheet index. curPage and curPageIndex must always
    /// name the same entry, or be null and -1 when nothing is viewed.
    /// </summary>
    private java.util.List pages = new java.util.ArrayList();
    private Page curPage = null;
    private int curPageIndex = -1;
    private WindowingWrapper parent = null;
    private static readonly ViewerState blankViewerState = createBlankViewerState();
    private static bool updatingCurrency = false;
    /// <summary>
    /// Static templates that template() hands out through copy(). The editor template holds a
    /// Layout of "1x1/0" and the preview template holds a currentSheet of -1.
    /// </summary>
    private static readonly DataSet _templatePJE = newTemplate(PrintJobEditorModel.Property.Layout, new String[] { "1x1/0" });
    private static readonly DataSet _templatePP = newTemplate(PrintPreviewModel.Property.currentSheet, new int[] { -1 });
        
    public class PrintPreviewModel {
        
        public class Property {
            /// <summary>
            /// Property names read and written through ConfigHelper. currentSheet, sheetCount and
            /// totalCellCount are always written under one tag, and sheetLayout under another.
            /// </summary>
            public const String currentSheet = "#CurrentSheet";
            public const String sheetCount = "#SheetCount";
            public const String totalCellCount = "#TotalCellCount";
            public const String sheetLayout = "#SheetLayout"; 
        }
                
        public static DataSet template() {
            return (DataSet)_templatePP.copy();
        }
    } // class PrintPreviewModel

    public class PrintJobEditorModel {
        
        public class Property {
            public const String Layout = "#Layout";
        }
                
        public static DataSet template() {
            return (DataSet)_templatePJE.copy();
        }
    } // class PrintJobEditorModel

	/// <summary>
	/// Holds the preview options dataset. Its qualifier decides which nested datasets cause
	/// PreviewOptionsListener to fire.
	/// </summary>
	private DataSentry previewSentry;
    private DataSentry editorSentry;

    public class PreviewSentryQualifier : DataDomainSentry.Qualifier {

        private ProtocolPreviewController controller;

        public PreviewSentryQualifier(ProtocolPreviewController controller) {
            this.controller = controller;
        }

        /// <summary>
        /// A dataset qualifies only if it is named Config.Property and the string values under the
        /// given tag include currentSheet. Every other entry is ignored.
        /// </summary>
        public bool belongs(DataSet dataset, DataSet parent) {
            #region SigmaJava Function Body
            if (!dataset.name().Equals(Config.Property)) {
                return false;
            }
            DataAttribute attribute = dataset.get(1074221056);
            java.util.Iterator it = attribute.iterator();
            while (it.hasNext()) {
                String name = ((String)it.next());
                if (PrintPreviewModel.Property.currentSheet.Equals(name)) {
                    return true;
                }
            }
            return false;
            #endregion
        }
    } // class PreviewSentryQualifier

    public class EditorSentryQualifier : DataDomainSentry.Qualifier {

        private ProtocolPreviewController controller;

        public EditorSentryQualifier(ProtocolPreviewController controller) {
            this.controller = controller;
        }

        /// <summary>
        /// Every dataset qualifies, so any change anywhere in the editor options reaches
        /// EditorOptionsListener.
        /// </summary>
        public bool belongs(DataSet dataset, DataSet parent) {
            #region SigmaJava Function Body
            return true;
            #endregion
        }
    } // class EditorSentryQualifier

    /// <summary>
    /// Counter for getCompositeName. It is never reset, so composite names do not repeat within one
    /// controller.
    /// </summary>
    private int nextCompositeIndex = 0;
    private StateChangeListener previewListener;

    public class PreviewOptionsListener : StateChangeListener {

        private ProtocolPreviewController controller;

        public PreviewOptionsListener(ProtocolPreviewController controller) {
            this.controller = controller;
        }

        public void occurred(Object source, StateChangeEvent @event) {
            #region SigmaJava Function Body
            controller.updateFromPreviewOptions();
            #endregion
        }
    } // class PreviewOptionsListener

    private StateChangeListener editorListener;

    public class EditorOptionsListener : StateChangeListener {

        private ProtocolPreviewController controller;

        public EditorOptionsListener(ProtocolPreviewController controller) {
            this.controller = controller;
        }

        public void occurred(Object source, StateChangeEvent @event) {
            #region SigmaJava Function Body
            controller.updateFromEditorOptions();
            #endregion
        }
    } // class EditorOptionsListener

    /// <summary>
    /// Re-entry guards, set for the length of an update so that writes into the watched datasets do
    /// not recurse back into the same update.
    /// </summary>
    private bool updatingPreviewModel = false;
    private bool updatingEditorModel = false;
    private int nextUniqueComponentIndex = 0;

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void setViewedSheet(int index) {
        #region SigmaJava Function Body
        _setViewedSheet(index);
        #endregion
    }

    /// <summary>
    /// With no pages, a negative index is ignored. Any other out-of-range index throws; for
    /// example, with 3 pages both -1 and 3 throw. Asking for the sheet already viewed returns
    /// without activating its site again.
    /// </summary>
    private void _setViewedSheet(int index) {
        if (index < 0 && pages.size() == 0) {
            return;
        }
        else if (index < 0 || index >= pages.size()) {
            throw new java.lang.IllegalArgumentException("invalid page index");
        }
        if (this.curPageIndex == index) {
            return;
        }
        this.curPage = (Page)pages.get(index);
        parent.setActiveSite(curPage.site);
        this.curPageIndex = index;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public String[] getLayoutCellNames(int index) {
        #region SigmaJava Function Body
        // A negative index means the viewed sheet. When there is no valid sheet, an empty array is
        // returned rather than null.
        if (index < 0) {
            index = curPageIndex;
        }
        if (index < 0 || index >= pages.size()) {
            return new String[0];
        }
        Page page = (Page)pages.get(index);
        return page.getLayoutCellNames();
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public int getViewedSheet() {
        #region SigmaJava Function Body
        return curPageIndex;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void setPreviewOptions(DataSet options) {
        #region SigmaJava Function Body
        // Attaching the dataset and then syncing at once lets a currentSheet already stored in it
        // take effect. The same call also writes the controller's full state back into the
        // dataset.
        previewSentry.setDataSet(options);
        updateFromPreviewOptions();
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public DataSet getPreviewOptions() {
        #region SigmaJava Function Body
        return previewSentry.getDataSet();
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void setSheetDimensionRatio(double heightOverWidth) {
        #region SigmaJava Function Body
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public double getSheetDimensionRatio() {
        #region SigmaJava Function Body
        return 1d;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public double[] getPreviewSize() {
        #region SigmaJava Function Body
        double[] result = new double[2];
        result[0] = 0d;
        result[1] = 0d;
        return result;
        #endregion
    }

    /// <summary>
    /// Hit-tests the viewed sheet. For each non-null listener, the screen point is converted into
    /// that viewer's first cell's coordinates and checked against the cell bounds. The lowest cell
    /// index that contains the point wins. Returns null when no page is viewed or nothing is hit.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public Object getChild(java.awt.Point point) {
        #region SigmaJava Function Body
        if (curPage == null) {
            return null;
        }
        for (int i = 0; i < curPage.currencyListeners.Length; i++) {
            if (curPage.currencyListeners[i] == null) {
                continue;
            }
            java.awt.Point cellPoint = curPage.currencyListeners[i].viewer.cell(0).screenToCell(point);
            if (curPage.currencyListeners[i].viewer.cell(0).getBounds().contains(cellPoint)) {
                return curPage.currencyListeners[i].viewer;
            }
        }
        return null;
        #endregion
    }

    /// <summary>
    /// A negative sheetIndex means the viewed sheet. The child is compared by reference with each
    /// cell's viewer, and the result is that cell's index or -1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public int indexOfChild(int sheetIndex, Object child) {
        #region SigmaJava Function Body
        Page page = null;
        if (sheetIndex == -1 && curPage == null) {
            return -1;
        }
        else if (child == null) {
            return -1;
        }
        if (sheetIndex < 0) {
            page = curPage;
        }
        else {
            if (sheetIndex >= pages.size()) {
                return -1;
            }
            page = (Page)pages.get(sheetIndex);
        }
        for (int i = 0; i < page.currencyListeners.Length; i++) {
            if (child == (Object)page.currencyListeners[i].viewer) {
                return i;
            }
        }
        return -1;

        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public int getSheetCount() {
        #region SigmaJava Function Body
        return pages.size();
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void setEditorOptions(DataSet options) {
        #region SigmaJava Function Body
        // Unlike setPreviewOptions, this only attaches the dataset. Its Layout property is read
        // later, when new layout sheets are created.
        editorSentry.setDataSet(options);
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public DataSet getEditorOptions() {
        #region SigmaJava Function Body
        return editorSentry.getDataSet();
        #endregion
    }

    /**
     * Method 'updatePageImageNodesList'
     * 
     * @param page
     *            the page under updating
     * @param sourceList
     *            the source list of DataNodes representing DICOM data to be
     *            updated from
     */
    private void updatePageImageNodesList(Page page, java.util.List sourceList) {
        // Adds each non-null node that is not already present, keeping first-seen order. Each
        // duplicate check is a linear search of the page's list.
        for (int i = 0; i < sourceList.size(); i++) {
            DataNode node = (DataNode)sourceList.get(i);
            if (node == null) {
                continue;
            }
            if (page.referencedImageList.contains(node)) {
                continue;
            }
            page.referencedImageList.add(node);
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool insert(Object[] @params) {
        #region SigmaJava Function Body
        // Arguments: [0] is the cell, as an Integer index or any String meaning the selected cell;
        // [1] is the sheet, as an Integer index or any String meaning the viewed sheet; [2] is the
        // content, a ViewerState or a PresentationEngine. A wrong count or type throws
        // IllegalArgumentException.
        if (@params == null) {
            throw new java.lang.IllegalArgumentException();
        }
        else if (@params.Length != 3 || (!(@params[0] is java.lang.Integer) && !(@params[0] is String) || 
            !(@params[1] is java.lang.Integer) && !(@params[1] is String) ||
            !(@params[2] is ViewerState) && !(@params[2] is PresentationEngine) 
                           )) {
            throw new java.lang.IllegalArgumentException();
        }
        
        // validate sheet index here
        int sheetIndex = -1;
        // An Integer sheet must be in range. A String falls back to the viewed sheet, or to sheet
        // 0 when none is viewed.
        if (@params[1] is java.lang.Integer) {
            sheetIndex = ((java.lang.Integer)@params[1]).intValue();
            if (sheetIndex < 0 || sheetIndex >= this.pages.size()) {
                throw new java.lang.IllegalArgumentException("invalid sheet index");
            }
        }
        else if (@params[1] is String) {
            sheetIndex = curPageIndex;
            if (sheetIndex == -1) {
                sheetIndex = 0;
            }
        }

        // A ViewerState goes into a cell of a layout sheet. Every later cell moves forward one
        // slot, carrying over onto the following layout sheets.
        if (@params[2] is ViewerState) {
            
            // validate cell index here
            int cellIndex = -1;
            // An Integer cell must be below the sheet's listener count. A String takes the
            // selected cell, or cell 0 when none is selected.
            if (@params[0] is java.lang.Integer) {
                cellIndex = ((java.lang.Integer)@params[0]).intValue();
                // The cell index is bounded by the cell count of the sheet.
                if (cellIndex < 0 || cellIndex >= ((Page)this.pages.get(sheetIndex)).currencyListeners.Length) {
                    throw new java.lang.IllegalArgumentException("invalid cell index");
                }
            }
            else if (@params[0] is String) {
                cellIndex = ((Page)this.pages.get(sheetIndex)).selectedCell;
                if (cellIndex == -1) {
                    cellIndex = 0;
                }
            }
            
            // shift remaining cells and viewers
            java.util.ArrayList state_list = new java.util.ArrayList();
            java.util.ArrayList occupied_list = new java.util.ArrayList();
            // The new state comes first. After it come the states of cells cellIndex to the end of
            // the sheet, then every cell of each later sheet, stopping before the first external
            // page. For example, with two 4-cell layout sheets and an insert at sheet 0, cell 2,
            // the list holds the new state, s0c2, s0c3 and s1c0 to s1c3: 7 entries for 6 slots.
            state_list.add(@params[2]);
            occupied_list.add(true);
            int i = cellIndex;
            // Tracks the last layout sheet collected. It starts one before sheetIndex, so if that
            // first sheet is external, only the new state is collected and any new page lands at
            // sheetIndex.
            int lastPageIndex = sheetIndex - 1;
            for (int j = sheetIndex; j < this.pages.size(); j++) {
                Page page = (Page)this.pages.get(j);
                if (page.externalProtocol) {
                    break;
                }
                lastPageIndex = j;
                for (int k = i; k < page.currencyListeners.Length; k++) {
                    state_list.add(new ViewerState(page.currencyListeners[k].viewer));
                    occupied_list.add(page.cellOccupied[k]);
                }
                // Only the first sheet is collected from the middle. Every later sheet is
                // collected from cell 0.
                i = 0;
            }
            // If the last collected cell is occupied, a page is added after the last collected
            // sheet; otherwise the trailing empty state is dropped before the states are rewritten.
            if ((bool)occupied_list.get(occupied_list.size()-1)) {
                // In the example, if s1c3 was occupied, the 7th state needs a slot, so a page
                // created from the editor Layout is added right after sheet 1.
                _addPage(lastPageIndex + 1);
            }
            else {
                // Dropping is valid because the final collected cell was empty. The remaining
                // states fill exactly the slots from cellIndex to the end of lastPageIndex, so in
                // the example 6 states go into 6 slots.
                state_list.remove(state_list.size()-1);
                occupied_list.remove(occupied_list.size()-1);
            }

            // insert a cell in a page
            Page terminatingPage = (Page)this.pages.get(sheetIndex);
            // The states are written back starting at the original cell of the first sheet, in the
            // same order they were collected.
            terminatingPage.beginUpdate();  
            i = cellIndex;
            java.util.Iterator states = state_list.iterator();
            java.util.Iterator occupied = occupied_list.iterator();
            while (states.hasNext()) {
                // When the cursor runs past the last cell of a sheet, that sheet's update is
                // closed and writing continues at cell 0 of the next sheet.
                if (i == terminatingPage.currencyListeners.Length) {
                    terminatingPage.endUpdate();
                    sheetIndex ++;
                    terminatingPage = (Page)this.pages.get(sheetIndex);
                    i = 0;
                    terminatingPage.beginUpdate();  
                }
                // Each slot is cleared before its new content is set. Occupancy is copied from the
                // parallel list, so an empty cell that shifts stays empty.
                terminatingPage.clearCell(i);
                terminatingPage.setContent((ViewerState)states.next(), i);
                terminatingPage.cellOccupied[i] = (bool)occupied.next();
                i ++;
            }
            terminatingPage.endUpdate();
        }
        else if (@params[2] is PresentationEngine) {
            PresentationEngine engine = (PresentationEngine)@params[2];

            // insert new page here
            Page page = insertPage(sheetIndex);
            page.compositeName = getCompositeName();
            page.externalProtocol = true;
            page.wrapper = new ProtocolWrapper(engine, null);
            page.cellOccupied = new bool[0];
            page.currencyListeners = new CurrencyListener[0];
            page.selectedCell = -1;
            // The engine's active composite is renamed to the unique composite name. That name is
            // then passed to replaceInstance together with the new page's site.
            page.wrapper.renameComponent(page.wrapper.getComponentName(page.wrapper.getActiveComposite()), page.compositeName);
            page.wrapper.replaceInstance(page.compositeName, page.site, page.compositeName);
            parent.setActiveSite(page.site);
            // Makes the new sheet current. The site was activated just above.
            this.curPage = page;
            this.curPageIndex = pages.indexOf(page);
        }

        // commit print model changes
        updatePreviewOptions();
        // Returns false after every insertion that does not throw, whereas delete and replace
        // return true when they succeed.
        return false;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool delete(Object[] @params) {
        #region SigmaJava Function Body
        // Arguments: [0] is the cell, as an Integer index or the String "current" in any case; [1]
        // is the sheet, as an Integer or any String meaning the viewed sheet; [2] is a Boolean
        // that sets whether cells are pulled across sheets.
        if (@params == null) {
            throw new java.lang.IllegalArgumentException();
        }
        else if (@params.Length != 3 || (!(@params[0] is java.lang.Integer) && !(@params[0] is String) || 
            !(@params[1] is java.lang.Integer) && !(@params[1] is String) ||
            !(@params[2] is java.lang.Boolean) 
            )) {
            throw new java.lang.IllegalArgumentException();
        }
        // With no viewed sheet, the call returns true without changing anything.
        if (this.curPage == null) {
            return true;
        }
        int sheetIndex = -1;
        int cellIndex = -1;
        Page page = null;
        if (@params[1] is java.lang.Integer) {
            sheetIndex = ((java.lang.Integer)@params[1]).intValue();
            if (sheetIndex < 0 || sheetIndex >= this.pages.size()) {
                throw new java.lang.IllegalArgumentException("invalid sheet index");
            }
        }
        else if (@params[1] is String) {
            if (this.curPageIndex < 0) {
                return false;
            }
            sheetIndex = this.curPageIndex;
        }
        page = (Page)pages.get(sheetIndex);
        if (@params[0] is java.lang.Integer) {
            cellIndex = ((java.lang.Integer)@params[0]).intValue();
            if (cellIndex < 0 || cellIndex >= page.cellOccupied.Length) {
                throw new java.lang.IllegalArgumentException("invalid cellIndex index");
            }
        }
        else if (@params[0] is String && "current".Equals((String)@params[0], StringComparison.OrdinalIgnoreCase)) {
            cellIndex = page.selectedCell;
        }
        // Reached with -1 when the cell String is anything other than "current", or when no cell
        // is selected. Both cases return false without changes.
        if (cellIndex < 0) {
            return false;
        }
        bool shift = ((java.lang.Boolean)@params[2]).booleanValue();
        
        // Cleanup the values in the cell for all pages following this.
        int j = cellIndex;
        // For example, deleting cell 1 of a 4-cell sheet moves cell 2 to cell 1 and cell 3 to cell
        // 2, then empties cell 3. With shift set, cell 3 takes cell 0 of the next sheet, and the
        // loop repeats from cell 0 on that sheet.
        for (int i = sheetIndex; i < this.pages.size(); i++) {
            page = (Page)pages.get(i);
            page.beginUpdate();
            for (int k = j; k < page.currencyListeners.Length-1; k++) {
                page.clearCell(k);
                page.cellOccupied[k] = page.cellOccupied[k+1];
                page.setContent(page.currencyListeners[k+1].viewer, k);
            }
            // The last cell is always emptied here. It is refilled from the next sheet below only
            // when shifting continues.
            page.clearCell(page.currencyListeners.Length-1);
            page.cellOccupied[page.currencyListeners.Length-1] = false;
            
            // Terminate the loop if we are not shifting values from page to page.
            if (!shift) {
                break;
            }
            // Terminate the loop if this is the last page in the set.
            if (i == this.pages.size()-1) {
                break;
            }
            // Terminate the loop if the next page is externally managed.
            Page nextPage = (Page)pages.get(i+1);
            if (nextPage.externalProtocol) {
                break;
            }

            // Move the value from the next page into this one.
            page.cellOccupied[page.currencyListeners.Length-1] = nextPage.cellOccupied[0];
            page.setContent(nextPage.currencyListeners[0].viewer, page.currencyListeners.Length-1);
            page.endUpdate();
            j = 0;
        }
        
        // commit print model changes and return success
        updatePreviewOptions();
        return true;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void clear(int sheetIndex, String cellName) {
        #region SigmaJava Function Body
        // A negative sheet means the viewed sheet, and an out-of-range sheet throws. The cell is
        // found by layout name. This call does not refresh the preview options.
        if (sheetIndex < 0) {
            sheetIndex = curPageIndex;
        }
        if (sheetIndex < 0 || sheetIndex >= pages.size()) {
            throw new java.lang.IllegalArgumentException();
        }
        Page page = (Page)pages.get(sheetIndex);
        int cellIndex = page.findCellByName(cellName);
        page.clearCell(cellIndex);
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool replace(Object[] @params) {
        #region SigmaJava Function Body
        // The argument order differs from insert and delete: [0] is the sheet and [1] is the cell.
        // A non-Integer sheet means the viewed sheet. Only a ViewerState is accepted as content.
        if (@params == null) {
            throw new java.lang.IllegalArgumentException();
        }
        else if (@params.Length != 3 || (!(@params[0] is java.lang.Integer) && !(@params[0] is String) || 
            !(@params[1] is java.lang.Integer) && !(@params[0] is String) ||
            !(@params[2] is ViewerState))) {
            throw new java.lang.IllegalArgumentException();
        }

        // locate the cell identified for replacement
        ViewerState state = (ViewerState)@params[2];
        int sheetIndex = -1;
        int cellIndex = -1;
        if (@params[0] is java.lang.Integer) {
            sheetIndex = ((java.lang.Integer)@params[0]).intValue();
        }
        else {
            sheetIndex = curPageIndex;
        }
        if (sheetIndex < 0 || sheetIndex >= pages.size()) {
            throw new java.lang.IllegalArgumentException();
        }
        Page page = (Page)pages.get(sheetIndex);
        if (@params[1] is java.lang.Integer) {
            cellIndex = ((java.lang.Integer)@params[1]).intValue();
        }
        else {
            // A non-Integer cell argument takes the selected cell of the sheet.
            cellIndex = page.selectedCell;
        }
        // Both indices must be in range after the defaults are applied, or the call throws.
        // Occupancy flags are left as they were.
        if (cellIndex < 0 || cellIndex >= page.cellOccupied.Length) {
            throw new java.lang.IllegalArgumentException();
        }

        page.beginUpdate();
        page.setContent(state, cellIndex);
        page.endUpdate();
        
        // commit print model changes and return success
        updatePreviewOptions();
        return true;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool appendSheet(Object[] @params) {
        #region SigmaJava Function Body
        // Ignores its arguments and always delegates with index -1.
        return _insertSheet(new Object[] { new java.lang.Integer(-1) });
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool insertSheet(Object[] @params) {
        #region SigmaJava Function Body
        return _insertSheet(@params);
        #endregion
    }

    private bool _insertSheet(Object[] @params) {
        #region SigmaJava Function Body
        // [0] must be an Integer. Returns false when no editor options are attached, because the
        // Layout property comes from them.
        if (@params == null) {
            throw new java.lang.IllegalArgumentException();
        }
        else if (@params.Length == 0 || !(@params[0] is java.lang.Integer)) {
            throw new java.lang.IllegalArgumentException();
        }
        int index = ((java.lang.Integer)@params[0]).intValue();
        if (this.editorSentry.getDataSet() == null) {
            return false;
        }
        // Only the first entry of the Layout array is used. The index that addPage returns becomes
        // the viewed sheet.
        String[] layout = (String[])ConfigHelper.getProperty(this.editorSentry.getDataSet(), 1074221089, PrintJobEditorModel.Property.Layout);
        
        index = addPage(layout[0], index);
        this.curPage = (Page)pages.get(index);
        this.curPageIndex = index;
        parent.setActiveSite(curPage.site);

        // commit print model changes and return success
        updatePreviewOptions();
        return true;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool deleteSheet(Object[] @params) {
        #region SigmaJava Function Body
        // [0] is either an Integer sheet index or one of the exact Strings "all" and "current".
        // Any other String throws.
        if (@params == null) {
            throw new java.lang.IllegalArgumentException();
        }
        else if (@params.Length == 0 || !(@params[0] is java.lang.Integer) && !(@params[0] is String)) {
            throw new java.lang.IllegalArgumentException("string or Integer expected");
        }
        int index = -1;
        if (@params[0] is java.lang.Integer) {
            index = ((java.lang.Integer)@params[0]).intValue();

            if (index < 0 || index >= this.pages.size()) {
                throw new java.lang.IllegalArgumentException("invalid sheet index");
            }
            // The target sheet is made the viewed sheet first, so the same removal steps as for
            // "current" apply. After removal, curPageIndex points to the sheet that followed. For
            // example, with 3 sheets: deleting sheet 0 views the old sheet 1 at index 0, and
            // deleting sheet 2 steps back to index 1.
            this._setViewedSheet(index);
            Page page = this.curPage;
            this.pages.remove(page);
            page.dispose();
            
            if (this.pages.size() == 0) {
                this.curPageIndex = -1;
            }
            else if (this.curPageIndex >= this.pages.size()) {
                this.curPageIndex = this.pages.size()-1;
            }
            this.curPage = null;
            if (this.curPageIndex >= 0) {
                this.curPage = (Page)pages.get(curPageIndex);
                parent.setActiveSite(curPage.site);
            }
            else {
                // With no sheets left, the parent's active site is set to null.
                parent.setActiveSite(null);
            }
        }
        else if (@params[0] is String) {
            // Disposes every page, then empties the list and clears the viewed-sheet state.
            if ("all".Equals(@params[0])) {
                for (int j = 0; j < pages.size(); j++) {
                    Page page = (Page)pages.get(j);
                    page.dispose();
                }
                this.pages.clear();
                this.curPageIndex = -1;
                this.curPage = null;
                parent.setActiveSite(null);
            }
            else if ("current".Equals(@params[0])) {
                if (this.curPageIndex < 0) {
                    return false;
                }
                Page page = this.curPage;
                this.pages.remove(page);
                page.dispose();
                if (this.pages.size() == 0) {
                    this.curPageIndex = -1;
                }
                else if (this.curPageIndex >= this.pages.size()) {
                    this.curPageIndex = this.pages.size()-1;
                }
                this.curPage = null;
                if (this.curPageIndex >= 0) {
                    this.curPage = (Page)pages.get(curPageIndex);
                    parent.setActiveSite(curPage.site);
                }
                else {
                    parent.setActiveSite(null);
                }
            }
            else {
                throw new java.lang.IllegalArgumentException("unexpected string value");
            }
        }

        updatePreviewOptions();
        return true;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool clearSheet(Object[] @params) {
        #region SigmaJava Function Body
        if (@params == null) {
            throw new java.lang.IllegalArgumentException();
        }
        else if (@params.Length == 0 || !(@params[0] is int[]) && !(@params[0] is String)) {
            throw new java.lang.IllegalArgumentException("string or int[] expected");
        }

        // Each index is checked only when it is reached, so a bad index partway through throws
        // after the earlier sheets are already cleared.
        if (@params[0] is int[]) {
            int[] indecies = (int[])@params[0];
            for (int i = 0; i < indecies.Length; i++) {
                if (indecies[i] < 0 || indecies[i] >= this.pages.size()) {
                    throw new java.lang.IllegalArgumentException("invalid sheet index");
                }
                Page page = (Page)pages.get(indecies[i]);
                // External sheets have zero-length arrays, so clearing them does nothing.
                for (int j = 0; j < page.cellOccupied.Length; j++) {
                    page.clearCell(j);
                }
            }
        }
        else if ("all".Equals(@params[0])) {
            for (int i = 0; i < pages.size(); i++) {
                Page page = (Page)pages.get(i);
                page.beginUpdate();
                for (int j = 0; j < page.cellOccupied.Length; j++) {
                    page.clearCell(j);
                }
                page.endUpdate();
            }
        }
        else if ("current".Equals((String)@params[0])) {
            if (this.curPageIndex < 0) {
                return false;
            }
            Page page = (Page)pages.get(curPageIndex);
            page.beginUpdate();
            for (int j = 0; j < page.cellOccupied.Length; j++) {
                page.clearCell(j);
            }
            page.endUpdate();
        }
        else {
            throw new java.lang.IllegalArgumentException("unexpected string value");
        }
        
        // commit print model changes and return success
        updatePreviewOptions();
        return true;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public Viewer getViewer(int sheetIndex, String cellName) {
        #region SigmaJava Function Body
        // A sheet that is negative or out of range falls back to the viewed sheet. Returns null
        // when there is no sheet, the name is unknown, or the named cell is unoccupied.
        if (sheetIndex < 0 || sheetIndex >= pages.size()) {
            sheetIndex = curPageIndex;
        }
        if (sheetIndex < 0) {
            return null;
        }
        Page page = (Page)pages.get(sheetIndex);
        int cellIndex = page.findCellByName(cellName);
        if (cellIndex >= 0) {
            if (page.cellOccupied[cellIndex]) {
                return getViewer(sheetIndex, cellIndex);
            }
        }
        return null;
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public Viewer getViewer(int sheetIndex, int cellIndex) {
        #region SigmaJava Function Body
        // On external sheets, the cell index selects from the wrapper's visible component list,
        // and the component's control is returned only if it is a Viewer. On layout sheets, the
        // cell's viewer is returned whether or not the cell is occupied.
        if (sheetIndex < 0 || sheetIndex >= pages.size()) {
			sheetIndex = curPageIndex;
		}
        if (sheetIndex < 0) {
            return null;
        }
        Page page = (Page)pages.get(sheetIndex);
        if (page.externalProtocol) { // for layout protocols that would be related to windowing
            java.util.ArrayList cellNames = page.wrapper.getVisibleComponents();
            if (cellIndex < 0 || cellIndex >= cellNames.size()) {
                return null;
            }
            Object cntrl = page.wrapper.getEngine().getComponentControl((String)cellNames.get(cellIndex));
            return !(cntrl is Viewer) ? null : (Viewer)cntrl;
        }
        else {
            if (cellIndex < 0 || cellIndex >= page.currencyListeners.Length) {
                return null;
            }
            return page.currencyListeners[cellIndex].viewer;
        }
        #endregion
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public int getCellCount(int sheetIndex) {
        #region SigmaJava Function Body
        // External sheets count the wrapper's cell names. Layout sheets count their listeners.
        // Returns 0 when there is no sheet.
        if (sheetIndex < 0 || sheetIndex >= pages.size()) {
            sheetIndex = curPageIndex;
        }
        if (sheetIndex < 0) {
            return 0;
        }
        Page page = (Page)pages.get(sheetIndex);
        if (page.externalProtocol) {
            return page.wrapper.getCellNames().Length;
        }
        else {
            return page.currencyListeners.Length;
        }
        #endregion
    }

    /// <summary>
    /// Successive calls give "ProtocolPreviewController.Composite.0", then ".1", and so on.
    /// </summary>
    private String getCompositeName() {
        #region SigmaJava Function Body
        return new java.lang.StringBuffer().append("ProtocolPreviewController.Composite.").append(System.Convert.ToString(this.nextCompositeIndex++)).ToString();
        #endregion
    }

    /// <summary>
    /// Derived only from the index; for example, 3 gives "ProtocolPreviewController.Viewer.3".
    /// </summary>
    private String getContentName(int index) {
        #region SigmaJava Function Body
        return new java.lang.StringBuffer().append("ProtocolPreviewController.Viewer.").append(System.Convert.ToString(index)).ToString();
        #endregion
    }

    private static String viewerClass() {
        #region SigmaJava Function Body
        // Maps the value bound to "#Window.Toolkit" to a viewer class name. Any value not listed
        // gives null.
        if (ContextBroker.bindToObject("#Window.Toolkit").Equals("Forms.Window.Toolkit")) {
            return "lornevia.imaging.viewer.FormsViewer";
        }
        else if (ContextBroker.bindToObject("#Window.Toolkit").Equals("Swt.Window.Toolkit")) {
            return "lornevia.imaging.viewer.SWTViewer";
        }
        else if (ContextBroker.bindToObject("#Window.Toolkit").Equals("Awt.Window.Toolkit")) {
            return "lornevia.imaging.viewer.AWTViewer";
        }
        return null;
        #endregion
    }

    private static String managerClass() {
        #region SigmaJava Function Body
        // Uses the same toolkit mapping as viewerClass, but returns manager class names.
        if (ContextBroker.bindToObject("#Window.Toolkit").Equals("Forms.Window.Toolkit")) {
            return "lornevia.imaging.protocol.FormsManager";
        }
        else if (ContextBroker.bindToObject("#Window.Toolkit").Equals("Swt.Window.Toolkit")) {
            return "lornevia.imaging.protocol.SWTManager";
        }
        else if (ContextBroker.bindToObject("#Window.Toolkit").Equals("Awt.Window.Toolkit")) {
            return "lornevia.imaging.protocol.AWTManager";
        }
        return null;
        #endregion
    }

	/// <summary>
	/// A negative index, or one past the end, means append. For example, with 2 pages both -1 and 5
	/// become 2. The caller must fill in the page's arrays and wrapper, because only the site is
	/// set here.
	/// </summary>
	private Page insertPage(int index) {
        // confirm time to insert a new page
        if (index < 0) {
            index = pages.size();
        }
        if (index >= pages.size()) {
            index = pages.size();
        }

        // insert new page here
        Page page = new Page();
        page.site = parent.getNewSite();
        pages.add(index, page);
        return page;
    }

    /// <summary>
    /// Returns -1 without editor options. Otherwise it returns the index from addPage, using the
    /// first Layout entry.
    /// </summary>
    private int _addPage(int index) {
        if (this.editorSentry.getDataSet() == null) {
            return -1;
        }
        String[] layout = (String[])ConfigHelper.getProperty(this.editorSentry.getDataSet(), 1074221089, PrintJobEditorModel.Property.Layout);
        return addPage(layout[0], index);
    }

    /// <summary>
    /// Reads the requested currentSheet and corrects it before switching sheets. A request past the
    /// end is written back as the last index; for example, 7 with 3 sheets becomes 2. The flag
    /// makes the sentry events caused by these writes return at once. After the flag is cleared,
    /// updatePreviewOptions publishes the full state.
    /// </summary>
    private void updateFromPreviewOptions() {
        #region SigmaJava Function Body
        if (previewSentry.getDataSet() == null) {
            return;
        }
        if (updatingPreviewModel) {
            return;
        }
        updatingPreviewModel = true;
        int[] index = (int[])ConfigHelper.getProperty(previewSentry.getDataSet(), 1074221074, PrintPreviewModel.Property.currentSheet);
        if (index != null && index.Length == 1) { 
            // A negative request while a page is viewed is written back as the viewed sheet index,
            // which stays viewed.
            if (index[0] < 0 && this.curPage != null) {
                ConfigHelper.setProperty(previewSentry.getDataSet(), 1074221074, PrintPreviewModel.Property.currentSheet, new java.lang.Integer(curPageIndex));
                index[0] = curPageIndex;
            }
            else if (index[0] >= this.pages.size()) {
                ConfigHelper.setProperty(previewSentry.getDataSet(), 1074221074, PrintPreviewModel.Property.currentSheet, new java.lang.Integer(pages.size()-1));
                index[0] = pages.size()-1;
            }
            _setViewedSheet(index[0]);
        }
        updatingPreviewModel = false;
        updatePreviewOptions();
        #endregion
    }

    /// <summary>
    /// totalCellCount holds the number of empty cells. Each page adds its cell count and subtracts
    /// one per occupied cell. For example, two 4-cell pages with 3 and 1 occupied give 1 + 3 = 4.
    /// External pages add 0, and sheetLayout is "" when no sheet is viewed.
    /// </summary>
    private void updatePreviewOptions() {
        #region SigmaJava Function Body
        if (previewSentry.getDataSet() == null) {
            return;
        }
        if (updatingPreviewModel) {
            return;
        }
        updatingPreviewModel = true;
        ConfigHelper.setProperty(previewSentry.getDataSet(), 1074221074, PrintPreviewModel.Property.currentSheet, new java.lang.Integer(curPageIndex));
        ConfigHelper.setProperty(previewSentry.getDataSet(), 1074221074, PrintPreviewModel.Property.sheetCount, new java.lang.Integer(this.pages.size()));
        ConfigHelper.setProperty(previewSentry.getDataSet(), 1074221089, PrintPreviewModel.Property.sheetLayout, curPage==null?"":curPage.layout);
        int totalCellCount = 0;
        for (int i = 0; i < pages.size(); i++) {
            Page page = (Page)pages.get(i);
            totalCellCount += page.cellOccupied.Length;
            for (int j = 0; j < page.cellOccupied.Length; j++) {
                if (page.cellOccupied[j]) {
                    totalCellCount -= 1;
                }
            }
        }
        ConfigHelper.setProperty(previewSentry.getDataSet(), 1074221074, PrintPreviewModel.Property.totalCellCount, new java.lang.Integer(totalCellCount));
        updatingPreviewModel = false;
        #endregion
    }

    private void updateFromEditorOptions() {
        #region SigmaJava Function Body
        if (editorSentry.getDataSet() == null) {
            return;
        }
        if (updatingEditorModel) {
            return;
        }
        updatingEditorModel = true;
        updatingEditorModel = false;
        #endregion
    }

    private static ViewerState createBlankViewerState() {
        #region SigmaJava Function Body
        // Starts from the viewer model template. It sets a view attribute to "1x1/0" and the value
        // of the first "#borderWidth" annotation to "1".
        ViewerState state = new ViewerState();
        state.setModel(Viewer.Model.template());
        DataSet view = (DataSet)state.getModel().getAt(1074221313, 0);
        view.set(1074221073, new String[]{"1x1/0"});
        DataAttribute views = state.getModel().get(1074221063);
        for (int i = 0; i < views.size(); i++) {
            DataSet anno = (DataSet)views.getAt(i);
            if (anno.getStringAt(1074221056, 0).Equals("#borderWidth")) {
                anno.set(1074221060, new String[]{"1"});
                break;
            }
        }
        return state;
        #endregion
    }

    /// <summary>
    /// Rebuilds a viewer inside the wrapper. Ports with the model, interactor and
    /// interactor-manager roles are skipped. Each pin's wire on the other ports becomes a uniquely
    /// named component: a DataView goes through addDataView, whose async result is collected, and
    /// any other wire is added by type name, with a copied model if it is an Actor. Each component
    /// is then attached to the named viewer under the same port role and pin name.
    /// </summary>
    private DataUtilities.AsyncResults convertViewer(ProtocolWrapper convUtil, Viewer viewer, String name) {
        #region SigmaJava Function Body
        DataUtilities.AsyncResults results = new DataUtilities.AsyncResults((ImagingContext)viewer.context());
        DataUtilities util = new DataUtilities(convUtil);
        java.util.Iterator portsIter = viewer.ports();
            
        // get to the ports and models of objects inside the viewer and create copies for insetion into a newly built protocol here

        while (portsIter.hasNext()) {
            //
            // iterate over ports
            //
            Port port = (Port)portsIter.next();
            if (port.role().Equals("#ModelPort", StringComparison.OrdinalIgnoreCase)) {
                continue; // do not need the model-view back link at this point
            }
            if (port.role().Equals("#InteractorPort", StringComparison.OrdinalIgnoreCase)) {
                continue;
            }
            if (port.role().Equals("#InteractorManagerPort", StringComparison.OrdinalIgnoreCase)) {
                continue;
            }
            java.util.Iterator pinsIter = port.pins().iterator();
            while (pinsIter.hasNext()) {
                //
                // iterate over pins
                //
                Pin pin = (Pin)pinsIter.next();
                // The component name is built from the wire's full type name plus the shared
                // counter.
                String subName = uniqueComponentName(Convert.ToString(pin.wire().GetType().FullName));
                if (pin.wire() is DataView) {
                    //
                    // this is a view (e.g. ImageView)
                    //
                    results.add(util.addDataView((DataView)pin.wire(), subName, null));
                }
                else {
                    //
                    // this could potentially be a model, or an interactor of some kind, or a manager
                    //
                    DataSet model = null;
                    if (pin.wire() is Actor) {
                        model = ((Actor)pin.wire()).getModel();
                        if (model != null) {
                            model = (DataSet)model.copy();
                        }
                    }
                    convUtil.addComponent(subName, pin.wire().GetType().FullName, model);
                }
                convUtil.attach(subName, name, port.role(), pin.name()); // attach the sub-component to it's new parent viewer here
            }  
        }
        // create an exact, printable copy of a viewer specified in the window manager for inclusion in a protocol
        DataSet modelCopy = (DataSet)viewer.getModel().copy();

        if (modelCopy.contains(1074221314)) {
            // this part deselects the viewers that are preselected by default.
            DataSet currency = (DataSet)modelCopy.getAt(1074221314, 0);
            // Writes -1 to both selection attributes and "#DataPort" to a third, in the model copy
            // only.
            currency.set(1074221057, new int[]{-1});
            currency.set(1074221068, new int[]{-1});
            currency.set(1074221065, new String[]{"#DataPort"});
        }
        DataAttribute views = modelCopy.get(1074221063);
        for (int i = 0; i < views.size(); i++) {
            DataSet anno = (DataSet)views.getAt(i);
            if (anno.getStringAt(1074221056, 0).Equals("#borderWidth")) {
                anno.set(1074221060, new String[]{"0"});  // removes the border from the viewer
                break;
            }
        }

        if (modelCopy.contains(1074221312)) {
            // set new stuff for preview
            DataSet anno = modelCopy.getDataSetAt(1074221312, 0, null);
            // Only the "#Interactivity", "#MemoryHint" and "#Overlay" entries get fixed value
            // pairs. Other entries are left as they are.
            SequenceAttribute views2 = (SequenceAttribute)anno.get(1074221063);
            for (int i = 0; i < views2.size(); i++) {
                DataSet view = views2.get(i);
                if (view.getStringAt(1074221056, 0).Equals("#Interactivity")) {
                    view.set(1074221060, new String[]{"0.0","0.0"});
                }
                else if (view.getStringAt(1074221056, 0).Equals("#MemoryHint")) {
                    view.set(1074221060, new String[]{"MinimumMemory", "MinimumMemory"});
                }
                else if (view.getStringAt(1074221056, 0).Equals("#Overlay")) {
                    view.set(1074221060, new String[]{"Always", "Always"});
                }
            }
        }

        // The printable viewer is registered only after all of its sub-components have been added
        // and attached.
        convUtil.addPrintableViewer(name, modelCopy);
 
        return results;
        #endregion
    }

    /// <summary>
    /// The counter is shared by all types, so numbers never restart per type. For example, type
    /// "A.B" called first gives "A.B.0", and a later call for another type gives that type's name
    /// with ".1".
    /// </summary>
    private String uniqueComponentName(String klass) {
        #region SigmaJava Function Body
        String name = new java.lang.StringBuffer().append(klass).append(".").append(Convert.ToString(nextUniqueComponentIndex)).ToString();
        nextUniqueComponentIndex ++;
        return name;
        #endregion
    }
} // class ProtocolPreviewController


}// package lornevia.imaging.hardcopy
