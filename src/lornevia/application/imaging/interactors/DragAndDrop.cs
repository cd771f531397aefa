/*
 * Starts a Windows Forms drag of the viewer's data source once the pointer leaves a small box
 * around the press point. action accepts only mouse events on a FormsViewer and routes #start,
 * #continue and #stop to start, drag and stop. start records the box; drag, once the pointer is
 * outside it, hooks QueryContinueDrag and calls DoDragDrop with a DataObject named "DataSource".
 * On a drop the handler stops and cancels the transaction. stop unhooks the handler and empties
 * the box, so the next drag needs a new #start.
 */
namespace lornevia.application.imaging.interactors {
    using lornevia.data;
    using lornevia.imaging.viewer;
    using lornevia.imaging.viewer.events;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    
    
    /// <summary>
    ///** Implementation of an interactor triggered by mouse movement 
    ///  * and handling dragging of captured events to a drop target */
    /// </summary>
    public class DragAndDrop : KernelInteractor {
        
        /// <summary>
        /// Empty means no press is recorded, and drag then does nothing.
        /// </summary>
        private Rectangle dragBoxFromMouseDown;
        
        /// <summary>
        /// Created once and reused, so the same handler is added and removed.
        /// </summary>
        private QueryContinueDragEventHandler queryContinueDragEventHandler;
        
        public DragAndDrop() {
            this.dragBoxFromMouseDown = Rectangle.Empty;
            this.queryContinueDragEventHandler = new QueryContinueDragEventHandler(this.onQueryContinueDrag);
        }
        
        /// <summary>
        ///** <b>INTERFACE:</b> Action handling for this <code>Component</code>  */
        /// </summary>
        [JavaFlags(4)]
        public override bool action(string mode, string phase) {
            lornevia.imaging.viewer.events.Event event_ = this.getEvent();
            if (event_ == null) {
                return false;
            }
            if (!(event_ is MouseEvent)) {
                return false;
            }
            int x = ((MouseEvent)(event_)).getCellX();
            int y = ((MouseEvent)(event_)).getCellY();
            // Non-FormsViewer viewers are ignored because the drag and its event come from
            // FormsViewer.
            if (!(this.getViewer() is lornevia.imaging.viewer.FormsViewer)) {
                return false;
            }
            if (StringImpl.equalsIgnoreCase(phase, "#start")) {
                this.start(x, y);
            }
            else {
                if (StringImpl.equalsIgnoreCase(phase, "#continue")) {
                    this.drag(x, y);
                }
                else {
                    if (StringImpl.equalsIgnoreCase(phase, "#stop")) {
                        this.stop();
                    }
                }
            }
            // Always returns false, whichever phase ran.
            return false;
        }
        
        private void start(int x, int y) {
            Size dragSize = SystemInformation.DragSize;
            // The box is centred on the press point and sized by the system drag size. For
            // example, a 4x4 size at (100,50) gives a box at (98,48) of size 4x4.
            this.dragBoxFromMouseDown = new Rectangle(new Point((x - (dragSize.Width / 2)), (y - (dragSize.Height / 2))), dragSize);
        }
        
        private void onQueryContinueDrag(object sender, QueryContinueDragEventArgs args) {
            // Only the drop action ends the interaction; stop runs before the transaction is
            // cancelled.
            if (args.Action.Equals(DragAction.Drop)) {
                this.stop();
                this.cancelTransaction();
            }
        }
        
        private void drag(int x, int y) {
            if ((
                    (this.dragBoxFromMouseDown.Equals(Rectangle.Empty) != true) && 
                        (this.dragBoxFromMouseDown.Contains(x, y) != true))) {
                lornevia.imaging.viewer.Viewer viewer = this.getViewer();
                if (!(viewer is lornevia.imaging.viewer.FormsViewer)) {
                    return;
                }
                // DoDragDrop does not return until the drag ends, so onQueryContinueDrag runs
                // during this call.
                System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject("DataSource", this.getSource(viewer));
                ((lornevia.imaging.viewer.FormsViewer)(viewer)).QueryContinueDrag += this.queryContinueDragEventHandler;
                ((lornevia.imaging.viewer.FormsViewer)(viewer)).DoDragDrop(data, System.Windows.Forms.DragDropEffects.Copy);
            }
        }
        
        private void stop() {
            ((lornevia.imaging.viewer.FormsViewer)(this.getViewer())).QueryContinueDrag -= this.queryContinueDragEventHandler;
            this.dragBoxFromMouseDown = Rectangle.Empty;
        }
        
        private lornevia.data.DataSource getSource(lornevia.imaging.viewer.Viewer viewer) {
            // Returns null when the data port has no pins; otherwise returns the wire of its first
            // pin as the data source.
            return ((viewer.port("#DataPort").count() <= 0) ? null : ((DataSource)(viewer.port("#DataPort").pin(0).wire())));
        }
        
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public override object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [JavaFlags(4227073)]
        public override string ToString() {
            return ObjectImpl.jloToString(this);
        }
    }
}
