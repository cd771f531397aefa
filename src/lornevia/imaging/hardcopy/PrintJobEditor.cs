/*
 * Declares the operations for inspecting and editing a print job's sheets: counting them, reading
 * and writing editor options, fetching protocols by index or all at once with a status sync,
 * finding the child at a java.awt point, and item- or sheet-level edits that take untyped
 * parameter arrays and return a bool.
 */
using java.awt;

namespace lornevia.imaging.hardcopy
{
    /// <summary>Defines functions that control what goes onto a printer job.</summary>
    public interface PrintJobEditor {
        int getSheetCount();
        void setEditorOptions(lornevia.data.model.DataSet options);
        lornevia.data.model.DataSet getEditorOptions();
        lornevia.data.model.DataSet getProtocol(int index);
		lornevia.data.model.DataSet[] getProtocols(ProtocolPreviewController.StatusSync statusSync);
        System.Object getChild(Point point);
        int indexOfChild(int sheetIndex, System.Object child);
        bool append(System.Object[] @params);
        bool insert(System.Object[] @params);
        bool delete(System.Object[] @params); 
        bool clear(System.Object[] @params);   
        bool replace(System.Object[] @params);    
        bool appendSheet(System.Object[] @params);
        bool insertSheet(System.Object[] @params);
        bool deleteSheet(System.Object[] @params);   
        bool clearSheet(System.Object[] @params);    
    }
}
