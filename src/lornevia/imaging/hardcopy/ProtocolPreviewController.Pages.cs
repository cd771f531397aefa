namespace lornevia.imaging.hardcopy {
using System;
using lornevia.imaging.viewer;
using lornevia.imaging.protocol;
using lornevia.util;
using lornevia.data.model;
using lornevia.core;

public sealed partial class ProtocolPreviewController {

    /// <summary>An options template holding one property.</summary>
    private static DataSet newTemplate(String property, Object value) {
        DataSet template = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
        ConfigHelper.setProperty(template, value is int[] ? 1074221074 : 1074221089, property, value);
        return template;
    }

    private partial class Page {
        /// <summary>Shows nothing in a cell: the blank viewer state, and marks it free.</summary>
        public void clearCell(int cell) {
            if (cell < 0 || cell >= currencyListeners.Length) {
                return;
            }
            blankViewerState.copyTo(currencyListeners[cell].viewer);
            cellOccupied[cell] = false;
        }

        /// <summary>Shows a viewer state in a cell.</summary>
        public void setContent(ViewerState state, int cell) {
            state.copyTo(currencyListeners[cell].viewer);
        }

        /// <summary>Shows in a cell what a viewer shows.</summary>
        public void setContent(Viewer viewer, int cell) {
            setContent(new ViewerState(viewer), cell);
        }
    }

    /// <summary>
    /// Adds a sheet of blank viewers laid out by the layout, at the index (appended when out of
    /// range), and returns where it went.
    /// </summary>
    private int addPage(String layout, int index) {
        Page page = insertPage(index);
        page.layout = layout;
        page.compositeName = getCompositeName();
        ProtocolWrapper protocol = new ProtocolWrapper();
        protocol.addComposite(page.compositeName, managerClass(), null);
        protocol.setActiveComposite(page.compositeName);
        protocol.setAbsoluteLayout(layout);
        String[] cells = protocol.getCellNames();
        for (int i = 0; i < cells.Length; i++) {
            protocol.addBlankViewer(getContentName(i));
            protocol.setCellContent(cells[i], getContentName(i));
        }
        PresentationEngine engine = new PresentationEngine("#ImagingContext");
        engine.setModel(protocol.getProtocol());
        page.wrapper = new ProtocolWrapper(engine, page.compositeName);
        page.wrapper.replaceInstance(page.compositeName, page.site, page.compositeName);
        page.cellOccupied = new bool[cells.Length];
        page.currencyListeners = new CurrencyListener[cells.Length];
        for (int i = 0; i < cells.Length; i++) {
            page.currencyListeners[i] = new CurrencyListener(this, (Viewer)engine.getComponentControl(getContentName(i)), cells[i], i);
        }
        page.selectedCell = -1;
        return pages.indexOf(page);
    }

    /// <summary>
    /// The printable protocol of a sheet: a printable copy of an external sheet's protocol, or the
    /// sheet's layout with a printable copy of the viewer of every occupied cell.
    /// </summary>
    public DataSet getProtocol(int index) {
        if (index < 0 || index >= pages.size()) {
            throw new java.lang.IllegalArgumentException("invalid sheet index");
        }
        Page page = (Page)pages.get(index);
        // The renderings of the sheet's cells, which the print job completes before the sheet
        // goes out: the protocol's aspect in the preview's context.
        DataUtilities.AsyncResults results = new DataUtilities.AsyncResults((ImagingContext)ContextBroker.bindToObject("#ImagingContext"));
        DataSet protocol;
        // The images of the sheet are cached for the print in a folder of their own under the
        // toolkit's temporary folder (which the sheet's cleanup empties).
        String cache = lornevia.toolkit.Connection.getTempPath() + '/' + DataUtilities.getNextUid();
        new java.io.File(cache).mkdirs();
        if (page.externalProtocol) {
            protocol = new PrintableProtocolGenerator().generate(page.wrapper.getEngine(), cache);
        }
        else {
            ProtocolWrapper printable = new ProtocolWrapper();
            printable.addPrintableComposite(page.compositeName);
            printable.setAbsoluteLayout(page.layout);
            new DataUtilities(printable).setCacheDir(cache);
            String[] cells = printable.getCellNames();
            for (int i = 0; i < cells.Length && i < page.cellOccupied.Length; i++) {
                if (!page.cellOccupied[i]) {
                    continue;
                }
                results.add(new AsyncResult[] { convertViewer(printable, page.currencyListeners[i].viewer, getContentName(i)) });
                printable.setCellContent(cells[i], getContentName(i));
            }
            protocol = printable.getProtocol();
        }
        protocol.setAspect((Context)parent, 0, results);
        return protocol;
    }

    /// <summary>The printable protocols of all sheets, reporting the share done.</summary>
    public DataSet[] getProtocols(StatusSync statusSync) {
        DataSet[] protocols = new DataSet[pages.size()];
        for (int i = 0; i < protocols.Length; i++) {
            protocols[i] = getProtocol(i);
            if (statusSync != null) {
                statusSync.statusUpdate(100 * (i + 1) / protocols.Length);
            }
        }
        return protocols;
    }

    /// <summary>
    /// Appends {ViewerState} after the last occupied cell (on a new sheet when the last is
    /// full), or {PresentationEngine} as a new external sheet at the end.
    /// </summary>
    public bool append(Object[] @params) {
        if (@params == null || @params.Length != 1 || !(@params[0] is ViewerState) && !(@params[0] is PresentationEngine)) {
            throw new java.lang.IllegalArgumentException();
        }
        if (@params[0] is PresentationEngine) {
            Page external = insertPage(-1);
            external.compositeName = getCompositeName();
            external.externalProtocol = true;
            external.wrapper = new ProtocolWrapper((PresentationEngine)@params[0], null);
            external.cellOccupied = new bool[0];
            external.currencyListeners = new CurrencyListener[0];
            external.selectedCell = -1;
            String origName = external.wrapper.getComponentName(external.wrapper.getActiveComposite());
            external.wrapper.renameComponent(origName, external.compositeName);
            external.wrapper.replaceInstance(external.compositeName, external.site, origName);
            parent.setActiveSite(external.site);
            _setViewedSheet(pages.indexOf(external));
        }
        else {
            Page page = pages.size() == 0 ? null : (Page)pages.get(pages.size() - 1);
            int cell = page == null ? -1 : page.findLastEmptyCell();
            if (cell < 0) {
                int index = _addPage(-1);
                if (index < 0) {
                    return false;
                }
                page = (Page)pages.get(index);
                cell = 0;
            }
            page.beginUpdate();
            page.setContent((ViewerState)@params[0], cell);
            page.cellOccupied[cell] = true;
            page.endUpdate();
        }
        updatePreviewOptions();
        return true;
    }

    /// <summary>
    /// Empties the cell {cell (index, name or "current"), sheet (index or any string for the
    /// viewed sheet)}.
    /// </summary>
    public bool clear(Object[] @params) {
        if (@params == null || @params.Length != 2 || !(@params[0] is java.lang.Integer) && !(@params[0] is String) || !(@params[1] is java.lang.Integer) && !(@params[1] is String)) {
            throw new java.lang.IllegalArgumentException();
        }
        int sheetIndex = @params[1] is java.lang.Integer ? ((java.lang.Integer)@params[1]).intValue() : curPageIndex;
        if (sheetIndex < 0 || sheetIndex >= pages.size()) {
            return false;
        }
        Page page = (Page)pages.get(sheetIndex);
        int cell = @params[0] is java.lang.Integer ? ((java.lang.Integer)@params[0]).intValue()
            : "current".Equals((String)@params[0], StringComparison.OrdinalIgnoreCase) ? page.selectedCell : page.findCellByName((String)@params[0]);
        page.beginUpdate();
        page.clearCell(cell);
        page.endUpdate();
        updatePreviewOptions();
        return true;
    }

    /// <summary>Shows a viewer state in the named cell of the viewed sheet.</summary>
    public void setCellContents(ViewerState state, String cellName) {
        if (curPage == null) {
            return;
        }
        int cell = curPage.findCellByName(cellName);
        if (cell < 0) {
            return;
        }
        curPage.beginUpdate();
        curPage.setContent(state, cell);
        curPage.cellOccupied[cell] = true;
        curPage.endUpdate();
        updatePreviewOptions();
    }
}
}
