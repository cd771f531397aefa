using System;

namespace lornevia.data.media {
    /// <summary>
    /// Interface which should be implemeted by the class of which
    /// an object is given as the listener to the cdrw.burn() method.
    /// </summary>
    public interface ProgressListener {
        /// <summary>
        /// Called by the CDWriter burn thread when reaching each trunk.
        /// </summary>
        /// <param name="sender">the CDWriter object that sends the event.</param>
        /// <param name="description">the description of the event.</param>
        /// <param name="elapsedTime">the elapsed time of the past operation
        /// in the unit of second.</param>
        /// <param name="remainingTime">the estimated time of the remaining
        /// operation in the unit of second.</param>
        /// <param name="totalTime">the total operation time in the unit
        /// of second.</param>
        void completed(Burner sender, String description, int elapsedTime,
                int remainingTime, int totalTime);
    }
}
